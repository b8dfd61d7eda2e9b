/*
 * Powerup item that adds a plusHealth amount, defaulting to 5.
 */
using UnityEngine;

public class MedikitItem : PowerupItem
{
	public float plusHealth = 5;
}
