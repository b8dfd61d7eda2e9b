/*
 * Gear item with an armor value, default 10, and a texture name.
 */
using UnityEngine;

public class ArmorItem : GearItem
{
	public float armor = 10;
	public string textureName;
}
