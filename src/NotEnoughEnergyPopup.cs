using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using EvtType = System.String;
using UnityHelpers; 
using System;

/// <summary>
/// Offers to refill energy for currency or, when ads are enabled, through a rewarded video capped
/// per day period.
/// </summary>
public class NotEnoughEnergyPopup : AbstractPopup {
	public GameObject RefillObj, AdObj;
	
	public GameObject refillForEaglesButton;

    public GameObject watchAdButton;
	public UIButtonDelegate backButton;
	public GameObject notEnoughTitle;
	public GameObject buyEnergyTitle;
	public UILabel timerAndDescription;
	public UILabel requiredEagles;
	
	public ConfirmMonit infoPopup;
	
	public AnimationClip animationClip;
	protected UIPanel panel;
	
	protected EvtDelegate _onSuccess = null;
	
	protected static NotEnoughEnergyPopup instance = null;
	/// <summary>
	/// Falls back to a lookup by exact object name. GameObject.Find sees only active objects, so
	/// this returns null if Awake has not run and the object is inactive.
	/// </summary>
	public static NotEnoughEnergyPopup Instance {
		get {
			if (instance != null)
				return instance;
			
			var go = GameObject.Find ("Popup - Not enough energy");
			if (go != null) {
				instance = go.GetComponent<NotEnoughEnergyPopup> ();
				return instance;
			}
			DDebug.LogError ("No NotEnoughEnergyPopup instance available");
			return null;	
		}
	}
	
	void Update()
	{
		// Example: 125 seconds shows as "2:05", 45 seconds as "45". Minutes are never padded.
		var min = DailyChallengeController.GetTimeUntilNextEnergy () / 60;
		var sec = DailyChallengeController.GetTimeUntilNextEnergy () % 60;
		string str = string.Empty;
		if(min > 0)
		{
			str += min;
			str += ":";
			if(sec < 10)
			{
				str += "0";
			}
		}
		
		str += sec;
		timerAndDescription.text = string.Format(Localization.Get("energyPopupDescription"), str);
	}
	
	protected virtual void Awake() {
		// Registers itself and hides the root, while the children stay active so they can still be
		// shown later.
		instance = this;
		gameObject.SetActive(false);
		
		// Need to activate all the inner objects to make MonoSingletons with dependencies work
		// since they work in Awake() which not executes on disabled GameObjects
		foreach (Transform child in gameObject.transform)
			child.gameObject.SetActive(true);
		
		panel = GetComponent<UIPanel>();
		requiredEagles.text = DailyChallengeController.refillPrice.ToString ();
	}
	
	public virtual void ShowBuyPopup() {
		if (!base.Show(false)) 
			return;
		notEnoughTitle.SetActive(false);
		buyEnergyTitle.SetActive(true);
		
		ShowCommon();
	}
	
	/// <summary>
	/// The energy value is kept only as the queue parameter, so a dequeued show comes back through
	/// this overload.
	/// </summary>
	public virtual bool Show(int energy = 1) {
		if (!base.Show(false, energy)) 
			return false;
		notEnoughTitle.SetActive(true);
		buyEnergyTitle.SetActive(false);
		
		ShowCommon();
		return true;
	}
	
	protected virtual void ShowCommon() {
		gameObject.SetActive(true);
		RefillObj.SetActive (true);
		AdObj.SetActive (AndroidInfo.showAdFlag);
		
		// With an ad, the two options sit side by side at ±135. Without one, refill is centred and
		// AdObj stays hidden.
		if (AndroidInfo.showAdFlag) {//VideoAd
			RefillObj.transform.localPosition = new Vector3 (-135, 0, 0);
			AdObj.transform.localPosition = new Vector3 (135, 0, 0);
		} else {//noVideoAd
			RefillObj.transform.localPosition = new Vector3 (0, 0, 0);
		}
		
		backButton.gameObject.SetActive(true);
		backButton.onClickHandler = delegate {
			Hide();
		};
		
		// A subclass returning false cancels the show after the root was already activated, so the
		// root is switched off again.
		if (!UpdateView()) {
			gameObject.SetActive(false);
			return;
		}
		
		if (animationClip) {
			UIClipAnimation anim = gameObject.SafeComponent<UIClipAnimation>();
			anim.OnFinished = delegate {
				panel.alpha = 1;
				OnIntroFinish();
			};
			anim.SetAnimationParams(animationClip, null, 0f, 1.1f);
			anim.Play();
		} else OnIntroFinish();
		panel.alpha = 1;

		// in case something happened, while popup is on screen, make it hide
		Evt.Register ("EnergyRefilled", Hide);
		
		// Note that some tutorials were set on hold while this popup was ON
		// On hide we MUST make tabItem count check with Hide() 
		Evt.Dispatch ("NotEnoughEnergyPopupShow");
	}
	
	public virtual void Hide() {
		if (animationClip) {
			UIClipAnimation anim = gameObject.SafeComponent<UIClipAnimation>();
			anim.OnFinished = delegate {
				panel.alpha = 0;
				OnOutroFinish();
			};
			anim.SetAnimationParams(animationClip, null, 0f, 1.1f, false);
			anim.Play();
			// Unregistered in both branches so an "EnergyRefilled" event after closing does not
			// call Hide again.
			Evt.Unregister ("EnergyRefilled", Hide);
		}else {
			Evt.Unregister ("EnergyRefilled", Hide);
			DDebug.LogError ("Animation clip is null, add animation clip in the inspector in " + gameObject.name);
			OnOutroFinish();
		}
	}
	
