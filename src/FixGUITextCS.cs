/*
 * Converts the text with ArabicFixer once in Start and puts the result on this object's GUIText.
 */
using UnityEngine;
using ArabicSupport;

public class FixGUITextCS : MonoBehaviour {

	public string text;
	public bool tashkeel = true;
	public bool hinduNumbers = true;

	// Use this for initialization
	void Start () {

		this.gameObject.GetComponent<GUIText>().text = ArabicFixer.Fix(text, tashkeel, hinduNumbers);
	
	}

}
