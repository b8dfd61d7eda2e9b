/*
 * Drives a reminder animation from three event names set in the inspector. Show sets the
 * ShowReminder animator bool and hide clears it. Show-and-hide sets the bool and arms a flag, so
 * the next OnAnimationFinished call clears it again.
 */
using UnityEngine;

/// <summary>
/// Helper class to show reminder on boost buy
/// </summary>
public class BoostReminder : MonoBehaviour
{
    private Animator animator;

    public string showEventName;
    public string hideEventName;
    public string showAndHideEventName;

    private int ShowReminderAnimHash;
    /// <summary>
    /// Only ShowAndHideReminder sets this to true. ShowReminder resets it, so a later animation end
    /// leaves the reminder visible, while HideReminder leaves it unchanged.
    /// </summary>
    private bool hide;

    void Start()
    {
        animator = GetComponent<Animator>();
        ShowReminderAnimHash = Animator.StringToHash("ShowReminder");
        hide = false;
        // The same three inspector strings are used again in OnDestroy to unregister these
        // handlers.
        Evt.Register(showEventName, ShowReminder);
        Evt.Register(hideEventName, HideReminder);
        Evt.Register(showAndHideEventName, ShowAndHideReminder);
    }

    private void OnDestroy()
    {
        Evt.Unregister(showEventName, ShowReminder);
        Evt.Unregister(hideEventName, HideReminder);
        Evt.Unregister(showAndHideEventName, ShowAndHideReminder);
    }

    private void ShowReminder()
    {
        if (animator != null)
        {
            hide = false;
            animator.SetBool(ShowReminderAnimHash, true);
        }
    }

    private void HideReminder()
    {
        if (animator != null)
        {
            animator.SetBool(ShowReminderAnimHash, false);
        }
    }

    private void ShowAndHideReminder()
    {
        if (animator != null)
        {
            hide = true;
            animator.SetBool(ShowReminderAnimHash, true);
        }
    }

    private void OnAnimationFinished()
    {
        if (hide && animator != null)
        {
            animator.SetBool(ShowReminderAnimHash, false);
        }
    }
}
