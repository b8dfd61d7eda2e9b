/*
 * Shows counts for three consumable boosts (grenade, medkit, adrenaline) on two sets of labels and
 * radial sprites, and turns taps on their buttons into item use or, when the count is zero, into a
 * purchase flow. Start stores the component in a static field so getInstance can return it. It
 * then decides button visibility from the current mission set, the inventory and a trial-weapon
 * flag, wires the click handlers, and registers for the activateBonus event that plays use sounds.
 * UseItem, UpdateItemInfo and BuyBoostPack share one pattern: read the count from EquipmentManager
 * and write it to a label and a radial fill. Each click handler then copies the main label's text
 * onto its guide label, so both show the same number.
 */
using UnityEngine;
using Parse;
using UnityEngine.SceneManagement;

/// <summary>
/// Boost item display class
/// Handles boost functionalities
/// </summary>
public class BoostItemDisplay : MonoBehaviour
{
    /// <summary>
    /// Items count labels
    /// </summary>
    public UILabel grenades;
    public UILabel medkits;
    public UILabel adrenalines;
    /// <summary>
    /// The guide labels are not recomputed after a use; each click handler copies the matching main
    /// label's text into them, and OnEnable does the same after setting the main labels.
    /// </summary>
    public UILabel grenades_guide;
    public UILabel medkits_guide;
    public UILabel adrenalines_guide;

    /// <summary>
    /// Start and addThressItems assign onClickHandler directly, so any handler set on these buttons
    /// elsewhere is replaced.
    /// </summary>
    public UIButtonDelegate grenadeDelegate;
    public UIButtonDelegate medkitDelegate;
    public UIButtonDelegate adrenilneDelegate;

	/// <summary>
	/// Optional second set of buttons, wired in Start only when the matching main button and radial
	/// exist; their handlers update the main label and copy it to the guide label, just like the
	/// main buttons.
	/// </summary>
	public UIButtonDelegate guideGrenadeDelegate;
	public UIButtonDelegate guideMedkitDelegate;
	public UIButtonDelegate guideAdrenilneDelegate;
    /// <summary>
    /// Game items
    /// </summary>
    public GearItem grenadeItem;
    public GearItem medkitItem;
    public GearItem adrenilneItem;

    /// <summary>
    /// UpdateItemInfo sets each fillAmount in proportion to the item count, with maxBoosts items
    /// giving 0.9.
    /// </summary>
    public UISprite grenadesRadial;
    public UISprite medkitsRadial;
    public UISprite adrenalinesRadial;

    /// <summary>
    /// Returns the instance stored by the most recent Start call; it stays null until a
    /// BoostItemDisplay has started, and OnDestroy does not clear it.
    /// </summary>
    public static BoostItemDisplay getInstance()
    {
        return m_boostItemDisplay;
    }

    // for item sounds
    public AudioSource adrenalineUseSound;
    /// <summary>
    /// Both sources are played from OnPowerupUsed; no grenade sound is defined there.
    /// </summary>
    public AudioSource medkitUseSound;

