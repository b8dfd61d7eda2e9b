/*
 * ScriptableObject that maps string keys to GameObjects. GetItemByKey returns the first matching
 * entry, or null if none matches.
 */
using UnityEngine;

public class GunImagesCollection : ScriptableObject
{
	public GameObjectDictionary[] items;

	public GameObject GetItemByKey(string key)
	{
		foreach (GameObjectDictionary entry in items)
		{
			if (entry.key == key)
				return entry.gameObject;
		}

		return null;
	}
}
