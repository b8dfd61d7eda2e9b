// Stand-in for NGUI: Localization, the key table with one text per language that the game's LocalizationExtension fills.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Localization
{
	/// <summary>
	/// Each key maps to one text per language, in the order of the "KEY" row, which names the
	/// languages. LocalizationExtension fills it.
	/// </summary>
	public static Dictionary<string, string[]> mDictionary = new Dictionary<string, string[]>();

	/// <summary>Set by the loader once a table has been read.</summary>
	public static bool localizationHasBeenSet;

	/// <summary>Whether labels should show the device's font instead of their own; the game's UIText reads it, a setting may change it.</summary>
	public static bool useSystemFont { get; set; }

	static string[] mLanguages;
	static string mLanguage;

	/// <summary>The loaded table, or null while nothing has been loaded.</summary>
	public static Dictionary<string, string[]> instance
	{
		get { return localizationHasBeenSet || mDictionary.Count > 0 ? mDictionary : null; }
	}

	/// <summary>The language names, the columns of the table.</summary>
	public static string[] knownLanguages
	{
		get
		{
			if (mLanguages == null && mDictionary.TryGetValue("KEY", out var row)) mLanguages = row;
			return mLanguages;
		}
		set { mLanguages = value; }
	}

	/// <summary>
	/// The current language. Changing it sends "OnLocalize" to every active object, so localized
	/// components refresh their texts.
	/// </summary>
	public static string language
	{
		get { return mLanguage; }
		set
		{
			if (mLanguage == value) return;
			mLanguage = value;
			Broadcast();
		}
	}

	public static string Get(string key)
	{
		return Get(key, true);
	}

	/// <summary>The current language's text for the key; the key itself when the key or the language is missing.</summary>
	public static string Get(string key, bool warnIfMissing)
	{
		if (string.IsNullOrEmpty(key)) return key;
		var languages = knownLanguages;
		int index = languages != null && mLanguage != null ? Array.IndexOf(languages, mLanguage) : -1;
		if (index >= 0 && mDictionary.TryGetValue(key, out var values) && index < values.Length && values[index] != null)
			return values[index];
		return key;
	}

	static void Broadcast()
	{
		var reached = new HashSet<GameObject>();
		foreach (var behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
		{
			if (behaviour == null) continue;
			var go = behaviour.gameObject;
			if (reached.Add(go)) go.SendMessage("OnLocalize", null, SendMessageOptions.DontRequireReceiver);
		}
	}
}
