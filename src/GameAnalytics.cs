/*
 * Subscribes a persistent singleton to gameplay, purchase and UI events, and applies remotely
 * supplied engage parameters to game balance and promotions. Start subscribes handler methods to
 * named EvtBase events and OnDestroy unsubscribes them. The screen and popup handlers keep the
 * histories that GetPrevScreen and GetCurrScreen read. GetEngageParams turns an engage response
 * dictionary into DeltaEngageParams. SetGameConfig writes those parameters into missions, energy,
 * health and upgrade settings, and SetIAPPromo uses them to request store products and show an
 * offer popup, with a timeout. Static helpers pick a weapon for a special offer from price,
 * balance and currency, and switch the stored engage endpoint between its debug and production
 * values.
 */
using UnityEngine;
using UnityHelpers;
using Action = System.Action;
using com.adjust.sdk;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Linq;
using UnityEngine.SceneManagement;

public class GameAnalytics : MonoSingleton<GameAnalytics>
{
    /// <summary>
    /// Outcome of a prompt shown to the player. The rate, currency promo and special promo result
    /// events registered in Start carry one of these values.
    /// </summary>
    public enum ActionResult 
    {
        success,
        failed,
        canceled,
        notTaken,
        later
    };

    public const string PRECISE_VERSION = "";

    /// <summary>
    /// Holds "?" only until Awake replaces it with the bundle version text.
    /// </summary>
    private string _clientVersion = "?";

    private const string KEY = "YOUR_DELTADNA_ENVIRONMENT_KEY";
    private const string COLLECT_URL = "http://collectYOUR_ACCOUNT.deltadna.net/collect/api";
    /// <summary>
    /// Not const, because Awake reloads it from PlayerPrefs and SwitchEngageURLs overwrites it.
    /// Being static, the choice is shared by every caller and survives restarts through the stored
    /// preference.
    /// </summary>
    private static string ENGAGE_URL = "http://www.deltadna.net/qa/engage";
    private const string ENGAGE_DEBUG_URL = "http://www.deltadna.net/qa/engage/YOUR_DELTADNA_ENVIRONMENT_KEY";
    private const string ENGAGE_PRODUCTION_URL = "http://engageYOUR_ACCOUNT.deltadna.net";
    /// <summary>
    /// Soft and hard currency names and their types. GetCurrencyType(string) maps only the exact
    /// hard name to the premium type, so any other string, including null, yields the grind type.
    /// </summary>
    private const string SOFT_CURRENCY_NAME = "GOLD";
    private const string HARD_CURRENCY_NAME = "EAGLES";
    private const string CURRENCY_TYPE_GRIND = "GRIND";
    private const string CURRENCY_TYPE_PREMIUM = "PREMIUM";
    private const string TRANSACTION_TYPE_PURCHASE = "PURCHASE";

    /// <summary>
    /// Event names that other components raise through EvtBase. Start subscribes handlers to these
    /// names, and other classes can reference them because they are public constants.
    /// </summary>
    public const string EVT_POPUP_CLOSED = "GameAnalytics.PopupClosed";
    public const string EVT_NEW_POPUP = "GameAnalytics.NewPopup";
    public const string EVT_NEW_SCREEN = "GameAnalytics.NewScreenShowed";
    public const string EVT_APP_LOADING = "GameAnalytics.ApplicationLoading";
    public const string EVT_SHORT_ON_RAM = "GameAnalytics.ShortOnRAM";
    public const string EVT_BUNDLE = "GameAnalytics.Bundle";

    public const string EVT_MISSION_FAILED = "GameAnalytics.MissionFailed";
    public const string EVT_MISSION_STARTED = "GameAnalytics.MissionStarted";
    public const string EVT_MISSION_SELECTED = "GameAnalytics.MissionSelected";
    public const string EVT_MISSION_COMPLETED = "GameAnalytics.MissionCompleted";
    public const string EVT_MISSION_ABANDONED = "GameAnalytics.MissionAbandoned";
    public const string EVT_LEVEL_UP = "GameAnalytics.LevelUp";

    public const string EVT_ENERGY_BOUGHT = "GameAnalytics.EnergyBought";
    public const string EVT_DAILY_BONUS = "GameAnalytics.DailyBonusCollected";
    public const string EVT_CURRENCY_BONUS = "GameAnalytics.CurrencyBonusCollected";
    public const string EVT_SETTINGD_CHANGE = "GameAnalytics.GameSettingsChange";

    public const string EVT_RATE_RESULT = "GameAnalytics.RateActionResult";

    public const string EVT_CURRENCY_PROMO_TERMINATED = "GameAnalytics.CurrencyPromoTerminated";
    public const string EVT_CURRENCY_PROMO_RESULT = "GameAnalytics.CurrencyPromoResult";
    public const string EVT_SPECIAL_PROMO_RESULT = "GameAnalytics.SpecialPromoResult";

    public const string EVT_ADJUST_RESPONSE = "GameAnalytics.AdjustResponse";

    public const string EVT_NOTIFICATION_OPENED = "GameAnalytics.NotificationOpened";

    public const string EVT_SHORT_ON_CURRENCY = "GameAnalytics.ShortOnCurrency";
    public const string EVT_INSTANT_UPGRADE_DELIVERY = "GameAnalytics.InstantUpgradeDelivery";

    public const string EVT_GENUINE = "GameAnalytics.Genuine";
    public const string EVT_MISSION_PROGRESS = "GameAnalytics.MissionProgress";

    public const string DP_MISSION_FAILED = "missionFailedDP";
    public const string DP_MISSION_FAILED_AD = "missionFailedAdDP";
    public const string DP_MISSION_COMPLETED = "missionCompletedDP";
    public const string DP_MISSION_COMPLETED_AD = "missionCompletedAdDP";
    public const string DP_CONFIG = "configDP";
    public const string DP_SHORT_ON_CURRENCY = "shortOnCurrencyDP";
    public const string DP_MAIN_SCREEN = "mainScreenDP";
    public const string DP_MAIN_SCREEN_AD = "mainScreenAdDP";
    public const string DP_MISSION_MAP = "missionMapDP";
    public const string DP_MISSION_MAP_AD = "missionMapAdDP";

    private bool _started;

    /// <summary>
    /// Names of open popups in the order they were opened. OnPopupClosed removes by name, so popups
    /// may close in any order.
    /// </summary>
    private List<string> _popupsStack;
    /// <summary>
    /// Append-only list of scene and map view names. Nothing in this class trims it, so it grows
    /// for the whole session while the singleton lives across scene loads.
    /// </summary>
    private List<string> _screensHistory;

    private bool isPersitentObjectLoaded
    {
        get
        {
            if (!_isPersitentObjectLoaded)
            {
                if (GameObject.Find("PersistentObject") != null)
                {
                    _isPersitentObjectLoaded = true;
                    return true;
                }
                return false;
            }
            else return true;
        }
    }

    private bool _isPersitentObjectLoaded;

    /// <summary>
    /// PlayerPrefs key shared by Awake, SwitchEngageURLs and IsEngageURLDebug. All three fall back
    /// to the production URL when the key is absent.
    /// </summary>
    private const string ENGAGE_URL_KEY = "engageURLforDDNA";

    private bool _googleAnalsIDLogged;

    private static int checkpointIndex;

    /// <summary>
    /// Cached on the first OnMissionProgress call that finds PersistentAssets, then reused without
    /// re-reading the asset.
    /// </summary>
    private List<ChallengeMission> firstWorldMissions;

    /// <summary>
    /// Pending delayed call that ends a promo request if the product list does not arrive in time.
    /// It is null when no timeout is running.
    /// </summary>
    private Sequence availableProductsTimeout;

