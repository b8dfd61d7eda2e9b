/*
 * Serialized link from an object to an Enemy and a parent bone name.
 */
using UnityEngine;

public class EnemyPointer : MonoBehaviour {

	public Enemy enemyPointer;
	public string parentBoneName;
}
