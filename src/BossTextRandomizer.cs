/*
 * On every enable, picks a random entry from texts, turns each backslash-n pair into a line break
 * and sets the result on UIText.
 */
using UnityEngine;

[RequireComponent(typeof(UIText))]
public class BossTextRandomizer : MonoBehaviour {
	public RandomBossTexts texts;
	
	void OnEnable()
	{
		if(texts != null && texts.texts.Length > 0)
		{
			string text = texts.texts[Random.Range(0, texts.texts.Length)];
			text = text.Replace("\\n", "\n");
			
			this.GetComponent<UIText>().text = text;
		}
	}
	
	
}
