/*
 * Shows the child objects for gyro controls and hides them for swipe, or the reverse when
 * enabledOnGyro is false. It applies the scheme in Start and reapplies it on each
 * controlsTypeChanged event.
 */
using UnityEngine;
using UnityHelpers;

public class EnableOnGyro : MonoBehaviour
{
	bool lastIsGyro;
	public bool disableOnly = false;
	public bool enabledOnGyro = true;

	void Start ()
	{
		lastIsGyro = UserPreferences.currentControlsType == ControlsType.GYRO;
		UpdateObject(true);
		Evt.Register("controlsTypeChanged", UpdateObjectOnEvent);
	}

	void OnDestroy()
	{
			Evt.Unregister("controlsTypeChanged", UpdateObjectOnEvent);
	}

	void UpdateObjectOnEvent()
	{
		UpdateObject();
	}

	void UpdateObject(bool force = false)
	{
		// A forced run applies the remembered state. Otherwise children change only when the
		// scheme differs from lastIsGyro, which is flipped to match first.
		if (force || lastIsGyro != (UserPreferences.currentControlsType == ControlsType.GYRO))
		{
			if (!force)
			{
				lastIsGyro = !lastIsGyro;
			}
			if (lastIsGyro)
			{
				foreach (Transform child in transform)
				{
					child.gameObject.SetActive(enabledOnGyro);
				}
			}
			else
			{
				foreach (Transform child in transform)
				{
					child.gameObject.SetActive(!enabledOnGyro);
				}
			}
		}
	}
}
