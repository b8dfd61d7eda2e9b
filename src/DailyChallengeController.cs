/*
 * Keeps a player's energy meter, timed weapon and gear upgrades, and a login-day count, all stored
 * through ObscuredPrefs so they survive restarts. Two clocks are used: localTime, whole seconds
 * from the device clock, and serverTime, the last server timestamp advanced by the local time
 * elapsed since it was set; server deadlines count only while isSync holds. StartUpgradeDelivery
 * writes an upgrade's deadlines and appends its local key to a stored list.
 * RestoreUpgradesDeliveryTimes and delayed callbacks later hand expired keys to UpgradeItem, which
 * raises the stored level and clears the entry. Update refills energy once the stored deadline
 * passes.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityHelpers;
using Action = System.Action;
public static class DailyChallengeController
{
    private const int timeSpanInMinutes = 1440 ;

    private const bool resetAfterTimeSpan =  true;

    /// <summary>
    /// Default rate of eagles per minute of waiting, used until a positive stored value replaces
    /// it.
    /// </summary>
    private static float _numEaglesForUpgradeDeliveryMinute = 2.0f;

    private static bool numEaglesForUpgradeDeliveryMinuteAssigned = false;// 标志变量，记录是否已经赋值

    private const string NumEaglesForUpgradeDeliveryMinuteKey = "NumEaglesForUpgradeDeliveryMinute_Key";

    private const string EnergyRefillPriceKey = "EnergyRefillPrice_Key";

    private const string HeadshotBonusKey = "HeadshotBonus_Key";

    private static long _serverTimestamp = 0;

    private static long _localTimestamp = 0;

    private const int maxEnergy = 8;

    private static readonly string energyRefillKey = "energyRefillKey";

    public const string enableEnergyAutoRefill = "enableEnergyAutoRefill";

    /// <summary>
    /// Minutes per single energy point, kept in storage; 15 when never set. Each write is saved at
    /// once.
    /// </summary>
    public static int oneEnergyRefillTimeInMinutes
    {
        get
        {
            return ObscuredPrefs.GetInt (energyRefillKey, 15);
        }
        set
        {
            ObscuredPrefs.SetInt (energyRefillKey, value);
            ObscuredPrefs.Save ();
        }
    }

    /// <summary>
    /// Reads storage only until it finds a positive value; from then on it returns the cached field
    /// for the rest of the run, so a later write through the setter is not seen here. A stored zero
    /// or negative value leaves the 2.0 default in place and is read again on the next call.
    /// </summary>
    public static  float NumEaglesForUpgradeDeliveryMinute
    {
        get {
            if (!numEaglesForUpgradeDeliveryMinuteAssigned) // 检查是否已经赋值
            {
                float value = ObscuredPrefs.GetFloat (NumEaglesForUpgradeDeliveryMinuteKey, _numEaglesForUpgradeDeliveryMinute);
                if (value > 0) {
                    _numEaglesForUpgradeDeliveryMinute = value;
                    numEaglesForUpgradeDeliveryMinuteAssigned = true; // 设置标志为已赋值

                }
            }
            return _numEaglesForUpgradeDeliveryMinute;
        }
        set {
            ObscuredPrefs.SetFloat (NumEaglesForUpgradeDeliveryMinuteKey, value);
        }
    }

    public static  int refillPrice
    {
        get {
            return ObscuredPrefs.GetInt (EnergyRefillPriceKey,40);
        }
        set {
            ObscuredPrefs.SetInt (EnergyRefillPriceKey, value);
        }
    }

    public static  int headshotBonus
    {
        get {
            return ObscuredPrefs.GetInt (HeadshotBonusKey, 10);
        }
        set {
            ObscuredPrefs.SetInt (HeadshotBonusKey, value);
        }
    }

    /// <summary>
    /// Write-only: records the server's time together with the local time of that moment, so
    /// serverTime can move forward on the local clock.
    /// </summary>
    public static long set_serverTimestamp
    {
        set
        {
            _serverTimestamp = value;
            _localTimestamp = localTime;
        }
    }

    /// <summary>
    /// Example: a server time of 1000 set when localTime was 5000 gives 1030 at localTime 5030.
    /// Before any server time is set both fields are 0, so this equals localTime.
    /// </summary>
    public static long serverTime
    {
        get {
            return _serverTimestamp + (localTime - _localTimestamp);
        }
    }

    /// <summary>
    /// False until a positive server time has been set and the GetTimeStamp instance reports itself
    /// in sync.
    /// </summary>
    public static bool isSync
    {
        get {
            return _serverTimestamp > 0 && GetTimeStamp.instance.IsSync;
        }
    }

    /// <summary>
    /// An upgrade name plus this suffix is the key holding its local-clock deadline; the server
    /// suffix likewise holds the server-clock deadline. Other methods derive one key from the other
    /// by swapping _local for _server.
    /// </summary>
    public const string ongoingUpgradeKeySuffixLocal = "_deliveryTime_local";

    public const string ongoingUpgradeKeySuffixServer = "_deliveryTime_server";

    public const string localTimeSuffix = "_local";

    public const string serverTimeSuffix = "_server";

    /// <summary>
    /// Key of the pending-upgrade list: local deadline keys, each followed by the separator, e.g.
    /// "a_deliveryTime_local,b_deliveryTime_local,". Splitting it leaves a trailing empty entry,
    /// which readers skip.
    /// </summary>
    public const string ongoingUpgradesKeys = "ongoingUpgradesKeys";

    public const char ongoingUpgradesSeparator = ',';

    public const string WATCH_AD_REFILL_ENERGY_TIME = "watch_ad_refill_energy_time";

    public const string WATCH_AD_REFILL_ENERGY_COUNT = "watch_ad_refill_energy_count";

    /// <summary>
    /// Prefixes for per-level delivery time overrides; the level number is appended.
    /// </summary>
    private const string upgradeDeliveryTimeForWeaponKey = "weaponUpgradeDeliveryTimeForLevel_";

    private const string upgradeDeliveryTimeForPowerupKey = "powerupUpgradeDeliveryTimeForLevel_";

    /// <summary>
    /// Walks the pending list. Each entry whose local deadline key still exists is either applied
    /// now, when its time has passed, or given a delayed callback for the remaining time. Nothing
    /// happens when the list key is absent.
    /// </summary>
    public static void RestoreUpgradesDeliveryTimes () {
        if (!ObscuredPrefs.HasKey(DailyChallengeController.ongoingUpgradesKeys)) {
            return ;
        }
        string metadata = ObscuredPrefs.GetString(DailyChallengeController.ongoingUpgradesKeys);
        string[] upgrades = metadata.Split(DailyChallengeController.ongoingUpgradesSeparator);
        for (int i = 0; i < upgrades.Length; i++)
        {
            if (!string.IsNullOrEmpty(upgrades[i])
            && ObscuredPrefs.HasKey(upgrades[i])
            )
            {
                string serverKey = upgrades[i].Replace(DailyChallengeController.localTimeSuffix,DailyChallengeController.serverTimeSuffix);
                long deltaTime;
                // The server deadline is used only when it was written and the clock is in sync;
                // otherwise the local deadline is compared with the device clock.
                if (ObscuredPrefs.HasKey(serverKey) && DailyChallengeController.isSync){
                    deltaTime =  ObscuredPrefs.GetLong(serverKey) - DailyChallengeController.serverTime;
                }else {
                    deltaTime =  ObscuredPrefs.GetLong(upgrades[i]) - DailyChallengeController.localTime;
                }
                // Zero counts as expired.
                if (deltaTime <= 0)
                {
                    DailyChallengeController.UpgradeItem(upgrades[i]);
                    DailyChallengeController.RemoveOngoingUpgrade(upgrades[i],false);
                }
                else
                {
                    long deltaTimeInMilliseconds = deltaTime ;
                    // Copied into a per-iteration local so each callback captures its own key
                    // rather than reading upgrades[i] with whatever value i has when it runs.
                    string key =upgrades[i];
                    DailyChallengeController.SetDelayedUpgradeCallback(deltaTimeInMilliseconds, delegate
                    {
                        DailyChallengeController.UpgradeItem(key);
                    }, upgrades[i]);
                }
            }
        }
    }

    /// <summary>
    /// Returns the remaining waits of pending upgrades in list order, choosing the clock as
    /// RestoreUpgradesDeliveryTimes does; entries already due are left out. Returns null, not an
    /// empty list, when no list has ever been stored.
    /// </summary>
    public static List<long> GetUpgradesDeliveryTimes()
    {
        if (!ObscuredPrefs.HasKey(DailyChallengeController.ongoingUpgradesKeys))
        {
            return null;
        }
        string metadata = ObscuredPrefs.GetString(DailyChallengeController.ongoingUpgradesKeys);
        string[] upgrades = metadata.Split(DailyChallengeController.ongoingUpgradesSeparator);
        var result = new List<long>();
        for (int i = 0; i < upgrades.Length; i++)
        {
            if (!string.IsNullOrEmpty(upgrades[i])
            && ObscuredPrefs.HasKey(upgrades[i])
            )
            {
                string serverKey = upgrades[i].Replace(DailyChallengeController.localTimeSuffix,DailyChallengeController.serverTimeSuffix);
                long deltaTime;
                if (ObscuredPrefs.HasKey(serverKey) && DailyChallengeController.isSync){
                    deltaTime =  ObscuredPrefs.GetLong(serverKey) - DailyChallengeController.serverTime;
                }else {
                    deltaTime =  ObscuredPrefs.GetLong(upgrades[i]) - DailyChallengeController.localTime;
                }
                if (deltaTime > 0)
                {
                    result.Add(deltaTime);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Applies one pending upgrade given its local deadline key. Returns false when the key is not
    /// pending, when no upgrade type or shop weapon can be found in it, or when the weapon has no
    /// further step of that type. The pending entry and any timer are cleared before those lookups,
    /// so a false return after the first check still ends the delivery.
    /// </summary>
    public static bool UpgradeItem(string key)
    {
        string[] upgradeNames = {"clipCapacity", "accuracy" , "fireRate"  , "cooldown"  };
        string upEnd = string.Empty;
        GearItem upGear = null;
        WeaponItem item = null;
        GearItemUpgrade upgradeData = null;
        int count;
        if (!IsUpgrading(key,false))
        {
            return false;
        }

        // The timer is aborted so a delivery applied early, e.g. bought instantly, does not fire
        // again later.
        if (delayedUpgradeCallbacks != null && delayedUpgradeCallbacks.ContainsKey(key))
        {
            delayedUpgradeCallbacks[key].Abort();
            delayedUpgradeCallbacks.Remove(key);
        }
        DailyChallengeController.RemoveOngoingUpgrade(key,false);

        // The type is the first of the four names that appears anywhere in the key, checked in
        // array order.
        foreach (string s in upgradeNames) {
            if (key.Contains(s)) {
                upEnd = s;
                break;
            }
        }

        Debug.Log("state name = upEnd = "+upEnd);

        if (string.IsNullOrEmpty(upEnd))
        {
            return false;
        }



        string sceneName = SceneManager.GetActiveScene().name;
        Debug.Log("cur UpgradeItem scene name = "+sceneName);

        // The weapon is the first shop item whose itemKey occurs in the key, so the key must
        // contain the item key exactly as the shop list spells it.
        foreach (var shopItem in EquipmentManager.Instance.shopWeapons.items)
        {
            if(key.Contains(shopItem.itemKey))
            {
                upGear = shopItem;
                break;
            }
        }
        if (upGear == null)
        {
            return false;
        }
        item = upGear as WeaponItem;
        if (item == null)
        {
            return false;
        }
        // Index of the step being delivered: one past the upgrades already done, as index 0 is the
        // base level; out of range means no step left.
        count = PersistentDataAccessors.IsItemUpgraded(upGear, upEnd) + 1;
        switch (upEnd)
        {
        case "accuracy":
                upgradeData = count >= item.upgradesAccuracy.Length || count<0 ? null : item.upgradesAccuracy[count];
                break;
        case "fireRate":
                upgradeData = count >= item.upgradesFireRate.Length || count <0? null : item.upgradesFireRate[count];
                break;
        case "clipCapacity":
                upgradeData = count >= item.upgradesClipCapacity.Length || count <0? null : item.upgradesClipCapacity[count];
                break;
        case "cooldown":
                upgradeData = count >= item.upgradesCooldown.Length || count <0? null : item.upgradesCooldown[count];
                break;
        }
        if (upgradeData == null)
        {
            return false;
        }

        // The level counter lives under "<itemKey>_<type>", independent of the delivery key
        // format; v is the new level passed to listeners.
        key = upGear.itemKey + "_" + upEnd;
        int v = ObscuredPrefs.GetInt(key, 0) + 1;
        // A stored marker for an advert-paid upgrade of this type is removed along with the level
        // increase.
        if (ObscuredPrefs.HasKey(key + "watchAdvertUpgrade"))
        {
            ObscuredPrefs.DeleteKey(key + "watchAdvertUpgrade");
        }
        ObscuredPrefs.SetInt(key, v);
        ObscuredPrefs.Save();
        Evt<GearItem, string, GearItemUpgrade, int>.Dispatch("UserUpgradeItem",  upGear, upEnd, upgradeData, v);
        return true;
    }

    /// <summary>
    /// Finishes a pending upgrade immediately from its base name; does nothing if the upgrade is
    /// not pending, and charges nothing itself.
    /// </summary>
    public static void BuyInstantUpgradeDelivery(string upgradeName)
    {
        if (IsUpgrading(upgradeName))
        {
            upgradeName += ongoingUpgradeKeySuffixLocal;
            UpgradeItem(upgradeName);
        }
    }

    // Converts time (seconds) to eagles.
    public static int ConvertAwaitingTimeToInstantDeliveryPrice(long time)
    {
        if (time <= 0)
        {
            return 0;
        }

        // Partial minutes round up: 90 s at 2.0 eagles per minute costs ceil(1.5 × 2) = 3, and 100
        // s costs ceil(3.33) = 4.
        return Mathf.CeilToInt((float)time / 60f * NumEaglesForUpgradeDeliveryMinute);
    }

    public static int GetUpgradeDeliveryTimeForWeapon(int upgradeLevel)
    {
        int[] deliveryTimes = {
            30,//30secs
            5 * 60,//5mins 
            10 * 60,//10mins 
            20 * 60,//20mins 
            30 * 60,//30mins 
            40 * 60,//40mins 
            50 * 60};//50mins 

        // Level 1 maps to 30 s and every level above 7 uses 3000 s; level 0 or below also reads
        // the first entry.
        int index = Mathf.Clamp(upgradeLevel - 1, 0, deliveryTimes.Length - 1);
        // A stored override for the level (as SetUpgradeDeliveryTimeForWeapon keys it) replaces
        // the table value.
        return ObscuredPrefs.GetInt(upgradeDeliveryTimeForWeaponKey + upgradeLevel,
            deliveryTimes[index]);
    }

    public static void SetUpgradeDeliveryTimeForWeapon(int upgradeLevel, int time)
    {
        ObscuredPrefs.SetInt(upgradeDeliveryTimeForWeaponKey + upgradeLevel, time);
    }

    /// <summary>
    /// Non-weapon gear has no table: without a stored override its delivery time is 0.
    /// </summary>
    public static int GetUpgradeDeliveryTimeForPowerup(int upgradeLevel)
    {
        return ObscuredPrefs.GetInt(upgradeDeliveryTimeForPowerupKey + upgradeLevel, 0);
    }

    public static void SetUpgradeDeliveryTimeForPowerup(int upgradeLevel, int time)
    {
        ObscuredPrefs.SetInt(upgradeDeliveryTimeForPowerupKey + upgradeLevel, time);
    }

    /// <summary>
    /// Chooses weapon or powerup timing by the item's runtime type; any item that is not a
    /// WeaponItem goes to the powerup keys.
    /// </summary>
    public static int GetUpgradeDeliveryTimeFor(GearItem item, int upgradeLevel)
    {
        if (item is WeaponItem)
        {
            return GetUpgradeDeliveryTimeForWeapon(upgradeLevel);
        }
        else
        {
            return GetUpgradeDeliveryTimeForPowerup(upgradeLevel);
        }
    }

    public static void SetUpgradeDeliveryTimeFor(GearItem item, int upgradeLevel, int time)
    {
        if (item is WeaponItem)
        {
            SetUpgradeDeliveryTimeForWeapon(upgradeLevel, time);
        }
        else
        {
            SetUpgradeDeliveryTimeForPowerup(upgradeLevel, time);
        }
    }

    /// <summary>
    /// Pending means the local deadline key exists; with addSuffix false the caller passes that key
    /// itself.
    /// </summary>
    public static bool IsUpgrading(string upgradeName, bool addSuffix = true)
    {
        if (addSuffix)
        {
            upgradeName += ongoingUpgradeKeySuffixLocal;
        }
        return ObscuredPrefs.HasKey(upgradeName);
    }

    /// <summary>
    /// Does nothing when the upgrade is already pending, so a second start cannot move its
    /// deadline. deliveryTime is added to each clock's current seconds; the server deadline is
    /// written only while in sync.
    /// </summary>
    public static void StartUpgradeDelivery(string upgradeName, long deliveryTime)
    {
        if (!IsUpgrading(upgradeName))
        {
            string keyLocal = upgradeName + ongoingUpgradeKeySuffixLocal;
            string keyServer = upgradeName + ongoingUpgradeKeySuffixServer;

            ObscuredPrefs.SetLong(keyLocal, DailyChallengeController.localTime + deliveryTime);

            if (isSync){
                ObscuredPrefs.SetLong(keyServer, DailyChallengeController.serverTime + deliveryTime);
            }

            Evt.Dispatch("ItemDeliveryStarted");
            // A timer is set only once the weapon-upgrade guide is finished; otherwise the
            // delivery exists only as stored keys until RestoreUpgradesDeliveryTimes or an instant
            // purchase handles it.
            if(UnityHelpers.MonoSingleton<MenuGuideManager>.instance.GuideFinish_WeapinUpgrade())
            {
                SetDelayedUpgradeCallback(deliveryTime, delegate
                {
                    UpgradeItem(keyLocal);
                }, keyLocal);
            }

            // Appends with a trailing separator so RemoveOngoingUpgrade can delete "key," as one
            // piece.
            if (ObscuredPrefs.HasKey(ongoingUpgradesKeys))
            {
                string values = ObscuredPrefs.GetString(ongoingUpgradesKeys);
                ObscuredPrefs.SetString(ongoingUpgradesKeys, values + keyLocal + DailyChallengeController.ongoingUpgradesSeparator);
            }
            else
            {
                ObscuredPrefs.SetString(ongoingUpgradesKeys, keyLocal + DailyChallengeController.ongoingUpgradesSeparator);
            }

            ObscuredPrefs.Save();
        }
    }

    /// <summary>
    /// Moves both stored deadlines by deltaDeliveryTime seconds, so a negative value shortens the
    /// wait; a timer already running keeps its old delay.
    /// </summary>
    public static void ResetUpgradeDelivery(string upgradeName, long deltaDeliveryTime)
    {
        if (IsUpgrading(upgradeName))
        {
            string keyLocal = upgradeName + ongoingUpgradeKeySuffixLocal;
            string keyServer = upgradeName + ongoingUpgradeKeySuffixServer;

            if (ObscuredPrefs.HasKey(keyLocal))
            {
                long currentDeliveryTime = ObscuredPrefs.GetLong(keyLocal);
                ObscuredPrefs.SetLong(keyLocal, currentDeliveryTime + deltaDeliveryTime);
            }

            if (ObscuredPrefs.HasKey(keyServer))
            {
                long currentDeliveryTime = ObscuredPrefs.GetLong(keyServer);
                ObscuredPrefs.SetLong(keyServer, currentDeliveryTime + deltaDeliveryTime);
            }
            ObscuredPrefs.Save();
        }
    }

    /// <summary>
    /// Deletes both deadline keys and removes "key," from the pending list; with addSuffix false
    /// the name is the local key and the server key is derived from it.
    /// </summary>
    public static void RemoveOngoingUpgrade(string upgradeName, bool addSuffix = true)
    {
        string keyLocal = upgradeName;
        string keyServer = upgradeName.Replace(DailyChallengeController.localTimeSuffix, DailyChallengeController.serverTimeSuffix);
        if(addSuffix){
            keyLocal = upgradeName+ongoingUpgradeKeySuffixLocal;
            keyServer = upgradeName+ongoingUpgradeKeySuffixServer;
        }
        ObscuredPrefs.DeleteKey(keyLocal);
        ObscuredPrefs.DeleteKey(keyServer);
        if (ObscuredPrefs.HasKey(DailyChallengeController.ongoingUpgradesKeys))
        {
            string values = ObscuredPrefs.GetString(DailyChallengeController.ongoingUpgradesKeys);
            ObscuredPrefs.SetString(DailyChallengeController.ongoingUpgradesKeys, values.Replace(keyLocal + DailyChallengeController.ongoingUpgradesSeparator, string.Empty));
        }
        ObscuredPrefs.Save ();
    }

    /// <summary>
    /// Seconds left for an upgrade given its base name, negative once overdue, long.MaxValue when
    /// nothing is pending. The server deadline is used whenever it exists and the clock is in sync,
    /// even if the local key is gone.
    /// </summary>
    public static long GetTimeUntilUpgradeDelivery(string upgradeName)
    {
        string keyLocal = upgradeName + ongoingUpgradeKeySuffixLocal;
        string keyServer = upgradeName + ongoingUpgradeKeySuffixServer;

        if(!ObscuredPrefs.HasKey(keyServer) || !DailyChallengeController.isSync)
        {
            if (!ObscuredPrefs.HasKey(keyLocal))
            {
                return long.MaxValue;
            }
            return ObscuredPrefs.GetLong(keyLocal) - DailyChallengeController.localTime;
        }
        else
        {
            return ObscuredPrefs.GetLong(keyServer) - DailyChallengeController.serverTime;
        }
    }

    public static int GetCurrentEnergy()
    {
        return currentEnergy;
    }

    public static int GetMaxEnergy()
    {
        return maxEnergy;
    }

    /// <summary>
    /// Returns the absolute deadline on whichever clock SetNextEnergyTimeStamp last chose;
    /// GetTimeUntilNextEnergy subtracts the matching current time.
    /// </summary>
    public static long GetNextEnergyTime()
    {
        if(isSync && nextEnergyTimeUseServer)
        {
            return nextEnergyTimeServer;
        }
        return nextEnergyTimeLocal;
    }
    public static long GetTimeUntilNextEnergy()
    {
        if(isSync && nextEnergyTimeUseServer)
        {
            return nextEnergyTimeServer - serverTime;
        }
        return nextEnergyTimeLocal - localTime;
    }

    /// <summary>
    /// Resets the advert refill count when synced and the server date has moved to a later day, or
    /// past hour 5 on the same day, since the stored time; e.g. stored 04:30 and now 05:10 resets,
    /// stored 05:30 and now 23:00 does not. With no stored time the first synced call resets. This
    /// method only reads the stored time, never writes it.
    /// </summary>
    public static void UpdateTimeWatchAdRefillEnergy()
    {
        long lasttime = ObscuredPrefs.GetLong(WATCH_AD_REFILL_ENERGY_TIME, 0);
        bool needRefreash = false;
        if(isSync){
            if (lasttime == 0)
            {
                needRefreash = true;
            }
            else
            {
                DateTime lasttimeDate = GetTimeStamp.UnixTimeStampToDateTime(lasttime);
                DateTime currentDate = GetTimeStamp.UnixTimeStampToDateTime(DailyChallengeController.serverTime);
                if (lasttimeDate.Year < currentDate.Year)
                {
                    needRefreash = true;
                }
                else if (lasttimeDate.Year == currentDate.Year)
                {
                    if (lasttimeDate.DayOfYear < currentDate.DayOfYear)
                    {
                        needRefreash = true;
                    }
                    else if (lasttimeDate.DayOfYear == currentDate.DayOfYear)
                    {
                        if (lasttimeDate.Hour < 5 && currentDate.Hour >= 5)
                        {
                            needRefreash = true;
                        }
                    }
                }
            }
        }
        if (needRefreash)
        {
            ObscuredPrefs.SetInt(WATCH_AD_REFILL_ENERGY_COUNT, 0);
        }
    }

    public static bool HasMaxEnergy()
    {
        return currentEnergy == maxEnergy;
    }

    /// <summary>
    /// Spends energy only when enough is held; otherwise nothing changes. Leaving a full meter
    /// starts the refill timer, so the countdown begins at the moment of spending.
    /// </summary>
    public static void UseEnergy(int pEnergy = 1)
    {
        if(currentEnergy >= pEnergy)
        {
            if (HasMaxEnergy())
            {
                SetNextEnergyTimeStamp();
            }
            currentEnergy -= pEnergy;
        }
    }

    public static void UseAllEnergy()
    {
        currentEnergy = 0;
    }

    public static void RefillEnergyToMax()
    {
        currentEnergy = GetMaxEnergy();
    }

    /// <summary>
    /// Adds one point, capped at maxEnergy.
    /// </summary>
    public static void AddFreeEnergy()
    {
        int energy = currentEnergy + 1;
        currentEnergy = energy;
        currentEnergy = Mathf.Min(energy, maxEnergy);
    }
    
    /// <summary>
    /// Refills to full for refillPrice hard currency. The analytics event reports how many points
    /// were missing before the refill. When currency is short, the popup gets the shortfall and the
    /// refill runs only from its callback.
    /// </summary>
    public static void BuyEnergy()
    {
        Action RefillEnergy = delegate
        {
            UserPreferences.HardCurrency -= refillPrice;
            Evt<bool, int, int>.Dispatch("GameAnalytics.EnergyBought", false, refillPrice,
                maxEnergy - currentEnergy);
            currentEnergy = GetMaxEnergy();
        };
        
        if (UserPreferences.HardCurrency >= refillPrice)
        {
            RefillEnergy.Invoke();
            GameEventCollection.EventSend_Count(70);
        }
        else
        {
            PurchasePopup.Instance.Show((int)(refillPrice - UserPreferences.HardCurrency), false,
                "NOT_ENOUGH_ENERGY", delegate
                {
                    RefillEnergy.Invoke();
                    GameEventCollection.EventSend_Count(70);
                }, null);
        }
    }

    /// <summary>
    /// Called repeatedly; grants energy for each refill period that has passed since the stored
    /// deadline, then schedules the next one. The server clock is used only if the last deadline
    /// was set while synced.
    /// </summary>
    public static void Update()
    {
        // Zero means auto refill is enabled but no deadline was ever stored; that first call only
        // schedules one. While auto refill is disabled the deadline getters always return a time
        // one period ahead, so no refill happens below.
        if (nextEnergyTimeLocal == 0) {

            SetNextEnergyTimeStamp();
            return;

        }

        // Asks for a server time on each call until sync is reached.
        if(!isSync)
        {
             GetTimeStamp.instance.Refresh();
        }

        if (isSync && nextEnergyTimeUseServer){
            if (serverTime > nextEnergyTimeServer  && !HasMaxEnergy())
            {
                long velocityTime = serverTime;
                // One point per period, counting the one that just ended: with 900 s periods, a
                // deadline of 1000 and now 2000, the loop adds at 2000 and at 1100, then stops at
                // 200, giving two points. Time left over is dropped, since the new deadline starts
                // a full period from now.
                while(velocityTime > nextEnergyTimeServer && currentEnergy < maxEnergy)
                 {
                    currentEnergy++;
                    velocityTime-= oneEnergyRefillTimeInMinutes * 60;
                    Evt.Dispatch("EnergyRefilled");
                 }
                SetNextEnergyTimeStamp();
            }
        }
        else if (localTime > nextEnergyTimeLocal && !HasMaxEnergy())
        {           
            long velocityTime = localTime;
            while(velocityTime > nextEnergyTimeLocal && currentEnergy < maxEnergy)
            {
                currentEnergy ++;
                velocityTime-= oneEnergyRefillTimeInMinutes * 60;
                Evt.Dispatch("EnergyRefilled");
            }
            SetNextEnergyTimeStamp();
        }
    }

    public static void SetOneEnergyRefillTime(int numMinutes)
    {
        if (numMinutes < 1)
        {
            return;
        }
        oneEnergyRefillTimeInMinutes = numMinutes;
    }

    public static void EnableAutoEnergyRefill()
    {
        ObscuredPrefs.SetBool(enableEnergyAutoRefill, true);
        SetNextEnergyTimeStamp();
    }

    /// <summary>
    /// Whole seconds between time1970 and DateTime.Now, so it follows the device clock in its local
    /// time zone.
    /// </summary>
    public static long localTime {
        get {
            return (long)(System.DateTime.Now.Subtract(time1970)).TotalSeconds;
        }
    }

    /// <summary>
    /// With auto refill disabled this reports one period from now on every read, so the deadline is
    /// never reached; otherwise it parses the stored string, "0" when missing.
    /// </summary>
    private static long nextEnergyTimeServer
    {
        get
        {
            if (!ObscuredPrefs.GetBool(enableEnergyAutoRefill, false))
            {
                return serverTime + (oneEnergyRefillTimeInMinutes * 60);
            }
            return long.Parse(ObscuredPrefs.GetString("nextEnergyTimeServer", "0"));
        }
        set
        {
            ObscuredPrefs.SetString("nextEnergyTimeServer", value.ToString());
            ObscuredPrefs.Save ();
        }
    }

    private static long nextEnergyTimeLocal
    {
        get
        {
            if (!ObscuredPrefs.GetBool(enableEnergyAutoRefill, false))
            {
                return localTime + (oneEnergyRefillTimeInMinutes * 60);
            }
            return long.Parse(ObscuredPrefs.GetString("nextEnergyTimeLocal", "0"));
        }
        set
        {
            ObscuredPrefs.SetString("nextEnergyTimeLocal", value.ToString());
            ObscuredPrefs.Save ();
        }
    }

    private static bool nextEnergyTimeUseServer
    {
        get
        {
            return ObscuredPrefs.GetBool("nextEnergyTimeUseServer", false);
        }
        set
        {
            ObscuredPrefs.SetBool("nextEnergyTimeUseServer", value);
            ObscuredPrefs.Save ();
        }
    }

    /// <summary>
    /// Stored energy; with no saved value the player starts full at maxEnergy (8). Every write is
    /// saved immediately.
    /// </summary>
    private static int currentEnergy
    {
        get
        {
            return ObscuredPrefs.GetInt("dc_energy", maxEnergy);
        }
        set
        {
            ObscuredPrefs.SetInt("dc_energy", value);
            ObscuredPrefs.Save ();
        }
    }

    /// <summary>
    /// Always writes the local deadline one period ahead; the server deadline and the flag choosing
    /// it are set only while synced, so a timer started offline is read from the local clock.
    /// </summary>
    private static void SetNextEnergyTimeStamp()
    {
        long time = oneEnergyRefillTimeInMinutes * 60;
        if(isSync){
            nextEnergyTimeLocal = localTime + time;
            nextEnergyTimeServer = serverTime + time;
            nextEnergyTimeUseServer = true;
        }else {
            nextEnergyTimeLocal = localTime + time;
            nextEnergyTimeUseServer = false;
        }
    }

    static System.DateTime time1970 = new System.DateTime(1970,1,1, 0,0,0,0);

    public static string LOGIN_DAYS_COUNT = "login_days_count";

    public static string LOGIN_DAYS_LAST_TIME = "login_days_last_time";

    public static int LogindaysCount()
    {
        return ObscuredPrefs.GetInt(LOGIN_DAYS_COUNT, 1);
    }

    /// <summary>
    /// Counts distinct calendar days with a synced login, not consecutive ones: a later day of the
    /// same year or any change of year adds one, the same day adds nothing, and a gap of several
    /// days still adds only one. Skipped while the tutorial is unfinished and set to skip daily
    /// rewards, or when not synced.
    /// </summary>
    public static void SetLoginDaysCount()
    {
        long lasttime = ObscuredPrefs.GetLong(DailyChallengeController.LOGIN_DAYS_LAST_TIME, 0);
        int count = ObscuredPrefs.GetInt(LOGIN_DAYS_COUNT, 1);
        long current = DailyChallengeController.serverTime;
        if(!TutorialManager.TutorialPassed() && UnityHelpers.MonoSingleton<TutorialManager>.instance.skipDailyReward)
        {
            return;
        }
        if(!isSync)
       {
           return;
       }
        // The first recorded login keeps the count (default 1) and only stores the time.
        if (lasttime > 0)
        {
            DateTime lasttimeDate = GetTimeStamp.UnixTimeStampToDateTime(lasttime);
            DateTime currentDate = GetTimeStamp.UnixTimeStampToDateTime(DailyChallengeController.serverTime);
            if (lasttimeDate.Year == currentDate.Year)
            {
                count = count + (currentDate.DayOfYear > lasttimeDate.DayOfYear ? 1 : 0);
            }
            else
            {
                count = count + 1;
            }
        }
        ObscuredPrefs.SetInt(LOGIN_DAYS_COUNT, count);
        ObscuredPrefs.SetLong(DailyChallengeController. LOGIN_DAYS_LAST_TIME, current);
    }

    public static void ResetLoginDaysCount()
    {
        ObscuredPrefs.SetInt(DailyChallengeController.LOGIN_DAYS_COUNT, 1);
        ObscuredPrefs.SetLong(DailyChallengeController.LOGIN_DAYS_LAST_TIME, 0);
    }

    /// <summary>
    /// Keeps at most one timer per key, aborting any earlier one. The timer is created on the
    /// RestoreUpgradesDelivery object, so no callback is scheduled when that instance is absent.
    /// </summary>
    private static void SetDelayedUpgradeCallback(float delay, Call.Delegate call, string key)
    {
        if(delayedUpgradeCallbacks == null)
        {
            delayedUpgradeCallbacks = new Dictionary<string, Sequence>();
        }
        else if (delayedUpgradeCallbacks.ContainsKey(key))
        {
            delayedUpgradeCallbacks[key].Abort();
            delayedUpgradeCallbacks.Remove(key);
        }
        if (RestoreUpgradesDelivery.instance != null)
        {
            Debug.Log("SetDelayedUpgradeCallback .............");
            delayedUpgradeCallbacks.Add(key, Delayed.Call(delay, call, RestoreUpgradesDelivery.instance.gameObject));
        }
    }
    /// <summary>
    /// Timers by local deadline key, created on first use; UpgradeItem aborts and removes the entry
    /// when it applies an upgrade.
    /// </summary>
    private static Dictionary<string, Sequence> delayedUpgradeCallbacks;
}