    void Start()
    {
        // Set before the scene check and before any early return, so getInstance works in the main
        // menu and in trial-weapon mode too.
        m_boostItemDisplay = this;
        if (SceneManager.GetActiveScene().name != "MainMenu")
        {
            // On the harbor set (name compared in lower case), buttons are hidden while the main
            // mission index is below showAfterWhichMission, which is 2, so for indices 0 and 1.
            if (ChallengeBalance.instance.currentSet.name.ToLower() == "harbor" && ChallengeBalance.instance.currentSet.GetCurrentMainMissionIndex() < showAfterWhichMission)
            {
                adrenilneDelegate.gameObject.SetActive(false);
                grenadeDelegate.gameObject.SetActive(false);
                medkitDelegate.gameObject.SetActive(false);
            }
            // Runs after the harbor check and can undo it: owning at least one of any of the three
            // items shows all three buttons. For example, harbor mission index 1 with one medkit
            // still shows the grenade and adrenaline buttons.
            if (EquipmentManager.Instance.GetInventoryItemCount(adrenilneItem) > 0 || EquipmentManager.Instance.GetInventoryItemCount(grenadeItem) > 0 || EquipmentManager.Instance.GetInventoryItemCount(medkitItem) > 0)
            {
                adrenilneDelegate.gameObject.SetActive(true);
                grenadeDelegate.gameObject.SetActive(true);
                medkitDelegate.gameObject.SetActive(true);
            }
            // Trial-weapon mode hides all three buttons and returns, so this instance sets no
            // click handlers, refreshes no radials and does not register for activateBonus.
            if (ChallengeTrialWeapon.Instance.trialWeaponFlag)
            {
                adrenilneDelegate.gameObject.SetActive(false);
                grenadeDelegate.gameObject.SetActive(false);
                medkitDelegate.gameObject.SetActive (false);
                return;
            }
        }
        // Uses UnityEngine.Object's bool conversion, so each item is wired only when both its
        // button and its radial are assigned and not destroyed.
        if (grenadeDelegate && grenadesRadial)
        {
            grenadeDelegate.onClickHandler = () =>
			{
				UseItem(grenadeItem, grenades, grenadesRadial);
				grenades_guide.text=grenades.text;
			};
			UpdateItemInfo(grenadeItem, grenades, grenadesRadial);
			UpdateItemInfo(grenadeItem, grenades_guide, grenadesRadial);

			if (guideGrenadeDelegate) {
				guideGrenadeDelegate.onClickHandler = () => {
					UseItem (grenadeItem, grenades, grenadesRadial);
					grenades_guide.text=grenades.text;
				};
			}
        }

        if (medkitDelegate && medkitsRadial)
        {
			medkitDelegate.onClickHandler = () =>
			{
				UseItem(medkitItem, medkits, medkitsRadial);
				medkits_guide.text=medkits.text;
			};

			UpdateItemInfo(medkitItem, medkits, medkitsRadial);
			UpdateItemInfo(medkitItem, medkits_guide, medkitsRadial);

			if (guideMedkitDelegate) {
				guideMedkitDelegate.onClickHandler = () => {
					UseItem (medkitItem, medkits,medkitsRadial);
					medkits_guide.text=medkits.text;
				};
			}
        }

        if (adrenilneDelegate && adrenalinesRadial)
        {
			adrenilneDelegate.onClickHandler = () =>
			{
				UseItem(adrenilneItem, adrenalines, adrenalinesRadial);
				adrenalines_guide.text=adrenalines.text;
			};

			UpdateItemInfo(adrenilneItem, adrenalines, adrenalinesRadial);
			UpdateItemInfo(adrenilneItem, adrenalines_guide, adrenalinesRadial);

			if (guideAdrenilneDelegate) {
				guideAdrenilneDelegate.onClickHandler = () => {
					UseItem (adrenilneItem, adrenalines,adrenalinesRadial);
					adrenalines_guide.text=adrenalines.text;
				};
			}
        }

        // Registered last. OnPowerupUsed picks a sound from the type of the GearItem the
        // activateBonus event carries.
        Evt<GearItem>.Register("activateBonus", OnPowerupUsed);
    }

    /// <summary>
    /// Refreshes only the label texts from the inventory each time the object is enabled, and
    /// leaves radial fills as UpdateItemInfo last set them. Unity runs OnEnable before Start on the
    /// first activation, so these counts appear before any button is wired.
    /// </summary>
    private void OnEnable()
    {
        grenades.text = EquipmentManager.Instance.GetInventoryItemCount(grenadeItem).ToString();
        medkits.text = EquipmentManager.Instance.GetInventoryItemCount(medkitItem).ToString();
        adrenalines.text = EquipmentManager.Instance.GetInventoryItemCount(adrenilneItem).ToString();
        grenades_guide.text = grenades.text;
        medkits_guide.text = medkits.text;
        adrenalines_guide.text = adrenalines.text;
    }

