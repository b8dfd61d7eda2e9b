/*
 * Once at Start, gives every listed label the smallest font size found among them; a missing or
 * empty array leaves the labels untouched.
 */
using UnityEngine;
#pragma warning disable 0108

public class ToLowestFontSize : MonoBehaviour 
{
	public UIText[] labels = null;

	void Start () 
	{
		if (labels == null || labels.Length == 0)
			return;

		int fontsize = int.MaxValue;
		foreach (var label in labels)
		{
			if (label.fontSize < fontsize)
				fontsize = label.fontSize;
		}

		foreach (var label in labels)
		{
			label.fontSize = fontsize;
		}
	}
}
