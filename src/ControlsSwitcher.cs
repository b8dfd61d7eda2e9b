/*
 * Drives a two-option radio control for choosing gyro or swipe steering. Each option has an On and
 * an Off object, and Awake attaches click handlers to the Off objects. A click switches
 * UserPreferences.currentControlsType, reports to analytics and swaps which On and Off objects are
 * active. Start reapplies the stored scheme, and SetGyro and SetSwipe also dim or restore the
 * sensitivity group. Where no gyro camera behavior exists, UpdateToggle greys the gyro option and
 * disables its colliders.
 */
using System.Collections.Generic;
using UnityHelpers;
using UnityEngine;


public class ControlsSwitcher : MonoBehaviour
{
	public GameObject gyroBtnOn;
	public GameObject swipeBtnOn;

	public GameObject gyroBtnOff;
	public GameObject swipeBtnOff;

	public GameObject sensivityGroup;

	private RadioObjectsGroup radioGroup;

	public List<UIWidget> fadeOnGyroUnavailable = new List<UIWidget>();

	private void Awake()
	{
		gyroBtnOff.SafeComponent<UIButtonDelegate>().onClickHandler = () =>
		{
			if (IsSwipe())
			{
				SetGyro();
			}
			UpdateToggle();
			NotifyAnalytics();
			SetRadioButton();
		};

		swipeBtnOff.SafeComponent<UIButtonDelegate>().onClickHandler = () =>
		{
			if (!IsSwipe())
			{
				SetSwipe();
			}
			UpdateToggle();
			NotifyAnalytics();
			SetRadioButton();
		};
	}

	void Start()
	{
		if (!IsSwipe())
		{
			SetGyro();
		}
		else
		{
			SetSwipe();
		}
	}

	private void OnEnable()
	{
		SetRadioButton();
	}

	private void UpdateToggle()
	{
		if (CameraController._cameraBehavior == CameraBehavior.None)
		{
			CameraController.DetectBehavior();
		}

		// Without a gyro behavior the sensitivity group is forced to enabled, and colliders on and
		// under both gyro button objects are turned off so neither takes clicks.
		if (CameraController._cameraBehavior != CameraBehavior.IOSGyro && CameraController._cameraBehavior != CameraBehavior.AndroidGyro)
		{
			foreach (UIWidget widget in fadeOnGyroUnavailable)
			{
				widget.alpha = 0.2f;
			}
			SetRadioButton();
			SetSensitivityGroupEnabled(true);
			var igc = gyroBtnOn.GetComponentSOnSelfOrInChilds<BoxCollider>();
			foreach (var item in igc)
			{
				item.enabled = false;
			}
			igc = gyroBtnOff.GetComponentSOnSelfOrInChilds<BoxCollider>();
			foreach (var item in igc)
			{
				item.enabled = false;
			}
		}
	}

	void NotifyAnalytics()
	{
		Evt<string, string>.Dispatch("GameAnalytics.GameSettingsChange", "gameControls", "user_change");
	}

	private void SetSwipe()
	{
		UserPreferences.currentControlsType = ControlsType.SWIPE;
		SetSensitivityGroupEnabled(true);
		UpdateToggle();
		SetRadioButton();
	}

	private void SetGyro()
	{
		UserPreferences.currentControlsType = ControlsType.GYRO;
		SetSensitivityGroupEnabled(false);
		UpdateToggle();
		SetRadioButton();
	}

	private bool IsSwipe()
	{
		return UserPreferences.currentControlsType == ControlsType.SWIPE;
	}

	/// <summary>
	/// With value true the group gets full alpha and enabled colliders; with false it gets alpha
	/// 0.1 and disabled colliders. Does nothing if no group is assigned.
	/// </summary>
	private void SetSensitivityGroupEnabled(bool value)
	{
		if (sensivityGroup == null)
		{
			return;
		}

		UIWidget sensWidget = sensivityGroup.GetComponent<UIWidget>();
		if (sensWidget)
		{
			sensWidget.alpha = value ? 1.0f : 0.1f;
		}

		List<BoxCollider> colliders = sensivityGroup.GetComponentSOnSelfOrInChilds<BoxCollider>();
		int collidersCount = colliders.Count;
		for (int i = 0; i < collidersCount; ++i)
		{
			colliders[i].enabled = value;
		}
	}

	private void SetRadioButton()
	{
		// Skipped unless all four button objects are assigned. Otherwise exactly one of On or Off
		// per option is active, and On marks the selected scheme.
		if (swipeBtnOn && swipeBtnOff && gyroBtnOn && gyroBtnOff)
		{
			if (IsSwipe())
			{
				swipeBtnOn.SetActive(true);
				swipeBtnOff.SetActive(false);
				gyroBtnOn.SetActive(false);
				gyroBtnOff.SetActive(true);
			}
			else
			{
				swipeBtnOn.SetActive(false);
				swipeBtnOff.SetActive(true);
				gyroBtnOn.SetActive(true);
				gyroBtnOff.SetActive(false);
			}
		}
	}
}
