/*
 * Labels the button with the active Engage URL mode and, on click, flips the mode, a true result
 * from the switch meaning debug.
 */
using UnityEngine;

public class EngageURLSwitchButton : MonoBehaviour
{
	public void Start()
	{
		SetLabel(GameAnalytics.IsEngageURLDebug() ? "ENGAGE DEBUG" : "ENGAGE LIVE");
	}

	void OnClick()
	{
		if(GameAnalytics.SwitchEngageURLs())
		{
			SetLabel("ENGAGE DEBUG");
		}
		else
		{
			SetLabel("ENGAGE LIVE");
		}
	}

	void SetLabel(string text)
	{
		gameObject.GetComponentInChildren<UILabelExt>().text = text.ToUpper();
	}
}
