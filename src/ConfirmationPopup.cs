/*
 * Shows a purchase or upgrade confirmation with a price, currency icon and texts, then hides it
 * with an outro animation. The GearItem overloads build description strings and forward to the
 * core Show, which defers to the base Show, activates the children, fills the labels and plays the
 * intro clip. The cancel button works at once, but confirm does nothing until the intro finishes.
 * Both buttons blink, then run their callback and call Hide, which can first stop a pending
 * auto-close coroutine.
 */
using Galnovia.AnimEngine;
using UnityEngine;
using UnityHelpers;
using System.Collections;

public class ConfirmationPopup : AbstractPopup
{
	public GameObject confirmButton;
	public GameObject cancelButton;

	public AnimationClip animationClip;
	
	public UIText description;
	public UIText price;
	public UIText additionalInfo;
	public GameObject softCurrency;
	public GameObject hardCurrency;
	
	public AdjustBoundsToContent contentBoundingWidget;
	
	/// <summary>
	/// Cached in Awake, or found lazily by the GameObject name "ConfirmationPopup". The getter
	/// returns null when no such object exists.
	/// </summary>
	private static ConfirmationPopup instance = null;
	public static ConfirmationPopup Instance
	{
		get {
			if(instance != null)
				return instance;
			
			GameObject popupGO = GameObject.Find("ConfirmationPopup");
			if(popupGO != null)
			{
				instance = popupGO.GetComponent<ConfirmationPopup>();
				return instance;
			}
			
			return null;
		}
	}

	private bool visible;
	private bool closeAutomatically;
	/// <summary>
	/// Kept so that Hide can stop the pending auto-close coroutine.
	/// </summary>
	private IEnumerator autoClosingDelayCoroutine;

	public BasicUIAnimManager animManager;
	
	void Awake()
	{
		instance = this;
	}

	private void RegisterAnimation(UIAnimation anim) {
		if(animManager!=null) animManager.AddAnimation(anim);
	}
	
	public void Show(GearItem item, EvtDelegate onSuccess, EvtDelegate onReject = null)
	{
		// Weapons get a localized prefix before the gear name, while other gear shows only its
		// name. Neither has additional info.
		if(item as WeaponItem != null)
			Show(item.price, item.currencyTypeIsSoft, Localization.Get("confirmationDscNewWeapon") + " " + item.gearName, string.Empty, onSuccess, onReject);
		else
			Show(item.price, item.currencyTypeIsSoft, item.gearName, string.Empty, onSuccess, onReject);
	}

	public void Show(GearItem item, GearItemUpgrade upgrade, int level, EvtDelegate onSuccess, EvtDelegate onReject = null)
	{
		bool isWeapon = item as WeaponItem != null;
		int upgradeDurationTime;
		if(isWeapon)
			upgradeDurationTime = DailyChallengeController.GetUpgradeDeliveryTimeForWeapon(level);
		else
			upgradeDurationTime = DailyChallengeController.GetUpgradeDeliveryTimeForPowerup(level);
		
		string upgradeDuration = string.Empty;
		if(upgradeDurationTime > 0)
		{
			// For example, 125 seconds gives "2m " and then "2m  5s" with two spaces. 60 gives "1m
			// ", and 45 gives " 45s" with a leading space.
			int minutes = upgradeDurationTime / 60;
			int seconds = upgradeDurationTime % 60;
			if(minutes > 0)
				upgradeDuration = minutes.ToString() + "m ";
			if(seconds > 0)
				upgradeDuration = upgradeDuration + " " + seconds.ToString() + "s";
		}
		// The delivery line is shown only when the delivery time is positive.
		Show(upgrade.price, upgrade.currencyTypeIsSoft, Localization.Get("confirmationDscUpgradeLevel") + " " + level, string.IsNullOrEmpty(upgradeDuration) ? string.Empty : Localization.Get("confirmationDscDelivery") + " " + upgradeDuration, onSuccess, onReject);
	}

	public void CloseAutomaticallyAfterDelay(float delay){
		// Auto-close is skipped entirely until the weapon-upgrade guide reports finished.
		if (!MenuGuideManager.instance.GuideFinish_WeapinUpgrade()) return;
		closeAutomatically = true;
		autoClosingDelayCoroutine = AutoClosingDelay(delay);
		StartCoroutine(autoClosingDelayCoroutine);	
	}

