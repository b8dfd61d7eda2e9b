/*
 * Sends the Escape key, which Unity maps to Android's back button, to AndroidInfo's quit handler.
 */
using UnityEngine;

public class ExitOnBack : MonoBehaviour {

	void Update() {
		if(Input.GetKeyDown(KeyCode.Escape)) {
			OnClick();
		}
	}

	void OnClick () {
		AndroidInfo.instance.OnClick_QuitGame();
	}
}
