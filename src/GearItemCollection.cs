/*
 * ScriptableObject holding a gear list and a default equipped item. GetByName searches the list
 * one item at a time by itemKey, not gearName, and returns null when nothing matches.
 */
using System.Collections.Generic;
using UnityEngine;

public class GearItemCollection : ScriptableObject
{
	[HideInInspector]
	public GearItem defaultEquipped;
	
	[HideInInspector]
	public List<GearItem> items = new List<GearItem>();
	
	public List<GearItem> Items
	{
		get { return items; }
	}
	
	public GearItem GetByName(string name)
	{
		int index = GetGearIndex(name);
		
		return index < 0 ? null : items[index];
	}
	
	public int GetGearIndex(string name)
	{
		int count = items.Count;
		for( int i=0; i<count; ++i )
		{
			if( name == items[i].itemKey ) 
			{
				return i;
			}
		}
		
		return -1;
	}
	
}
