/*
 * Gear item data for a score boost: multiplier mode, factor and duration.
 */
using UnityEngine;

public class ScoreBooster : GearItem {
	public bool isMultiplier;
	public float multiplier = 5f;
	public float Duration = 30;
}
