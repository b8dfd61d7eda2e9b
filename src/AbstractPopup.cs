using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the popups. Show(showQueued, params) registers the popup as displayed; with showQueued
/// set and another popup displayed, the call is queued instead and Show returns false. When the
/// last displayed popup has closed (OnOutroFinish), the oldest queued call is replayed through
/// ShowDequeuedPopup with the same parameters.
/// </summary>
public abstract class AbstractPopup : MonoBehaviour
{
	private class QueuedShow
	{
		public AbstractPopup popup;
		public object[] showParams;
	}

	private static List<AbstractPopup> displayedPopups = new List<AbstractPopup>();
	private static Queue<QueuedShow> queuedPopups = new Queue<QueuedShow>();
	private static HashSet<string> notReportedNames = new HashSet<string>();

	protected bool Show(bool showQueued = false, params object[] showParams)
	{
		// Popups destroyed with their scene no longer count as displayed.
		displayedPopups.RemoveAll(p => p == null);

		if (showQueued && displayedPopups.Count > 0)
		{
			QueuedShow queued = new QueuedShow();
			queued.popup = this;
			queued.showParams = showParams;
			queuedPopups.Enqueue(queued);
			return false;
		}

		if (!displayedPopups.Contains(this))
		{
			displayedPopups.Add(this);
		}
		return true;
	}

	public virtual void Hide()
	{
		gameObject.SetActive(false);
		OnOutroFinish();
	}

	protected virtual void OnIntroFinish()
	{
		ReportPopupToAnalytics(GetType().Name);
	}

	protected virtual void OnOutroFinish()
	{
		ReportPopupClosedToAnalytics(GetType().Name);
		UnregisterThisPopupDisplayed();
		ShowQueuedPopupIfNeeded();
	}

	/// <summary>
	/// Every popup that can be queued overrides this to call its own Show with the queued
	/// parameters.
	/// </summary>
	protected virtual void ShowDequeuedPopup(object[] showParams)
	{
	}

	protected void UnregisterThisPopupDisplayed()
	{
		displayedPopups.Remove(this);
	}

	/// <summary>
	/// Replays queued calls, oldest first, while no popup is displayed; a replay that does not
	/// show anything lets the next one try.
	/// </summary>
	protected void ShowQueuedPopupIfNeeded()
	{
		displayedPopups.RemoveAll(p => p == null);

		while (displayedPopups.Count == 0 && queuedPopups.Count > 0)
		{
			QueuedShow queued = queuedPopups.Dequeue();
			if (queued.popup != null)
			{
				queued.popup.ShowDequeuedPopup(queued.showParams);
			}
		}
	}

	/// <summary>
	/// Names (popup names or popup class names) that are never reported to analytics.
	/// </summary>
	protected void DontReportToAnalytics(string popupName)
	{
		notReportedNames.Add(popupName);
	}

	protected void ReportPopupToAnalytics(string popupName)
	{
		if (IsReported(popupName))
		{
			Evt<string>.Dispatch("GameAnalytics.NewPopup", popupName);
		}
	}

	protected void ReportPopupClosedToAnalytics(string popupName)
	{
		if (IsReported(popupName))
		{
			Evt<string>.Dispatch("GameAnalytics.PopupClosed", popupName);
		}
	}

	private bool IsReported(string popupName)
	{
		return !notReportedNames.Contains(popupName) && !notReportedNames.Contains(GetType().Name);
	}
}