    /// <summary>
    /// Grants one of each item through AddItemFree, then rewires the three main button handlers and
    /// refreshes the main and guide labels and radials. Unlike Start, it does not touch the guide
    /// buttons or button visibility.
    /// </summary>
    public void addThressItems()
    {
        PersistentDataAccessors.AddItemFree(grenadeItem, 1);
        PersistentDataAccessors.AddItemFree(medkitItem, 1);
        PersistentDataAccessors.AddItemFree(adrenilneItem, 1);
        if (grenadeDelegate && grenadesRadial)
        {
            grenadeDelegate.onClickHandler = () =>
            {
                UseItem(grenadeItem, grenades, grenadesRadial);
                grenades_guide.text = grenades.text;
            };
            UpdateItemInfo(grenadeItem, grenades, grenadesRadial);
            UpdateItemInfo(grenadeItem, grenades_guide, grenadesRadial);
        }

        if (medkitDelegate && medkitsRadial)
        {
            medkitDelegate.onClickHandler = () =>
            {
                UseItem(medkitItem, medkits, medkitsRadial);
                medkits_guide.text = medkits.text;
            };

            UpdateItemInfo(medkitItem, medkits, medkitsRadial);
            UpdateItemInfo(medkitItem, medkits_guide, medkitsRadial);
        }

        if (adrenilneDelegate && adrenalinesRadial)
        {
            adrenilneDelegate.onClickHandler = () =>
            {
                UseItem(adrenilneItem, adrenalines, adrenalinesRadial);
                adrenalines_guide.text = adrenalines.text;
            };

            UpdateItemInfo(adrenilneItem, adrenalines, adrenalinesRadial);
            UpdateItemInfo(adrenilneItem, adrenalines_guide, adrenalinesRadial);
        }
    }

    private void OnDestroy()
    {
        Evt<GearItem>.Unregister("activateBonus", OnPowerupUsed);
    }

    /// <summary>
    /// Handles item usage
    /// If player does not have any, buys boost pack
    /// Also used to handle guide event raising
    /// </summary>
    /// <param name="item"></param>
    /// <param name="label"></param>
    /// <param name="radial"></param>
    private void UseItem(GearItem item, UILabel label, UISprite radial)
    {
        // With a count of zero or less the tap opens the purchase flow instead of consuming an
        // item.
        int itemCount = EquipmentManager.Instance.GetInventoryItemCount(item);
        if (itemCount <= 0)
        {
            BuyBoostPack(item, label, radial);
        }
        else
        {
            EquipmentManager.Instance.UseInventoryItem(item);
        }
        // Runs on both paths. On the buy path it still shows the old count, because the purchase
        // only completes inside a popup callback, which calls UpdateItemInfo again.
        UpdateItemInfo(item, label, radial);

        // guide event raise
        var UniqueKey = ChallengeBalance.instance.currentMission.UniqueKey;
        // A guide step is dispatched only on the mission whose UniqueKey equals this literal. The
        // guide key depends on itemKey, and any item that is neither the grenade key nor the
        // medkit key falls through to GUIDE_KEY9.
        if (UniqueKey == "Start_m1wh")
        {
            if (item.itemKey == "grenade")
            {
                Evt<string>.Dispatch(GuideManager.DIS_SHOW_GUIDE, GuideManager.instance.GUIDE_KEY7);
            } 
            else if (item.itemKey == "new_medkit_item")
            {
                Evt<string>.Dispatch(GuideManager.DIS_SHOW_GUIDE, GuideManager.instance.GUIDE_KEY8);
            } 
            else
            {
                Evt<string>.Dispatch(GuideManager.DIS_SHOW_GUIDE, GuideManager.instance.GUIDE_KEY9);
            }
        }
    }


