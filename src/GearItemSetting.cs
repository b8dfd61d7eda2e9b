/*
 * Serializable gear item entry with a probability and an amount range from amount_from to
 * amount_to.
 */
using UnityEngine;
using System;

[Serializable]
public class GearItemSetting
{
	[SerializeField]
	public GearItem item;

	[SerializeField]
	public float prob = 0f;

	[SerializeField]
	public int amount_from = 1;

	[SerializeField]
	public int amount_to = 1;
}
