/*
 * ScriptableObject asset that only stores an array of strings.
 */
using System;
using UnityEngine;

[Serializable]
public class RandomBossTexts : ScriptableObject
{
	public string[] texts;
}
