/*
 * Shows on the GUIText the raw text beside its ArabicFixer output, with both fixer options off.
 */
using UnityEngine;
using ArabicSupport;

public class SetArabicTextExample : MonoBehaviour {
		
	public string text;

	void Start () {
		
		this.gameObject.GetComponent<GUIText>().text = "This sentence (wrong display):\n" + text +
			"\n\nWill appear correctly as:\n" + ArabicFixer.Fix(text, false, false);
	}
}
