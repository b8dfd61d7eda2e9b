// Stand-in for NGUI: NGUITools (child creation, activation, destruction, interface sounds) and NGUIText (text settings and measuring).
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	/// <summary>Volume of interface sounds, 0 to 1.</summary>
	public static float soundVolume = 1f;

	/// <summary>Every clip that PlaySound played, in order (the engine stand-in makes no sound).</summary>
	public static readonly List<AudioClip> playedSounds = new List<AudioClip>();

	static AudioSource mSource;

	public static AudioSource PlaySound(AudioClip clip)
	{
		return PlaySound(clip, 1f, 1f);
	}

	public static AudioSource PlaySound(AudioClip clip, float volume)
	{
		return PlaySound(clip, volume, 1f);
	}

	/// <summary>Plays the clip once through a source on the listener's object (or an own one); nothing when silent.</summary>
	public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
	{
		volume *= soundVolume;
		if (clip == null || volume <= 0.01f) return null;

		if (mSource == null)
		{
			var listener = Object.FindObjectOfType<AudioListener>();
			var host = listener != null ? listener.gameObject : new GameObject("NGUI Sound");
			mSource = host.GetComponent<AudioSource>();
			if (mSource == null) mSource = host.AddComponent<AudioSource>();
		}
		mSource.pitch = pitch;
		mSource.PlayOneShot(clip, volume);
		playedSounds.Add(clip);
		return mSource;
	}

	/// <summary>Copies the prefab under the parent, at the parent's origin, on the parent's layer; the copy keeps the "(Clone)" name.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		var go = (GameObject)Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			var t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	/// <summary>Destroys the object; a GameObject leaves its parent at once, so layouts done this frame no longer count it.</summary>
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		var go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}
}

public static class NGUIText
{
	public enum Alignment
	{
		Automatic,
		Left,
		Center,
		Right,
		Justified,
	}

	/// <summary>Settings of the label being measured, set by UILabel.UpdateNGUIText.</summary>
	public static int fontSize = 16;
	public static Alignment alignment = Alignment.Automatic;

	/// <summary>Removes colour and style tags such as [ff0000], [-], [b].</summary>
	public static string StripSymbols(string text)
	{
		if (string.IsNullOrEmpty(text)) return text ?? string.Empty;
		var sb = new System.Text.StringBuilder(text.Length);
		for (int i = 0; i < text.Length; ++i)
		{
			if (text[i] == '[')
			{
				int end = text.IndexOf(']', i + 1);
				if (end > i && IsTag(text.Substring(i + 1, end - i - 1)))
				{
					i = end;
					continue;
				}
			}
			sb.Append(text[i]);
		}
		return sb.ToString();
	}

	static bool IsTag(string body)
	{
		if (body == "-" || body == "b" || body == "/b" || body == "i" || body == "/i" || body == "u" || body == "/u" || body == "s" || body == "/s" || body == "c" || body == "/c") return true;
		if (body.Length != 6 && body.Length != 8) return false;
		foreach (char c in body)
			if (!System.Uri.IsHexDigit(c)) return false;
		return true;
	}

	/// <summary>
	/// Size of the printed text with the current settings: each visible character counts half the
	/// font size wide, each line the font size high (no font metrics exist here).
	/// </summary>
	public static Vector2 CalculatePrintedSize(string text)
	{
		var lines = StripSymbols(text).Split('\n');
		int longest = 0;
		foreach (var line in lines)
			if (line.Length > longest) longest = line.Length;
		return new Vector2(Mathf.Ceil(longest * fontSize * 0.5f), lines.Length * fontSize);
	}
}
