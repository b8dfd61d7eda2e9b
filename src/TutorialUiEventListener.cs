/*
 * Drives a tutorial UI Animator from global Evt events, and each instance listens to the one group
 * of events picked in the inspector. Start caches the Animator parameter hashes, gets the Animator
 * on the same GameObject and registers that group's handlers. OnDestroy unregisters the same
 * pairs, so the two switches must stay in step. Handlers set triggers or bools. Tap-to-shoot keeps
 * a shown flag so repeated show or hide events don't fire twice. The aiming tutorial plays only on
 * the instance whose enum value matches the player's current control type.
 */
using UnityEngine;
using UnityHelpers;

public class TutorialUiEventListener : MonoBehaviour
{
    /// <summary>
    /// Picks the event group that Start registers. Both aiming values share one registration, and
    /// the aiming handlers read the value again to decide which animation this instance plays.
    /// </summary>
    public enum EventsToRegister
    {
        firstMissionTapToShoot,
        firstMissionChooseControls,
        firstMissionAimingTutorialSwipe,
        firstMissionAimingTutorialGyro,
        SecondMission,
        ThirdMission,
    }

    /// <summary>
    /// Evt event names used as keys in both the Register and Unregister calls, so a renamed
    /// constant changes both sides together.
    /// </summary>
    public const string showTapToShootEvent = "TutorialShowTapToShootEvent";
    public const string showTapToShootNoFadeEvent = "TutorialShowTapToShootNoFadeEvent";
    public const string hideTapToShootEvent = "TutorialHideTapToShootEvent";

    public const string showChooseControlsEvent = "ShowChooseControlsEvent";

    public const string showAimingTutorialEvent = "TutorialShowAimingTutorialEvent";
    public const string hideAimingTutorialEvent = "TutorialHideAimingTutorialEvent";

    public const string showZoomEvent = "TutorialShowZoomEvent";
    public const string hideZoomEvent = "TutorialHideZoomEvent";

    public const string showBoostEvent = "TutorialShowBoostEvent";
    public const string hideBoostEvent = "TutorialHideBoostEvent";


    /// <summary>
    /// Set per instance in the inspector and read in Start, OnDestroy and the aiming handlers.
    /// </summary>
    public EventsToRegister eventsToRegister;

    Animator animator;

    /// <summary>
    /// Animator parameter hashes, filled in Start before any handler is registered.
    /// </summary>
    int showTapToShootHash;
    int showTapToShootNoFadeHash;
    int hideTapToShootHash;

    int showChooseControlsHash;
    int hideChooseControlsHash;

    int showAimingTutorialSwipeHash;
    int hideAimingTutorialSwipeHash;
    int showAimingTutorialGyroHash;
    int hideAimingTutorialGyroHash;

    int showZoomHash;
    int hideZoomHash;

    int showBoostHash;
    int hideBoostHash;

    /// <summary>
    /// True while tap-to-shoot counts as shown. Both show variants and the hide handler check it
    /// before touching the Animator.
    /// </summary>
    bool showingTopToShoot;

	void Start () 
    {
        // Hashing once here avoids string lookups on every SetTrigger or SetBool call. The names
        // must match the Animator controller's parameters.
        showTapToShootHash = Animator.StringToHash("ShowTapToShoot");
        showTapToShootNoFadeHash = Animator.StringToHash("ShowTapToShootNoFade");
        hideTapToShootHash = Animator.StringToHash("HideTapToShoot");

        showChooseControlsHash = Animator.StringToHash("ShowChooseControls");
        hideChooseControlsHash = Animator.StringToHash("HideChooseControls");

        showAimingTutorialSwipeHash = Animator.StringToHash("ShowAimingTutorialSwipe");
        showAimingTutorialGyroHash = Animator.StringToHash("ShowAimingTutorialGyro");

        showZoomHash = Animator.StringToHash("ShowZoom");
        hideZoomHash = Animator.StringToHash("HideZoom");

        showBoostHash = Animator.StringToHash("ShowBoost");
        hideBoostHash = Animator.StringToHash("HideBoost");

        showingTopToShoot = false;

        // The Animator must sit on this same GameObject, because the handlers use it without null
        // checks.
        animator = GetComponent<Animator>();

        // Registration comes after the hashes and the Animator are set, so a handler that runs
        // right away finds them ready.
        switch (eventsToRegister)
        {
            case EventsToRegister.firstMissionTapToShoot:
                Evt.Register(showTapToShootEvent, OnShowTapToShootEvent);
                Evt.Register(showTapToShootNoFadeEvent, OnShowTapToShootNoFadeEvent);
                Evt.Register(hideTapToShootEvent, OnHideTapToShootEvent);
                break;
            case EventsToRegister.firstMissionChooseControls:
                Evt.Register(showChooseControlsEvent, OnShowChooseControlsEvent);
                // Choosing either control scheme hides the choose-controls panel, so both events
                // share one handler.
                Evt.Register("TutorialSwipeSelected", OnHideChooseControlsEvent);
                Evt.Register("TutorialGyroSelected", OnHideChooseControlsEvent);
                break;
            case EventsToRegister.firstMissionAimingTutorialSwipe:
            case EventsToRegister.firstMissionAimingTutorialGyro:
                Evt.Register(showAimingTutorialEvent, OnShowAimingTutorialEvent);
                Evt.Register(hideAimingTutorialEvent, OnHideAimingTutorialEvent);
                break;
            case EventsToRegister.SecondMission:
                Evt.Register(showZoomEvent, OnShowZoomEvent);
                Evt.Register(hideZoomEvent, OnHideZoomEvent);
                break;
            case EventsToRegister.ThirdMission:
                Evt.Register(showBoostEvent, OnShowBoostEvent);
                Evt.Register(hideBoostEvent, OnHideBoostEvent);
                break;
            default: break;
        }
	}

