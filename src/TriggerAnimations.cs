/*
 * Fires a list of Animator triggers, each with an optional delay, when the object is enabled or
 * clicked, as its flags allow, or whenever Trigger is called; it can block the menu screen before
 * firing them.
 */
using AssetBundles;
using System;
using UnityEngine;
using UnityHelpers;

public class TriggerAnimations : MonoBehaviour
{
	[SerializeField] private Triggerable[] toTrigger;
	[SerializeField] private bool playOnEnable;
    [SerializeField] private bool playOnClick = true;
    [SerializeField] private bool blockScreen;

	void OnEnable()
	{
		if (playOnEnable)
			Trigger();
	}

	void OnClick()
	{
        if (playOnClick)
            Trigger();
    }
	
	public void Trigger()
	{
        if(blockScreen)
            MenuScreenBlocker.Block();

		foreach (var triggerable in toTrigger)
		{
			triggerable.Trigger();	
		}
    }

}

[System.Serializable]
public class Triggerable
{
    public Animator ToTrigger;
    public string TriggerName;
    public float Delay;

    public void Trigger()
	{
		if (ToTrigger != null)
		{
            // A delay of zero or less fires the trigger at once; a positive delay schedules it
            // through Delayed.Call and checks the animator again when the delay ends, since it may
            // have been destroyed meanwhile.
            if(Delay > 0)
            {
                Delayed.Call(Delay, () => { if (ToTrigger != null) { ToTrigger.SetTrigger(this.TriggerName); } });
            }
            else
            {
                ToTrigger.SetTrigger(this.TriggerName);
            }
		}
		else
			DDebug.Log("Animator is not set");
	}
}
