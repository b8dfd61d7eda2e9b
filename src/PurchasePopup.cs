/*
 * Shows a currency-shortage popup that offers in-app purchase products and reports the outcome
 * through success and fail callbacks. A Show overload records the shortfall, currency kind, reason
 * and callbacks, registers purchase-controller events, takes the list from
 * PMPurchaseController.FilterAvailableProducts and displays the popup straight away through
 * DisplayPopupTimeout and DisplayPopup. DisplayPopup picks up to three products that cover the
 * shortfall, lays them out as buttons, optionally with a promotional copy from a currency-promo
 * campaign, and fades the panel in. A button click starts a purchase; a success credits the
 * product and closes with the success callback, while Hide without success runs any fail callback.
 * Hide unregisters events, fades out and runs Clean, which resets the per-request state that Show
 * set.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityHelpers;

/// <summary>
/// Pop-up containing all In-App Purchases available in the game.
/// </summary>
public class PurchasePopup : AbstractPopup
{
	private const float AVAILABLE_PRODUCTS_TIMEOUT = 10f;

	/// <summary>
	/// Request reasons passed to Show; OnPurchaseSuccess compares _requestReason against several of
	/// them to choose which extra events to send.
	/// </summary>
	public const string REASON_POWERUP_UPGRADE = "POWERUP_UPGRADE";
	public const string REASON_NOT_ENOUGH_ENERGY = "NOT_ENOUGH_ENERGY";
	public const string REASON_BUY_BOOST = "BUY_BOOST";
	public const string REASON_BUY_GEAR = "BUY_GEAR";
	public const string REASON_GEAR_UPGRADE = "GEAR_UPGRADE";
	public const string REASON_BUY_SKIN = "BUY_SKIN";
	public const string REASON_SKIP_UPGRADE_DELAY = "SKIP_UPGRADE_DELAY";
	public const string REASON_SPECIAL_OFFER = "SPECIAL_OFFER";
	
	/// <summary>
	/// Event names dispatched when the popup is displayed (in DisplayPopup) and when it is hidden
	/// (at the end of Hide).
	/// </summary>
	public static string PURCHASE_POPUP_SHOW_EVENT = "purchasePopupShowEvent";
	public static string PURCHASE_POPUP_HIDE_EVENT = "purchasePopupHideEvent";
	
	/// <summary>
	/// Upper bound on products offered by PickAppropriateProducts, and the list size at which
	/// DisplayProducts drops the last product to make room for a promotion.
	/// </summary>
	private const int proposedProductsMaxCount = 3;

	/// <summary>
	/// Cached singleton, set in Awake or found lazily by the Instance getter.
	/// </summary>
	private static PurchasePopup instance;

	public SimpleMonit	simplePanel;
	public ConfirmMonit	confirmPanel;
    public GameObject	exitButton;
    public GameObject	titleNotEnoughCoins;
    public GameObject   titleNotEnoughtEagles;
    public GameObject   survivalTip;
    public GameObject	buttonPrefab;
    public GameObject	content;

	EvtDelegate 				_onSuccess;
	EvtDelegate 				_onFail;
	UIPanel						_panel;
	/// <summary>
	/// Shortfall in the needed currency; PickAppropriateProducts offers only products whose value
	/// in that currency is at least this.
	/// </summary>
	int 						_neededResources;
	bool 						_currencyIsSoft = true;
	List<PMProductInfo> 		_availableProducts;
	string						_requestReason = string.Empty;
	Sequence 					_displayPopupTimeout;
	Sequence 					_availableProductsRequestTimeout;
	/// <summary>
	/// True from a Show call until DisplayPopup, a products failure or Clean; while set, further
	/// Show calls are ignored.
	/// </summary>
	bool 						_requestInProgress;
	/// <summary>
	/// Set once DisplayPopup has run for the current request so later timer calls do not rebuild
	/// the popup; reset only by Show.
	/// </summary>
	bool 						_popupDisplayed;
	/// <summary>
	/// Guards RegisterEvents against adding the same handlers twice.
	/// </summary>
	bool						_eventsRegistered;
	/// <summary>
	/// Set when the clicked product is the promoted one, so the purchase result is reported as a
	/// promo result; cleared after reporting.
	/// </summary>
	bool						_specialOfferBtnClicked;
	/// <summary>
	/// Product info of the promoted button, compared by reference in OnCurrButtonClick.
	/// </summary>
	PMProductInfo               _specialOfferItem = null;
    // Interface

    void Awake ()
    {
    	instance = this;
    	
		// Clean after the Editor, hide panel.
        gameObject.SetActive(false);
        // The root is hidden while every direct child is switched on, so children left disabled in
        // the scene become visible once the root is shown.
        foreach (Transform child in this.gameObject.transform) 
        {
            child.gameObject.SetActive(true);
        }

        // Cached for the fades; Hide switches off instantly without it, and DisplayPopup fetches
        // it again.
        _panel = GetComponent<UIPanel>();
    }

    #region Singletone

    public static PurchasePopup Instance
	{
		get
		{
			if (instance != null)
			{
				return instance;
			}

			// GameObject.Find only returns active objects, so this fallback succeeds only while
			// the named popup object is active; otherwise an error is logged and null returned.
			var insufficientBalancePopupObject = GameObject.Find("Popup - InsufficientBalance");

			if (insufficientBalancePopupObject != null)
			{
				instance = insufficientBalancePopupObject.GetComponent<PurchasePopup>();

				return instance;
			}
			
			DDebug.LogError("No insufficient balance popup on the scene!");

			return null;
		}
	}

	#endregion

	/// <summary>
	/// Closes the popup and ends the request: success selects onSuccess, otherwise onFail is
	/// called.
	/// </summary>
	public void Hide(bool success = false)
	{
		// Unregistered before the active check so handlers are removed even when the popup is
		// already hidden.
		UnregisterEvents();

		// When inactive, nothing else runs: no callback, no Clean and no hide event.
		if (!gameObject.activeInHierarchy)
		{
			return;
		}

		HideSimplePanel();
		KillAvailableProductsRequestTimeout();
		KillDisplayPopupTimeout();

		// With a panel, the object is deactivated and OnOutroFinish called only after a 0.25
		// second fade to alpha 0; without one both happen immediately.
		if (_panel)
		{
			_panel.alpha = 1f;
			var fadeOut = new FadeUIPanelTo(0f, 0.25f);
			var callback = new Call(delegate
			{
				this.gameObject.SetActive(false);
				this.OnOutroFinish();
			});

			new Sequence(fadeOut, callback).Start(this.gameObject);
		}
		else
		{
			gameObject.SetActive(false);
			OnOutroFinish();
		}

		// Callbacks run right away, before the fade-out completes and before Clean clears them.
		if (success)
		{
			if (_onSuccess != null)
			{
				_onSuccess();
			}
		}
		else
		{
			if (_onFail != null)
			{
				_onFail();
			}
		}

		// Resets per-request fields; _popupDisplayed is not touched here and is reset by the next
		// Show.
		Clean();
		
		// dispatching event
		Evt.Dispatch(PURCHASE_POPUP_HIDE_EVENT);
	}

	/// <summary>
	/// Shows popup for needed GearItem
	/// </summary>
	public void Show(GearItem item, string requestReason, EvtDelegate onSuccess)
	{
		// Shortfall is price minus the balance in the item's currency, e.g. price 500 with balance
		// 320 gives 180; nothing is shown when the balance already covers the price.
		int cost = item.price;
		bool currencyIsSoft = item.currencyTypeIsSoft;
		int balance = currencyIsSoft ? (int)UserPreferences.SoftCurrency : (int)UserPreferences.HardCurrency;
		int neededResources = cost - balance;

		if (neededResources > 0)
		{
			Show(neededResources, currencyIsSoft, requestReason, onSuccess);
		}
	}
	
	/// <summary>
	/// Shows popup for needed GearItemUpgrade
	/// </summary>
	public void Show(GearItemUpgrade upgrade, string requestReason, EvtDelegate onSuccess)
	{
		// Same shortfall rule as the GearItem overload, using the upgrade's price and currency.
		int cost = upgrade.price;
		bool currencyIsSoft = upgrade.currencyTypeIsSoft;
		int balance = currencyIsSoft ? (int)UserPreferences.SoftCurrency : (int)UserPreferences.HardCurrency;
		int neededResources = cost - balance;

		if (neededResources > 0)
		{
			Show(neededResources, currencyIsSoft, requestReason, onSuccess);
		}
	}

	/// <summary>
	/// Shows this popup which will provide the player an opportunity to buy a microtransaction
	/// (if it is available that is) and then perform a specified action.
	/// NOTE: All arguments should be valid.
	/// </summary>
	public void Show (int neededResources, bool currencyIsSoft, string requestReason, EvtDelegate onSuccess, EvtDelegate onFail = null)
	{
		// Make sure that we don't show a duplicate popup AND won't override IAP request in progress.
		if (_requestInProgress || !base.Show(false, neededResources, currencyIsSoft, requestReason, onSuccess, onFail))
		{
			// Nothing is recorded when a request is already running or base.Show refuses the call.
			return;
		}
		
		_requestInProgress = true;
		_popupDisplayed = false;
		
		_neededResources = neededResources;
		_currencyIsSoft = currencyIsSoft;
		_requestReason = requestReason;
		_onSuccess = onSuccess;
		_onFail = onFail;
		    
        // Reports the shortfall to analytics before any product is shown.
        Evt<bool,int,string>.Dispatch("GameAnalytics.ShortOnCurrency", currencyIsSoft, neededResources, requestReason);
		
		RegisterEvents();
		KillAvailableProductsRequestTimeout();
		ShowOperationInProgressNotification();

		// Products come synchronously from the purchase controller, and DisplayPopupTimeout below
		// builds the popup at once instead of waiting for AVAILABLE_PRODUCTS_RECEIVED.
		setAvailbleProducts (PMPurchaseController.Instance.FilterAvailableProducts ());

        DisplayPopupTimeout();
	}

	public void setAvailbleProducts(List<PMProductInfo> availableProducts)
	{
		_availableProducts = availableProducts;
	}

	void AvailableProductsRequestTimeout()
	{
		KillAvailableProductsRequestTimeout();

		OnAvailableProductsFailed(Localization.Get("downloaderrorconnectiondescription"));
	}

	void KillAvailableProductsRequestTimeout()
	{
		if (_availableProductsRequestTimeout != null)
		{
			_availableProductsRequestTimeout.Abort();
			_availableProductsRequestTimeout = null;
		}
	}

	/// <summary>
	/// Dispatches the promo-terminated analytics event and displays the popup with a null engage
	/// response; the event is sent even when DisplayPopup then returns early because the popup is
	/// already displayed.
	/// </summary>
	void DisplayPopupTimeout()
	{
        Evt.Dispatch("GameAnalytics.CurrencyPromoTerminated");
        DisplayPopup(null);
	}

	void KillDisplayPopupTimeout()
	{
		if (_displayPopupTimeout != null)
		{
			_displayPopupTimeout.Abort();
			_displayPopupTimeout = null;
		}
	}

	/// <summary>
	/// Builds and shows the popup once per request; the _popupDisplayed guard turns repeat calls
	/// from timers into no-ops.
	/// </summary>
	void DisplayPopup(Dictionary<string, object> response)
	{
		if (_popupDisplayed)
		{
			return;
		}
		
		_popupDisplayed = true;
		
		// Clearing this lets the next Show pass its first check once the popup is on screen.
		_requestInProgress = false;
		
		KillDisplayPopupTimeout();
		HideSimplePanel();

        foreach (Transform child in this.gameObject.transform)
        {
            child.gameObject.SetActive(true);
        }

        this.gameObject.SetActive(true);

        // Handling title
        titleNotEnoughCoins.SetActive(_currencyIsSoft);
        // survivalTip is optional; it shows together with the soft-currency title.
        if (survivalTip)
        {
            survivalTip.SetActive(_currencyIsSoft);
        }

        titleNotEnoughtEagles.SetActive(!_currencyIsSoft);
        
        // The exit button closes without success, so any onFail callback runs.
        GameObjectExtensions.SafeComponent<UIButtonDelegate>(exitButton).onClickHandler = delegate {
        	Hide();
        };

        // Handling products list
        int promotionPct = 100;
        var pc = GameAnalytics.GetEngageParams(response);
        if (pc != null && pc.IsCampaignActive && pc.engageAction == "CURRENCY_PROMO" && !pc.areCached && pc.promoPercentage >= 0)
        {
            promotionPct = pc.promoPercentage;
        }

		// With no products the popup closes at once as a failure; the object is active by now, so
		// Hide runs fully.
		if (_availableProducts == null || _availableProducts.Count == 0)
		{
			Hide();

			return;
		}

        DisplayProducts(PickAppropriateProducts(_availableProducts), promotionPct);

		// When the panel was missing it is fetched again, but this show has no fade-in.
		if (_panel == null)
		{
			_panel = GetComponent<UIPanel>();
			DDebug.LogWarning("Panel on purchase popup was null, weird");
		}
		else
		{
			_panel.alpha = 0f;
			var fadeIn = new FadeUIPanelTo(1f, 0.25f);

			fadeIn.Start(this.gameObject);
		}
		
		// dispatching event
		Evt.Dispatch(PURCHASE_POPUP_SHOW_EVENT);

		// OnIntroFinish is called immediately, without waiting for the 0.25 second fade-in.
		OnIntroFinish();
	}

	/// <summary>
	/// Chooses the products to offer, sorted by the needed currency's value and reduced to at most
	/// three.
	/// </summary>
	List<PMProductInfo> PickAppropriateProducts(List<PMProductInfo> allProducts)
	{
		var lst = new List<PMProductInfo>();
		foreach (var pi in allProducts)
		{
			// Candidates must be visible, carry no gears, and give at least the shortfall in the
			// needed currency and nothing in the other; the value test is nested directly under
			// the gears check.
			if (pi.visibleInStore)
			{
				if(pi.gears == null || pi.gears.Length == 0)
				if ((pi.softValue >= _neededResources && pi.hardValue <= 0 && _currencyIsSoft) || (pi.hardValue >= _neededResources && pi.softValue <= 0 && !_currencyIsSoft))
				{
					lst.Add(pi);
				}
			}
		}
		// If no product qualifies, all products are taken unfiltered instead, and only one of them
		// is kept below.
		bool addSmallestButton = false;
		if (lst.Count == 0)
		{
			lst.AddRange(allProducts);
			addSmallestButton = true;
		}

		if (_currencyIsSoft)
		{
			// Ascending by the needed currency's value; the comparer never returns 0, so the order
			// of equal values is not fixed.
			lst.Sort(delegate(PMProductInfo a, PMProductInfo b) { return (a.softValue < b.softValue) ? -1 : 1; });
		}
		else
		{
			lst.Sort(delegate(PMProductInfo a, PMProductInfo b) { return (a.hardValue < b.hardValue) ? -1 : 1; });
		}

		// After the ascending sort the last entry has the highest value, so the fallback offers
		// just that product; allProducts is never empty here because DisplayPopup returns before
		// calling with an empty list.
		if (addSmallestButton)
		{
			var lstSmall = new List<PMProductInfo>();

			lstSmall.Add(lst[lst.Count - 1]);
			
			lst = lstSmall;
		}
		else
		{
			// Longer lists keep the first four and then drop the second, e.g. values
			// 100,200,300,400,500 become 100,200,300,400 and then 100,300,400.
			if (lst.Count > proposedProductsMaxCount)
			{
				if (lst.Count > proposedProductsMaxCount + 1)
				{
					lst.RemoveRange(proposedProductsMaxCount + 1, lst.Count - proposedProductsMaxCount - 1);
				}

				if (lst.Count == proposedProductsMaxCount + 1)
				{
					lst.RemoveAt(1);
				}
			}
		}

		return lst;
	}

	/// <summary>
	/// Rebuilds the button grid from products, which it also reorders; products is the new list
	/// returned by PickAppropriateProducts, so _availableProducts is not changed.
	/// </summary>
	void DisplayProducts(List<PMProductInfo> products, int promotionPct)
	{
        // clear existing buttons
        foreach (Transform child in content.transform)
        {
            // Object.Destroy takes effect at the end of the frame, so the old buttons still exist
            // while the new ones are added.
            Object.Destroy(child.gameObject);
        }

		int promoIndex = -1;
		if (promotionPct != 100)
		{
			var multiplier = promotionPct / 100f;
			// The promo copy is based on the second-to-last product when there are three or more,
			// else the last; the Clamp leaves both values unchanged. E.g. [A,B,C] at 150%: B is
			// cloned with values times 1.5, C is removed and the clone goes in at index 1, giving
			// [A, B+50%, B]; [A] gives [A+50%, A].
			var promoItmIndx = products.Count - Mathf.Clamp(((products.Count >= proposedProductsMaxCount) ? 2 : 1), 0, proposedProductsMaxCount);
			var promoItm = products[promoItmIndx].Clone();
			// Zero values stay zero; others are scaled and rounded, e.g. 200 times 1.5 gives 300.
			promoItm.hardValue = (products[promoItmIndx].hardValue == 0f) ? 0 : Mathf.Round(products[promoItmIndx].hardValue * multiplier);
			promoItm.softValue = (products[promoItmIndx].softValue == 0f) ? 0 : Mathf.Round(products[promoItmIndx].softValue * multiplier);

			if (products.Count >= proposedProductsMaxCount)
			{
				products.RemoveAt(products.Count - 1);
			}

			promoIndex = products.Count - 1;
			products.Insert(promoIndex, promoItm);
		}
		else
		{
			// Without a promotion the last product moves in front of the one before it, e.g.
			// [A,B,C] becomes [A,C,B] and [A,B] becomes [B,A].
			if (products.Count > 1)
			{
				products.Insert(products.Count - 2, products[products.Count - 1]);
				products.RemoveAt(products.Count - 1);
			}
		}

        // Displaying new buttons
        for(int i = 0; i < products.Count; ++i)
        {
            var product = products[i];

            // A failed instantiation or a prefab without PurchaseButton stops the loop, leaving
            // only the buttons made so far and skipping the grid layout below.
            var productButton = NGUITools.AddChild(content.gameObject, buttonPrefab);
            if (productButton == null)
            {
                DDebug.LogError("Can't instationate products list button.");

                return;
            }
            
            var script = productButton.GetComponent<PurchaseButton>();
            if (script == null)
            {
                DDebug.LogError("Invalid products list button prefab - missing PurchaseButton component.");

                return;
            }
            
            script.SetProduct(product);
            script.productInfo = product;
            script.AddClickHandler(OnCurrButtonClick);

			// The promo button gets badge text such as PROMO +50% for 150, is 35 units wider, has
			// its first child moved down 30, and its product is remembered for click tracking.
			if (i == promoIndex)
			{
				script.speciallOfer.SetActive(true);

				var speciallOfferText = script.speciallOfer.GetComponentInChildren<UIText>();

				if (speciallOfferText != null)
				{
					speciallOfferText.text = "PROMO +" + (promotionPct - 100).ToString() + "%";
				}
				
				script.mainWidget.width += 35;
				productButton.transform.GetChild(0).localPosition = new Vector3(0f, -30, 0) + productButton.transform.GetChild(0).localPosition;
				_specialOfferItem = script.productInfo;
			}
        }

        content.GetComponent<UIGrid>().cellWidth = 330;
        content.GetComponent<UIGrid>().Reposition();
		// repositionNow makes the grid lay out again on its next update, after the destroyed
		// buttons are gone.
		content.GetComponent<UIGrid>().repositionNow = true;
	}

	/// <summary>
	/// Subscribes to purchase-controller events for the current request; UnregisterEvents, called
	/// from Hide, removes them.
	/// </summary>
	void RegisterEvents()
	{
		if (_eventsRegistered)
		{
			return;
		}
		
		Evt<List<PMProductInfo>>.Register("PMPurchaseController.AVAILABLE_PRODUCTS_RECEIVED", OnAvailableProductsReceived);
		Evt<string>.Register("PMPurchaseController.AVAILABLE_PRODUCTS_FAILED", OnAvailableProductsFailed);
		Evt<PMProductInfo, string, string>.Register("PMPurchaseController.PURCHASE_SUCCESS", OnPurchaseSuccess);
		Evt<string>.Register("PMPurchaseController.PURCHASE_FAILED", OnPurchaseFailed);
		
		_eventsRegistered = true;
	}

	void UnregisterEvents()
	{
		Evt<List<PMProductInfo>>.Unregister("PMPurchaseController.AVAILABLE_PRODUCTS_RECEIVED", OnAvailableProductsReceived);
		Evt<string>.Unregister("PMPurchaseController.AVAILABLE_PRODUCTS_FAILED", OnAvailableProductsFailed);
		Evt<PMProductInfo, string, string>.Unregister("PMPurchaseController.PURCHASE_SUCCESS", OnPurchaseSuccess);
		Evt<string>.Unregister("PMPurchaseController.PURCHASE_FAILED", OnPurchaseFailed);
		
		_eventsRegistered = false;
	}

	void ShowOperationInProgressNotification()
	{
	}

	void HideSimplePanel()
	{
	}

	void DisplayConfirmPanel(string title, string message)
	{
		confirmPanel.SetTitle(title);
		confirmPanel.SetMessage(message);
		confirmPanel.Show();

		HideSimplePanel();
	}

	void HideConfirmPanel()
	{
		if (confirmPanel != null)
		{
			confirmPanel.Hide();
		}
	}

	/// <summary>
	/// Stores the new list and restarts the two-second timer to DisplayPopupTimeout; if the popup
	/// has already been displayed for this request, DisplayPopup ignores that call.
	/// </summary>
	void OnAvailableProductsReceived(List<PMProductInfo> availableProducts)
	{
		KillAvailableProductsRequestTimeout();

		_availableProducts = availableProducts;

		KillDisplayPopupTimeout();
		_displayPopupTimeout = Delayed.Call(2f, DisplayPopupTimeout);
	}

	/// <summary>
	/// Shows the error in the confirm panel and then closes the popup as a failure, so any onFail
	/// callback runs.
	/// </summary>
	void OnAvailableProductsFailed(string message)
	{
		_requestInProgress = false;
		KillAvailableProductsRequestTimeout();
		HideSimplePanel();
		DisplayConfirmPanel(Localization.Get("popupproblemheader"), message);
		Hide();
	}

	void OnCurrButtonClick(PMProductInfo productInfo)
	{
		// Reference comparison against the promoted button's product info, which is the clone made
		// in DisplayProducts, not the list entry it was based on.
		if (_specialOfferItem != null && productInfo == _specialOfferItem)
		{
			_specialOfferBtnClicked = true;
		}

		ShowOperationInProgressNotification();
		// The outcome arrives later through PURCHASE_SUCCESS or PURCHASE_FAILED while events are
		// registered.
		PMPurchaseController.Instance.PurchaseProduct(productInfo);
	}

	void OnPurchaseSuccess(PMProductInfo productInfo, string receipt, string receiptSignature)
	{
		DDebug.Log("Purchase success: '" + productInfo.productID + "'");
		// Credits the product before any callback runs, since Hide(true) below calls onSuccess.
		PersistentDataAccessors.AbsorbBoughtProduct(productInfo);
		
		if (_specialOfferBtnClicked)
		{
			Evt<GameAnalytics.ActionResult>.Dispatch("GameAnalytics.CurrencyPromoResult", GameAnalytics.ActionResult.success);
			_specialOfferBtnClicked = false;
		}
		
		if (_requestReason == REASON_GEAR_UPGRADE || _requestReason == REASON_SKIP_UPGRADE_DELAY)
		{
			Evt<string>.Dispatch("upgradePurchase", productInfo.itemName);
		}

		// Level events are sent only outside the MainMenu scene while a current mission exists;
		// item names not listed send nothing.
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "MainMenu" && ChallengeBalance.instance != null && ChallengeBalance.instance.currentMission != null)
		{
			if (_requestReason == REASON_BUY_BOOST)
			{
				switch (productInfo.itemName)
				{
					case "eagle1":
						GameEventCollection.EventSend_level(GameEventCollection.GECLevels.purchase_progressreset_1_eagles, ChallengeBalance.instance.currentMission.missionIndex.ToString());
						break;
					case "eagle3":
						GameEventCollection.EventSend_level(GameEventCollection.GECLevels.purchase_progressreset_50_eagles, ChallengeBalance.instance.currentMission.missionIndex.ToString());
						break;
					case "eagle4":
						GameEventCollection.EventSend_level(GameEventCollection.GECLevels.purchase_progressreset_10_eagles, ChallengeBalance.instance.currentMission.missionIndex.ToString());
						break;
					default:
						break;
				}
			}

			if (_requestReason == REASON_NOT_ENOUGH_ENERGY)
			{
				switch (productInfo.itemName)
				{
					case "eagle1":
						GameEventCollection.EventSend_level(GameEventCollection.GECLevels.PurchaseEnergy_1_eagles, ChallengeBalance.instance.currentMission.missionIndex.ToString());
						break;
					case "eagle3":
						GameEventCollection.EventSend_level(GameEventCollection.GECLevels.PurchaseEnergy_50_eagles, ChallengeBalance.instance.currentMission.missionIndex.ToString());
						break;
					case "eagle4":
						GameEventCollection.EventSend_level(GameEventCollection.GECLevels.PurchaseEnergy_10_eagles, ChallengeBalance.instance.currentMission.missionIndex.ToString());
						break;
					default:
						break;
				}
			}
		}

		// Closes as a success, running any onSuccess callback.
		Hide(true);
	}
    
	/// <summary>
	/// The popup stays open after a failure; only failures from the promo button are reported, with
	/// a cancellation recognised by the exact message text.
	/// </summary>
	void OnPurchaseFailed(string message)
	{
		DisplayConfirmPanel(Localization.Get("popupproblemheader"), message);
		
		if (_specialOfferBtnClicked)
		{
			if (message == "PURCHASE HAS BEEN CANCELED BY THE USER")
			{
				Evt<GameAnalytics.ActionResult>.Dispatch("GameAnalytics.CurrencyPromoResult", GameAnalytics.ActionResult.canceled);
			}
			else
			{
				Evt<GameAnalytics.ActionResult>.Dispatch("GameAnalytics.CurrencyPromoResult", GameAnalytics.ActionResult.failed);
			}
			
			_specialOfferBtnClicked = false;
		}
	}

	/// <summary>
	/// Reissues a queued Show from the five values given after false to base.Show, in the same
	/// order; other lengths are ignored, and a value of the wrong type makes its cast throw.
	/// </summary>
	protected override void ShowDequeuedPopup(params object[] showParams)
	{
		if (showParams != null && showParams.Length == 5)
		{
			Show((int)showParams[0], (bool)showParams[1], (string)showParams[2], (EvtDelegate)showParams[3], (EvtDelegate)showParams[4]);
		}
	}

	/// <summary>
	/// Resets the per-request state set by Show; _popupDisplayed and _eventsRegistered are left as
	/// they are, the latter having been cleared by UnregisterEvents in Hide.
	/// </summary>
	void Clean()
	{
		_onSuccess = null;
		_onFail = null;
		
		_neededResources = 0;
		_currencyIsSoft = true;
		
		_availableProducts = null;
		_requestReason = string.Empty;
		
		_requestInProgress = false;
		
		_specialOfferItem = null;
		_specialOfferBtnClicked = false;
	}
}
