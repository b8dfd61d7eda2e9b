/*
 * Serializable pairing of one gear item with one weapon skin.
 */
using System;

[Serializable]
public class PMProductGear
{
	public GearItem gearItem;
	public WeaponSkin skin;
}
