/*
 * Serializable pair of a string key and a GameObject, used as a lookup entry by
 * GunImagesCollection.
 */
using UnityEngine;
using System;

[Serializable]
public class GameObjectDictionary
{
	public string key;
	public GameObject gameObject;
}
