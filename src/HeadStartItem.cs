/*
 * Gear item with a level (default 12) and an average score per level.
 */
using UnityEngine;

public class HeadStartItem : GearItem
{
	public int level = 12;
	public float averageScoreForOneLevel = 1000f;
}