	protected virtual bool UpdateView() {
		refillForEaglesButton.SafeComponent<UIButtonDelegate>().onClickHandler = OnRefillButtonClicked;
		watchAdButton.SafeComponent<UIButtonDelegate>().onClickHandler = OnWatchAdButtonClocked;
		return true;
	}
	
	protected virtual void OnRefillButtonClicked() {
		DailyChallengeController.BuyEnergy();

		Hide();
	}

	protected virtual void OnWatchAdButtonClocked() {

		// Without server sync the ad cap cannot be checked, so the no-internet message is shown
		// instead.
		if (!DailyChallengeController.isSync) {

			OnNoInternet("");
			Hide();
			return;
		}
		
		if (canWatchAd) {
			PurchaseAndroid.getInstance ().watchAd ("3", OnRewardGranted, OnFailToReward);
			Hide();
		} else {
			OnWatchAdNoCount ("");
			Hide();
		}
	}
	
	
	static int watchAdInterval = 0;
	/// <summary>
	/// Daily cap by server hour: 5–7 allows 4, 8–10 allows 8, any other hour allows 10. An unsynced
	/// state allows 0.
	/// </summary>
	int watchAdCountEnable { get {
				if(!DailyChallengeController.isSync) {
					return 0;
				}

				var t = GetTimeStamp.UnixTimeStampToDateTime (DailyChallengeController.serverTime);
				
				if(t.Hour >= 5 && t.Hour < 8)
				{
					return 4;
				}
				else if(t.Hour >= 8 && t.Hour < 11)
				{
					return 8;
				}
				else
				{
					return 10;
				}
			} }
	
	bool canWatchAd { get {
				// Called before the stored count is read so any update it makes is taken into
				// account.
				DailyChallengeController.UpdateTimeWatchAdRefillEnergy();
				
				int count = ObscuredPrefs.GetInt("watch_ad_refill_energy_count", 0);
				
				// Allowed while the stored count is strictly below the cap. Example: a cap of 4
				// allows counts 0 to 3.
				return watchAdCountEnable > count;
			} }
	
	private void OnRewardGranted(string param)
	{
		DailyChallengeController.AddFreeEnergy();
		
		//감사 메시지 뛰우기
		infoPopup.Show(Localization.Get ("VideoAdPopupHeader"),
					   Localization.Get ("VideoAdPopupRewardEnergy"));
		
		// The count rises only when the reward is granted, not when the ad starts or fails.
		int count = ObscuredPrefs.GetInt("watch_ad_refill_energy_count", 0);
		count ++;
		ObscuredPrefs.SetInt("watch_ad_refill_energy_count", count);
		
		// The time stamp uses server time when synced and local time otherwise.
		if(DailyChallengeController.isSync) {
			ObscuredPrefs.SetLong("watch_ad_refill_energy_time", DailyChallengeController.serverTime);
		} else {
			ObscuredPrefs.SetLong("watch_ad_refill_energy_time", DailyChallengeController.localTime);
		}
		
		ObscuredPrefs.Save();
	}
	
	private void OnRewardedAddsNotAvailable(string param)
	{
		infoPopup.Show(Localization.Get ("VideoEnergyAdPopupHeader"),
					   Localization.Get ("VideoAdPopupNoAd"));
	}
	
	private void OnFailToReward(string param)
	{
		infoPopup.Show(Localization.Get ("VideoEnergyAdPopupHeader"),
					   Localization.Get ("VideoEnergyAdPopupNoReward"));
	}
	
	private void OnWatchAdNoCount(string param)
	{
		infoPopup.Show(Localization.Get ("VideoEnergyAdPopupHeader"),
					   Localization.Get ("VideoAdPopupNoRewardCount"));
	}
	
	private void OnNoInternet(string param)
	{
		infoPopup.Show(Localization.Get ("popupNoInternetHeader"),
					   Localization.Get ("popupNoInternetDsc"));
	}
	
	protected virtual void Clean() {
		_onSuccess = null;
	}
	
	// If this popup was displayed in a Queue manner (via PopupHelper)
	// then ShowDequeuedPopup will be called to display this popup from a queue
	// Every popup that could be included in such queue must override this call to be able to show itself
	// The whole queue mechanism is built on AbstractPopup level, so if we set showQueued = true in AbstractPopup.Show() function
	// then the popup will be put in a queue rather then displayed immediately,
	// when current popups are hidden, the next popup in queue will be dequeued and displayed with ShowDequeuedPopup() function
	protected override void OnIntroFinish() {
		ReportPopupToAnalytics("NotEnoughEnergyPopup");
	}
	
	protected override void OnOutroFinish() {
		ReportPopupClosedToAnalytics("NotEnoughEnergyPopup");
		UnregisterThisPopupDisplayed();
		ShowQueuedPopupIfNeeded();
	}
	
	/// <summary>
	/// No parameters means the buy variant; one parameter means the not-enough variant with that
	/// energy value.
	/// </summary>
	protected override void ShowDequeuedPopup(object[] showParams) {
		if (showParams == null || showParams.Length == 0) {
			ShowBuyPopup();
		} else if (showParams.Length == 1) {
			Show((int)showParams[0]);
		}
	}
}
