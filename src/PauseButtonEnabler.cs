/*
 * Dispatches UnlockGameHUD from Enable and LockGameHUD from Disable.
 */
using UnityEngine;

public class PauseButtonEnabler : MonoBehaviour
{
	private void Enable()
	{
		Evt.Dispatch("UnlockGameHUD");
	}

	private void Disable()
	{
		Evt.Dispatch("LockGameHUD");
	}
}
