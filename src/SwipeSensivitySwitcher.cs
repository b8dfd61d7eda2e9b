/*
 * Runs a three-way radio selection for swipe sensitivity. Each "off" button's click handler stores
 * its preset, clamped to 0.1–0.35, in UserPreferences.SwipeSensitivity. It then dispatches an
 * analytics settings-change event and redraws the buttons. SetRadioButton reads the stored
 * preference rather than currentValue and shows the "on" variant of the matching preset, both on
 * Start and on each enable.
 */
using UnityHelpers;
using UnityEngine;

public class SwipeSensivitySwitcher : MonoBehaviour
{
	public GameObject lowBtnOn;
	public GameObject normalBtnOn;
	public GameObject highBtnOn;
	
	public GameObject lowBtnOff;
	public GameObject normalBtnOff;
	public GameObject highBtnOff;
	
	
	static float maxClamp = 0.35f;
	static float minClamp = 0.1f;
	static float lowValue = 0.15f;
	static float normalValue = 0.2f;
	static float highValue = 0.3f;
	
	/// <summary>
	/// This field is static, so every instance shares it; it starts at the normal preset and only
	/// the click handlers write it.
	/// </summary>
	static float currentValue = normalValue;
	
	// Use this for initialization
	void Start () {
		
		SetRadioButton();
		
		// Handlers go on the "off" buttons because those are the ones SetRadioButton leaves
		// visible for the unselected presets.
		lowBtnOff.SafeComponent<UIButtonDelegate>().onClickHandler = () =>
		{
			// All three presets already lie inside the clamp range, so clamping leaves them
			// unchanged: 0.15 stays 0.15.
			currentValue = Mathf.Clamp(lowValue, minClamp, maxClamp);
			UserPreferences.SwipeSensitivity = currentValue;
			
			NotifyAnalytics();
			SetRadioButton();
		};
		
		normalBtnOff.SafeComponent<UIButtonDelegate>().onClickHandler = () =>
		{
			
			currentValue = Mathf.Clamp(normalValue, minClamp, maxClamp);
			UserPreferences.SwipeSensitivity = currentValue;
			NotifyAnalytics();
			SetRadioButton();
		};			
		
		highBtnOff.SafeComponent<UIButtonDelegate>().onClickHandler = () =>
		{
			currentValue = Mathf.Clamp(highValue, minClamp, maxClamp);
			UserPreferences.SwipeSensitivity = currentValue;
			
			NotifyAnalytics();
			SetRadioButton();
		};
	}
	
	void OnEnable()
	{
		SetRadioButton();
	}

	void NotifyAnalytics()
	{
		Evt<string, string>.Dispatch("GameAnalytics.GameSettingsChange", "sensitivity", "user_change");
	}

	void SetRadioButton()
	{
		// Does nothing unless all six buttons are assigned.
		if (lowBtnOff && normalBtnOff && highBtnOff && lowBtnOn && normalBtnOn && highBtnOn)
		{
			float curValue = UserPreferences.SwipeSensitivity;

			lowBtnOff.SetActive(true);
			normalBtnOff.SetActive(true);
			highBtnOff.SetActive(true);

			lowBtnOn.SetActive(false);
			normalBtnOn.SetActive(false);
			highBtnOn.SetActive(false);

			if (Mathf.Approximately(curValue, lowValue))
			{
				lowBtnOff.SetActive(false);
				lowBtnOn.SetActive(true);
			}
			else if (Mathf.Approximately(curValue, normalValue))
			{
				normalBtnOff.SetActive(false);
				normalBtnOn.SetActive(true);
			}
			else
			{
				// Any value that matches neither low nor normal selects the high button, including
				// values that are not presets; for example, 0.25 shows high.
				highBtnOff.SetActive(false);
				highBtnOn.SetActive(true);
			}
		}
	}
}