    /// <summary>
    /// Updates item info
    /// Can be used to print count labels and radial button
    /// </summary>
    /// <param name="item"></param>
    /// <param name="label"></param>
    /// <param name="radial"></param>
    private void UpdateItemInfo(GearItem item, UILabel label, UISprite radial)
    {
        // Example: with maxBoosts 5 and 3 items, fill is 3/5 × 0.9 = 0.54, and 5 items give 0.9.
        // Counts above maxBoosts push the fill past 0.9, and a maxBoosts of 0 makes the float
        // division give infinity or NaN.
        int temp = EquipmentManager.Instance.GetInventoryItemCount(item);
        label.text = temp.ToString();
        radial.fillAmount = ((float)temp / (float)maxBoosts) * .9f;
    }

    /// <summary>
    /// Buys boost pack
    /// </summary>
    /// <param name="gearItem"></param>
    /// <param name="label"></param>
    /// <param name="radial"></param>
    private void BuyBoostPack(GearItem gearItem, UILabel label, UISprite radial)
    {
        // Gameplay is paused before any popup opens, and each callback passed below resumes it:
        // confirm or cancel in the confirmation popup, and the restore callback of the purchase
        // popup.
        PlayerManager.instance.Pause(false); 

        // With enough hard currency the confirmation popup opens directly. Confirming calls
        // BuyPowerup with the item cast to PowerupItem, resumes play and refreshes this item's
        // label and radial.
        if (UserPreferences.HardCurrency >= gearItem.price)
        {
            ConfirmationPopup.Instance.Show(gearItem,
                // gem path
                () =>
                {
                    PersistentDataAccessors.BuyPowerup(gearItem as PowerupItem);
                    PlayerManager.instance.Resume(false);
                    UpdateItemInfo(gearItem, label, radial);
                },
                () =>
                {
                    PlayerManager.instance.Resume(false);
                });
        }
        else
        {
            // Otherwise the purchase popup opens with the shortfall as an int; for example, price
            // 30 with 12 held gives 18. Its buy callback opens the same confirmation flow as the
            // branch above.
            PurchasePopup.Instance.Show ((int)(gearItem.price - UserPreferences.HardCurrency), false,   "BUY_BOOST"
                // event called when player wants to buy using money
                ,
                () => {
                    ConfirmationPopup.Instance.Show (gearItem,
                        // gem path
                        () => {
                            PersistentDataAccessors.BuyPowerup (gearItem as
                                PowerupItem);
                            PlayerManager.instance.Resume (false);
                            UpdateItemInfo (gearItem, label, radial);
                        },
                        () => {
                            PlayerManager.instance.Resume (false);
                        });
                }

            // event called when restore is pressed
            ,
                () => {
                    // This callback, passed in the restore position, only resumes play and buys
                    // nothing.
                    PlayerManager.instance.Resume (false);
                }
            );
        }
    }

    #region ---POWERUS USE SOUNDS
    /// <summary>
    /// Picks a sound by testing the type of the event payload: MedikitItem plays the medkit sound,
    /// BulletTimeItem plays the adrenaline sound, and any other type plays nothing. The medkit test
    /// runs first, so it wins if both tests would match.
    /// </summary>
    private void OnPowerupUsed(GearItem item)
    {
        // on medkit
        MedikitItem medKit = item as MedikitItem; 
        if (medKit != null)
        {
            medkitUseSound.Play();
            return;
        }

        // on adrenaline 
        BulletTimeItem adreanline = item as BulletTimeItem; 
        if (adreanline != null) 
        {
            adrenalineUseSound.Play();
            return;
        }

    }
    #endregion
    private static BoostItemDisplay m_boostItemDisplay = null;

    /// <summary>
    /// Used in game play to set max boost counts
    /// </summary>
    [Header("In Game variables: (null in main menu)")]
    public int maxBoosts = 5;

    /// <summary>
    /// Harbor mission index below which Start hides the boost buttons. It is private and not
    /// serialized, so it is always 2.
    /// </summary>
    private int showAfterWhichMission = 2;
}
