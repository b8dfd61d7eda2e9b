/*
 * Global balance table. GetModuleRanges returns each prop_moduleRanges entry's _from in list order
 * and ignores _value. For example, entries from 1, 4 and 9 give {1, 4, 9}. It returns null when
 * the list is null or empty.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class BalanceGlobal : Balance 
{
	[SerializeField]
	public List<BalanceProperty> prop_spawnTimeModifier;
	
	[SerializeField]
	public List<BalanceProperty> prop_majorSpeedMultiplier;
	
	[SerializeField]
	public List<BalanceProperty> prop_maxUnitsLimit;
	
	[SerializeField]
	public List<BalanceProperty> prop_moduleRanges;
	
	public float def_majorSpeedMultiplier = 1.0f;
	public float def_maxUnitsLimit = 4.0f;
	
	[SerializeField]
	public List<int> scoreMultiplierIncreaseForHeadshots = new List<int>();
	
	public int[] GetModuleRanges()
	{
		if (prop_moduleRanges == null || prop_moduleRanges.Count == 0)
		{
			return null;
		}
		else
		{
			int[] response = new int[prop_moduleRanges.Count];
			for (int i = 0; i < prop_moduleRanges.Count; i++)
			{
				response[i] = prop_moduleRanges[i]._from;	
			}
			return response;
		}
	}
}
