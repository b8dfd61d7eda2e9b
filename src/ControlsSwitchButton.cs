/*
 * Keeps the player's control scheme in UserPreferences.currentControlsType in step with the UI. It
 * shows the gyro-only or swipe-only objects for the current scheme, flips the scheme on each click
 * and mirrors it on a Toggle. Awake and OnEnable reapply the stored scheme. Every switch ends in
 * UpdateToggle, which also greys out gyro controls when CameraController reports no gyro camera
 * behavior.
 */
using System.Collections.Generic;
using UnityEngine;

public class ControlsSwitchButton : MonoBehaviour
{
	public List<GameObject> gyroSpecificObjects = new List<GameObject>();
	public List<GameObject> swipeSpecificObjects = new List<GameObject>();
	public List<UIWidget> fadeOnTutorial = new List<UIWidget>();
	public List<BoxCollider> disableOnTutorial = new List<BoxCollider>();
	public List<UIWidget> fadeOnGyroUnavailable = new List<UIWidget>();
	public List<BoxCollider> disableOnGyroUnavailable = new List<BoxCollider>();

	private void Awake()
	{
		if (!IsSwipe())
		{
			SetGyro();
		}
		else
		{
			SetSwipe();
		}
		UpdateToggle();
	}

	private void OnEnable()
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

	private void OnClick()
	{
		if (IsSwipe())
		{
			SetGyro();
		}
		else
		{
			SetSwipe();
		}
		UpdateToggle();
	}

	/// <summary>
	/// Toggle on means gyro. Camera behavior is detected lazily on first need. When it is neither
	/// IOSGyro nor AndroidGyro, the gyro widgets drop to half alpha and their colliders stop taking
	/// clicks, and nothing in this class undoes that.
	/// </summary>
	private void UpdateToggle()
	{
		GetComponent<Toggle>().On = !IsSwipe();

		if (CameraController._cameraBehavior == CameraBehavior.None)
		{
			CameraController.DetectBehavior();
		}

		if (CameraController._cameraBehavior != CameraBehavior.IOSGyro && CameraController._cameraBehavior != CameraBehavior.AndroidGyro)
		{
			foreach (UIWidget widget in fadeOnGyroUnavailable)
			{
				widget.alpha = 0.5f;
			}
			foreach (BoxCollider coll in disableOnGyroUnavailable)
			{
				coll.enabled = false;
			}
		}
	}

	private void SetSwipe()
	{
		DDebug.Log("Set swipe");
		UserPreferences.currentControlsType = ControlsType.SWIPE;

		// Objects carrying a UIPanel are hidden by disabling the panel, which leaves the
		// GameObject active; objects without one are deactivated outright.
		foreach (GameObject obj in gyroSpecificObjects)
		{
			UIPanel panel = obj.GetComponent<UIPanel>();
			if (panel != null)
			{
				panel.enabled = false;
			}
			else
			{
				obj.SetActive(false);
			}
		}

		foreach (GameObject obj in swipeSpecificObjects)
		{
			UIPanel panel = obj.GetComponent<UIPanel>();
			if (panel != null)
			{
				panel.enabled = true;
			}
			else
			{
				obj.SetActive(true);
			}
		}
		UpdateToggle();
	}

	private void SetGyro()
	{
		DDebug.Log("Set gyro");
		UserPreferences.currentControlsType = ControlsType.GYRO;

		foreach (GameObject obj in swipeSpecificObjects)
		{
			UIPanel panel = obj.GetComponent<UIPanel>();
			if (panel != null)
			{
				panel.enabled = false;
			}
			else
			{
				obj.SetActive(false);
			}
		}

		foreach (GameObject obj in gyroSpecificObjects)
		{
			UIPanel panel = obj.GetComponent<UIPanel>();
			if (panel != null)
			{
				panel.enabled = true;
			}
			else
			{
				obj.SetActive(true);
			}
		}

		UpdateToggle();
	}

	private bool IsSwipe()
	{
		DDebug.Log("Is swipe " + (UserPreferences.currentControlsType == ControlsType.SWIPE));
		return UserPreferences.currentControlsType == ControlsType.SWIPE;
	}
}
