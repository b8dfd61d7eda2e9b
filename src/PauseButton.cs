/*
 * Opens the pause menu on click unless the button is locked. locked counts LockGameHUD events
 * minus UnlockGameHUD events received while enabled. Each click adds its own lock, released after
 * 0.1 s, so rapid repeat clicks are ignored.
 */
using UnityEngine;

public class PauseButton : MonoBehaviour
{
	int locked;
	
	void OnClick()
	{
		if(locked == 0)
		{
			PlayerManager.instance.ShowPause();
			Lock();
			UnityHelpers.Delayed.Call(0.1f, new UnityHelpers.Call.Delegate(Unlock));
		}
	}

	void OnEnable()
	{
		EvtBase<EvtDelegate>.Register("LockGameHUD", new EvtDelegate(Lock));
		EvtBase<EvtDelegate>.Register("UnlockGameHUD", new EvtDelegate(Unlock));
	}

	void OnDisable()
	{
		EvtBase<EvtDelegate>.Unregister("LockGameHUD", new EvtDelegate(Lock));
		EvtBase<EvtDelegate>.Unregister("UnlockGameHUD", new EvtDelegate(Unlock));
	}

	void Lock()
	{
		locked++;
	}

	void Unlock()
	{
		locked--;
	}
}
