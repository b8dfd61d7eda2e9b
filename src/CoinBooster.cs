/*
 * Gear item that adds a float multiplier, defaulting to 5.
 */
using UnityEngine;

public class CoinBooster : GearItem
{
	public float multiplier = 5;
}
