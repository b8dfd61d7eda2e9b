/*
 * Runs a singleton popup that offers a discounted in-app pack by comparing a base product with a
 * promo product that contains the same gears. Show checks the offer, plays the intro, and records
 * the promotion with PeriodicalPromotions and PromotionController. It then fills the labels and
 * image and wires the buy button. Pressing buy shows a progress message, registers the purchase
 * success and failure events, and starts the store purchase. On success the product goes to
 * PersistentDataAccessors.AbsorbBoughtProduct. Hide and both purchase outcomes unregister those
 * events, so no handler stays registered after the popup closes.
 */
using System;
using UnityEngine;
using Galnovia.AnimEngine;
using UnityHelpers;

public class PromotionPopup : AbstractSingletonPopup<PromotionPopup>
{
	public GameObject confirmButtonGO;
	public GameObject rejectButtonGO;
	public GameObject softCurrencyGO;
	public GameObject hardCurrencyGO;
	
	public UIText confirmButtonText;
    public UIText goldLabel;
    public UIText eaglesLabel;
    public UIText weaponLabel1;
    public UIText weaponLabel2;
    public UIText headerText;
	public UIText previousPriceText;
	public UIText currentPriceText;
	public UIText promoNameText;
	public UIText timerText;
    public UISprite itemImage;
    public PromoTimer promoTimer;
	public AnimationClip animationClip;
	
	public ConfirmRejectMonit confirmRejectMonit;
	public ConfirmMonit confirmMonit;
	public SimpleMonit simpleMonit;

	private int _promoPrice;
	private PMProductGear[] _promoGears;

	/// <summary>
	/// The product that the confirm button buys; Show sets it to the cheaper of the two products.
	/// </summary>
	private PMProductInfo _productToBuy;

	private static readonly Color HIGHLIGHT_COLOR = new Color32(243, 210, 32, 255);
    
