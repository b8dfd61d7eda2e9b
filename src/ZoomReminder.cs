/*
 * Drives a reminder's Animator through the ShowReminder bool, in response to three global events
 * that are registered in Start and unregistered in OnDestroy. Show sets the bool and keeps it set;
 * Hide clears it; ShowAndHide sets it and raises the hide flag, so that when OnAnimationFinished
 * runs it clears the bool again.
 */
using UnityEngine;

public class ZoomReminder : MonoBehaviour
{
    private Animator animator;

    /// <summary>
    /// Hashed once in Start so that each SetBool call skips a string lookup.
    /// </summary>
    private int ShowReminderAnimHash;

    private bool hide;

    void Start()
    {
        animator = GetComponent<Animator>();
        ShowReminderAnimHash = Animator.StringToHash("ShowReminder");
        hide = false;
        EvtBase<EvtDelegate>.Register("ShowZoomReminder", ShowReminder);
        EvtBase<EvtDelegate>.Register("HideZoomReminder", HideReminder);
        EvtBase<EvtDelegate>.Register("ShowAndHideZoomReminder", ShowAndHideReminder);
    }

    void OnDestroy()
    {
        EvtBase<EvtDelegate>.Unregister("ShowZoomReminder", ShowReminder);
        EvtBase<EvtDelegate>.Unregister("HideZoomReminder", HideReminder);
        EvtBase<EvtDelegate>.Unregister("ShowAndHideZoomReminder", ShowAndHideReminder);
    }

    void ShowReminder()
    {
        if (animator != null)
        {
            // Clearing hide means a later OnAnimationFinished does not close a reminder opened by
            // this call.
            hide = false;
            animator.SetBool(ShowReminderAnimHash, true);
        }
    }

    void HideReminder()
    {
        if (animator != null)
        {
            animator.SetBool(ShowReminderAnimHash, false);
        }
    }

    void ShowAndHideReminder()
    {
        if (animator != null)
        {
            hide = true;
            animator.SetBool(ShowReminderAnimHash, true);
        }
    }

    void OnAnimationFinished()
    {
        if (hide && animator != null)
        {
            animator.SetBool(ShowReminderAnimHash, false);
        }
    }
}
