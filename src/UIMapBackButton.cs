/*
 * Button handler that returns the UI map to the previous view.
 */
using UnityEngine;

public class UIMapBackButton : MonoBehaviour {
	public virtual void OnClick() {
		UIMap.GoBack();
	}
}
