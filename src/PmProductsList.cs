/*
 * Fills a UIGrid with purchase buttons for the store products of the current tab, sends buy and
 * restore requests to the PMPurchaseController singleton, and reacts to its results through named
 * events. Enabling the component, or regaining application focus while no purchase or restore is
 * pending, registers the event handlers once and rebuilds the buttons. Disabling or destroying it
 * unregisters those handlers and aborts any scheduled retry. A purchase click passes through
 * ValidatePurchase, which can hold the product in productInfoPending behind a confirm/cancel
 * dialog. When the product list fails to load, the buttons are disabled and a new request is
 * scheduled every two seconds while the object stays active.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Guarantees that the GetComponent&lt;UIGrid&gt; calls in CreateButtons and OnRemoveButton find a
/// grid.
/// </summary>
[RequireComponent(typeof(UIGrid))]
public class PMProductsList : MonoBehaviour {
    private const float AVAILABLE_PRODUCTS_TIMEOUT = 10f;
    private const float PURCHASE_TIMEOUT = 10f;
    /// <summary>
    /// Seconds between retries after a failed product-list request, so requests repeat every 2 s
    /// until one succeeds or the view is disabled.
    /// </summary>
    private const float GET_AVAILABLE_PRODUCTS_INTERVAL = 2f;

    public SimpleMonit simplePanel;
    public ConfirmMonit confirmPanel;
    public ConfirmRejectMonit confirmCancelPanel;
    /// <summary>
    /// Prefabs instantiated after the products on every rebuild, whatever the tab, and tracked in
    /// buttons so they are destroyed along with the products.
    /// </summary>
    public GameObject[] extraItems;
    public PMPurchaseController.TabType currentTabType = PMPurchaseController.TabType.Weapons;
	/// <summary>
	/// Grid cell width for the Weapons tab; every other tab uses narrowCellWidth.
	/// </summary>
	public int wideCellWidth = 400;
	public int narrowCellWidth = 330;

	private UnityHelpers.Sequence availableProductsRequestTimeout = null;
	/// <summary>
	/// Handle to the scheduled retry, kept so it can be aborted before a new one is scheduled or
	/// when the view is disabled.
	/// </summary>
	private UnityHelpers.Sequence delayedAvailableProductsRequest = null;
	/// <summary>
	/// Static, so it is shared by every instance. While it is true, further failures do not reopen
	/// the error dialog, so a run of automatic retries shows the message once. A successful load or
	/// InitializeView resets it.
	/// </summary>
	static bool availableProductsUnavailable = false;


	/// <summary>
	/// Every GameObject this list instantiated under the grid, both products and extra items;
	/// RemoveButtons and SetButtonsEnabled act only through this list.
	/// </summary>
	private List<GameObject> buttons;
	/// <summary>
	/// Product waiting for the user's answer in the confirm/cancel dialog; both dialog handlers
	/// reset it to null.
	/// </summary>
	private PMProductInfo productInfoPending = null;
	/// <summary>
	/// Prevents double registration, because InitializeView runs from both OnEnable and
	/// OnApplicationFocus.
	/// </summary>
	private bool eventsRegistered = false;
	/// <summary>
	/// Set by purchase and restore requests and cleared only by the purchase success and failure
	/// handlers; while it is set, regaining focus does not rebuild the list.
	/// </summary>
	private bool purchaseInProgress = false;


	//---------------------------------------------
	void Awake() {
        if (simplePanel == null)
            DDebug.LogWarning("simplePanel property was not set.", LogTags.UI);
		if (confirmPanel == null)
			DDebug.LogWarning("confirmPanel property was not set.", LogTags.UI);
		if (confirmCancelPanel == null)
			DDebug.LogWarning("ConfirmCancelPanel property was not set", LogTags.UI);
		// Created before any rebuild, so RemoveButtons and SetButtonsEnabled start with an empty
		// list.
		buttons = new List<GameObject>();

		// Both helpers return early when the object is inactive in the hierarchy, so on an
		// inactive object these calls do nothing.
		HideConfirmPanel();
		HideSimpleMonit();
	}
	//---------------------------------------------
	void OnDestroy() {
		DisableView();
	}
	//---------------------------------------------
	void OnDisable() {
		DisableView();
	}

	//---------------------------------------------
	void OnApplicationFocus(bool focus) {
		// When we return from purchase operation, we need to refresh the inventory.
		if (!purchaseInProgress && focus) {
            InitializeView();
		}
	}

	//---------------------------------------------
	void OnEnable() {
        InitializeView();
	}

	//---------------------------------------------
	void OnAvailableProductsReceived(List<PMProductInfo> availableProducts) {
		// The list passed in is not read; CreateButtonsOnEvent rebuilds from the controller's
		// defined products.
		KillAvailableProductsRequestTimeout();
		HideSimpleMonit();

		CreateButtonsOnEvent();
		SetButtonsEnabled(true);
		availableProductsUnavailable = false;
	}

	//---------------------------------------------
	void OnAvailableProductsFailed(string message) {

		KillAvailableProductsRequestTimeout();
		HideSimpleMonit();
		// Shows the dialog only on the first failure of a run; later retries fail silently until a
		// success resets the flag.
		if (!availableProductsUnavailable) {
			DisplayConfirmPanel(Localization.Get("popupproblemheader"), message);
		}
		SetButtonsEnabled(false);
		availableProductsUnavailable = true;
		// Schedules a retry only while active. DelayedGetAvailableProducts aborts any retry that
		// is already pending, so at most one is queued.
		if (gameObject.activeInHierarchy) {
			DelayedGetAvailableProducts(GET_AVAILABLE_PRODUCTS_INTERVAL);
		}
	}

	//---------------------------------------------
	void OnPurchaseSuccess(PMProductInfo productInfo, string receipt, string receiptSignature) {
		purchaseInProgress = false;

		// The product is stored before the rebuild, so the new buttons are built after the
		// purchase is recorded.
		PersistentDataAccessors.AbsorbBoughtProduct(productInfo);
		CreateButtonsOnEvent();
		DisplayProductPurchased(productInfo);

		//------------------------------------------------------------------
		switch (productInfo.itemName)	{

			case "coin1":
				GameEventCollection.EventSend_Count(46);
				break;
			case "coin2":
				GameEventCollection.EventSend_Count(47);
				break;
			case "coin3":
				GameEventCollection.EventSend_Count(48);
				break;
			case "coin4":
				GameEventCollection.EventSend_Count(49);
				break;
			case "coin5":
				GameEventCollection.EventSend_Count(50);
				break;
			case "coin6":
				GameEventCollection.EventSend_Count(51);
				break;

			case "eagle1":
				GameEventCollection.EventSend_Count(52);
				break;
			case "eagle2":
				GameEventCollection.EventSend_Count(53);
				break;
			case "eagle3":
				GameEventCollection.EventSend_Count(54);
				break;
			case "eagle4":
				GameEventCollection.EventSend_Count(55);
				break;
			case "eagle5":
				GameEventCollection.EventSend_Count(56);
				break;
			case "eagle6":
				GameEventCollection.EventSend_Count(57);
				break;

			case "minigun":
				GameEventCollection.EventSend_Count(58);
				break;
			case "DAO12":
				GameEventCollection.EventSend_Count(59);
				break;
			default:
				break;

		}


	}
	//---------------------------------------------
	void OnPurchaseFailed(string message) {
		purchaseInProgress = false;

		DisplayConfirmPanel(Localization.Get("popuppurchasesucceedfailed"), message);
	}
	//---------------------------------------------
	void OnTabChange(PMPurchaseController.TabType tabType) {
		// Stored before the rebuild, because CreateButtons reads currentTabType for both the cell
		// width and the product filter.
		currentTabType = tabType;
		CreateButtonsOnEvent();
	}

	//---------------------------------------------
	void OnCurrButtonClick(PMProductInfo productInfo) {
		DDebug.Log("OnCurrButtonClick OnCurrButtonClick=====================", LogTags.UI);


		// ValidatePurchase returns false after opening a warning dialog; the purchase then
		// proceeds only through OnPendingPurchaseConfirmed.
		if (ValidatePurchase(productInfo))
			PurchaseProduct(productInfo);
		else {
			DDebug.Log("OnCurrButtonClick invalid inf", LogTags.UI);
		}


	}
	//---------------------------------------------
	void OnRestoreButtonClick(PMProductInfo productInfo) {
		DDebug.Log("OnRestoreButtonClick OnRestoreButtonClickOnRestoreButtonClick=====================", LogTags.UI);
        

        ShowOperationInProgressNotification();

		// Blocks the focus-driven rebuild while the platform restore flow runs.
		purchaseInProgress = true;

		PMPurchaseController.Instance.RestorePurchase(productInfo);



	}
	//---------------------------------------------
	void OnPendingPurchaseConfirmed(GameObject go) {
        if (productInfoPending != null) {
		    PurchaseProduct(productInfoPending);
        } else {
            // When no product is pending, a failure dialog with a fixed message is shown instead.
            DisplayConfirmPanel(Localization.Get("popuppurchasesucceedfailed"), "�������\uDB4E\uDF39���ȡ��");
        }

		// Clears the pending product and detaches both callbacks, so a later use of the shared
		// dialog does not call back into this list.
		productInfoPending = null;
		confirmCancelPanel.onConfirmClick = null;
		confirmCancelPanel.onCancelClick = null;
	}
	//---------------------------------------------
	void OnPendingPurchaseCanceled(GameObject go) {
		productInfoPending = null;
		confirmCancelPanel.onConfirmClick = null;
		confirmCancelPanel.onCancelClick = null;
	}

	//---------------------------------------------
	void OnRestoreSuccess() {
		// Requests the product list again; the answer arrives through the
		// AVAILABLE_PRODUCTS_RECEIVED or AVAILABLE_PRODUCTS_FAILED handler.
		GetAvailableProducts();
	}

	//---------------------------------------------
	void InitializeView() {
		// Event names and handlers here must match those in DisableView for unregistration to pair
		// with registration.
		if (!eventsRegistered) {
            EvtBase<EvtDelegate<List<PMProductInfo>>>.Register("PMPurchaseController.AVAILABLE_PRODUCTS_RECEIVED", OnAvailableProductsReceived);
			EvtBase<EvtDelegate<string>>.Register("PMPurchaseController.AVAILABLE_PRODUCTS_FAILED", OnAvailableProductsFailed);
			EvtBase<EvtDelegate<PMProductInfo, string, string>>.Register("PMPurchaseController.PURCHASE_SUCCESS", OnPurchaseSuccess);
			EvtBase<EvtDelegate<string>>.Register("PMPurchaseController.PURCHASE_FAILED", OnPurchaseFailed);
			EvtBase<EvtDelegate>.Register("PMPurchaseController.RESTORE_SUCCESS", OnRestoreSuccess);
			EvtBase<EvtDelegate<PMPurchaseController.TabType>>.Register("OnTabChange", OnTabChange);
			EvtBase<EvtDelegate<PurchaseButtonBase>>.Register("PurchaseButtonBase.REMOVE_BUTTON", OnRemoveButton);
			eventsRegistered = true;
		}
		HideSimpleMonit();

		// Rebuilds from the controller, re-enables the buttons and clears the shared failure flag,
		// without waiting for a fresh product request.
		CreateButtonsOnEvent();
		SetButtonsEnabled(true);
		availableProductsUnavailable = false;

	}

	//---------------------------------------------
	void OnRemoveButton(PurchaseButtonBase btn) {
		// Removes the button from tracking before destroying it, so a later RemoveButtons does not
		// destroy it a second time, and then re-lays out the grid.
		buttons.Remove(btn.gameObject);
		NGUITools.Destroy(btn.gameObject);
		UIGrid grid = GetComponent<UIGrid>();
		grid.Reposition();
		grid.repositionNow = true;
	}

	void DisableView() {
		EvtBase<EvtDelegate<List<PMProductInfo>>>.Unregister("PMPurchaseController.AVAILABLE_PRODUCTS_RECEIVED", OnAvailableProductsReceived);
		EvtBase<EvtDelegate<string>>.Unregister("PMPurchaseController.AVAILABLE_PRODUCTS_FAILED", OnAvailableProductsFailed);
		EvtBase<EvtDelegate<PMProductInfo, string, string>>.Unregister("PMPurchaseController.PURCHASE_SUCCESS", OnPurchaseSuccess);
		EvtBase<EvtDelegate<string>>.Unregister("PMPurchaseController.PURCHASE_FAILED", OnPurchaseFailed);
		EvtBase<EvtDelegate>.Unregister("PMPurchaseController.RESTORE_SUCCESS", OnRestoreSuccess);
		EvtBase<EvtDelegate<PMPurchaseController.TabType>>.Unregister("OnTabChange", OnTabChange);
		EvtBase<EvtDelegate<PurchaseButtonBase>>.Unregister("PurchaseButtonBase.REMOVE_BUTTON", OnRemoveButton);
		// Cleared so the next InitializeView registers the handlers again.
		eventsRegistered = false;
		KillDelayedGetAvailableProducts();

		HideSimpleMonit();
	}
    //---------------------------------------------
    void GetAvailableProducts()
    {
        DDebug.Log("Get Available Products for the list", LogTags.Store);
        // Aborts any scheduled retry, so a direct request and a queued one do not both fire.
        KillDelayedGetAvailableProducts();
        PMPurchaseController.Instance.RequestAvailableProducts();
    }

	//---------------------------------------------
	void DelayedGetAvailableProducts(float delay) {
		KillDelayedGetAvailableProducts();
		// The handle is stored so KillDelayedGetAvailableProducts can abort this call.
		delayedAvailableProductsRequest = UnityHelpers.Delayed.Call(delay, GetAvailableProducts);
	}
	//---------------------------------------------
	void KillDelayedGetAvailableProducts() {
		if (delayedAvailableProductsRequest != null) {
			delayedAvailableProductsRequest.Abort();
			delayedAvailableProductsRequest = null;
		}
	}

	//---------------------------------------------
	void AvailableProductsRequestTimeout() {
		KillAvailableProductsRequestTimeout();
		// A timeout goes through the same failure path, so it gets the same dialog and retry
		// scheduling.
		OnAvailableProductsFailed(Localization.Get("downloaderrorconnectiondescription"));
		availableProductsUnavailable = true;
	}

	//---------------------------------------------
	void KillAvailableProductsRequestTimeout() {
		if (availableProductsRequestTimeout != null) {
			availableProductsRequestTimeout.Abort();
			availableProductsRequestTimeout = null;
		}
	}
	//---------------------------------------------
	bool ValidatePurchase(PMProductInfo productInfo) {
		// Picks the product's weapon with the highest MaxWeaponPower; for gears with 5 and 8 it
		// keeps 8. Non-weapon gears are ignored.
		WeaponItem maxweapon = null;
		foreach (var gear in productInfo.gears) {
			WeaponItem weap = gear.gearItem as WeaponItem;
			if (weap != null)
				if(maxweapon == null || maxweapon.MaxWeaponPower < weap.MaxWeaponPower)
					maxweapon = weap;
		}

		// The first owned weapon whose WeaponPower exceeds the chosen weapon's weaponBasePower
		// opens a warning and returns false. Example: owned power 12 against base 10, owned max 15
		// against product max 20 gives 15 < 20, so warningdescription1 is shown. Products with no
		// weapon always pass.
		if (maxweapon != null) {
			List<GearItem> currWeapons = EquipmentManager.GetBoughtWeapons();
			// The foreach casts each GearItem to WeaponItem, so every entry returned by
			// GetBoughtWeapons must be a WeaponItem or the loop throws InvalidCastException.
			foreach (WeaponItem weapItem in currWeapons) {
				if (weapItem.WeaponPower > maxweapon.weaponBasePower) {
					if (weapItem.MaxWeaponPower < maxweapon.MaxWeaponPower) {
						productInfoPending = productInfo;
						DisplayConfirmCancelPanel(Localization.Get("warning"), Localization.Get("warningdescription1"), OnPendingPurchaseConfirmed, OnPendingPurchaseCanceled);
						return false;
					} else {
						productInfoPending = productInfo;
						DisplayConfirmCancelPanel(Localization.Get("warning"), Localization.Get("warningdescription2"), OnPendingPurchaseConfirmed, OnPendingPurchaseCanceled);
						return false;
					}
				}
			}
		}

		return true;
	}
	//---------------------------------------------
	void RemoveButtons() {
		if (buttons != null) {
			foreach (GameObject button in buttons) {
                NGUITools.Destroy(button);
			}
			buttons.Clear();
		}
	}
	//---------------------------------------------
	void SetButtonsEnabled(bool value) {
		if (buttons != null) {
			PurchaseButtonBase btnBase;
			foreach (var button in buttons) {
				btnBase = button.GetComponent<PurchaseButtonBase>();
				// Entries without a PurchaseButtonBase, such as extra items that lack one, are
				// skipped.
				if (btnBase != null) {
					btnBase.Enabled = value;
				}
			}
		}
	}

	//---------------------------------------------
	void CreateButtonsOnEvent() {
		CreateButtons();
	}

	//---------------------------------------------
	void CreateButtons() {
		UIGrid uiGrid = GetComponent<UIGrid>();
		if (currentTabType == PMPurchaseController.TabType.Weapons)
		{
			uiGrid.cellWidth = wideCellWidth;
		}
		else
		{
			uiGrid.cellWidth = narrowCellWidth;
		}
		// Sorting None keeps insertion order, so the promo-first order from SortByPromo reaches
		// the layout.
		uiGrid.sorting = UIGrid.Sorting.None;
		// Every child is unparented, tracked or not, so objects whose destruction Unity defers
		// until the end of the frame are no longer laid out by the grid.
		foreach (Transform tr in transform)
			tr.parent = null;

		RemoveButtons();
		PMPurchaseController inst = PMPurchaseController.Instance;

		// Promos are placed first, then finished promotions are cleared with a null argument.
		List<PMProductInfo> lst = SortByPromo(inst.GetAllDefinedProducts());
		PeriodicalPromotions.ClearAllFinishedPromos(null);

		foreach (var product in lst) {
			AddProduct(product);
		}
		// Extra items always follow the products.
		for (var i = 0; i < extraItems.Length; i++) {
            GameObject go = NGUITools.AddChild(this.gameObject, extraItems[i]);
            buttons.Add(go);
        }

		//needed to call ReAlign method via AutoAnchor object
		transform.parent.GetComponent<UIPanel>().SetDirty();
		// Repositions now and flags a second reposition, so the layout is recomputed again after
		// the panel refresh.
		uiGrid.Reposition();
		uiGrid.repositionNow = true;
	}
	//---------------------------------------------
	List<PMProductInfo> SortByPromo(PMProductInfo[] array) {
		List<PMProductInfo> lst = new List<PMProductInfo>();
		foreach (PMProductInfo info in array) {
			// Each promo goes to index 0, so promos appear first in the reverse of their input
			// order and the others keep their order: [a, promo1, b, promo2] becomes [promo2,
			// promo1, a, b].
			if (info.productID.Contains("promo")) lst.Insert(0, info);
			else lst.Add(info);
		}

		return lst;
	}

	//---------------------------------------------
	void AddProduct(PMProductInfo productInfo) {
		if (!productInfo.visibleInStore) return;

		if (productInfo.tabType != currentTabType) return;

		// Hides non-consumable weapon products that have a true ObscuredPrefs entry under their
		// productID.
		if (productInfo.tabType == PMPurchaseController.TabType.Weapons && !productInfo.consumable && CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey(productInfo.productID) && CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool(productInfo.productID))
			return;
		if (productInfo.tabType == PMPurchaseController.TabType.Weapons ) {
            // Unlike ValidatePurchase, this loop keeps the weapon with the lowest MaxWeaponPower.
            WeaponItem maxweapon = null;
            foreach (var gear in productInfo.gears) {
                WeaponItem weap = gear.gearItem as WeaponItem;
                if (weap != null)
                    if (maxweapon == null || maxweapon.MaxWeaponPower > weap.MaxWeaponPower)
                        maxweapon = weap;
            }

            if (maxweapon != null) {
                // Level is the count of leading unlocked mission sets, with a minimum of 1. For
                // unlocked, unlocked, locked, unlocked it is 2; an empty list or a locked first
                // set gives 1.
                int level = 1;
                List<ChallengeMissionSet> missionSets = UnityHelpers.MonoSingleton<PersistentAssets>.instance.allWorldsMissions.missionSets;
                for(int w = 0;w < missionSets.Count;w++) {
                    if (missionSets[w].Locked) {
                        break;
                    } else {
                        level = w + 1;
                    }
                }
                // A weapon product is shown only when its chosen weapon's tier equals that level.
                if (maxweapon.tier != level)
                    return;
            }	
		}
        

        GameObject go = NGUITools.AddChild(this.gameObject, productInfo.buttonPrefab);
		if (go == null) {
			Debug.LogError("Can't instationate products list button.");
			return;
		}

        // Every product button gets the same name, so buttons are told apart through the buttons
        // list, not by name.
        go.name = "Product";
		PurchaseButtonBase purchaseButtonBase = go.GetComponent<PurchaseButtonBase>();
		if (purchaseButtonBase == null) {
			Debug.LogError("Invalid products list button prefab - missing PurchaseButton component.");
			return;
		}

		purchaseButtonBase.SetProduct(productInfo);
		purchaseButtonBase.AddClickHandler(OnCurrButtonClick);

		// Only the PurchaseButton subtype gets a restore handler.
		if (go.GetComponent<PurchaseButton>())
			go.GetComponent<PurchaseButton>().SetRestoreButton(OnRestoreButtonClick);

		// Tracked only after every check passes; a button that fails the component check stays in
		// the grid but is not in buttons.
		buttons.Add(go);
	}

	//---------------------------------------------
	void PurchaseProduct(PMProductInfo productInfo) {
		// The result arrives later through the PURCHASE_SUCCESS or PURCHASE_FAILED handler, both
		// of which clear purchaseInProgress.
		ShowOperationInProgressNotification();

		purchaseInProgress = true;

		PMPurchaseController inst = PMPurchaseController.Instance;
		inst.PurchaseProduct(productInfo);
	}


	//HUD WINDOWS MANIPULATIONS

	//---------------------------------------------
	void HideSimpleMonit() {		
		// Each HUD helper below returns immediately when the object is inactive, so panels are not
		// touched while the list is hidden.
		if (!gameObject.activeInHierarchy) return;
		if (simplePanel != null)
			simplePanel.Hide();
	}
	//---------------------------------------------
	void ShowLoadingNotification() {
        if ( ! gameObject.activeInHierarchy) return;
        if (simplePanel != null) {
			simplePanel.SetTitle(Localization.Get("operationInProgressHeader"));
			simplePanel.SetMessage(Localization.Get("PopupLoadingData"));
			simplePanel.Show();
		}
	}
	//---------------------------------------------
	void ShowOperationInProgressNotification() {
        if ( ! gameObject.activeInHierarchy) return;
        if (simplePanel != null) {
			simplePanel.SetTitle(Localization.Get("operationInProgressHeader"));
			simplePanel.SetMessage(Localization.Get("operationInProgressDescription"));
			simplePanel.Show();
		}
	}

	//---------------------------------------------
	void HideConfirmPanel() {
        if ( ! gameObject.activeInHierarchy) return;
        if (confirmPanel != null)
			confirmPanel.Hide();
	}
	//---------------------------------------------
	void DisplayConfirmPanel(string title, string message) {
        if ( ! gameObject.activeInHierarchy) return;
        confirmPanel.SetTitle(title);
		confirmPanel.SetMessage(message);
		confirmPanel.Show();

		HideSimpleMonit();
	}
	//---------------------------------------------
	void DisplayProductPurchased(PMProductInfo productInfo) {
        if ( ! gameObject.activeInHierarchy) return;
        if (confirmPanel != null) {
			confirmPanel.SetTitle(Localization.Get("PopupPurchaseSucceedHeader"));
			// The message is the product name followed by the localized success text.
			confirmPanel.SetMessage(productInfo.name + " " + Localization.Get("PopupPurchaseSucceedDescription"));
			confirmPanel.Show();
		}

		HideSimpleMonit();
	}
	//---------------------------------------------
	void DisplayConfirmCancelPanel(string title, string message, System.Action<GameObject> onConfirm = null, System.Action<GameObject> onCancel = null) {
        if ( ! gameObject.activeInHierarchy) return;
        
        if (confirmCancelPanel != null) {
			confirmCancelPanel.SetTitle(title);
			confirmCancelPanel.SetMessage(message);
			confirmCancelPanel.onConfirmClick = onConfirm;
			confirmCancelPanel.onCancelClick = onCancel;
			confirmCancelPanel.Show();

			// The progress panel is hidden only when the dialog is actually shown.
			HideSimpleMonit();
		}
	}
}
