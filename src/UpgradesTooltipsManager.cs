/*
 * Shows tutorial tooltips on the upgrade screen, pointing at the instant-delivery, buy-upgrade or
 * back button. It arms itself when UIMap shows one of three upgrade nodes. It then registers for
 * the user-upgrade event, hooks enable callbacks on each button group's MonoBehaviourDispatcher
 * and remembers which button of each group is active. Enabling a button moves the tooltip to it,
 * and a finished upgrade points the tooltip to the back button. Disable and destroy unhook
 * everything only once the tutorial is passed. The bottom button bar stays hidden while this
 * object is enabled and comes back on disable.
 */
using System;
using UnityEngine;
using UnityHelpers;

public class UpgradesTooltipsManager : MonoBehaviour
{
    const int NUM_SHOWS = 1;

    public const String UPGRADES_TOOLTIPS_KEY = "UpgradesTooltipsManager.UPGRADES_TOOLTIPS_KEY";

    public GameObject[] backButtons;
    public GameObject[] buyUpgradeButtons;
    public GameObject[] instantDeliveryButtons;

    public GameObject buttons_bottom;

    public ConfirmationPopup confirmationPopup;
    public PurchasePopup purchasePopup;
    public WeaponStatsPanel weaponStatsPanel;

    /// <summary>
    /// The currently visible button of each group, or null when none is active. They are cleared on
    /// each matching node show.
    /// </summary>
    GameObject _activeBackBtn;
    GameObject _activeBuyUpgradeBtn;
    GameObject _activeInstantDeliveryBtn;

    public void Awake()
    {
        buttons_bottom.SetActive(false);
        // Registered in Awake rather than OnEnable, so node events still arrive while this object
        // is disabled. OnDestroy holds the matching Unregister.
        Evt.Register<string>(UIMap.UIMAP_SHOW_NODE_EVENT, onUIMapShowNodeEvent);
    }

    public void OnDisable()
    {
        buttons_bottom.gameObject.SetActive(true);
        // Before the tutorial is passed, this returns early and leaves tooltips, listeners and
        // popups as they are.
        if (!TutorialManager.TutorialPassed())
            return;
        MenuTutorialStep.Instance.HideAll();
        RemoveListeners();

        if (confirmationPopup != null)
            confirmationPopup.Hide();
        if (purchasePopup != null)
            purchasePopup.Hide();
    }

    public void OnEnable()
    {
        buttons_bottom.SetActive(false);
        Evt.Dispatch(TopControl.SHOW_BOTTOM, false, true);
    }

    public void OnDestroy()
    {
        Evt.Unregister<string>(UIMap.UIMAP_SHOW_NODE_EVENT, onUIMapShowNodeEvent);
        if (!TutorialManager.TutorialPassed())
            return;

        RemoveListeners();
    }

    /// <summary>
    /// Skips null entries. The last entry active in the hierarchy becomes currActive, which
    /// overwrites earlier ones and leaves the value untouched if none is active. currActive is
    /// passed by ref so the caller's field is set directly.
    /// </summary>
    void AddActivityListeners(GameObject[] gameObjects, 
                                  ref GameObject currActive, 
                                  Action<GameObject> OnGameObjectEnable = null,
                                  Action<GameObject> OnGameObjectDisable = null,
                                  Action<GameObject> OnGameObjectClick = null)
    {
        foreach (var obj in gameObjects)
        {
            if (obj != null)
            {
                if (obj.activeInHierarchy)
                    currActive = obj;

                var dispatcher = obj.SafeComponent<MonoBehaviourDispatcher>();
                if (dispatcher != null)
                {
                    if (OnGameObjectEnable != null)
                        dispatcher.onEnable += OnGameObjectEnable;
                    if (OnGameObjectDisable != null)
                        dispatcher.onDisable += OnGameObjectDisable;
                    if (OnGameObjectClick != null)
                        dispatcher.onClick += OnGameObjectClick;
                }
            }
        }            
    }
    
    /// <summary>
    /// Removing a delegate that isn't attached does nothing, so calling this more than once is
    /// harmless.
    /// </summary>
    void RemoveActivityListeners(GameObject[] gameObjects,
                                 Action<GameObject> OnGameObjectEnable = null,
                                 Action<GameObject> OnGameObjectDisable = null,
                                 Action<GameObject> OnGameObjectClick = null)
    {
        foreach (var obj in gameObjects)
        {
            if (obj != null)
            {
                var dispatcher = obj.GetComponent<MonoBehaviourDispatcher>();
                if (dispatcher != null)
                {
                    if (OnGameObjectEnable != null)
                        dispatcher.onEnable -= OnGameObjectEnable;
                    if (OnGameObjectDisable != null)
                        dispatcher.onDisable -= OnGameObjectDisable;
                    if (OnGameObjectClick != null)
                        dispatcher.onClick -= OnGameObjectClick;
                }
            }
        }
    }

    void ResetButtons()
    {
        _activeBackBtn = null;
        _activeBuyUpgradeBtn = null;
        _activeInstantDeliveryBtn = null;
    }

