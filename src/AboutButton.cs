/*
 * Shows the about popup on click and hides it again when the popup's button is pressed; the
 * button's own visibility follows AndroidInfo.Show_AboutBtn.
 */
using UnityEngine;
using UnityHelpers;

public class AboutButton : MonoBehaviour {

	public GameObject AboutPop = null;

	void OnClick()
	{
		if (AboutPop) {
			AboutPop.SetActive (true);
			AboutPop.GetComponentInChildren<UIButtonDelegate> ().onClickHandler = delegate {
				AboutPop.SetActive (false);
			};
		}
	}
    
	void OnEnable () {
		gameObject.SetActive (AndroidInfo.instance.Show_AboutBtn);
		if (AboutPop) {
			AboutPop.SetActive (false);	
		}
	}
		
}
