/*
 * Fills the attached UIPopupList with Localization.knownLanguages, selects the current language,
 * and sets Localization.language whenever an entry is picked. The ChangeLanguage coroutine cycles
 * through the list items, switching language once a second and wrapping to the first item after
 * the last.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Simple language selection list. Should be attached to the list that has the items specified.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Language Selection")]
[RequireComponent(typeof(UIPopupList))]
public class LanguageSelection : MonoBehaviour
{
	UIPopupList mList;
	int i;

	void Start ()
	{
		mList = GetComponent<UIPopupList>();

		if (Localization.instance != null && Localization.knownLanguages != null)
		{
			// The list is rebuilt only when localization is loaded. Otherwise its items stay as
			// set up in the scene.
			mList.items.Clear();

			for (int i = 0, imax = Localization.knownLanguages.Length; i < imax; ++i)
				mList.items.Add(Localization.knownLanguages[i]);
			mList.value = Localization.language;
		}

		EventDelegate.Add(mList.onChange, OnChange);
	}

	private IEnumerator ChangeLanguage()
	{
		while(true)
		{
			if(i >= mList.items.Count)
			{
				i = 0;
			}
			Localization.language = mList.items[i++];
			yield return new WaitForSeconds(1.0f);
		}
	}

	void OnChange () { Localization.language = UIPopupList.current.value; }
}
