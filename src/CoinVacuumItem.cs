/*
 * Powerup item that adds a float range, defaulting to 15.
 */
using UnityEngine;

public class CoinVacuumItem : PowerupItem
{
	public float range = 15;
}
