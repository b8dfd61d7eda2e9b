/*
 * Powerup item that adds a float multiplier, defaulting to 2.
 */
using UnityEngine;

public class GrenadeItem : PowerupItem
{
	public float multiplier = 2;
}
