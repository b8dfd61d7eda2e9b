/*
 * Wraps an advert in a popup so that it can take part in the shared popup queue. Show checks that
 * the requested ad type is ready and asks the base class to show it, passing the arguments along
 * so a queued call can be replayed through ShowDequeuedPopup. ShowAdvert plays a rewarded or
 * interstitial ad, hands the outcome to the caller's handlers and then hides the popup. The
 * _isHidden flag keeps Hide from finishing twice.
 */
using System;
using UnityEngine;
using UnityHelpers;

public class AdvertPopup : AbstractSingletonPopup<AdvertPopup>
{
	/// <summary>
	/// Starts as true and is cleared in Show, so a Hide call before any Show does nothing.
	/// </summary>
	private bool _isHidden = true;

	public override void Init()
	{
		gameObject.SetActive(false);
		foreach (Transform child in gameObject.transform)
		{
			child.gameObject.SetActive(true);
		}
	}

	public void Show(Adverts.Type adType, string decisionPoint = "", Action<bool> resultHandler = null, System.Action failHandler = null, bool enqueue = true)
	{
		if (!IsAdvertAvailable(adType))
		{
			return;
		}

		// When the base Show returns false, nothing more happens here. The four arguments are
		// packed in the order that ShowDequeuedPopup unpacks them.
		if (!Show(enqueue, new object[] {adType, decisionPoint, resultHandler, failHandler}))
		{
			return;
		}

		gameObject.SetActive(true);
		_isHidden = false;

		ShowAdvert(adType, resultHandler, failHandler, decisionPoint);

		OnIntroFinish();
	}

	/// <summary>
	/// Checks availability again because a queued call can run later; when the ad is no longer
	/// available, the popup hides at once. An interstitial always reports true to resultHandler,
	/// and every path ends in Hide.
	/// </summary>
	private void ShowAdvert(Adverts.Type adType, Action<bool> resultHandler, System.Action failHandler, string decisionPoint = "")
	{
		if (!IsAdvertAvailable(adType))
		{
			Hide();
			return;
		}

		switch (adType)
		{
			case Adverts.Type.rewarded:
				
				Adverts.instance.ShowRewarded((bool rewardGained) =>
				{
					if (resultHandler != null)
					{
						resultHandler.Invoke(rewardGained);
					}
					Hide();
				}, () =>
				{
					if (failHandler != null)
					{
						failHandler.Invoke();
					}
					Hide();
				}, decisionPoint);
				break;
			
			case Adverts.Type.interstitial:

				Adverts.instance.ShowInterstitial(() =>{
					if (resultHandler != null)
					{
						resultHandler.Invoke(true);
					}
					Hide();
				}, () =>{
					if (failHandler != null)
					{
						failHandler.Invoke();
					}
					Hide();
				}, decisionPoint);

				
				break;
		}
	}
	
	/// <summary>
	/// Guarded by _isHidden, so repeated calls from both ad callbacks or from ShowAdvert run
	/// OnOutroFinish only once per Show.
	/// </summary>
	public override void Hide()
	{
		if (_isHidden)
		{
			return;
		}

		if (gameObject == null)
		{
			return;
		}

		gameObject.SetActive(false);
		_isHidden = true;

		OnOutroFinish();
	}
	
	/// <summary>
	/// Returns false when there is no Adverts instance or when the ad type is not rewarded or
	/// interstitial.
	/// </summary>
	private bool IsAdvertAvailable(Adverts.Type adType)
	{
		if (Adverts.instance == null)
		{
			return false;
		}
		
		switch (adType)
		{
			case Adverts.Type.rewarded:
				if (Adverts.instance.IsRewardedAvailable())
				{
					return true;
				}
				return false;
				
			case Adverts.Type.interstitial:
				if (Adverts.instance.IsInterstitialAvailable())
				{
					return true;
				}
					
				return false;
				
			default:
				return false;
		}
	}

	/// <summary>
	/// Only an array of exactly four entries is replayed; anything else is ignored. The replayed
	/// Show uses the default enqueue value of true.
	/// </summary>
	protected override void ShowDequeuedPopup(object[] showParams)
	{
		if (showParams != null && showParams.Length == 4)
		{
			Show((Adverts.Type)showParams[0], (string) showParams[1], (Action<bool>) showParams[2], (System.Action) showParams[3]);
		}
	}
}