    /// <summary>
    /// Context of the single promo request in flight. It is null when none is pending, and a new
    /// SetIAPPromo call replaces it.
    /// </summary>
    private IAPPromoData iapPromoData;

    /// <summary>
    /// Cached by SetGameConfig on first use. If PersistentAssets has no mission data yet, a later
    /// call tries again.
    /// </summary>
    private AllChallengeMissions allWorldsMissions;

    private static Dictionary<string, int> kn;

    public void OnApplicationPause(bool pause)
    {
        if (_started)
        {
        }
    }

    public void OnApplicationQuit()
    {
        if (_started)
        {
        }
    }

    /// <summary>
    /// Runs once when the object is created and prepares state that Start and the event handlers
    /// need, so the lists exist before any event arrives.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // Restores the endpoint chosen earlier by SwitchEngageURLs. With no stored value it starts
        // on production.
        ENGAGE_URL = PlayerPrefs.GetString(ENGAGE_URL_KEY, ENGAGE_PRODUCTION_URL);

        // Keeps the analytics object, and with it the screen and popup histories, alive across
        // scene loads.
        DontDestroyOnLoad(gameObject);

        // Concatenating string.Empty turns the version value into a string; a null string becomes
        // an empty one.
        _clientVersion = CurrentBundleVersion.version + string.Empty;

