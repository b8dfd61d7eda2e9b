/*
 * Pairs a RewardSlot with the login day on which the daily reward popup offers it.
 */
using System;
using UnityEngine;

[Serializable]
public class RewardSlotDay
{
	[SerializeField]
	public int day;

	[SerializeField]
	public RewardSlot reward;
}