    void OnBackButtonEnable(GameObject button)
    {
        this._activeBackBtn = button;
    }

    /// <summary>
    /// Whenever a buy button becomes enabled, it is recorded and the tooltip moves to it.
    /// </summary>
    void OnBuyUpgradeButtonEnable(GameObject button)
    {
        this._activeBuyUpgradeBtn = button;
            DisplayTooltip(Localization.Get("overviewUpgrade"), _activeBuyUpgradeBtn, MenuTutorialStep.Alignment.left, MenuTutorialStep.GlowType.dark);
    }

    void OnInstantDeliveryButtonEnable(GameObject button)
    {
        this._activeInstantDeliveryBtn = button;
        DisplayTooltip(Localization.Get("hintInstantDelivery"), _activeInstantDeliveryBtn, MenuTutorialStep.Alignment.down, MenuTutorialStep.GlowType.dark);
    }

    void DisplayTooltip(string label, GameObject objectToAttachTo, MenuTutorialStep.Alignment alignment, MenuTutorialStep.GlowType glowType, float delay = 0.0f)
    {
        // Every tooltip goes through here with the same fixed extra arguments and the dontBlock
        // option. Only the label, target, alignment, glow and delay vary.
        MenuTutorialStep.Instance.Show(label, 
                                       objectToAttachTo, 
                                       alignment, 
                                       delay, 
                                       0.05f, 
                                       glowType, 
                                       0.1f, 
                                       MenuTutorialStep.ExtraParams.dontBlock);
    }

    /// <summary>
    /// Undoes what onUIMapShowNodeEvent sets up: the user-upgrade event and the enable callbacks of
    /// all three button groups.
    /// </summary>
    void RemoveListeners()
    {
        Evt.Unregister<GearItem, string, GearItemUpgrade, int>(EventId.UserUpgradeItem.ToString(), OnUserUpgradeItem);
        RemoveActivityListeners(backButtons, OnBackButtonEnable);
        RemoveActivityListeners(buyUpgradeButtons, OnBuyUpgradeButtonEnable);
        RemoveActivityListeners(instantDeliveryButtons, OnInstantDeliveryButtonEnable);
    }

    void onUIMapShowNodeEvent(string name)
    {
        // Only these three upgrade nodes arm the tooltips, and any other node name is ignored.
        if (name == "upgradeBackToOverview" || name == "upgradeBackToMap" || name == "upgradeBackToUpgrades")
        {
            MenuTutorialStep.Instance.HideAll();
            // Clears the remembered buttons so AddActivityListeners sets them from what is active
            // now.
            ResetButtons();
            Evt.Register<GearItem, string, GearItemUpgrade, int>(EventId.UserUpgradeItem.ToString(), OnUserUpgradeItem);
            AddActivityListeners(backButtons, ref _activeBackBtn, OnBackButtonEnable);
            AddActivityListeners(buyUpgradeButtons, ref _activeBuyUpgradeBtn, OnBuyUpgradeButtonEnable);
            AddActivityListeners(instantDeliveryButtons, ref _activeInstantDeliveryBtn, OnInstantDeliveryButtonEnable);
            // Instant delivery takes priority. If a delivery button and a buy button are both
            // active, the tooltip points at the delivery button.
            if (_activeInstantDeliveryBtn != null)
            {  
                DisplayTooltip(Localization.Get("hintInstantDelivery"), _activeInstantDeliveryBtn, MenuTutorialStep.Alignment.down, MenuTutorialStep.GlowType.dark);
            }
            else if (_activeBuyUpgradeBtn != null)
            {
                DisplayTooltip(Localization.Get("overviewUpgrade"), _activeBuyUpgradeBtn, MenuTutorialStep.Alignment.left, MenuTutorialStep.GlowType.dark);
            }
        }
    }

    void OnUserUpgradeItem(GearItem item, string statName, GearItemUpgrade upgrade, int upgradeLevel)
    {
        // Acts only while a back button is visible.
        if (this._activeBackBtn != null && this._activeBackBtn.activeInHierarchy == true)
        {
            WeaponItem cuItem = weaponStatsPanel.currUpgradedItem as WeaponItem;
            // For example, with recommended power 50 and weapon power 40, this returns and the
            // tooltips stay on upgrading.
            if(cuItem != null && ChallengeMissionSlot.CurrentMission.RecommendedWeaponPower > cuItem.WeaponPower)
                return;
            // Unhooks the buy and delivery callbacks, so enabling those buttons later can't move
            // the tooltip off the back button.
            RemoveActivityListeners(buyUpgradeButtons, OnBuyUpgradeButtonEnable);
            RemoveActivityListeners(instantDeliveryButtons, OnInstantDeliveryButtonEnable);
            DisplayTooltip(Localization.Get("hintContinue"), _activeBackBtn, MenuTutorialStep.Alignment.down, MenuTutorialStep.GlowType.white);
        }
          
    }
}
