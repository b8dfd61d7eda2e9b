/*
 * Drives an Animator bool that shows or hides an energy reminder in response to named events, and
 * only shows it while the UI map's current node is "harbor". Start caches the Animator and the
 * parameter hash and subscribes four handlers, and OnDestroy removes them. A flag records whether
 * a show should end by itself once OnAnimationFinished runs.
 */
using UnityEngine;

public class EnergyReminder : MonoBehaviour {
	Animator animator;
	int ShowReminderAnimHash;
	bool hide;
	/// <summary>
	/// Null until the first UIMapShowNode event arrives, so CanBeShown is false and show requests
	/// are ignored before then.
	/// </summary>
	string currentUiNode;

	// Use this for initialization
	void Start () {
		animator = GetComponent<Animator>();
		ShowReminderAnimHash = Animator.StringToHash("ShowReminder");
		hide = false;

		EvtBase<EvtDelegate>.Register("ShowEnergyReminder", new EvtDelegate(ShowReminder));
		EvtBase<EvtDelegate>.Register("HideEnergyReminder", new EvtDelegate(HideReminder));
		EvtBase<EvtDelegate>.Register("ShowAndHideEnergyReminder", new EvtDelegate(ShowAndHideReminder));
		EvtBase<EvtDelegate<string>>.Register("UIMapShowNode", OnUIMapShowNodeEvent);
	}

	void OnDestroy() {
		EvtBase<EvtDelegate>.Unregister("ShowEnergyReminder", new EvtDelegate(ShowReminder));
		EvtBase<EvtDelegate>.Unregister("HideEnergyReminder", new EvtDelegate(HideReminder));
		EvtBase<EvtDelegate>.Unregister("ShowAndHideEnergyReminder", new EvtDelegate(ShowAndHideReminder));
		EvtBase<EvtDelegate<string>>.Unregister("UIMapShowNode", OnUIMapShowNodeEvent);
	}

	bool CanBeShown {
		get {
			return currentUiNode == "harbor";
		}
	}

	void OnUIMapShowNodeEvent(string node) {
		currentUiNode = node;
		if(!CanBeShown) {
			HideReminder();
		}
	}

	void ShowReminder() {
		if(CanBeShown && animator != null) {
			hide = false;
			animator.SetBool(ShowReminderAnimHash, true);
		}
	}

	void HideReminder() {
		if(animator != null) {
			animator.SetBool(ShowReminderAnimHash, false);
		}
	}

	void ShowAndHideReminder() {
		if(CanBeShown && animator != null) {
			hide = true;
			animator.SetBool(ShowReminderAnimHash, true);
		}
	}

	void OnAnimationFinished() {
		// Clears the bool only after ShowAndHideReminder; after a plain ShowReminder, hide is
		// false and the reminder stays until HideReminder.
		if(hide && animator != null) {
			animator.SetBool(ShowReminderAnimHash, false);
		}
	}
}
