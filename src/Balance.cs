/*
 * Base asset for balance tables. Subclasses declare public List<BalanceProperty> fields whose
 * names contain "prop_" and float fields named "def_" plus a name. CreateInit collects the prop_
 * field names and fills any null lists. The first Get builds a cache with one float array per
 * property, indexed by 1-based module, where each entry's _from is the first module its value
 * covers. For example, entries (from 1, value 10) and (from 3, value 20) become [10, 10, 20].
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Reflection;

[Serializable]
public class Balance : ScriptableObject
{
	/// <summary>
	/// Batch iterates these names, so CreateInit must have filled them first.
	/// </summary>
	public string[] properties;
	
	/// <summary>
	/// Not serialized, so the cache is rebuilt on the first lookup after loading.
	/// </summary>
	[System.NonSerialized]
	private Dictionary<string, float[]> batch;

	public void CreateInit()
	{ 
		// Contains rather than a prefix test, so "prop_" anywhere in a field name counts.
		properties = GetType().GetFields().Select(field => field.Name).ToArray().Where( name => name.Contains("prop_")).ToArray();
		
		foreach(string prop in properties)
		{
			var balanceProperties = this.GetValue<List<BalanceProperty>>(prop);
			
			if(balanceProperties == null)
			{
				balanceProperties = new List<BalanceProperty>();
				this.SetValue<List<BalanceProperty>>(prop, balanceProperties);
			}
		}
	}
	
	public float GetDefault(string propName)
	{
		// For example, GetDefault("velocityRun") reads def_velocityRun.
		return this.GetValue<float>("def_" + propName);
	}
	
	public float Get(string propName, float def)
	{
		// Get always looks up module 1.
		return GetPropValue(propName, 1, def);
	}
	
	private float GetPropValue(string prop, int moduleIndex, float def)
	{
		if (batch == null)
		{
			Batch();
		}
		
		float[] values = batch[prop];

		// A property with an empty list gets a null array and falls back to def.
		if (values == null)
		{
			return def;
		}

		if (moduleIndex < 1)
		{
			moduleIndex = 1;
		}
		
		// Indices past the array end clamp to its last value; indices below 1 were raised to 1
		// above.
		return moduleIndex < values.Length ? values[moduleIndex - 1] : values[values.Length - 1]; 
	}
	
	private void Batch()
	{
		batch = new Dictionary<string, float[]>();
		
		foreach(string prop in properties)
		{
			var balanceProperties = this.GetValue<List<BalanceProperty>>(prop);
			
			if(balanceProperties != null)
			{
				// The length comes from the last entry's _from, which assumes the entries ascend.
				// A _from of 0 becomes 1, so a single entry still gets one slot.
				int maxRange = balanceProperties.Count > 0 ? balanceProperties.Last()._from : 0;
				maxRange = maxRange == 0 && balanceProperties.Count > 0 ? 1 : maxRange;
				float[] values = maxRange > 0 ? new float[maxRange] : null;
				
				for (int i = 0; i < maxRange; i++)
				{
					values[i] = 0f;
				}

				for (int i = 0; i < balanceProperties.Count - 1; i++)
				{
					var value = balanceProperties[i];
					var nextValue = balanceProperties[i + 1];

					// Entry i fills slots from its own _from up to just before the next entry's
					// _from.
					for (int j = value._from - 1; j <= nextValue._from - 2; j++)
					{
						values[j] = value._value;
					}
				}
				
				if (values != null) { values[maxRange - 1] = balanceProperties.Last()._value; }

				// Keys drop "prop_", so callers pass names like "hp".
				batch.Add(prop.Replace("prop_", string.Empty), values);
			}
		}
	}
}