    public override void Init()
	{
		base.Init();
		// When confirmRejectMonit is missing, no confirmation can be shown and the reject button
		// quits at once. Otherwise it quits only after the user confirms and the blink animation
		// finishes.
		rejectButtonGO.SafeComponent<UIButtonDelegate>().onClickHandler = ()=>{
			bool displayedConfirmation = DisplayConfirmationPopup(Localization.Get("confirmationConfirm"),
				Localization.Get("PromoGiveUp"),
				(go)=>{
					UISpriteBlink spriteBlink = rejectButtonGO.SafeComponent<UISpriteBlink>();
					spriteBlink.OnFinished = ()=>OnPromoPromoQuit();
					spriteBlink.SetAnimationParams(rejectButtonGO);
					spriteBlink.Play();
				},
				null);
			if(!displayedConfirmation){
				OnPromoPromoQuit();
			}
		};
	}
	/// <summary>
	/// Closes the popup and reports the special promo as canceled to analytics.
	/// </summary>
	private void OnPromoPromoQuit()
	{
		Hide();
		Evt<GameAnalytics.ActionResult>.Dispatch("GameAnalytics.SpecialPromoResult", GameAnalytics.ActionResult.canceled);
	}
    public virtual bool Show(PMProductInfo baseProduct, PMProductInfo promoProduct, int duration)
    {
		if (baseProduct==null||promoProduct==null) return false;
		if (promoProduct.gears == null||promoProduct.gears.Length < 1||baseProduct.gears == null||baseProduct.gears.Length < 1) return false;
		if(!promoProduct.AreGearsTheSame(baseProduct.gears) ) return false;
		// This stays true, and the offer is skipped, only when every gear is already bought and
		// none is consumable.
		bool anyBought = true;
		for(int i = 0; i< promoProduct.gears.Length; i++){
			if(!PersistentDataAccessors.ItemIsBought(promoProduct.gears[i].gearItem) || promoProduct.gears[i].gearItem.consumable)
				anyBought = false;
		}
		if(anyBought) return false;
		// If the base popup's Show returns false, nothing is displayed. If the popup is destroyed
		// before it can display, OnOutroFinish still runs so the popup lifecycle completes.
		if (!base.Show(true, baseProduct, promoProduct, duration))
		{
			return false;
		}
		else
		{
			if (!DisplayPopup())
			{
				OnOutroFinish();
				return false;
			}
		}
		// Callers may pass the two products in either order; after this swap promoProduct is
		// always the cheaper one.
		if (PMProductInfo.ParseIAPPrice(promoProduct.price)>PMProductInfo.ParseIAPPrice(baseProduct.price))
		{
			PMProductInfo temp = promoProduct;
			promoProduct = baseProduct;
			baseProduct = temp;
		}
		_productToBuy = promoProduct;
		
		PeriodicalPromotions.IAPPromoData promoData = PeriodicalPromotions.SetIAPPromo(promoProduct, baseProduct, duration);
		if(PromotionController.Instance)
			PromotionController.Instance.SetIAPPromo(promoData);
		if(promoTimer!=null){
            // When the timer runs out, the stored promotion is cleared and the popup closes.
            promoTimer.SetTimer(promoData.startTime, promoData.durationSecs, timerText.mainLabel, PromoTimer.DisplayMode.labeled, ()=>{
                PeriodicalPromotions.ClearIAPPromo(_productToBuy);
                Hide();
            });
        }
		_promoGears = promoProduct.gears;
        
		string softValue = "";
		string hardValun = "";
		// Both currency rows are shown whenever softValue is positive, so hardValue is displayed
		// even when it is 0.
		if (_productToBuy.softValue > 0)
		{
			softCurrencyGO.SetActive(true);
			hardCurrencyGO.SetActive(true);
			softValue = "[" + HIGHLIGHT_COLOR.ToHexString() + "]+" + _productToBuy.softValue + "[" + Color.white.ToHexString() + "] " + Localization.Get("coins");
			hardValun = "[" + HIGHLIGHT_COLOR.ToHexString() + "]+" + _productToBuy.hardValue + "[" + Color.white.ToHexString() + "] " + Localization.Get("eagles");
            goldLabel.text = "+" + _productToBuy.softValue.ToString();
            eaglesLabel.text = "+" + _productToBuy.hardValue.ToString();
		}
		else
		{
			softCurrencyGO.SetActive(false);
			hardCurrencyGO.SetActive(false);
		}
	
        
		int index = 0;
		GearItem item = _promoGears[index].gearItem;
        // The header shows how many times cheaper the promo is, as a whole percentage. For
        // example, a base of 9.99 against a promo of 4.99 gives 200.2, which is shown as "200%".
        headerText.text = ((int)(PMProductInfo.ParseIAPPrice(baseProduct.price) / PMProductInfo.ParseIAPPrice(promoProduct.price) * 100f)).ToString() + "% " + Localization.Get("promoValue");
        SetLabel(weaponLabel1, item.gearName +(item is WeaponItem ?" "+ Localization.Get("promoMaxPower") + " [" + HIGHLIGHT_COLOR.ToHexString() + "]" + ((item as WeaponItem)).MaxWeaponPower:""));
		SetLabel(weaponLabel2, softValue + " " + hardValun);
        SetLabel(promoNameText, item.gearName + " GOLDEN PACK");
        previousPriceText.text = baseProduct.formattedPrice;
		currentPriceText.text = promoProduct.formattedPrice;
		confirmButtonText.text = "BUY "+promoProduct.formattedPrice;
		WeaponSkin itemSkin = _promoGears[index].skin;
		// The image source is tried in this order: the pack's own skin, then the weapon's first
		// available skin, then the product's main icon, then the item's icon. A weapon whose first
		// skin is null shows no image, because the icon branches are not reached.
		if (itemSkin != null)
		{
			DisplayGear(itemSkin.shopItemSpriteName);
		}
		else if (item is WeaponItem){
            WeaponItem _item = item as WeaponItem;
			itemSkin = _item.availableSkins[0];
			if (itemSkin != null)
			{
				DisplayGear(itemSkin.shopItemSpriteName);
			}
		}
		else if (!string.IsNullOrEmpty(promoProduct.mainIconPath))
		{
			DisplayGear(promoProduct.mainIconPath);
		}
        else if (!string.IsNullOrEmpty(item.iconPath))
        {
            DisplayGear(item.iconPath);
        }
		// Called on every Show, so the click handler is replaced rather than added to.
		SetPackConfirmButtonActions();
		
        return true;
    }

	private void SetPackConfirmButtonActions()
	{
		confirmButtonGO.SafeComponent<UIButtonDelegate>().onClickHandler = ()=>{
			UISpriteBlink spriteBlink = confirmButtonGO.SafeComponent<UISpriteBlink>();
			spriteBlink.OnFinished = ()=>

           {
				    if (_productToBuy!=null)
				    {
						if (simpleMonit!=null) {
							simpleMonit.SetTitle(Localization.Get("operationInProgressHeader"));
							simpleMonit.SetMessage(Localization.Get("operationInProgressDescription"));
							simpleMonit.Show();
                            Debug.Log("show inf two pos");
						}
					    // The listeners are registered at click time, just before the purchase
					    // starts, and stay registered until a result arrives or Hide runs.
					    EvtBase<EvtDelegate<PMProductInfo, string, string>>.Register("PMPurchaseController.PURCHASE_SUCCESS", OnPurchaseSuccess);
                        EvtBase<EvtDelegate<string>>.Register("PMPurchaseController.PURCHASE_FAILED", OnPurchaseFailed);
                        PMPurchaseController.Instance.PurchaseProduct(_productToBuy);
				    }
				    else
				    {
                    Debug.Log("NO BUY HERE 164");
                        Hide ();

				    }
            };
			spriteBlink.SetAnimationParams(confirmButtonGO);
			spriteBlink.Play();
		};
	}

