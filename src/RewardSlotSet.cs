/*
 * One set of rewards, shown one per popup slot.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RewardSlotSet
{
	[UnityEngine.SerializeField]
	public List<RewardSlot> rewards = new List<RewardSlot>();
}
