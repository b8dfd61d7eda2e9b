/*
 * What a spawn entry produces: an enemy, a dropped item, a set, or nothing.
 */
using UnityEngine;

public enum SpawnType {

	Enemy,
	DropItem,
	SpawnSet,
	None
}