	private void UnregisterPurchaseEvents()
	{
		EvtBase<EvtDelegate<PMProductInfo, string, string>>.Unregister("PMPurchaseController.PURCHASE_SUCCESS", OnPurchaseSuccess);
		EvtBase<EvtDelegate<string>>.Unregister("PMPurchaseController.PURCHASE_FAILED", OnPurchaseFailed);
	}

	/// <summary>
	/// Credits the productInfo carried by the event, not _productToBuy, then shows a success
	/// message and closes.
	/// </summary>
	private void OnPurchaseSuccess(PMProductInfo productInfo, string receipt, string receiptSignature)
	{
		UnregisterPurchaseEvents();
		
		simpleMonit.Hide();
		PersistentDataAccessors.AbsorbBoughtProduct(productInfo);
		if (confirmMonit!=null)
		{
			confirmMonit.SetTitle(Localization.Get("PopupPurchaseSucceedHeader"));
			confirmMonit.SetMessage(productInfo.name + " " + Localization.Get("PopupPurchaseSucceedDescription"));
			confirmMonit.Show();
		}
		Hide();
	}

	/// <summary>
	/// The popup stays open after a failure so the user can retry or reject.
	/// </summary>
	private void OnPurchaseFailed(string message)
	{
		UnregisterPurchaseEvents();
		simpleMonit.Hide();
		if (confirmMonit!=null)
		{
			confirmMonit.SetTitle(Localization.Get("PopupPurchaseSucceedFailed"));
			confirmMonit.SetMessage(message);
			confirmMonit.Show();
		}
	}

	private bool DisplayPopup()
	{
		// Unity's overloaded equality makes this true for a destroyed component, so display is
		// refused.
		if (this==null)
		{
			return false;
		}
		if (animationClip)
		{
			UIClipAnimation clipAnim = gameObject.SafeComponent<UIClipAnimation>();
			clipAnim.SetAnimationParams(animationClip, null, 0, 1.1f, true);
			// OnIntroFinish runs only when a clip is set; without one, the children are shown
			// immediately.
			clipAnim.OnFinished = ()=>OnIntroFinish();
			clipAnim.Play();
		}
		SetThisVisible(true);

        AudioSource adSource = this.GetComponent<AudioSource>();
        if (adSource != null)
        {
            adSource.Play();
        }
        return true;
	}

    private void DisplayGear(string gearName)
    {
        if (!string.IsNullOrEmpty(gearName))
        {
			itemImage.gameObject.SetActive(true);
            itemImage.spriteName = gearName;
            itemImage.GetComponent<AutoAtlas>().Refresh();
            itemImage.keepAspectRatio = UIWidget.AspectRatioSource.Free;
            itemImage.MakePixelPerfect();
        }
        else
        {
			itemImage.gameObject.SetActive(false);
        }
    }
	
	/// <summary>
	/// Accepts only a three-element array of base product, promo product and duration in seconds,
	/// in the order Show takes them.
	/// </summary>
	protected override void ShowDequeuedPopup(object[] showParams)
	{
		if (showParams!=null && showParams.Length==3)
		{
			Show(showParams[0] as PMProductInfo, showParams[1] as PMProductInfo, (int)showParams[2]);
		}
	}

	private void SetLabel(UIText label, string text)
	{
		SetLabel(label, text, Color.white);
	}

	private void SetLabel(UIText label, string text, Color color)
	{
		// The colour is written as a leading hex tag in the label's bracket markup.
		label.text = "["+color.ToHexString()+"]"+text;
	}

	/// <summary>
	/// Only the children are toggled, so this object and its scripts stay active and can handle
	/// callbacks while the popup is hidden.
	/// </summary>
	public virtual void SetThisVisible(bool value)
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(value);
		}
	}

	/// <summary>
	/// Returns false when there is no confirmRejectMonit, so the caller can act without
	/// confirmation.
	/// </summary>
	private bool DisplayConfirmationPopup(string title, string message, Action<GameObject> onConfirm = null, Action<GameObject> onCancel = null)
    {
        if (confirmRejectMonit!=null)
        {
			confirmRejectMonit.SetTitle(title);
			confirmRejectMonit.SetMessage(message);
			confirmRejectMonit.onConfirmClick = onConfirm;
			confirmRejectMonit.onCancelClick = onCancel;
			confirmRejectMonit.Show();
			return true;
        }
        return false;
    }

	private void Hide()
	{
		// With a clip, the children are hidden and OnOutroFinish is called only after the clip
		// finishes, played with its final argument false. Without a clip, both happen at once.
		if (animationClip)
		{
			UIClipAnimation clipAnim = gameObject.SafeComponent<UIClipAnimation>();
			clipAnim.OnFinished = ()=> {
				SetThisVisible(false);
				OnOutroFinish();
			};
			clipAnim.SetAnimationParams(animationClip, null, 0, 1.1f, false);
			clipAnim.Play();
		}
		else
		{
			SetThisVisible(false);
			OnOutroFinish();
		}
		// This runs on every close path, including the timer and reject paths, so no purchase
		// callback can reach the popup once it is hidden.
		UnregisterPurchaseEvents();
		simpleMonit.Hide();
	}
}
