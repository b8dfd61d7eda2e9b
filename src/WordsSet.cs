/*
 * ScriptableObject asset holding a serializable list of strings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


[Serializable]
public class WordsSet : ScriptableObject
{
	[SerializeField]
	public List<string> words = new List<string>();
}
