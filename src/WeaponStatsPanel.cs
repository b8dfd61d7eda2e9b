/*
 * Runs a Unity panel that shows one weapon's four upgradeable stats: accuracy (shown as a
 * percent), fire rate, clip capacity and cooldown. From it the player can buy upgrades, wait for
 * or skip timed deliveries, equip the weapon and buy a one-key full upgrade. Show fills the labels
 * and runs the four Update*Upgrade wrappers, which all go through UpdateUpgrade to reset each
 * stat's widgets and bind click handlers as closures over that stat's controls and its level at
 * binding time; Show then auto-selects a stat by invoking one of those handlers. Clicking a stat's
 * start button records its name in activeButton, which the next Show uses to decide whether to
 * keep that stat or suggest another. The upgrade event registered in OnEnable, an immediate
 * purchase and the one-key purchase each end in another Show, so every closure is rebuilt with
 * fresh levels.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityHelpers;
using Object = UnityEngine.Object;

public class WeaponStatsPanel : MonoBehaviour
{

    string m_curWeaponUpgradeState = "default";

    /// <summary>
    /// Gear item from the most recent Show; the Update*Upgrade wrappers, oneKeySuccess and
    /// OnPurchaseSuccess all read this field, so Show has to run before any of them.
    /// </summary>
    GearItem item;

    /// <summary>
    /// Read-only view of the gear item last passed to Show.
    /// </summary>
    public GearItem currUpgradedItem
    {
        get { return item; }
    }

    public UIText weaponName;

    public UIText totalPowerValue;
    /// <summary>
    /// Hidden on each Show; a stat's start-button handler reveals it with the power the weapon
    /// would reach after that stat's next step.
    /// </summary>
    public UIText totalPowerAddingValue;

    public GameObject equipButton;
    public GameObject equipped;

    /// <summary>
    /// At most one of these is active; Show chooses by how far the weapon's power falls below the
    /// current mission's recommendation.
    /// </summary>
    public GameObject yellowWarningIcon;
    public GameObject redWarningIcon;

    public UIText damageLabel; // damage
    public GameObject startUpgradingDamageButton;
    public GameObject upgradeDamageButton;

    /// <summary>
    /// Visible only while the weapon reports it can still be upgraded; UpdateUpgrade rebinds its
    /// click handler for each stat that has a next step.
    /// </summary>
    public GameObject oneKeyUpgradeButton;
    public UILabel oneKeyUpgradeLabel;

    public CurrencyIcon upgradeDamageCostIcon;
    public UIText upgradeDamagePrice;
    public UpgradeStepsController upgradeDamageSteps;
    public GameObject maxedOutDamageStamp;
    public UIText increaseDamageByLabel;
    /// <summary>
    /// Level candidate found by SetIfIsBetterSuggestion: the lowest upgrade level among stats not
    /// awaiting delivery. Starting at the maximum int means any real level beats it;
    /// ResetSuggestions restores it before each search.
    /// </summary>
    int lowestSuggestionLevel = int.MaxValue;
    /// <summary>
    /// Shortest remaining delivery time among stats awaiting a delivery, with the same max-value
    /// starting point.
    /// </summary>
    long lowestSuggestionDeliveryTime = long.MaxValue;
    /// <summary>
    /// Start buttons of the two candidates; Show invokes the level candidate first and falls back
    /// to the time candidate.
    /// </summary>
    UIButtonDelegate lowestLevelUpgradeButton;
    UIButtonDelegate lowestTimeUpgradeButton;

    public GameObject upgradeDeliveryAccuracyPanel;
    public UIText upgradeDeliveryAccuracyPriceLabel;
    public UIText upgradeDeliveryAccuracyTimeLabel;
    public GameObject instantDeliveryAccuracyButton;

    public UIText fireRateLabel;
    public GameObject startUpgradingFireRateButton;
    public GameObject upgradeFireRateButton;
    public CurrencyIcon upgradeFireRateCostIcon;
    public UIText upgradeFireRatePrice;
    public UpgradeStepsController upgradeFireRateSteps;
    public GameObject maxedOutFireRateStamp;
    public UIText increaseFireRateByLabel;

    public GameObject upgradeDeliveryFireRatePanel;
    public UIText upgradeDeliveryFireRatePriceLabel;
    public UIText upgradeDeliveryFireRateTimeLabel;
    public GameObject instantDeliveryFireRateButton;

    public UIText clipSizeLabel;
    public GameObject startUpgradingClipSizeButton;
    public GameObject upgradeClipSizeButton;
    public CurrencyIcon upgradeClipSizeCostIcon;
    public UIText upgradeClipSizePrice;
    public UpgradeStepsController upgradeClipSizeSteps;
    public GameObject maxedOutClipSizeStamp;
    public UIText increaseClipSizeByLabel;

    public GameObject upgradeDeliveryClipSizePanel;
    public UIText upgradeDeliveryClipSizePriceLabel;
    public UIText upgradeDeliveryClipSizeTimeLabel;
    public GameObject instantDeliveryClipSizeButton;

    public UIText cooldownLabel; // cooldown
    public GameObject startUpgradingCooldownButton;
    public GameObject upgradeCooldownButton;
    public CurrencyIcon upgradeCooldownCostIcon;
    public UIText upgradeCooldownPrice;
    public UpgradeStepsController upgradeCooldownSteps;
    public GameObject maxedOutCooldownStamp;
    public UIText increaseCooldownByLabel;

    public GameObject upgradeDeliveryCooldownPanel;
    public UIText upgradeDeliveryCooldownPriceLabel;
    public UIText upgradeDeliveryCooldownTimeLabel;
    public GameObject instantDeliveryCooldownButton;

    /// <summary>
    /// Hidden whenever a stat is selected; its AdvertsUpgradeWweaponButton is bound to the selected
    /// stat's delivery button when a delivery is pending.
    /// </summary>
    public GameObject advertBtn;

    /// <summary>
    /// Name of the stat last selected through a start-button handler ("accuracy", "fireRate",
    /// "clipCapacity" or "cooldown"); null until the first selection. Show and OnUWeaponpUgraded
    /// read it to decide what to reselect.
    /// </summary>
    string activeButton;
    /// <summary>
    /// One-key full-upgrade product taken from the purchase controller's current product list;
    /// handed to PurchaseInfoPopup when the one-key button is clicked.
    /// </summary>
    private PMProductInfo m_productInfo;

    /// <summary>
    /// Scans the current products for the one-key full-upgrade entry; if several match, the last
    /// one wins. Show repeats the same scan, so the value is refreshed each time the panel is
    /// shown.
    /// </summary>
    void Start()
    {
        foreach (PMProductInfo item in PMPurchaseController.Instance.curProducts)
        {
            if (item.tabType == PMPurchaseController.TabType.oneKeyFullUpgrade)
            {
                m_productInfo = item;
            }
        }  
    }

    /// <summary>
    /// Listens only while enabled; OnDisable removes the same two handlers, so a disabled panel
    /// neither redraws on upgrades nor logs purchases.
    /// </summary>
    void OnEnable()
    {
        Evt.Register<GearItem, string, GearItemUpgrade, int>("UserUpgradeItem", OnUWeaponpUgraded);
        Evt.Register<string>("upgradePurchase", OnPurchaseSuccess);
    }

    void OnDisable()
    {
        Evt.Unregister<GearItem, string, GearItemUpgrade, int>("UserUpgradeItem", OnUWeaponpUgraded);
        Evt.Unregister<string>("upgradePurchase", OnPurchaseSuccess);
    }

    /// <summary>
    /// Redraws after any upgrade event. If the upgraded level has a delivery time and the stat is
    /// not the selected one, it redraws with suggestions off and deliveries on; otherwise with
    /// suggestions on and deliveries off. These flags only take effect while activeButton does not
    /// select a non-null upgrade list, because Show replaces both flags in that case.
    /// </summary>
    void OnUWeaponpUgraded(GearItem item, string statName, GearItemUpgrade upgrade, int upgradeLevel)
    {
        int deliveryTime = DailyChallengeController.GetUpgradeDeliveryTimeFor(item, upgradeLevel);

        if (deliveryTime > 0 && statName != activeButton)
        {
            Show(item, false, true);
        }
        else
        {
            Show(item, true, false);
        }
    }

    /// <summary>
    /// Clears the previous search so SetIfIsBetterSuggestion starts from empty candidates and
    /// max-value sentinels; Show calls it before every search.
    /// </summary>
    void ResetSuggestions()
    {
        lowestLevelUpgradeButton = null;
        lowestTimeUpgradeButton = null;
        lowestSuggestionLevel = int.MaxValue;
        lowestSuggestionDeliveryTime = long.MaxValue;
    }

    /// <summary>
    /// Offers one stat as the auto-selection candidate. With showDelivers false, a stat whose level
    /// is below both the current best and the step count becomes the level candidate if no delivery
    /// is pending, or competes on remaining time if one is. With showDelivers true only stats
    /// awaiting delivery compete, on remaining time. Comparisons are strict, so on ties the stat
    /// offered first keeps the slot: with accuracy and fireRate both idle at level 1, accuracy
    /// wins.
    /// </summary>
    void SetIfIsBetterSuggestion(string upgradeName, GameObject button, bool showDelivers)
    {
        // The step count comes from the clip-size steps controller and caps the level for every
        // stat, not only clip capacity.
        int upgradeStepCount = upgradeClipSizeSteps.steps.Count;
        if (false == showDelivers)
        {
            var level = PersistentDataAccessors.IsItemUpgraded(item, upgradeName);
            if (level < this.lowestSuggestionLevel && level < upgradeStepCount)
            {
                if (!PersistentDataAccessors.IsWaitingForUpgradeDelivery(item, upgradeName))
                {
                    lowestSuggestionLevel = level;
                    this.lowestLevelUpgradeButton = button.SafeComponent<UIButtonDelegate>();
                }
                else
                {
                    // A stat with a lower level but a pending delivery is tracked by time instead
                    // and does not lower lowestSuggestionLevel, so a later idle stat at that same
                    // level can still become the level candidate.
                    long time = PersistentDataAccessors.TimeUntilUpgradeDelivery(item, upgradeName);
                    if (time < this.lowestSuggestionDeliveryTime)
                    {
                        lowestSuggestionDeliveryTime = time;
                        lowestTimeUpgradeButton = button.SafeComponent<UIButtonDelegate>();
                    }
                }
            }
        }
        else if (PersistentDataAccessors.IsWaitingForUpgradeDelivery(item, upgradeName))
        {
            long time = PersistentDataAccessors.TimeUntilUpgradeDelivery(item, upgradeName);
            if (time < this.lowestSuggestionDeliveryTime)
            {
                lowestSuggestionDeliveryTime = time;
                lowestTimeUpgradeButton = button.SafeComponent<UIButtonDelegate>();
            }
        }
    }

    /// <summary>
    /// Redraws the panel for item and auto-selects a stat; non-weapon items are only stored.
    /// showSuggestion chooses between searching all four stats and reselecting activeButton's stat,
    /// and showDelivers makes the search prefer pending deliveries. When activeButton names a stat
    /// with a non-null upgrade list, both arguments are replaced: a maxed stat leads to a search
    /// with deliveries, otherwise that stat is reselected.
    /// </summary>
    public void Show(GearItem item, bool showSuggestion = true, bool showDelivers = true)
    {
        // Stored first because the Update*Upgrade wrappers and the handlers they bind read the
        // field.
        this.item = item;

        if (item is WeaponItem)
        {
            var w = item as WeaponItem;

            var damage = w.AccuracyProcent(w.Accuracy);
            var fireRate = w.RateOfFire;
            var clipSize = w.ClipCapacity;
            var cooldown = w.Cooldown;

            if (damageLabel != null)
                damageLabel.text = ((damage - Mathf.Floor(damage).ToString().Length > 4) ? damage.ToString("0.00") : damage.ToString()) + " %";

            if (fireRateLabel != null)
                fireRateLabel.text = ((fireRate - Mathf.Floor(fireRate).ToString().Length > 4) ? fireRate.ToString("0.00") : fireRate.ToString()) + " RPS";

            if (clipSizeLabel != null)
                clipSizeLabel.text = ((clipSize - Mathf.Floor(clipSize).ToString().Length > 4) ? clipSize.ToString("0") : clipSize.ToString()) + " RNDS";

            if (cooldownLabel != null)
                cooldownLabel.text = ((cooldown - Mathf.Floor(cooldown).ToString().Length > 4) ? cooldown.ToString("0.00") : cooldown.ToString()) + " S";

            weaponName.text = w.gearName;
            totalPowerValue.text = w.WeaponPower.ToString();
            // Stays hidden until a start-button handler shows the power preview for the selected
            // stat.
            totalPowerAddingValue.gameObject.SetActive(false);

            // Each call resets one stat's widgets and rebinds its handlers to this item's current
            // levels; the calls have to come before the auto-selection below, which invokes those
            // handlers.
            UpdateDamageUpgrade();
            UpdateFireRateUpgrade();
            UpdateClipSizeUpgrade();
            UpdateCooldownUpgrade();

            WeaponItem curWeaponItem = item as WeaponItem;
            GearItemUpgrade[] upgardeAttribute = null;

            oneKeyUpgradeButton.SetActive(curWeaponItem.CouldBeUpgraded);

            // Re-reads the one-key product so the label and the popup use the current product
            // list; the last match wins.
            foreach (var p in PMPurchaseController.Instance.curProducts)
            {
                if (p.tabType == PMPurchaseController.TabType.oneKeyFullUpgrade)
                {
                    m_productInfo = p;
                }
            }

            oneKeyUpgradeLabel.text = m_productInfo.name;

            Debug.Log("cur stateName = ------------------" + activeButton);

            // Maps the last selected stat to its upgrade list; when activeButton is null or not
            // one of the four names, the list stays null and the caller's flags are kept.
            switch (activeButton)
            {
                case "clipCapacity":
                    upgardeAttribute = curWeaponItem.upgradesClipCapacity;
                    break;
                case "accuracy":
                    upgardeAttribute = curWeaponItem.upgradesAccuracy;
                    break;
                case "fireRate":
                    upgardeAttribute = curWeaponItem.upgradesFireRate;
                    break;
                case "cooldown":
                    upgardeAttribute = curWeaponItem.upgradesCooldown;
                    break;
            }
            
            bool flag = false;

            if (upgardeAttribute != null)
            {
                int length = upgardeAttribute.Length;
                var currentUpgradeLevel = PersistentDataAccessors.IsItemUpgraded(item, activeButton);
                // The selected stat is at or past its last index, so all stats are searched with
                // deliveries preferred. Example: five steps and level 4 gives 4 >= 4, so the
                // search runs.
                if (currentUpgradeLevel >= (length - 1))
                {
                    flag = true;
                    showSuggestion = true;
                    showDelivers = true;
                    Debug.Log("to max Level = ");
                }
                else
                {
                    // The selected stat still has a next step, so the block below reselects it
                    // instead of searching.
                    flag = true;
                    showSuggestion = false;
                    showDelivers = true;
                    Debug.Log("to next Level = " );
                }
            }
            else
            {
                // flag is set on every path, so the selection block below always runs.
                flag = true;
            }



            if (flag)
            {
                ResetSuggestions();

                if (showSuggestion)
                {
                    SetIfIsBetterSuggestion("accuracy", startUpgradingDamageButton, showDelivers);
                    SetIfIsBetterSuggestion("fireRate", startUpgradingFireRateButton, showDelivers);
                    SetIfIsBetterSuggestion("clipCapacity", startUpgradingClipSizeButton, showDelivers);
                    SetIfIsBetterSuggestion("cooldown", startUpgradingCooldownButton, showDelivers);

                    // When no stat is awaiting delivery, the four stats are offered again by level
                    // so one is still selected; the order accuracy, fireRate, clipCapacity,
                    // cooldown decides ties.
                    if (this.lowestTimeUpgradeButton == null && showDelivers)
                    {
                        // if there are no upgrades that has to be delivered, select the cheapest
                        SetIfIsBetterSuggestion("accuracy", startUpgradingDamageButton, false);
                        SetIfIsBetterSuggestion("fireRate", startUpgradingFireRateButton, false);
                        SetIfIsBetterSuggestion("clipCapacity", startUpgradingClipSizeButton, false);
                        SetIfIsBetterSuggestion("cooldown", startUpgradingCooldownButton, false);
                    }

                    // Invoking the handler does what a click does: it marks the button selected,
                    // shows its upgrade button or delivery panel and updates activeButton. The
                    // level candidate wins over the time candidate when both exist.
                    if (this.lowestLevelUpgradeButton != null)
                    {
                        this.lowestLevelUpgradeButton.onClickHandler();
                    }
                    else if (this.lowestTimeUpgradeButton != null)
                    {
                        this.lowestTimeUpgradeButton.onClickHandler();
                    }
                }
                else
                {
                    // Reselects activeButton's stat; the default arm covers accuracy as well as a
                    // null or unrecognised name.
                    switch (activeButton)
                    {
                        case "fireRate":
                            lowestSuggestionLevel = PersistentDataAccessors.IsItemUpgraded(item, "fireRate");
                            this.lowestLevelUpgradeButton = startUpgradingFireRateButton.SafeComponent<UIButtonDelegate>();
                            break;
                        case "clipCapacity":
                            lowestSuggestionLevel = PersistentDataAccessors.IsItemUpgraded(item, "clipCapacity");
                            this.lowestLevelUpgradeButton = startUpgradingClipSizeButton.SafeComponent<UIButtonDelegate>();
                            break;
                        case "cooldown":
                            lowestSuggestionLevel = PersistentDataAccessors.IsItemUpgraded(item, "cooldown");
                            this.lowestLevelUpgradeButton = startUpgradingCooldownButton.SafeComponent<UIButtonDelegate>();
                            break;
                        default:
                            lowestSuggestionLevel = PersistentDataAccessors.IsItemUpgraded(item, "accuracy");
                            this.lowestLevelUpgradeButton = startUpgradingDamageButton.SafeComponent<UIButtonDelegate>();
                            break;
                    }

                    // Every stat's level is compared against the clip-capacity list's last index,
                    // and the handler is only invoked below it. Example: a clip list of 5 and
                    // level 3 gives 3 < 4, so the stat is reselected.
                    if (lowestSuggestionLevel < curWeaponItem.upgradesClipCapacity.Length - 1)
                    {
                        this.lowestLevelUpgradeButton.onClickHandler();
                    }
                }
            }
            

            if (equipButton)
            {
                var buttonDelegate = equipButton.SafeComponent<UIButtonDelegate>();
                // An empty weapon slot is filled with this item right away, so the check below
                // then sees it as equipped.
                if (string.IsNullOrEmpty(PersistentDataAccessors.GetEquippedItemInSlot("weapon")))
                {
                    PersistentDataAccessors.EquipItemToSlot("weapon", item.itemKey);
                }
                // GetType().Name must equal "WeaponItem" exactly, so subclasses of WeaponItem
                // never get the equip button.
                if ((!PersistentDataAccessors.ItemIsEquippedInSlot("weapon", item.itemKey)) &&
                    item.GetType().Name == "WeaponItem")
                {
                    equipButton.SetActive(true);
                    // Equips on click, then clears its own handler and swaps the button for the
                    // equipped marker.
                    buttonDelegate.onClickHandler = delegate() {
                        PersistentDataAccessors.EquipItemToSlot("weapon", item.itemKey);
                        buttonDelegate.onClickHandler = null;
                        equipButton.SetActive(false);
                        equipped.SetActive(true);
                    };
                    if (equipped != null)
                    {
                        equipped.SetActive(false);
                    }
                    
                }
                else
                {
                    // Already equipped, or not exactly a WeaponItem: the handler is cleared and
                    // the equipped marker is shown.
                    buttonDelegate.onClickHandler = null;
                    equipButton.SetActive(false);
                    if (equipped != null)
                    {
                        equipped.SetActive(true);
                    }
                }
            }

            // Red when power is more than 2 below the mission's recommendation, yellow when below
            // it but within 2, neither otherwise. With a recommendation of 10: power 7 gives 8 >
            // 7, so red; power 8 gives yellow; power 10 shows no icon.
            if (ChallengeMissionSlot.CurrentMission.RecommendedWeaponPower - 2 > w.WeaponPower)
            {

                redWarningIcon.SetActive(true);
                yellowWarningIcon.SetActive(false);
            }
            else if (ChallengeMissionSlot.CurrentMission.RecommendedWeaponPower > w.WeaponPower)
            {
                redWarningIcon.SetActive(false);
                yellowWarningIcon.SetActive(true);
            }
            else
            {
                redWarningIcon.SetActive(false);
                yellowWarningIcon.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Refreshes the accuracy (damage) stat, then makes its value label a second tap target for the
    /// same action.
    /// </summary>
    void UpdateDamageUpgrade()
    {
        UpdateUpgrade(startUpgradingDamageButton, upgradeDamageButton, maxedOutDamageStamp, upgradeDamagePrice, upgradeDamageCostIcon,
            upgradeDeliveryAccuracyPanel, instantDeliveryAccuracyButton, upgradeDeliveryAccuracyPriceLabel, upgradeDeliveryAccuracyTimeLabel,
            upgradeDamageSteps, increaseDamageByLabel, "accuracy", item);

        // The label's collider follows the start button's, so a maxed stat's label stops taking
        // taps as well.
        damageLabel.GetComponent<BoxCollider>().enabled = startUpgradingDamageButton.GetComponent<BoxCollider>().enabled;

        if (startUpgradingDamageButton.GetComponent<UIButtonDelegate>() != null)
        {
            // The handler is copied as it stands now; if UpdateUpgrade later rebinds the button,
            // the label keeps the old delegate until this wrapper runs again.
            damageLabel.gameObject.SafeComponent<UIButtonDelegate>().onClickHandler = startUpgradingDamageButton.GetComponent<UIButtonDelegate>().onClickHandler;
        }
    }

    /// <summary>
    /// Same pattern as UpdateDamageUpgrade, for fire rate.
    /// </summary>
    void UpdateFireRateUpgrade()
    {
        UpdateUpgrade(startUpgradingFireRateButton, upgradeFireRateButton, maxedOutFireRateStamp, upgradeFireRatePrice, upgradeFireRateCostIcon,
            upgradeDeliveryFireRatePanel, instantDeliveryFireRateButton, upgradeDeliveryFireRatePriceLabel, upgradeDeliveryFireRateTimeLabel,
            upgradeFireRateSteps, increaseFireRateByLabel, "fireRate", item);

        fireRateLabel.GetComponent<BoxCollider>().enabled = startUpgradingFireRateButton.GetComponent<BoxCollider>().enabled;

        if (startUpgradingFireRateButton.GetComponent<UIButtonDelegate>() != null)
        {
            fireRateLabel.gameObject.SafeComponent<UIButtonDelegate>().onClickHandler = startUpgradingFireRateButton.GetComponent<UIButtonDelegate>().onClickHandler;
        }
    }

    /// <summary>
    /// Same pattern as UpdateDamageUpgrade, for clip capacity.
    /// </summary>
    void UpdateClipSizeUpgrade()
    {
        UpdateUpgrade(startUpgradingClipSizeButton, upgradeClipSizeButton, maxedOutClipSizeStamp, upgradeClipSizePrice, upgradeClipSizeCostIcon,
            upgradeDeliveryClipSizePanel, instantDeliveryClipSizeButton, upgradeDeliveryClipSizePriceLabel, upgradeDeliveryClipSizeTimeLabel,
            upgradeClipSizeSteps, increaseClipSizeByLabel, "clipCapacity", item);

        clipSizeLabel.GetComponent<BoxCollider>().enabled = startUpgradingClipSizeButton.GetComponent<BoxCollider>().enabled;

        if (startUpgradingClipSizeButton.GetComponent<UIButtonDelegate>() != null)
        {
            clipSizeLabel.gameObject.SafeComponent<UIButtonDelegate>().onClickHandler = startUpgradingClipSizeButton.GetComponent<UIButtonDelegate>().onClickHandler;
        }
    }

    /// <summary>
    /// Same pattern as UpdateDamageUpgrade, for cooldown.
    /// </summary>
    void UpdateCooldownUpgrade()
    {
        UpdateUpgrade(startUpgradingCooldownButton, upgradeCooldownButton, maxedOutCooldownStamp, upgradeCooldownPrice, upgradeCooldownCostIcon,
            upgradeDeliveryCooldownPanel, instantDeliveryCooldownButton, upgradeDeliveryCooldownPriceLabel, upgradeDeliveryCooldownTimeLabel,
            upgradeCooldownSteps, increaseCooldownByLabel, "cooldown", item);

        cooldownLabel.GetComponent<BoxCollider>().enabled = startUpgradingCooldownButton.GetComponent<BoxCollider>().enabled;

        if (startUpgradingCooldownButton.GetComponent<UIButtonDelegate>() != null)
        {
            cooldownLabel.gameObject.SafeComponent<UIButtonDelegate>().onClickHandler = startUpgradingCooldownButton.GetComponent<UIButtonDelegate>().onClickHandler;
        }
    }

    /// <summary>
    /// Resets one stat's widgets and, when a next step exists, rebinds four handlers: the one-key
    /// button, the stat's start button, its upgrade button and its instant-delivery button. Each
    /// handler captures this call's arguments and upgradeLevel, so after a level changes this
    /// method (or Show) has to run again, or the handlers keep indexing the old next step.
    /// stateName must be one of the four stat keys; any other name yields an empty list and a stat
    /// that looks maxed.
    /// </summary>
    public void UpdateUpgrade(GameObject startUpgradingButton, GameObject upgradeButton, GameObject maxedOutStamp, UIText upgradePrice, CurrencyIcon upgradePriceIcon,
        GameObject deliveryPanel, GameObject instantDeliveryButton, UIText deliveryPrice, UIText deliveryTime,
        UpgradeStepsController upgradeSteps, UIText increaseByLabel, string stateName, GearItem item)
    {
        // item is expected to be a WeaponItem, since the switch below and the handlers dereference
        // weapon.
        WeaponItem weapon = item as WeaponItem;

        // Fetched now so the upgrade handler can play the stamp's impact once the last step is
        // reached.
        UISpriteImpact maxedOut = maxedOutStamp != null ? maxedOutStamp.GetComponent<UISpriteImpact>() : null;

        GearItemUpgrade[] allUpgrades = null;

        switch (stateName)
        {
            case "clipCapacity":
                allUpgrades = weapon.upgradesClipCapacity;
                break;
            case "accuracy":
                allUpgrades = weapon.upgradesAccuracy;
                break;
            case "fireRate":
                allUpgrades = weapon.upgradesFireRate;
                break;
            case "cooldown":
                allUpgrades = weapon.upgradesCooldown;
                break;
        }

        // A missing list is treated as having no steps.
        if (allUpgrades == null)
        {
            allUpgrades = new GearItemUpgrade[0];
        }

        int count = allUpgrades.Length;

        var upgradeLevel = PersistentDataAccessors.IsItemUpgraded(item, stateName);
        // Stored levels outside the list are pulled back into range before they are used as an
        // index.
        upgradeLevel = Mathf.Clamp(upgradeLevel, 0, count - 1);

        // True exactly when a step exists at upgradeLevel + 1. With five steps, level 3 gives 3 <
        // 4 and the next step is index 4; level 4 gives false and the stamp is shown. With no
        // steps the test fails whatever the clamp returns.
        bool isFullyUpgraded = upgradeLevel < count - 1;

        startUpgradingButton.GetComponent<BoxCollider>().enabled = isFullyUpgraded;
        if (maxedOutStamp != null)
            maxedOutStamp.SetActive(!isFullyUpgraded);

        // The steps display receives level + 1 together with whether a delivery is pending for
        // this stat.
        upgradeSteps.SetUpgradeLevel(upgradeLevel + 1, PersistentDataAccessors.IsWaitingForUpgradeDelivery(item, stateName));
        // The upgrade button, delivery panel and increase label start hidden; only the
        // start-button handler shows them, for the selected stat.
        upgradeButton.SetActive(false);
        deliveryPanel.SetActive(false);
        increaseByLabel.gameObject.SetActive(false);

        if (isFullyUpgraded)
        {
            var nextUpgrade = allUpgrades[upgradeLevel + 1];
            upgradePrice.text = nextUpgrade.price.ToString();
            upgradePriceIcon.SetSoft(nextUpgrade.currencyTypeIsSoft);

            // Rebound once for each stat that still has a next step, each time to the same popup
            // for the same weapon, so the last binding behaves like the first. The popup receives
            // oneKeySuccess and oneKeyFailed as its callbacks.
            oneKeyUpgradeButton.SafeComponent<UIButtonDelegate>().onClickHandler = delegate()
            {
                GameEventCollection.EventSend_weapon(Sys_WeaponUpgrade.OneKeyBtn, weapon.gearName);
               
                string msg = string.Format(Localization.Get("confirmonekeyupgrade"), weapon.gearName);
                PurchaseInfoPopup.Instance.Show(m_productInfo, msg, oneKeySuccess, oneKeyFailed);


            };
            
            // Selects this stat. Every other stat is refreshed and deselected, and its delivery
            // panel is hidden; comparing upgradeButton identities tells which stat this closure
            // belongs to. The refreshes rebind the other stats' handlers but not this one's.
            startUpgradingButton.SafeComponent<UIButtonDelegate>().onClickHandler = delegate ()
            {
                if (upgradeDamageButton != upgradeButton)
                {
                    UpdateDamageUpgrade();
                    startUpgradingDamageButton.GetComponent<UISelectBase>().selected = false;
                    upgradeDeliveryAccuracyPanel.SetActive(false);
                }
                if (upgradeFireRateButton != upgradeButton)
                {
                    UpdateFireRateUpgrade();
                    startUpgradingFireRateButton.GetComponent<UISelectBase>().selected = false;
                    upgradeDeliveryFireRatePanel.SetActive(false);
                }
                if (upgradeClipSizeButton != upgradeButton)
                {
                    UpdateClipSizeUpgrade();
                    startUpgradingClipSizeButton.GetComponent<UISelectBase>().selected = false;
                    upgradeDeliveryClipSizePanel.SetActive(false);
                }
                if (upgradeCooldownButton != upgradeButton)
                {
                    UpdateCooldownUpgrade();
                    startUpgradingCooldownButton.GetComponent<UISelectBase>().selected = false;
                    upgradeDeliveryCooldownPanel.SetActive(false);
                }

                Debug.Log("cur state name = newwnew" + stateName);

                // The upgrade button is shown by default and is swapped for the delivery panel
                // when this stat is already awaiting a delivery.
                upgradeButton.SetActive(true);
                advertBtn.SetActive(false);

                if (PersistentDataAccessors.IsWaitingForUpgradeDelivery(item, stateName))
                {
                    deliveryPanel.GetComponent<UpgradeDeliveryButton>().SetItem(item, stateName);
                    deliveryPanel.SetActive(true);
                    advertBtn.GetComponent<AdvertsUpgradeWweaponButton>().SetItem(deliveryPanel.GetComponent<UpgradeDeliveryButton>());
                    upgradeButton.SetActive(false);
                }


                // Recorded after the refreshes so the next Show can keep this stat selected.
                activeButton = stateName;

                startUpgradingButton.GetComponent<UISelectBase>().selected = true;
                upgradeSteps.SetUpgradingNowToLevel(upgradeLevel + 1, PersistentDataAccessors.IsWaitingForUpgradeDelivery(item, stateName));

                // The level is read again rather than taken from upgradeLevel, and both indices
                // are clamped, so at the last step current and next are the same entry and no
                // preview is shown.
                var lvl = 0;
                GearItemUpgrade curUp = null;
                GearItemUpgrade nxtUp = null;
                UIText incLbl = null;

                switch (stateName)
                {
                    case "accuracy":
                        lvl = PersistentDataAccessors.IsItemUpgraded(item, "accuracy");
                        curUp = weapon.upgradesAccuracy.Length > 0 ? weapon.upgradesAccuracy[Mathf.Clamp(lvl, 0, weapon.upgradesAccuracy.Length - 1)] : null;
                        nxtUp = weapon.upgradesAccuracy.Length > 0 ? weapon.upgradesAccuracy[Mathf.Clamp(lvl + 1, 0, weapon.upgradesAccuracy.Length - 1)] : null;
                        incLbl = increaseDamageByLabel;
                        break;
                    case "fireRate":
                        lvl = PersistentDataAccessors.IsItemUpgraded(item, "fireRate");
                        curUp = weapon.upgradesFireRate.Length > 0 ? weapon.upgradesFireRate[Mathf.Clamp(lvl, 0, weapon.upgradesFireRate.Length - 1)] : null;
                        nxtUp = weapon.upgradesFireRate.Length > 0 ? weapon.upgradesFireRate[Mathf.Clamp(lvl + 1, 0, weapon.upgradesFireRate.Length - 1)] : null;
                        incLbl = increaseFireRateByLabel;
                        break;
                    case "clipCapacity":
                        lvl = PersistentDataAccessors.IsItemUpgraded(item, "clipCapacity");
                        curUp = weapon.upgradesClipCapacity.Length > 0 ? weapon.upgradesClipCapacity[Mathf.Clamp(lvl, 0, weapon.upgradesClipCapacity.Length - 1)] : null;
                        nxtUp = weapon.upgradesClipCapacity.Length > 0 ? weapon.upgradesClipCapacity[Mathf.Clamp(lvl + 1, 0, weapon.upgradesClipCapacity.Length - 1)] : null;
                        incLbl = increaseClipSizeByLabel;
                        break;
                    case "cooldown":
                        lvl = PersistentDataAccessors.IsItemUpgraded(item, "cooldown");
                        curUp = weapon.upgradesCooldown.Length > 0 ? weapon.upgradesCooldown[Mathf.Clamp(lvl, 0, weapon.upgradesCooldown.Length - 1)] : null;
                        nxtUp = weapon.upgradesCooldown.Length > 0 ? weapon.upgradesCooldown[Mathf.Clamp(lvl + 1, 0, weapon.upgradesCooldown.Length - 1)] : null;
                        incLbl = increaseCooldownByLabel;
                        break;
                }
                if (nxtUp != curUp)
                {
                    totalPowerAddingValue.gameObject.SetActive(true);

                    // The preview swaps the current step's power bonus for the next one's: power
                    // 120, current bonus 10 and next bonus 15 give "-> 125".
                    totalPowerAddingValue.text = "-> " + (weapon.WeaponPower + nxtUp.powerIncrease - curUp.powerIncrease);
                    incLbl.gameObject.SetActive(true);
                    var dif = 0f;
                    // Accuracy is compared after the same percent conversion the damage label
                    // uses, so the increase matches the number on screen.
                    if (stateName == "accuracy")
                    {
                        dif = weapon.AccuracyProcent(nxtUp.theValue) - weapon.AccuracyProcent(curUp.theValue);
                    }
                    else
                    {
                        dif = nxtUp.theValue - curUp.theValue;

                    }
                    // Uses two significant digits by default; the same digits test as the stat
                    // labels switches to two decimals. A difference of 25 gives "25", then 25 - 2
                    // = 23 > 4 gives "+25.00"; -0.5 stays "-0.5" with no plus sign.
                    string str = dif.ToString("G2");
                    if ((dif - Mathf.Floor(dif).ToString().Length) > 4)
                    {
                        str = dif.ToString("0.00");
                    }

                    incLbl.text = dif > 0 ? "+" + str : str;
                }
            };

            var upgradeButtonDelegate = upgradeButton.SafeComponent<UIButtonDelegate>();
            // Buys the next step. The delivery time for the next level decides the path: timed
            // steps are charged and queued for delivery, untimed ones are applied at once.
            upgradeButtonDelegate.onClickHandler = delegate()
            {
              
                int deliveryTimeSeconds = DailyChallengeController.GetUpgradeDeliveryTimeFor(item, upgradeLevel + 1);

                EvtDelegate onSuccess = delegate() {
                    GameEventCollection.EventSend_weapon(Sys_WeaponUpgrade.UpgradeBtn, weapon.gearName);
                    // Timed path: the charge has to succeed before the delivery starts.
                    // UpdateUpgrade then rebuilds this stat's handlers for the new state, and
                    // because it hides the delivery panel, the panel is bound and shown again
                    // afterwards.
                    if (deliveryTimeSeconds > 0)
                    {
                        if (UserPreferences.PurchaseUpgrade(allUpgrades[upgradeLevel + 1]))
                        {
                            PersistentDataAccessors.StartUpgradeDelivery(item, stateName, allUpgrades[upgradeLevel + 1], upgradeLevel + 1);

                            UpdateUpgrade(startUpgradingButton, upgradeButton, maxedOutStamp, upgradePrice, upgradePriceIcon, deliveryPanel, instantDeliveryButton, deliveryPrice, deliveryTime, upgradeSteps, increaseByLabel, stateName, item);
                            deliveryPanel.GetComponent<UpgradeDeliveryButton>().SetItem(item, stateName);
                            deliveryPanel.SetActive(true);
                            advertBtn.GetComponent<AdvertsUpgradeWweaponButton>().SetItem(deliveryPanel.GetComponent<UpgradeDeliveryButton>());
                        }
                    }
                    else
                    {
                        // Untimed path: a full Show rebuilds every stat with the new level; if
                        // that left the stamp active, the stat has just reached its last step and
                        // the impact plays.
                        var success = PersistentDataAccessors.UpgradeItem(item, stateName, allUpgrades[upgradeLevel + 1]);
                        if (success)
                        {
                            Show(item);
                            Evt.Dispatch("somethingHasBeenUpgraded");
                            if (maxedOutStamp != null && maxedOutStamp.activeSelf)
                            {
                                maxedOut.Impact();
                            }
                        }
                    }
                };


                // With enough money only a confirmation is shown; otherwise the purchase popup
                // comes first and its completion opens the same confirmation. Both confirmations
                // lead to onSuccess.
                if (UserPreferences.HasMoneyForUpgrade(allUpgrades[upgradeLevel + 1]))
                {
                    ConfirmationPopup.Instance.Show(item, allUpgrades[upgradeLevel + 1], upgradeLevel + 1, delegate()
                    {
                        onSuccess();
                    }, null);
                }
                else
                {
                    GameEventCollection.EventSend_weapon(Sys_WeaponUpgrade.Upgrade_Nosou, weapon.gearName);
                  
                    PurchasePopup.Instance.Show(allUpgrades[upgradeLevel + 1], "GEAR_UPGRADE", delegate ()
                    {
                        ConfirmationPopup.Instance.Show(item, allUpgrades[upgradeLevel + 1], upgradeLevel + 1, delegate ()
                        {
                            onSuccess();
                        }, null);
                    });
                }
            };

            var instantDeliveryButtonDelegate = instantDeliveryButton.SafeComponent<UIButtonDelegate>();
            // Skips a pending delivery for hard currency. The price comes from the stat's delivery
            // button; a shortfall first opens the purchase popup for the difference (price 50 and
            // a balance of 30 ask for 20), then the confirmation.
            instantDeliveryButtonDelegate.onClickHandler = delegate () {
                // A FormatException thrown anywhere in this handler is swallowed and ends the
                // click.
                try
                {
                    int price = deliveryPanel.GetComponent<UpgradeDeliveryButton>().GetInstantDeliveryPrice();
                    if (UserPreferences.HardCurrency >= price)
                    {
                        ConfirmationPopup.Instance.Show(price, false, Localization.Get("confirmationDscInstantDelivery"), string.Empty,
                            delegate ()
                            {
                                Debug.Log("upgraded success ---------------- stateName =  " + stateName);
                                // The delivery is checked again at confirmation time, since it may
                                // have arrived while the popup was open; only then is the price
                                // charged and the delivery completed.
                                if (PersistentDataAccessors.IsWaitingForUpgradeDelivery(item, stateName) && UserPreferences.PurchaseInstantUpgradeDelivery(price))
                                {
                                    PersistentDataAccessors.BuyInstantUpgradeDelivery(item, stateName);
                                    GameEventCollection.EventSend_weapon(Sys_WeaponUpgrade.Skip_Success, weapon.gearName);
                                }
                            }, null);
                        // The confirmation closes itself once the remaining delivery time has
                        // passed.
                        ConfirmationPopup.Instance.CloseAutomaticallyAfterDelay(PersistentDataAccessors.TimeUntilUpgradeDelivery(item, stateName));
                    }
                    else
                    {
                        GameEventCollection.EventSend_weapon(Sys_WeaponUpgrade.Skip_Nosou, weapon.gearName);

                        PurchasePopup.Instance.Show(price - (int)UserPreferences.HardCurrency, false, "SKIP_UPGRADE_DELAY", delegate ()
                        {
                            ConfirmationPopup.Instance.Show(price, false, Localization.Get("confirmationDscInstantDelivery"), string.Empty,
                                delegate ()
                                {
                                    if (PersistentDataAccessors.IsWaitingForUpgradeDelivery(item, stateName) && UserPreferences.PurchaseInstantUpgradeDelivery(price))
                                    {
                                        PersistentDataAccessors.BuyInstantUpgradeDelivery(item, stateName);
                                        GameEventCollection.EventSend_weapon(Sys_WeaponUpgrade.Skip_Success, weapon.gearName);
                                    }
                                }, null);
                            ConfirmationPopup.Instance.CloseAutomaticallyAfterDelay(PersistentDataAccessors.TimeUntilUpgradeDelivery(item, stateName));
                        }, null);
                    }
                }
                catch (System.FormatException)
                {
                }
            };
        }
    }

    /// <summary>
    /// Sends an analytics event for upgrade-related product names, tagged with the current item's
    /// name: coin products as purchase events and eagle products as skip events. Any other name is
    /// ignored. Relies on Show having set item.
    /// </summary>
    public void OnPurchaseSuccess(string productItemName)
    {
        switch (productItemName)
        {
            //金币升级
            case "coin1":
                GameEventCollection.EventSend_weapon(Sys_WeaponUpgrade.PurchaseItem, item.gearName);
                break;
            case "coin3":
                GameEventCollection.EventSend_weapon(Sys_WeaponUpgrade.PurchaseItem3, item.gearName);
                break;
            case "coin4":
                GameEventCollection.EventSend_weapon(Sys_WeaponUpgrade.PurchaseItem4, item.gearName);
                break;
            //加速时间
            case "eagle1":
                GameEventCollection.EventSend_weapon(Sys_WeaponUpgrade.PurchaseSkip, item.gearName);
                break;
            case "eagle3":
                GameEventCollection.EventSend_weapon(Sys_WeaponUpgrade.PurchaseSkip3, item.gearName);
                break;
            case "eagle4":
                GameEventCollection.EventSend_weapon(Sys_WeaponUpgrade.PurchaseSkip4, item.gearName);
                break;
        }
    }

    /// <summary>
    /// Hands the payment result string unchanged to PurchaseAndroid's instance.
    /// </summary>
    public void payCallBack(string end)
    {
        PurchaseAndroid.getInstance().payCallBack(end);
    }

    /// <summary>
    /// Completes a one-key full upgrade. Each stat's ongoing delivery record is removed and its
    /// level is set to the last index directly in ObscuredPrefs. The item is then flagged as
    /// one-key upgraded and the panel is redrawn.
    /// </summary>
    public void oneKeySuccess(string index)
    {
        GameEventCollection.EventSend_weapon(Sys_WeaponUpgrade.OneKeySuccess, item.gearName);

        var w = item as WeaponItem;
        GearItemUpgrade[] upgardeAttribute = null;

        Debug.Log("cur stateName = ------------------" + activeButton);

        // A fixed list, so all four stats are processed whatever activeButton holds.
        string[] stateNameArr = new string[] {"clipCapacity", "accuracy", "fireRate", "cooldown"};

        foreach (string stateName in stateNameArr)
        {
            switch (stateName)
            {
                case "clipCapacity":
                    upgardeAttribute = w.upgradesClipCapacity;
                    break;
                case "accuracy":
                    upgardeAttribute = w.upgradesAccuracy;
                    break;
                case "fireRate":
                    upgardeAttribute = w.upgradesFireRate;
                    break;
                case "cooldown":
                    upgardeAttribute = w.upgradesCooldown;
                    break;
                default:
                    break;
            }

            string keyName = item.itemKey + "_" + stateName;
            // Any ongoing timed delivery for this stat is removed before its level is written.
            DailyChallengeController.RemoveOngoingUpgrade(keyName + "_deliveryTime_local", false);

            int upgardeAttributeMaxLevel = upgardeAttribute.Length - 1;

            // Writes the last index as the level under itemKey_stateName; a stat with five steps
            // gets 4.
            ObscuredPrefs.SetInt(keyName, upgardeAttributeMaxLevel);
        }

        //存储oneKey是否点中过
        string oneKeyName = item.itemKey + "_oneKeyUp";
        ObscuredPrefs.SetBool(oneKeyName, true);

        // Flushes the level writes and the one-key flag in one save.
        ObscuredPrefs.Save();

        // Asks for suggestions without deliveries; if activeButton names a stat, Show finds it
        // maxed and switches deliveries back on.
        Show(item, true, false);
    }

    /// <summary>
    /// Passed to PurchaseInfoPopup as the failure callback; a failed one-key purchase leaves every
    /// level and flag unchanged.
    /// </summary>
    public void oneKeyFailed(string index)
    {

    }
}