    /// <summary>
    /// Mirrors the switch in Start so that Evt keeps no handler of a destroyed object. Any event
    /// added in Start needs a matching Unregister here.
    /// </summary>
    void OnDestroy()
    {
        switch (eventsToRegister)
        {
            case EventsToRegister.firstMissionTapToShoot:
                Evt.Unregister(showTapToShootEvent, OnShowTapToShootEvent);
                Evt.Unregister(showTapToShootNoFadeEvent, OnShowTapToShootNoFadeEvent);
                Evt.Unregister(hideTapToShootEvent, OnHideTapToShootEvent);
                break;
            case EventsToRegister.firstMissionChooseControls:
                Evt.Unregister(showChooseControlsEvent, OnShowChooseControlsEvent);
                Evt.Unregister("TutorialSwipeSelected", OnHideChooseControlsEvent);
                Evt.Unregister("TutorialGyroSelected", OnHideChooseControlsEvent);
                break;
            case EventsToRegister.firstMissionAimingTutorialSwipe:
            case EventsToRegister.firstMissionAimingTutorialGyro:
                Evt.Unregister(showAimingTutorialEvent, OnShowAimingTutorialEvent);
                Evt.Unregister(hideAimingTutorialEvent, OnHideAimingTutorialEvent);
                break;
            case EventsToRegister.SecondMission:
                Evt.Unregister(showZoomEvent, OnShowZoomEvent);
                Evt.Unregister(hideZoomEvent, OnHideZoomEvent);
                break;
            case EventsToRegister.ThirdMission:
                Evt.Unregister(showBoostEvent, OnShowBoostEvent);
                Evt.Unregister(hideBoostEvent, OnHideBoostEvent);
                break;
            default: break;
        }
    }
    
    /// <summary>
    /// Clears the flag without touching the Animator, so the next show event can play again.
    /// </summary>
    void OnTapToShootAnimationFinished()
    {
        showingTopToShoot = false;
    }

    void OnShowTapToShootEvent()
    {
        // For example, two show events in a row fire the trigger once. A hide between them resets
        // the flag and lets the second show play.
        if (!showingTopToShoot)
        {
            animator.SetTrigger(showTapToShootHash);
            showingTopToShoot = true;
        }
    }

    /// <summary>
    /// Shares the flag with the fading variant, so only one of the two show triggers can be pending
    /// at a time.
    /// </summary>
    void OnShowTapToShootNoFadeEvent()
    {
        if (!showingTopToShoot)
        {
            animator.SetTrigger(showTapToShootNoFadeHash);
            showingTopToShoot = true;
        }
    }

    void OnHideTapToShootEvent()
    {
        // Hide fires only while something is shown, so a stray hide event queues no trigger.
        if (showingTopToShoot)
        {
            animator.SetTrigger(hideTapToShootHash);
            showingTopToShoot = false;
        }
    }

    void OnShowChooseControlsEvent()
    {
        animator.SetTrigger(showChooseControlsHash);
    }

    void OnHideChooseControlsEvent()
    {
        animator.SetTrigger(hideChooseControlsHash);
    }

    /// <summary>
    /// Every aiming instance gets this event. Each plays only when its enum value matches the
    /// current control type, so at most one of them animates.
    /// </summary>
    void OnShowAimingTutorialEvent()
    {
        if (UserPreferences.currentControlsType == ControlsType.SWIPE
        && eventsToRegister == EventsToRegister.firstMissionAimingTutorialSwipe)
        {
            animator.SetBool(showAimingTutorialSwipeHash, true);
            // Delayed.Call clears the bool after 5, so the swipe hint ends on its own even if no
            // hide event arrives.
            Delayed.Call(5, () => { animator.SetBool(showAimingTutorialSwipeHash, false); }, gameObject);
        }
        else if (UserPreferences.currentControlsType == ControlsType.GYRO
            && eventsToRegister == EventsToRegister.firstMissionAimingTutorialGyro)
        {
            animator.SetBool(showAimingTutorialGyroHash, true);
            // The gyro hint clears itself after 4 in the same way.
            Delayed.Call(4, () => { animator.SetBool(showAimingTutorialGyroHash, false); }, gameObject);

        }
    }

    void OnHideAimingTutorialEvent()
    {
        // Uses the same matching as the show handler, so a hide clears only the bool that this
        // instance set.
        if (UserPreferences.currentControlsType == ControlsType.SWIPE
        && eventsToRegister == EventsToRegister.firstMissionAimingTutorialSwipe)
        {
            animator.SetBool(showAimingTutorialSwipeHash, false);
        }
        else if (UserPreferences.currentControlsType == ControlsType.GYRO
            && eventsToRegister == EventsToRegister.firstMissionAimingTutorialGyro)
        {
            animator.SetBool(showAimingTutorialGyroHash, false);
        }
    }

    /// <summary>
    /// The zoom and boost panels use plain triggers with no shown-state tracking, so repeated
    /// events fire repeatedly.
    /// </summary>
    void OnShowZoomEvent()
    {
		animator.SetTrigger(showZoomHash);
    }

    void OnHideZoomEvent()
    {
		animator.SetTrigger(hideZoomHash);
    }

    void OnShowBoostEvent()
    {
		animator.SetTrigger(showBoostHash);
    }

    void OnHideBoostEvent()
    {
		animator.SetTrigger(hideBoostHash);
    }
}