	private IEnumerator AutoClosingDelay(float delay){
		yield return new WaitForSeconds(delay);
		// The flag is checked again because Hide may have cleared it during the wait.
		if(closeAutomatically){
			closeAutomatically = false;
			Hide();			
		}
	}

	public void Show(int neededResources, bool currencyIsSoft, string description, string additionalInfo, EvtDelegate onSuccess, EvtDelegate onReject = null)
	{
		// If the base Show returns false, nothing here runs and the popup is left as it was.
		if(!base.Show(false, neededResources, currencyIsSoft, description, additionalInfo, onSuccess, onReject))
			return;
		
		foreach(Transform child in gameObject.transform)
			child.gameObject.SetActive(true);

		price.text = neededResources.ToString();
		this.description.text = description;
		this.additionalInfo.text = additionalInfo;
		softCurrency.SetActive(currencyIsSoft);
		hardCurrency.SetActive(!currencyIsSoft);
		gameObject.SetActive(true);
		
		if(contentBoundingWidget != null)
			contentBoundingWidget.Refresh();
	
		visible = true;
		UIClipAnimation clipAnim = gameObject.SafeComponent<UIClipAnimation>(); RegisterAnimation(clipAnim);

		// Cancel is active at once: it blinks, then calls onReject if given, and then calls Hide.
		cancelButton.SafeComponent<UIButtonDelegate>().onClickHandler = delegate()
		{
			UISpriteBlink blink = cancelButton.SafeComponent<UISpriteBlink>(); RegisterAnimation(blink);
			blink.OnFinished = delegate {
				if(onReject != null)
					onReject();
				Hide();
			};
			blink.SetAnimationParams(cancelButton, 0, 0, false);
			blink.Play();
		};

		// Replaces any handler left from a previous Show, so confirm clicks during the intro do
		// nothing.
		confirmButton.SafeComponent<UIButtonDelegate>().onClickHandler = delegate() {};

		clipAnim.OnFinished = delegate {
			confirmButton.SafeComponent<UIButtonDelegate>().onClickHandler = delegate()
			{
				UISpriteBlink blink = confirmButton.SafeComponent<UISpriteBlink>(); RegisterAnimation(blink);
				blink.OnFinished = delegate {
					// onSuccess is called without a null check, unlike onReject, so callers must
					// pass one.
					onSuccess();
					Hide();
				};
				blink.SetAnimationParams(confirmButton, 0, 0, false);
				blink.Play();
			};

			OnIntroFinish();
		};
		clipAnim.SetAnimationParams(animationClip, null, 0, 1.1f, true);
		clipAnim.Play();
		
		// Label visibility changes here, which is why the bounds are refreshed again below.
		if(string.IsNullOrEmpty(additionalInfo))
		{
			this.additionalInfo.gameObject.SetActive(false);
		}
		else
		{
			this.additionalInfo.gameObject.SetActive(true);
		}
		
		if(contentBoundingWidget != null)
			contentBoundingWidget.Refresh();
	}
	
	public override void Hide()
	{
		// Stops the pending auto-close first so that it cannot fire after this Hide.
		if(closeAutomatically){
			closeAutomatically = false;
			StopCoroutine(autoClosingDelayCoroutine);
		}

		if(visible)
		{
			closeAutomatically = false;
			visible = false;
			// Without an animation clip, the children are deactivated and OnOutroFinish is called
			// immediately.
			if(animationClip)
			{
				UIClipAnimation clipAnim = gameObject.SafeComponent<UIClipAnimation>(); RegisterAnimation(clipAnim);
				clipAnim.OnFinished = delegate {
					foreach(Transform child in gameObject.transform)
						child.gameObject.SetActive(false);
					
					OnOutroFinish();
				};
				clipAnim.SetAnimationParams(animationClip, null, 0, 1.1f, false);
				clipAnim.Play();
			}
			else
			{
				foreach(Transform child in gameObject.transform)
					child.gameObject.SetActive(false);
				
				OnOutroFinish();
			}
		}
	}

	protected override void ShowDequeuedPopup(object[] showParams)
	{
		// A requeued popup carries its six arguments in the core Show order. Any other count is
		// ignored, and mismatched types make the casts throw.
		if(showParams != null && showParams.Length == 6)
			Show((int)showParams[0], (bool)showParams[1], (string)showParams[2], (string)showParams[3], (EvtDelegate)showParams[4], (EvtDelegate)showParams[5]);
	}
}
