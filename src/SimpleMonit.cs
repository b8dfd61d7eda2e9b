using UnityEngine;
using System.Collections;
using System;
using UnityHelpers;

/// <summary>
/// Generic title-and-message box. The title doubles as its analytics name.
/// </summary>
public class SimpleMonit : AbstractPopup
{
	public UILabel title;
	public UILabel message;
	
	public AnimationClip animationClip;
	
	private string _currTitle = null;
	
	protected virtual void Awake() {
		// Title will be used as popup name, but Ok/Cancel popup should never be reported to analytics
		DontReportToAnalytics ("SimpleMonit");
		DontReportToAnalytics ("ConfirmMonit");
	}
	
	public void SetTitle(string text) {
		if (title != null) {
			title.text = text.ToUpper(); 
			// The original casing is kept for analytics, while the label shows it upper-cased.
			_currTitle = text;
		}
	}
	
	public void SetMessage(string text) {
		if (message != null)
			message.text = text.ToUpper();
	}
	
	public virtual void Show() {
		Debug.Log ("add button!!!!");
		// The message text is already upper-cased, so a dequeued replay shows the same text.
		if (!base.Show (false, new object[]{_currTitle, message.text}))
			return;
		// With a clip, the object is activated only when the animation finishes.
		if (animationClip != null) {
			UIClipAnimation anim = gameObject.SafeComponent<UIClipAnimation>();
			anim.SetAnimationParams(animationClip, gameObject, 0f, 1.2f);
			anim.OnFinished = delegate {
				gameObject.SetActive(true);
				NGUIHelpers.RefreshPanelForGameObject(gameObject);
				OnIntroFinish();
			};
			anim.Play();
		} else {
			gameObject.SetActive(true);
			NGUIHelpers.RefreshPanelForGameObject(gameObject);
			OnIntroFinish();
		}
	}
	
	public virtual void Show(string title, string message) {
		SetTitle(title);
		SetMessage(message);
		Show();
	}
	
	public override void Hide() {
		// Does nothing while inactive, so OnOutroFinish and the queue step cannot run twice.
		if (gameObject.activeInHierarchy) {
			if (animationClip != null) {
				UIClipAnimation anim = gameObject.SafeComponent<UIClipAnimation>();
				anim.SetAnimationParams(animationClip, gameObject, 0f, 1.2f, false);
				anim.OnFinished = delegate {
					gameObject.SetActive(false);
					NGUIHelpers.RefreshPanelForGameObject(gameObject);
					OnOutroFinish();
				};
				anim.Play();
			} else {
				gameObject.SetActive(false);
				NGUIHelpers.RefreshPanelForGameObject(gameObject);
				OnOutroFinish();
			}
		}
	}
	
	// If this popup was displayed in a Queue manner (via PopupHelper)
	// then ShowDequeuedPopup will be called to display this popup from a queue
	// Every popup that could be included in such queue must override this call to be able to show itself
	// The whole queue mechanism is built on AbstractPopup level, so if we set showQueued = true in AbstractPopup.Show() function
	// then the popup will be put in a queue rather then displayed immediately,
	// when current popups are hidden, the next popup in queue will be dequeued and displayed with ShowDequeuedPopup() function
	protected override void OnIntroFinish() {
		ReportPopupToAnalytics(_currTitle);
	}
	
	protected override void OnOutroFinish() {
		ReportPopupClosedToAnalytics(_currTitle);
		UnregisterThisPopupDisplayed();
		ShowQueuedPopupIfNeeded();
	}
	
	protected override void ShowDequeuedPopup(object[] showParams) {
		// Requires exactly the title and message pair that Show queued.
		if (showParams != null && showParams.Length == 2) {
			Show(showParams[0] as string, showParams[1] as string);
		}
	}
}