        _screensHistory = new List<string>();
        _popupsStack = new List<string>();
    }

    /// <summary>
    /// Records the opening scene, then subscribes every handler. _started is set only after all the
    /// registrations.
    /// </summary>
    void Start()
    {
        // Seeds the screen history with the active scene directly, because no EVT_NEW_SCREEN event
        // has been raised for the first scene before the subscription below exists.
        OnNewScreen(SceneManager.GetActiveScene().name);
        EvtBase<EvtDelegate<bool, int, int>>.Register(EVT_ENERGY_BOUGHT, OnEnergyBought);
        EvtBase<EvtDelegate<GearItem>>.Register("UserBuyItem", OnUserBoughtItem);
        EvtBase<EvtDelegate<GearItem, string, GearItemUpgrade, int>>.Register("UserUpgradeItem", OnUserUpgradedItem);
        EvtBase<EvtDelegate<ChallengeMission, string, float, float, float>>.Register(EVT_MISSION_FAILED, OnMissionFailed);
        EvtBase<EvtDelegate<ChallengeMission>>.Register(EVT_MISSION_STARTED, OnMissionStarted);
        EvtBase<EvtDelegate<ChallengeMission>>.Register(EVT_MISSION_SELECTED, OnMissionSelected);
        EvtBase<EvtDelegate<ChallengeMission, float, float, float, float>>.Register(EVT_MISSION_COMPLETED, OnMissionCompleted);
        EvtBase<EvtDelegate>.Register("ExitToMainMenuClicked", OnMissionAbandoned);

        EvtBase<EvtDelegate<string, float>>.Register(EVT_LEVEL_UP, OnLevelUp);
        EvtBase<EvtDelegate<PMProductInfo, string, string>>.Register("PMPurchaseController.PURCHASE_SUCCESS", OnProductPurchaseSuccess);
        EvtBase<EvtDelegate<bool, int, GearItem>>.Register(EVT_DAILY_BONUS, OnDailyBonus);
        EvtBase<EvtDelegate<bool, int>>.Register(EVT_CURRENCY_BONUS, OnCurrencyBonus);
        EvtBase<EvtDelegate<string, string>>.Register(EVT_SETTINGD_CHANGE, OnSettingsChanged);
        EvtBase<EvtDelegate<ActionResult>>.Register(EVT_RATE_RESULT, OnGameRateResult);

        EvtBase<EvtDelegate>.Register(EVT_CURRENCY_PROMO_TERMINATED, OnCurrencyPromoTerminated);
        EvtBase<EvtDelegate<ActionResult>>.Register(EVT_CURRENCY_PROMO_RESULT, OnCurrencyPromoResult);
        EvtBase<EvtDelegate<ActionResult>>.Register(EVT_SPECIAL_PROMO_RESULT, OnSpecialOfferResult);
        EvtBase<EvtDelegate<AdjustAttribution>>.Register(EVT_ADJUST_RESPONSE, OnAdjustResponse);

        EvtBase<EvtDelegate<int, bool, string>>.Register(EVT_NOTIFICATION_OPENED, OnNotificationOpened);
        EvtBase<EvtDelegate<GearItem>>.Register("activateBonus", OnPowerUpUsed);

        EvtBase<EvtDelegate<bool, int, string>>.Register(EVT_SHORT_ON_CURRENCY, OnShortOnCurrency);
        EvtBase<EvtDelegate<bool, int>>.Register(EVT_INSTANT_UPGRADE_DELIVERY, OnInstantUpgradeDeliveryBought);

        EvtBase<EvtDelegate<string>>.Register(EVT_GENUINE, OnApplicationGenuine);
        EvtBase<EvtDelegate<string>>.Register("PMPurchaseController.PURCHASE_FAILED", OnPurchaseFailed);
        EvtBase<EvtDelegate<string>>.Register(EVT_MISSION_PROGRESS, OnMissionProgress);

        EvtBase<EvtDelegate<string>>.Register(EVT_APP_LOADING, OnAppLoading);
        EvtBase<EvtDelegate<string>>.Register(EVT_BUNDLE, OnBundle);
        EvtBase<EvtDelegate>.Register(EVT_SHORT_ON_RAM, OnShortOnRam);

        EvtBase<EvtDelegate<string>>.Register("UIMapShowNode", OnUIMapShowNodeEvent);
        EvtBase<EvtDelegate<string>>.Register("UIMapShowNodeAfterIntro", OnUIMapShowNodeAfterIntroEvent);

        EvtBase<EvtDelegate<string>>.Register(EVT_NEW_SCREEN, OnNewScreen);
        EvtBase<EvtDelegate<string>>.Register(EVT_NEW_POPUP, OnNewPopup);
        EvtBase<EvtDelegate<string>>.Register(EVT_POPUP_CLOSED, OnPopupClosed);

        // Set last, so code checking _started knows all subscriptions are in place.
        _started = true;
    }

    private void OnShortOnRam()
    {

    }

    private void OnAppLoading(string stage)
    {

    }

    private void OnBundle(string state)
    {

    }

    /// <summary>
    /// Appends each reported screen, including repeats. For example, after A then B then A, the
    /// history is [A, B, A].
    /// </summary>
    private void OnNewScreen(string screenName)
    {
        _screensHistory.Add(screenName);
    }

    /// <summary>
    /// Map node views share the screen history, so GetPrevScreen and GetCurrScreen can return a map
    /// view name as well as a scene name.
    /// </summary>
    private void OnUIMapShowNodeEvent(string view)
    {
        _screensHistory.Add(view);
    }

    private void OnUIMapShowNodeAfterIntroEvent(string view)
    {
    }

    private void LogDeltaScreen(string screenName)
    {

    }

    /// <summary>
    /// Duplicates are allowed; opening the same popup twice stores two entries.
    /// </summary>
    private void OnNewPopup(string popupName)
    {
        _popupsStack.Add(popupName);
    }

    /// <summary>
    /// Removes the first entry with the matching name. For example, [Shop, Shop, Settings] becomes
    /// [Shop, Settings] when Shop closes. Closing a name that is not in the list leaves the list
    /// unchanged, because List.Remove just returns false.
    /// </summary>
    private void OnPopupClosed(string popupName)
    {
        if (_popupsStack.Count > 1)
        {
            if (_popupsStack.Contains(popupName))
            {
                _popupsStack.Remove(popupName);
            }
        }
        else _popupsStack.Remove(popupName);
    }

    private void OnEnergyBought(bool currencyTypeIsSoft, int price, int amount)
    {
        string currencyName = currencyTypeIsSoft ? SOFT_CURRENCY_NAME : HARD_CURRENCY_NAME;
        string currencyType = GetCurrencyType(currencyName);
    }

    private void OnUserBoughtItem(GearItem item)
    {
        string currencyName = item.currencyTypeIsSoft ? SOFT_CURRENCY_NAME : HARD_CURRENCY_NAME;
        string currencyType = GetCurrencyType(currencyName);
    }

    private void OnInstantUpgradeDeliveryBought(bool isCurrencySoft, int price)
    {
        string currencyName = isCurrencySoft ? SOFT_CURRENCY_NAME : HARD_CURRENCY_NAME;
        string currencyType = GetCurrencyType(currencyName);
    }

    private void OnUserUpgradedItem(GearItem item, string name, GearItemUpgrade upgrade, int upgradeLevel)
    {
        string currencyName = upgrade.currencyTypeIsSoft ? SOFT_CURRENCY_NAME : HARD_CURRENCY_NAME;
        string currencyType = GetCurrencyType(currencyName);
    }

    private void OnMissionAbandoned()
    {
    }

    private void OnMissionCompleted(ChallengeMission mission, float reward, float fps, float minFrameTime, float maxFrameTime)
    {
    }

    private void OnMissionFailed(ChallengeMission mission, string reason, float fps, float minFrameTime, float maxFrameTime)
    {
    }

    private void OnMissionStarted(ChallengeMission mission)
    {
        checkpointIndex = 0;
    }

    private void OnMissionSelected(ChallengeMission mission)
    {
    }

    private void OnLevelUp(string rankName, float hardCurrencyBonus)
    {
    }

    private void OnDailyBonus(bool currencyTypeIsSoft, int bonus, GearItem item = null)
    {
        string currencyName = currencyTypeIsSoft ? SOFT_CURRENCY_NAME : HARD_CURRENCY_NAME;
        string currencyType = GetCurrencyType(currencyName);
    }

    private void OnCurrencyBonus(bool currencyTypeIsSoft, int bonus)
    {
        string currencyName = currencyTypeIsSoft ? SOFT_CURRENCY_NAME : HARD_CURRENCY_NAME;
        string currencyType = GetCurrencyType(currencyName);
    }

    private void OnProductPurchaseSuccess(PMProductInfo productInfo, string receipt, string receiptSignature)
    {
        if (!string.IsNullOrEmpty(productInfo.itemName))
        {
            for (int i = 0; i < productInfo.gears.Length; i++)
            {
            }
        }
    }

    private void OnPowerUpUsed(GearItem item)
    {
        ChallengeMission currentMission = ChallengeBalance.instance.currentMission;
    }

    private void OnSettingsChanged(string option, string action)
    {
    }

    private void OnGameRateResult(ActionResult result)
    {
    }

    private void OnCurrencyPromoTerminated()
    {
    }

    private void OnCurrencyPromoResult(ActionResult result)
    {
    }

    private void OnShortOnCurrency(bool isCurrencySoft, int amount, string requestReason)
    {
    }

    private void OnSpecialOfferResult(ActionResult result)
    {
    }

    private void OnAdjustResponse(AdjustAttribution responseData)
    {
    }

    private void OnNotificationOpened(int id, bool launchedApp, string name)
    {
    }

    private void OnApplicationGenuine(string status)
    {
    }

    private void OnPurchaseFailed(string message)
    {
        if (message.Contains("IAP VERIFICATION FAILED."))
        {
        }
    }

    private void OnMissionProgress(string checkpoint)
    {
        // Nothing happens until persistent assets exist, because the mission list below comes from
        // them.
        if (PersistentAssets.instance == null) return;
        if (firstWorldMissions == null)
        {
            // Reads the missions of the first world set (index 0). This needs at least one world
            // in missionSets.
            firstWorldMissions = PersistentAssets.instance.allWorldsMissions.missionSets[0].missions;
        }
        // Continues only while the fourth mission of the first world (index 3) is still locked.
        // That list must hold at least four missions, or the indexer throws.
        if (!firstWorldMissions[3].Locked) return;
        FPSCounter.FPSPerformance performance = FPSCounter.ReadPerformanceData(true);
    }

    /// <summary>
    /// Starts an asynchronous promo request. It stores the context, arms a timeout (two seconds by
    /// default), listens for the product list and asks the purchase controller for it. Either the
    /// product reply or the timeout ends the request through FinishIAPPromoRequest, which calls
    /// onFinish.
    /// </summary>
    public void SetIAPPromo(DeltaEngageParams deltaParams, GameObject host, string currSceneName, Action onFinish = null, float timout = 2f)
    {
        // Overwrites any earlier pending request, so only the most recent call's context and
        // onFinish are used.
        iapPromoData = new IAPPromoData(deltaParams, host, currSceneName, onFinish);
        // Cancels the previous request's timer before arming a new one, so an older timeout cannot
        // finish the new request.
        KillAvailableProductsTimeout();
        // When timout seconds pass without a valid product reply, AvailableProductsRequestTimeout
        // finishes the request and onFinish still runs.
        availableProductsTimeout = Delayed.Call(timout, AvailableProductsRequestTimeout);
        // Subscribes before the request is sent, so a reply raised during RequestAvailableProducts
        // is still received.
        EvtBase<EvtDelegate<List<PMProductInfo>>>.Register("PMPurchaseController.AVAILABLE_PRODUCTS_RECEIVED", OnAvailableProductsReceived);
        // The answer arrives later through the AVAILABLE_PRODUCTS_RECEIVED event, not as a return
        // value.
        PMPurchaseController.Instance.RequestAvailableProducts();
    }

    /// <summary>
    /// Aborts the pending delayed call, if any, and clears the reference, so the call is harmless
    /// when no timer is running.
    /// </summary>
    private void KillAvailableProductsTimeout()
    {
        if (availableProductsTimeout != null)
        {
            availableProductsTimeout.Abort();
        }
        availableProductsTimeout = null;
    }

    /// <summary>
    /// Reached only when the product list did not arrive, or arrived but was ignored by the guards
    /// in OnAvailableProductsReceived. It ends the request the same way a normal reply does.
    /// </summary>
    private void AvailableProductsRequestTimeout()
    {
        FinishIAPPromoRequest();
    }

    /// <summary>
    /// Common exit for every promo outcome. It calls the caller's onFinish, then tears down the
    /// timer, the subscription and the stored context.
    /// </summary>
    private void FinishIAPPromoRequest()
    {
        // onFinish is optional, and iapPromoData may already be null if the request was cleared.
        if (iapPromoData != null && iapPromoData.onFinish != null)
        {
            iapPromoData.onFinish();
        }
        // Runs after the callback, so onFinish still sees the request as active; afterwards any
        // late reply is ignored.
        KillIAPEngageActions();
    }

    /// <summary>
    /// Resets all promo request state: clears the context, stops the timer and drops the
    /// product-list subscription.
    /// </summary>
    private void KillIAPEngageActions()
    {
        iapPromoData = null;
        KillAvailableProductsTimeout();
        EvtBase<EvtDelegate<List<PMProductInfo>>>.Unregister("PMPurchaseController.AVAILABLE_PRODUCTS_RECEIVED", OnAvailableProductsReceived);
    }

    /// <summary>
    /// Shows the offer described by the engage parameters, using the store products that were
    /// received. Every path that gets past the first three guards calls FinishIAPPromoRequest.
    /// </summary>
    private void OnAvailableProductsReceived(List<PMProductInfo> products)
    {
        // The first three checks return without finishing. In each case any still-armed timeout
        // later calls FinishIAPPromoRequest, so onFinish runs once the timer fires.
        if (iapPromoData == null)
        {
            return;
        }
        // Unity reports a destroyed host as null, so a reply arriving after the requesting object
        // is gone shows nothing.
        if (iapPromoData.hostObject == null)
        {
            return;
        }
        // Drops the reply if the player changed scene after the request, so the offer is not shown
        // over a different screen.
        if (iapPromoData.currSceneName != SceneManager.GetActiveScene().name)
        {
            return;
        }
        // The reply is accepted from here on, so the timeout must not fire as well.
        KillAvailableProductsTimeout();
        SpecialOfferPopup specOffPopup = AbstractSingletonPopup<SpecialOfferPopup>.instance;
        bool offerWasShown;
        // The promoted product must be among the products the store returned; otherwise the
        // request ends with an error log and no popup.
        PMProductInfo product = GetAvailableProductByID(products, iapPromoData.cachedParams.productID);
        if (product == null)
        {
            DDebug.LogError("product with ID \"" + iapPromoData.cachedParams.productID + "\" is not available by some reason", LogTags.DELTA_DNA);
            FinishIAPPromoRequest();
            return;
        }
        // Without a base product, the single-product special offer is shown with the engage
        // heading. With a base product, the offer compares the two products and also uses the
        // duration.
        if (string.IsNullOrEmpty(iapPromoData.cachedParams.baseProductID))
        {
            if (specOffPopup == null)
            {
                FinishIAPPromoRequest();
                return;
            }
            // Show reports whether the popup actually appeared; a false result is logged below.
            offerWasShown = AbstractSingletonPopup<SpecialOfferPopup>.instance.Show(product, iapPromoData.cachedParams.messageHead);
        }
        else
        {
            // The base product must also be available; if it is missing, the request ends without
            // showing either popup.
            PMProductInfo baseProduct = GetAvailableProductByID(products, iapPromoData.cachedParams.baseProductID);
            if (baseProduct == null)
            {
                DDebug.LogError("product with ID \"" + iapPromoData.cachedParams.baseProductID + "\" is not available by some reason", LogTags.DELTA_DNA);
                FinishIAPPromoRequest();
                return;
            }
            // SpecialOfferPopup must exist even on the path that ends up using PromotionPopup.
            if (specOffPopup == null)
            {
                FinishIAPPromoRequest();
                return;
            }
            // PromotionPopup is used only when the product's first gear is a WeaponItem named
            // exactly "AK 47", that popup exists, and duration is positive. Otherwise
            // SpecialOfferPopup shows the pair. This assumes product.gears has at least one entry.
            if (product.gears[0].gearItem is WeaponItem && ((product.gears[0].gearItem as WeaponItem).gearName == "AK 47") && AbstractSingletonPopup<PromotionPopup>.instance != null && iapPromoData.cachedParams.duration > 0)
            {
                offerWasShown = AbstractSingletonPopup<PromotionPopup>.instance.Show(baseProduct, product, iapPromoData.cachedParams.duration);
            }
            else
            {
                offerWasShown = AbstractSingletonPopup<SpecialOfferPopup>.instance.Show(baseProduct, product, iapPromoData.cachedParams.messageHead, iapPromoData.cachedParams.duration);
            }
        }
        // A popup that declines to show is only logged; the request still finishes normally below.
        if (!offerWasShown)
        {
            DDebug.LogError("Engage screen with IAP of ID \"" + iapPromoData.cachedParams.productID + "\" was not displayed because of safety mechanism", LogTags.DELTA_DNA);
        }
        // Runs on every path that reached a popup decision, which fires onFinish and unsubscribes.
        FinishIAPPromoRequest();
    }

    /// <summary>
    /// Linear scan that returns the first product whose ID matches exactly, or null when there is
    /// no match or the list is empty.
    /// </summary>
    private PMProductInfo GetAvailableProductByID(List<PMProductInfo> products, string id)
    {
        for (int i = 0; i < products.Count; i++)
        {
            if (products[i].productID == id)
            {
                return products[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Applies engage configuration. First it sets per-mission values for every world and mission
    /// category from the parameter dictionary, then the scalar energy, price, health and headshot
    /// settings, then the upgrade delivery times, and it saves ObscuredPrefs once at the end.
    /// </summary>
    public void SetGameConfig(DeltaEngageParams parameters)
    {
        // Lazy cache. This dereferences PersistentAssets.instance, so that object must exist when
        // no mission data is cached yet.
        if (allWorldsMissions == null) allWorldsMissions = PersistentAssets.instance.allWorldsMissions;
        if (allWorldsMissions != null)
        {
            int worldsCount = allWorldsMissions.missionSets.Count;
            for (int i = 0; i < worldsCount; i++)
            {
                ChallengeMissionSet currWorld = allWorldsMissions.missionSets[i];
                // World names are lowercased before they become key prefixes, so keys must use the
                // lowercase world name followed by the category label (Spec, Regular, Survival,
                // Boss) with its capital letter.
                string worldName = currWorld.missionSetName.ToLower();
                // Each category of the world gets its own key family, so one world can configure
                // its spec ops, regular, survival and boss missions independently.
                ChangeMissionsConfig(currWorld.specOps, parameters.value, worldName, "Spec");
                ChangeMissionsConfig(currWorld.missions, parameters.value, worldName, "Regular");
                ChangeMissionsConfig(currWorld.survival, parameters.value, worldName, "Survival");
                ChangeMissionsConfig(currWorld.boss, parameters.value, worldName, "Boss");
            }
        }
        else DDebug.LogWarning("AllChallengeMissions not set! Delta DNA willnot perform configuration of the missions", LogTags.DELTA_DNA);
        // Refill time must be positive. The other scalars below accept zero and skip only negative
        // values.
        if (parameters.oneEnergyRefillTimeInMins > 0)
        {
            DailyChallengeController.SetOneEnergyRefillTime(parameters.oneEnergyRefillTimeInMins);
        }
        if (parameters.numEaglesForUpgradeDeliveryMinute >= 0)
        {
            DailyChallengeController.NumEaglesForUpgradeDeliveryMinute = parameters.numEaglesForUpgradeDeliveryMinute;
        }
        if (parameters.energyRefillPrice >= 0)
        {
            DailyChallengeController.refillPrice = parameters.energyRefillPrice;
        }
        if (parameters.playerHealth >= 0)
        {
            UserPreferences.PlayerHP = parameters.playerHealth;
        }
        if (parameters.headshotBonus >= 0)
        {
            DailyChallengeController.headshotBonus = parameters.headshotBonus;
        }
        // Upgrade levels 1 through 8 are read; keys for higher levels are ignored.
        const int maxUpgradeLevel = 8;
        ChangeUpgradeDeliveryTimes(parameters.value, maxUpgradeLevel);
        // Called once after every setter has run, rather than after each value.
        ObscuredPrefs.Save();
    }

    /// <summary>
    /// Shows an informational popup. It does nothing when the header or message is null or empty,
    /// or when no MenuTutorialPopup instance exists.
    /// </summary>
    public void DisplayMessagePopup(string header, string message, string confirmBtnLabel = "", string viewToShowOnConfirm = "", string cancelBtnLabel = "", float confirmHideDelay = 0f)
    {
        if (string.IsNullOrEmpty(header) || string.IsNullOrEmpty(message))
        {
            return;
        }
        // An empty confirm label becomes "OK", so the popup always has a confirm button text.
        if (string.IsNullOrEmpty(confirmBtnLabel))
        {
            confirmBtnLabel = "OK";
        }
        if (AbstractSingletonPopup<MenuTutorialPopup>.instance != null)
        {
            // The header and confirm label are upper-cased; the message and cancel label are
            // passed unchanged.
            AbstractSingletonPopup<MenuTutorialPopup>.instance.Show(header.ToUpper(), message, confirmBtnLabel.ToUpper(), viewToShowOnConfirm, cancelBtnLabel, null, null, confirmHideDelay);
        }
    }

    public string GetCurrencyType(string currencyName)
    {
        return (currencyName == HARD_CURRENCY_NAME)?CURRENCY_TYPE_PREMIUM : CURRENCY_TYPE_GRIND;
    }

    /// <summary>
    /// Overload keyed by a flag: true gives the grind type and false the premium type, consistent
    /// with the string overload for the two known names.
    /// </summary>
    public string GetCurrencyType(bool isSoft)
    {
        return isSoft ? CURRENCY_TYPE_GRIND : CURRENCY_TYPE_PREMIUM;
    }

    public string GetCurrencyName(bool isSoft)
    {
        return isSoft ? SOFT_CURRENCY_NAME : HARD_CURRENCY_NAME;
    }

    /// <summary>
    /// Exact, case-sensitive comparison, so null, empty or differently cased names count as not
    /// soft.
    /// </summary>
    public static bool IsCurrencyTypeSoft(string currencyName)
    {
        return (currencyName == SOFT_CURRENCY_NAME)?true:false;
    }

    /// <summary>
    /// Case-sensitive mapping from a popup ID in an engage response to a popup type.
    /// </summary>
    public static MenuTutorialPopup.MenuTutorialPopupType GetInfoPopupType(string popupDeltaID)
    {
        MenuTutorialPopup.MenuTutorialPopupType t;
        switch(popupDeltaID)
        {
            case "upgrade":
                t = MenuTutorialPopup.MenuTutorialPopupType.upgrade;
                break;
            case "useBoostHint":
                t = MenuTutorialPopup.MenuTutorialPopupType.useBoostHint;
                break;
            // "none" and every unrecognised ID, including null, map to NO_POPUP.
            case "none":
            default:
                t = MenuTutorialPopup.MenuTutorialPopupType.NO_POPUP;
                break;
        }
        return t;
    }

    /// <summary>
    /// Second-to-last history entry. For example, with [Menu, Map, Shop] it returns "Map". With
    /// fewer than two entries it returns "noPrevScreen".
    /// </summary>
    public string GetPrevScreen()
    {
        int count = _screensHistory.Count;
        if (count > 1)
        {
            return _screensHistory[count - 2];
        }
        else return "noPrevScreen";
    }

    /// <summary>
    /// Last history entry, or "noCurrScreen" when the history is empty.
    /// </summary>
    public string GetCurrScreen()
    {
        int count = _screensHistory.Count;
        if (count > 0)
        {
            return _screensHistory[count - 1];
        }
        else return "noCurrScreen";
    }

    /// <summary>
    /// Finds a weapon the player has not bought yet by exact name. It returns null when nothing is
    /// unbought, no name matches, or the match is not a WeaponItem.
    /// </summary>
    public static WeaponItem GetWeaponForSpecialOffer(string weaponName)
    {
        List<GearItem> available = EquipmentManager.GetWeaponsNotBoughtYet();
        if (available.Count == 0)
        {
            return null;
        }
        for (int i = 0; i < available.Count; i++)
        {
            if (available[i].gearName == weaponName)
            {
                return available[i] as WeaponItem;
            }
        }
        return null;
    }

    /// set modes "cheapestNotAffordable", "mostExpensiveAffordable".
    public static WeaponItem GetWeaponForSpecialOffer(int promoPercentage, string currencyName, string mode)
    {
        // Picks a weapon to promote. mode "cheapestNotAffordable" returns the cheapest weapon
        // still unaffordable at the promo price, and "mostExpensiveAffordable" returns the
        // priciest one the player can already afford. Any other mode, or no weapons to buy,
        // returns null.
        if (PersistentAssets.instance == null || PersistentAssets.instance.weaponsToBuy == null || PersistentAssets.instance.weaponsToBuy.Items.Count == 0)
        {
            return null;
        }
        // Currency filter. A null or empty name allows both currencies, the soft name allows only
        // soft-priced weapons, and any other non-empty name allows only hard-priced ones.
        bool shouldntRefScurrencyName = string.IsNullOrEmpty(currencyName);
        bool isStrRefSoftCurrency = IsCurrencyTypeSoft(currencyName);
        bool shouldAllowWeaponWithSoft = shouldntRefScurrencyName || isStrRefSoftCurrency;
        bool shpuldAllowWeaponWithHard = shouldntRefScurrencyName || !isStrRefSoftCurrency;
        // Candidates are weapons better than the player owns in the allowed currencies. If there
        // are none, it falls back to every unbought weapon regardless of currency.
        List<GearItem> desired = EquipmentManager.GetWeaponsBetterThanUserOwns(shouldAllowWeaponWithSoft, shpuldAllowWeaponWithHard);
        if (desired.Count == 0)
        {
            desired = EquipmentManager.GetWeaponsNotBoughtYet();
            if (desired.Count == 0)
            {
                return null;
            }
        }

        float currHard = UserPreferences.HardCurrency;
        float currSoft = UserPreferences.SoftCurrency;
        int weaponsCount = desired.Count;
        // Mode strings are compared exactly, including case.
        if (mode == "cheapestNotAffordable")
        {
            // Ascending order, so the first entry that lands in each list below is the cheapest
            // unaffordable weapon in that currency.
            desired.Sort(SortByPriceAscending);
            List<GearItem> weaponsCauseSoft = new List<GearItem>();
            List<GearItem> weaponsCauseHard = new List<GearItem>();
            for (int i = 0; i < weaponsCount; i++)
            {
                GearItem w = desired[i];
                // promoPercentage is the share of the full price that is charged, truncated to an
                // int. For example, price 1000 at 75 gives 750, and 999 at 50 gives 499.
                int promoPrice = (int)(w.price * (promoPercentage / 100f));
                // A weapon counts as unaffordable when its promo price is above the player's
                // balance in the weapon's own currency. The allow flags then decide whether it
                // joins that currency's list.
                if (w.currencyTypeIsSoft && promoPrice > currSoft)
                {
                    if (shouldntRefScurrencyName || shouldAllowWeaponWithSoft)
                    {
                        weaponsCauseSoft.Add(w);
                    }
                    continue;
                }
                else if (!w.currencyTypeIsSoft && promoPrice > currHard)
                {
                    if (shouldntRefScurrencyName || shpuldAllowWeaponWithHard)
                    {
                        weaponsCauseHard.Add(w);
                    }
                }
            }
            // If every candidate is affordable, the last entry, which is the most expensive after
            // the ascending sort, is returned instead.
            if (weaponsCauseSoft.Count == 0 && weaponsCauseHard.Count == 0)
            {
                return desired[desired.Count - 1] as WeaponItem;
            }
            // Soft-priced weapons take precedence when soft is allowed. For example, with no
            // currency given, an unaffordable soft weapon at 5000 wins over an unaffordable hard
            // weapon at 50.
            if (shouldntRefScurrencyName || shouldAllowWeaponWithSoft)
            {
                return weaponsCauseSoft.Concat(weaponsCauseHard).ToList()[0] as WeaponItem;
            }
            else
            {
                return weaponsCauseHard.Concat(weaponsCauseSoft).ToList()[0] as WeaponItem;
            }
        }
        else if (mode == "mostExpensiveAffordable")
        {
            // Descending order, so the first entry in each list is the most expensive affordable
            // weapon in that currency.
            desired.Sort(SortByPriceDescending);
            List<GearItem> weaponsCauseSoft = new List<GearItem>();
            List<GearItem> weaponsCauseHard = new List<GearItem>();
            for (int i = 0; i < weaponsCount; i++)
            {
                GearItem w = desired[i];
                int promoPrice = (int)(w.price * (promoPercentage / 100f));
                // Affordable means the promo price is at or below the current balance of the
                // weapon's currency.
                if (w.currencyTypeIsSoft && promoPrice <= currSoft)
                {
                    if (shouldntRefScurrencyName || shouldAllowWeaponWithSoft)
                    {
                        weaponsCauseSoft.Add(w);
                    }
                    continue;
                }
                else if(!w.currencyTypeIsSoft && promoPrice <= currHard)
                {
                    if (shouldntRefScurrencyName || shpuldAllowWeaponWithHard)
                    {
                        weaponsCauseHard.Add(w);
                    }
                }
            }
            // Unlike the other mode, when nothing is affordable there is no fallback and null is
            // returned.
            if (weaponsCauseSoft.Count == 0 && weaponsCauseHard.Count == 0)
            {
                return null;
            }
            // Same currency precedence as above: soft candidates first when soft is allowed,
            // otherwise hard first.
            if (shouldntRefScurrencyName || shouldAllowWeaponWithSoft)
            {
                return weaponsCauseSoft.Concat(weaponsCauseHard).ToList()[0] as WeaponItem;
            }
            else
            {
                return weaponsCauseHard.Concat(weaponsCauseSoft).ToList()[0] as WeaponItem;
            }
        }
        else return null;
    }

    /// <summary>
    /// Toggles the engage endpoint between debug and production, persists the choice, and returns
    /// true when the new endpoint is the debug one.
    /// </summary>
    public static bool SwitchEngageURLs()
    {
        // The decision comes from the stored preference rather than the static field, so it
        // matches what the next launch will load.
        bool currIsDebug = IsEngageURLDebug();
        if (currIsDebug)
        {
            ENGAGE_URL = ENGAGE_PRODUCTION_URL;
        }
        else
        {
            ENGAGE_URL = ENGAGE_DEBUG_URL;
        }
        // Persisted right away, so Awake picks the same endpoint after a restart.
        PlayerPrefs.SetString(ENGAGE_URL_KEY, ENGAGE_URL);
        return !currIsDebug;
    }

    /// <summary>
    /// True only when the stored value equals the debug URL exactly. A missing key counts as
    /// production.
    /// </summary>
    public static bool IsEngageURLDebug()
    {
        string currURL = PlayerPrefs.GetString(ENGAGE_URL_KEY, ENGAGE_PRODUCTION_URL);
        if (currURL == ENGAGE_DEBUG_URL) return true;
        else return false;
    }

    private Dictionary<string, object> GetMissionParamsDict()
    {
        ChallengeMission currMission = ChallengeBalance.instance.currentMission;
        WeaponItem currWeapon = EquipmentManager.Instance.GetSecondaryWeapon();
        WeaponItem primaryW = EquipmentManager.Instance.GetPrimaryWeapon();
        if (primaryW != null && (currWeapon == null || primaryW.WeaponPower > currWeapon.WeaponPower))
        {
            currWeapon = primaryW;
        }
        Dictionary<string, object> result;
        Dictionary<string, object> missionParams = new Dictionary<string, object>()
        {
            {"missionID", currMission.UniqueKey},
            {"missionIndex", currMission.missionIndex},
            {"missionName", currMission.missionName},
            {"missionType", MissionType2String(currMission.missionType)},
            {"recommendedWeaponPower", currMission.RecommendedWeaponPower},
            {"currentWeaponName", (currWeapon != null)?currWeapon.gearName : "UNDEFINED"},
            {"currentWeaponPower", (currWeapon != null)?currWeapon.WeaponPower : -1},
            {"currentWeaponMaxPower", (currWeapon != null)?currWeapon.MaxWeaponPower : -1},
            {"gameControlsType", GetGameControlsType(UserPreferences.currentControlsType)},
            {"missionWorld", currMission.missionSet.missionSetName},
            {"isTutorial", !TutorialManager.TutorialPassed()}
        };
        result = missionParams;
        switch (currMission.missionType)
        {
            case ChallengeMission.Type.survival:
                result.Add("missionSurvivalID", currMission.UniqueKey);
                result.Add("missionSurvivalIndex", currMission.missionIndex);
                result.Add("missionSurvivalName", currMission.missionName);
                break;
            case ChallengeMission.Type.primary:
                result.Add("missionPrimaryID", currMission.UniqueKey);
                result.Add("missionPrimaryIndex", currMission.missionIndex);
                result.Add("missionPrimaryName", currMission.missionName);
                break;
            case ChallengeMission.Type.specOp:
                result.Add("missionSpecopsID", currMission.UniqueKey);
                result.Add("missionSpecopsIndex", currMission.missionIndex);
                result.Add("missionSpecopsName", currMission.missionName);
                break;
            case ChallengeMission.Type.boss:
                result.Add("missionBossID", currMission.UniqueKey);
                result.Add("missionBossIndex", currMission.missionIndex);
                result.Add("missionBossName", currMission.missionName);
                break;
            default:
                result.Add("missionID", currMission.UniqueKey);
                result.Add("missionIndex", currMission.missionIndex);
                result.Add("missionName", currMission.missionName);
                break;
        }
        return result;
    }

    /// <summary>
    /// For each level from 1 to maxUpgradeLevels, applies "weaponUpgradeTimeForLevelN" and
    /// "powerupUpgradeTimeForLevelN" when present. Missing levels keep their current time.
    /// Convert.ToInt32 rounds fractional numbers to the nearest even integer and throws on text
    /// that is not a number.
    /// </summary>
    private void ChangeUpgradeDeliveryTimes(Dictionary<string, object> deltaParams, int maxUpgradeLevels)
    {
        for (int i = 1; i <= maxUpgradeLevels; i++)
        {
            if (deltaParams.ContainsKey("weaponUpgradeTimeForLevel" + i))
            {
                DailyChallengeController.SetUpgradeDeliveryTimeForWeapon(i, System.Convert.ToInt32(deltaParams["weaponUpgradeTimeForLevel" + i]));
            }
            if (deltaParams.ContainsKey("powerupUpgradeTimeForLevel" + i))
            {
                DailyChallengeController.SetUpgradeDeliveryTimeForPowerup(i, System.Convert.ToInt32(deltaParams["powerupUpgradeTimeForLevel" + i]));
            }
        }
    }

    /// <summary>
    /// Sets mission fields from keys built as world name + category + 1-based index + field. For
    /// example, world "alpha" and category "Regular" give "alphaRegular1XP" for the first mission.
    /// Only positive values are written; zero, negative or missing values leave the mission
    /// unchanged.
    /// </summary>
    private void ChangeMissionsConfig(List<ChallengeMission> missions, Dictionary<string, object> deltaParams, string worldName, string missionType)
    {
        // Fallback keys for all missions of a category. "alphaRegularXP" applies to one world,
        // "regularXP" to every world, and a per-mission key overrides both.
        string commonXPKey = string.Join(string.Empty, new string[] { worldName, missionType, "XP" });
        string commonXPKey2 = missionType.ToLower() + "XP";
        string commonRewardKey = string.Join(string.Empty, new string[] { worldName, missionType, "Reward" });
        string commonRewardKey2 = missionType.ToLower() + "Reward";
        string commonAimingTimeKey = string.Join(string.Empty, new string[] { worldName, missionType, "AimingTime" });
        string commonAimingTimeKey2 = missionType.ToLower() + "AimingTime";
        int recommendedPower;
        int XPReward;
        int reward;
        int aimingTime;
        int missionsCount = missions.Count;
        string missionKeyHelper;
        string missionKey;
        ChallengeMission mission;
        for (int i = 0; i < missionsCount; i++)
        {
            recommendedPower = -1;
            XPReward = -1;
            reward = -1;
            aimingTime = -1;
            missionKeyHelper = (i + 1).ToString();
            // Recommended power has no shared fallback; it is set only through the per-mission
            // "TotalPower" key.
            missionKey = string.Join(string.Empty, new string[] { worldName, missionType, missionKeyHelper, "TotalPower" });
            if (deltaParams.ContainsKey(missionKey))
            {
                recommendedPower = System.Convert.ToInt32(deltaParams[missionKey]);
            }
            // XP, reward and aiming time each use the first key found, in the order per-mission,
            // then per-world category, then global category.
            missionKey = string.Join(string.Empty, new string[] { worldName, missionType, missionKeyHelper, "XP" });
            if (deltaParams.ContainsKey(missionKey))
            {
                XPReward = System.Convert.ToInt32(deltaParams[missionKey]);
            }
            else if (deltaParams.ContainsKey(commonXPKey))
            {
                XPReward = System.Convert.ToInt32(deltaParams[commonXPKey]);
            }
            else if (deltaParams.ContainsKey(commonXPKey2))
            {
                XPReward = System.Convert.ToInt32(deltaParams[commonXPKey2]);
            }
            missionKey = string.Join(string.Empty, new string[] { worldName, missionType, missionKeyHelper, "Reward" });
            if (deltaParams.ContainsKey(missionKey))
            {
                reward = System.Convert.ToInt32(deltaParams[missionKey]);
            }
            else if (deltaParams.ContainsKey(commonRewardKey))
            {
                reward = System.Convert.ToInt32(deltaParams[commonRewardKey]);
            }
            else if (deltaParams.ContainsKey(commonRewardKey2))
            {
                reward = System.Convert.ToInt32(deltaParams[commonRewardKey2]);
            }
            missionKey = string.Join(string.Empty, new string[] { worldName, missionType, missionKeyHelper, "AimingTime" });
            if (deltaParams.ContainsKey(missionKey))
            {
                aimingTime = System.Convert.ToInt32(deltaParams[missionKey]);
            }
            else if (deltaParams.ContainsKey(commonAimingTimeKey))
            {
                aimingTime = System.Convert.ToInt32(deltaParams[commonAimingTimeKey]);
            }
            else if (deltaParams.ContainsKey(commonAimingTimeKey2))
            {
                aimingTime = System.Convert.ToInt32(deltaParams[commonAimingTimeKey2]);
            }
            mission = missions[i];
            // -1 marks a value that was not supplied, so a configured 0 also leaves the mission as
            // it was.
            if (recommendedPower > 0) mission.RecommendedWeaponPower = recommendedPower;
            if (XPReward > 0) mission.XPReward = XPReward;
            if (reward > 0) mission.MainReward = reward;
            // Aiming time arrives as a whole-number percentage, so 150 becomes a factor of 1.5.
            if (aimingTime > 0) mission.SetAimingTimeFactor(aimingTime / 100f);
        }
    }

    private string ActionResult2String(ActionResult result)
    {
        switch (result)
        {
            case ActionResult.success:
                return "SUCCESS";
            case ActionResult.failed:
                return "FAILED";
            case ActionResult.canceled:
                return "CANCELED";
            case ActionResult.notTaken:
                return "NOT_TAKEN";
            case ActionResult.later:
                return "LATER";
            default:
                return "ACTION RESULT TYPE NOT FOUND";
        }
    }

    private string MissionType2String(ChallengeMission.Type type)
    {
        switch (type)
        {
            case ChallengeMission.Type.primary:
                return "PRIMARY";
            case ChallengeMission.Type.survival:
                return "SURVIVAL";
            case ChallengeMission.Type.specOp:
                return "SPEC";
            case ChallengeMission.Type.boss:
                return "BOSS";
            default:
                return "MISSION TYPE NOT FOUND";
        }
    }

    private string GetGameControlsType(ControlsType type)
    {
        switch (type)
        {
            case ControlsType.GYRO:
                return "GYRO";
            case ControlsType.SWIPE:
                return "SWIPE";
            default:
                return "NOT_DEFINED";
        }
    }

    private string GetItemCategory(object item)
    {
        if (item is WeaponItem)
        {
            return "WEAPON";
        }
        if (item is GearItemUpgrade)
        {
            return "UPGRADE";
        }
        if (item is PowerupItem)
        {
            return "POWERUP";
        }
        if (item is GearItem)
        {
            return "BOOST";
        }
        return "UNDEFINED";
    }

    private bool AreFXSoundsON()
    {
        return ObscuredPrefs.GetInt("soundMuteKey", 0) == 1 ? false : true;
    }

    private int GetSwipeSensitivity()
    {
        return (int)(UserPreferences.SwipeSensitivity * 100);
    }

    /// <summary>
    /// Orders by price from low to high. List.Sort is not stable, so items with equal prices end up
    /// in no set order.
    /// </summary>
    private static int SortByPriceAscending(GearItem a, GearItem b)
    {
        return (a.price < b.price) ? -1 : 1;
    }

    /// <summary>
    /// Orders by price from high to low. Equal prices end up in no set order, as in the ascending
    /// comparer.
    /// </summary>
    private static int SortByPriceDescending(GearItem a, GearItem b)
    {
        return (a.price > b.price) ? -1 : 1;
    }

    /// <summary>
    /// Builds DeltaEngageParams from an engage response. It returns null when the response is null
    /// or lacks "parameters". Typed fields are filled only when parse is true; otherwise just the
    /// raw parameter dictionary, cache flag, status code, heading and message are set.
    /// </summary>
    public static DeltaEngageParams GetEngageParams(Dictionary<string, object> response, bool parse = false)
    {
        if (response != null && response.ContainsKey("parameters"))
        {
            // The cache flag must be stored as a bool. A value of another type makes the cast
            // throw.
            bool usedCacheResponse = response.ContainsKey("isCachedResponse") && (bool)response["isCachedResponse"];
            Dictionary<string, object> parameters = (Dictionary<string, object>) response["parameters"];
            DeltaEngageParams eParams = new DeltaEngageParams(parameters, usedCacheResponse);
            // A non-empty statusCode is logged as an error, but the parameters are still returned
            // to the caller.
            if (response.ContainsKey("statusCode"))
            {
                eParams.statusCode = (string) response["statusCode"];
            }
            if (!string.IsNullOrEmpty(eParams.statusCode))
            {
                DDebug.LogError("Engage response with error: " + eParams.statusCode, LogTags.DELTA_DNA);
            }
            if (response.ContainsKey("heading"))
            {
                eParams.messageHead = (string)response["heading"];
            }
            if (response.ContainsKey("message"))
            {
                eParams.messageBody = (string) response["message"];
            }
            // Without parse, callers must read values from the raw dictionary themselves.
            if (parse)
            {
                ParseParameters(parameters, eParams);
            }
            return eParams;
        }
        else return null;
    }

    /// <summary>
    /// Copies each known key that is present into the matching field and leaves absent ones at
    /// their current values. String fields use direct casts, which throw if the value is not a
    /// string, and numeric fields use Convert.ToInt32.
    /// </summary>
    private static void ParseParameters(Dictionary<string, object> paramsDict, DeltaEngageParams eParams)
    {
        if (paramsDict.ContainsKey("engageAction"))
        {
            eParams.engageAction = (string)paramsDict["engageAction"];
        }
        if (paramsDict.ContainsKey("engageShowPopup"))
        {
            eParams.engageShowPopup = GetInfoPopupType((string)paramsDict["engageShowPopup"]);
        }
        if (paramsDict.ContainsKey("energyTime"))
        {
            eParams.oneEnergyRefillTimeInMins = System.Convert.ToInt32(paramsDict["energyTime"]);
        }
        if (paramsDict.ContainsKey("energyRefillPrice"))
        {
            eParams.energyRefillPrice = System.Convert.ToInt32(paramsDict["energyRefillPrice"]);
        }
        if (paramsDict.ContainsKey("playerHealth"))
        {
            eParams.playerHealth = System.Convert.ToInt32(paramsDict["playerHealth"]);
        }
        if (paramsDict.ContainsKey("headshotBonus"))
        {
            eParams.headshotBonus = System.Convert.ToInt32(paramsDict["headshotBonus"]);
        }
        if (paramsDict.ContainsKey("numEaglesForUpgradeDeliveryMinute"))
        {
            // Sent as hundredths, so 250 becomes 2.5 eagles per minute.
            eParams.numEaglesForUpgradeDeliveryMinute = System.Convert.ToInt32(paramsDict["numEaglesForUpgradeDeliveryMinute"]) / 100f;
        }
        if (paramsDict.ContainsKey("promoPercentage"))
        {
            eParams.promoPercentage = System.Convert.ToInt32(paramsDict["promoPercentage"]);
        }
        if (paramsDict.ContainsKey("mode"))
        {
            eParams.mode = (string)paramsDict["mode"];
        }
        if (paramsDict.ContainsKey("gearName"))
        {
            eParams.gearName = (string)paramsDict["gearName"];
        }
        if (paramsDict.ContainsKey("baseProductID"))
        {
            eParams.baseProductID = (string)paramsDict["baseProductID"];
        }
        if (paramsDict.ContainsKey("productID"))
        {
            eParams.productID = (string)paramsDict["productID"];
        }
        if (paramsDict.ContainsKey("duration"))
        {
            eParams.duration = System.Convert.ToInt32(paramsDict["duration"]);
        }
        if (paramsDict.ContainsKey("virtualCurrencyName"))
        {
            eParams.currencyName = (string)paramsDict["virtualCurrencyName"];
        }
        if (paramsDict.ContainsKey("virtualCurrencyAmount"))
        {
            eParams.currencyAmount = System.Convert.ToInt32(paramsDict["virtualCurrencyAmount"]);
        }
        if (paramsDict.ContainsKey("confirmBtnLabel"))
        {
            eParams.confirmBtnLabel = (string)paramsDict["confirmBtnLabel"];
        }
        if (paramsDict.ContainsKey("cancelBtnLabel"))
        {
            eParams.cancelBtnLabel = (string)paramsDict["cancelBtnLabel"];
        }
        if (paramsDict.ContainsKey("messagePopupOnConfirmView"))
        {
            eParams.messagePopupOnConfirmView = (string)paramsDict["messagePopupOnConfirmView"];
        }
        if (paramsDict.ContainsKey("messagePopupOnConfirmHideDelay"))
        {
            // Also sent as hundredths, so 150 becomes 1.5.
            eParams.messagePopupOnConfirmHideDelay = System.Convert.ToInt32(paramsDict["messagePopupOnConfirmHideDelay"]) / 100f;
        }
    }

    /// <summary>
    /// Removes subscriptions made in Start. Each call repeats the delegate type and event name used
    /// when registering, then the base singleton cleanup runs last.
    /// </summary>
    public override void OnDestroy()
    {
        EvtBase<EvtDelegate<bool, int, int>>.Unregister(EVT_ENERGY_BOUGHT, OnEnergyBought);
        EvtBase<EvtDelegate<GearItem>>.Unregister("UserBuyItem", OnUserBoughtItem);
        EvtBase<EvtDelegate<GearItem, string, GearItemUpgrade, int>>.Unregister("UserUpgradeItem", OnUserUpgradedItem);
        EvtBase<EvtDelegate<ChallengeMission, string, float, float, float>>.Unregister(EVT_MISSION_FAILED, OnMissionFailed);
        EvtBase<EvtDelegate<ChallengeMission>>.Unregister(EVT_MISSION_STARTED, OnMissionStarted);
        EvtBase<EvtDelegate<ChallengeMission, float, float,float, float>>.Unregister(EVT_MISSION_COMPLETED, OnMissionCompleted);
        EvtBase<EvtDelegate<string, float>>.Unregister(EVT_LEVEL_UP, OnLevelUp);
        EvtBase<EvtDelegate>.Unregister("ExitToMainMenuClicked", OnMissionAbandoned);
        EvtBase<EvtDelegate<PMProductInfo, string, string>>.Unregister("PMPurchaseController.PURCHASE_SUCCESS", OnProductPurchaseSuccess);
        EvtBase<EvtDelegate<string>>.Unregister("PMPurchaseController.PURCHASE_FAILED", OnPurchaseFailed);
        EvtBase<EvtDelegate<bool, int, GearItem>>.Unregister(EVT_DAILY_BONUS, OnDailyBonus);
        EvtBase<EvtDelegate<bool, int>>.Unregister(EVT_CURRENCY_BONUS, OnCurrencyBonus);
        EvtBase<EvtDelegate<string, string>>.Unregister(EVT_SETTINGD_CHANGE, OnSettingsChanged);
        EvtBase<EvtDelegate<ActionResult>>.Unregister(EVT_RATE_RESULT, OnGameRateResult);

        EvtBase<EvtDelegate>.Unregister(EVT_CURRENCY_PROMO_TERMINATED, OnCurrencyPromoTerminated);
        EvtBase<EvtDelegate<ActionResult>>.Unregister(EVT_CURRENCY_PROMO_RESULT, OnCurrencyPromoResult);
        EvtBase<EvtDelegate<ActionResult>>.Unregister(EVT_SPECIAL_PROMO_RESULT, OnSpecialOfferResult);
        EvtBase<EvtDelegate<AdjustAttribution>>.Unregister(EVT_ADJUST_RESPONSE, OnAdjustResponse);

        EvtBase<EvtDelegate<int, bool, string>>.Unregister(EVT_NOTIFICATION_OPENED, OnNotificationOpened);
        EvtBase<EvtDelegate<string>>.Unregister(EVT_GENUINE, OnApplicationGenuine);
        EvtBase<EvtDelegate<string>>.Unregister(EVT_MISSION_PROGRESS, OnMissionProgress);
        base.OnDestroy();
    }

    #region Private structs

    /// <summary>
    /// Context of one pending promo request. hostObject and currSceneName let
    /// OnAvailableProductsReceived drop a reply that arrives after its requester is gone or the
    /// scene has changed, and onFinish is called once when FinishIAPPromoRequest ends the request.
    /// </summary>
    private class IAPPromoData
    {
        public DeltaEngageParams cachedParams;
        public GameObject hostObject;
        public string currSceneName;
        public Action onFinish;

        public IAPPromoData(DeltaEngageParams cachedParams, GameObject hostObject, string currSceneName, Action onFinish)
        {
            this.cachedParams = cachedParams;
            this.hostObject = hostObject;
            this.currSceneName = currSceneName;
            this.onFinish = onFinish;
        }
    }

    #endregion
}
