/*
 * One reward: currency types use amount, weapon types use item.
 */
using System;

[Serializable]
public class RewardSlot
{
	[UnityEngine.SerializeField]
	public RewardType type;

	[UnityEngine.SerializeField]
	public GearItem item;

	[UnityEngine.SerializeField]
	public int amount;
}
