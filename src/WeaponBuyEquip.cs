/*
 * Drives a shop entry for one gear item. Show places a copy of the item image under the child
 * named itemPanel and, for weapons only, fills the stat labels and chooses one of four button
 * layouts by querying PersistentDataAccessors: locked, not bought, bought but in neither the
 * weapon nor the pistol slot, or equipped. Click handlers are assigned as delegates on
 * UIButtonDelegate components, and the purchase and equip flows finish by calling Show again so
 * the layout follows the new stored state. Showing a weapon while the weapon slot is empty equips
 * that item there as a side effect.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityHelpers;

public class WeaponBuyEquip : MonoBehaviour {
	//–––– Reference Fields ––––
	//Popup where user can select her/his weapon slot (Pistol or Primary weapon)
	public SlotSelection slotSelectionPopup; //SlotSelectionPopup

	public GameObject giftButton; // BuyPanel/GiftButton
	public GameObject trialButton; // BuyPanel/TrialButton
	public GameObject buyButton; // BuyPanel/BuyButton
	public GameObject equipButton; // WeaponSelectionPanel/EquipButton
	public GameObject equipped; // WeaponSelectionPanel/Equipped
	public GameObject upgradeButton; // WeaponSelectionPanel/UpgradeButton
	public GameObject lockedButton; // WeaponSelectionPanel/LockedWeapon

	public CurrencyIcon priceIcon; // BuyPanel/Price/Icon
	public UIText priceLabel; // BuyPanel/Price/Label

	public CurrencyIcon lockedPriceIcon; // WeaponSelectionPanel/LockedWeapon/Frame/PriceSection/CurrencySmall
	public UIText lockedPriceLabel; // WeaponSelectionPanel/LockedWeapon/Frame/PriceSection/PriceLabel
	
	public UIText totalPower; // StatsText/WeaponStats/PowerLabel
	public UIText maxPower; // StatsText/WeaponStats/PowerLabel/MaxPower
	public UIText nameLabel; // StatsText/WeaponStats/Name
	public UIText tierLabel; // StatsText/WeaponStats/TierLabel

	/// <summary>
	/// Optional; when it is set, UpdateCurrentItem(false) runs after a purchase that ends in the
	/// first slot-selection outcome.
	/// </summary>
	public GearCategory gear;
	public UIText accuracy; // StatsText/WeaponStats/PowerLabel
	public UIText firerate; // StatsText/WeaponStats/PowerLabel
	public UIText clipsize; // StatsText/WeaponStats/PowerLabel

	public GameObject itemImg; // WeaponImage
	
	//The item this component displays
	public GearItem item;

	//Popup show info about locked weapon
	public ConfirmMonit infoPopup;
	
	//All item that user can get from trial
	public List<GearItem> giftWeapons;
	  
	//–––– Public Functions ––––
	//Show the given item
	public void Show(GearItem item) {
		// The click handlers below capture the parameter, so each redraw shows the item passed to
		// this call.
		this.item = item;
		GameObject itemPanel = gameObject.FindGameObjectWithNameInChilds("itemPanel");
		GameObject newItemImg = NGUITools.AddChild (itemPanel, itemImg);
		Transform itemTransform = newItemImg.transform;
		// The image goes at this object's world position plus (160, 36); e.g. at world (10, 5) its
		// local position becomes (170, 41), and it is scaled to 0.3.
		itemTransform.localPosition = new Vector3 (gameObject.transform.position.x + 160f, gameObject.transform.position.y + 36f, 0f);
		newItemImg.transform.localScale = new Vector3 (0.3f, 0.3f, 1f);
		newItemImg.transform.parent = itemPanel.transform;
		newItemImg.SetActive (true);

		// Non-weapon items get only the image; the stat labels and buttons keep whatever state
		// they already had.
		if (item is WeaponItem) {
			WeaponItem weapon = item as WeaponItem;
			WeaponItem _weapon = weapon;
			// Each stat label is optional and is skipped when unassigned.
			if (totalPower != null) {
				totalPower.text = weapon.WeaponPower.ToString ();
			}

			if (maxPower != null) {
				maxPower.text = "/" + weapon.MaxWeaponPower.ToString ();
			}

			if (nameLabel != null) {
				nameLabel.text = weapon.gearName;
			}

			if (tierLabel != null) {
				// Example: tier 3 shows the localized arsenalTier text, then a space, then 3.
				tierLabel.text = Localization.Get ("arsenalTier") + " " + weapon.tier.ToString ();
			}

			if (accuracy != null) {
				accuracy.text = weapon.Accuracy.ToString () + " %";
			}

			if (firerate != null) {
				firerate.text = weapon.RateOfFire.ToString () + " RPS";
			}

			if (clipsize != null) {
				clipsize.text = weapon.ClipCapacity.ToString () + " RNDS";
			}

			UIButtonDelegate uiButtonEquip = equipButton.SafeComponent<UIButtonDelegate>();
			// An empty weapon slot is filled with this item before the state checks, so the slot
			// checks further down can already see it there.
			if(String.IsNullOrEmpty(PersistentDataAccessors.GetEquippedItemInSlot("weapon"))){
				PersistentDataAccessors.EquipItemToSlot("weapon", item.itemKey);
			}

			// The checks run in this order, so a weapon reported locked never reaches the purchase
			// or equip layouts.
			if (PersistentDataAccessors.IsWeaponLocked(weapon)) {
				equipped.SetActive (false);
				equipButton.SetActive (false);
				upgradeButton.SetActive (false);
				buyButton.SetActive (false);
				giftButton.SetActive (false);
				trialButton.SetActive (false);
				lockedButton.SetActive (true);
				
				lockedPriceIcon.SetSoft (item.currencyTypeIsSoft);
				lockedPriceLabel.text = item.price.ToString();
				
				UIButtonDelegate uiButtonLocked = lockedButton.SafeComponent<UIButtonDelegate>();
				// Pressing the locked button shows an info popup with the localized header and the
				// weapon's LockedText.
				uiButtonLocked.onClickHandler = delegate() {
					infoPopup.Show(Localization.Get("weaponLockedPopupHeader"), weapon.LockedText);
				};
			} else if (!PersistentDataAccessors.ItemIsBought(item)) {
				priceIcon.SetSoft(item.currencyTypeIsSoft);
				priceLabel.text = item.price.ToString();
				
				equipButton.SetActive(false);
				upgradeButton.SetActive(false);
				equipped.SetActive (false);
				lockedButton.SetActive(false);
				
				// Items listed in giftWeapons show the gift and trial buttons in place of the buy
				// button.
				if (giftWeapons.Contains (item)) {
					giftButton.SetActive (true);
					trialButton.SetActive (true);
					buyButton.SetActive (false);

					if (trialButton) {
						UIButtonDelegate uiButtonTrial = trialButton.SafeComponent<UIButtonDelegate>();
                        uiButtonTrial.onClickHandler = delegate()
						{
							// The trial button hands this weapon to
							// ChallengeTrialWeapon.Instance.InitTrialData.
							ChallengeTrialWeapon.Instance.InitTrialData(weapon);
						};
					}
				} else {
					giftButton.SetActive(false);
					trialButton.SetActive(false);
					if (buyButton) {
						buyButton.SetActive (true);
					}

					if (buyButton) {
						buyButton.SetActive (true);

						UIButtonDelegate uiButtonBuy = buyButton.SafeComponent<UIButtonDelegate>();
						// Buy flow: with enough money a confirmation popup opens at once;
						// otherwise PurchasePopup opens first and its callback opens the same
						// confirmation.
						uiButtonBuy.onClickHandler = delegate() {
							// onSuccess runs only when BuyItem returns true; it sends a weapon
							// event with the gear name, then lets the player pick a slot.
							EvtDelegate onSuccess = delegate() {
								GameEventCollection.EventSend_weapon(20, weapon.gearName);
								// Both slot outcomes redraw this entry. Only the first one also
								// updates the gear category's current item, when the entry has one
								// (a GearCategory_factory list sets none).
								slotSelectionPopup.Show(_weapon, delegate() 
								                        {
									Show(item);
									if (gear != null) {
										Debug.Log("weishenmeguale!!!!!!!@@@@@@@@@@@@@!!" + gear.gameObject.name);
										gear.UpdateCurrentItem(false);
									}
								},
								delegate() 
								                        {
									Show(item);
								});
							};
							if (UserPreferences.HasMoneyForItem(item))
							{
								ConfirmationPopup.Instance.Show(item, delegate() {
									if (PersistentDataAccessors.BuyItem(item)) {
										onSuccess();
									}
								});
							}
							else
							{
								PurchasePopup.Instance.Show(item, "BUY_GEAR", delegate()
								{
									ConfirmationPopup.Instance.Show(item, delegate() {
										if (PersistentDataAccessors.BuyItem(item)) {
											onSuccess();
										}
									});
								});				
							}
						};
					}
				}
			} else if (!PersistentDataAccessors.ItemIsEquippedInSlot("weapon", item.itemKey) &&
			           !PersistentDataAccessors.ItemIsEquippedInSlot("pistol", item.itemKey)) {
				// Bought but equipped in neither slot: the equip and upgrade buttons are shown.
				buyButton.SetActive(false);
				giftButton.SetActive(false);
				trialButton.SetActive(false);
				
				upgradeButton.SetActive(true);
				equipped.SetActive (false);
				equipButton.SetActive(true);
				lockedButton.SetActive(false);
				
				// Equipping goes through the slot-selection popup, and both outcomes redraw this
				// entry.
				uiButtonEquip.onClickHandler = delegate() {
					DDebug.LogWarning(item.itemKey + " equipped", LogTags.COMPONENT);
					slotSelectionPopup.Show(_weapon, delegate() {
						Show(item);
					},
                    delegate() {
                        Show(item);
                    });
				};
				
				var uiExtendedLocalize = upgradeButton.GetComponentInChildren<UIExtendedLocalize>();
				var couldBeUpgraded = weapon.CouldBeUpgraded;
				// Without a UIExtendedLocalize under the upgrade button, Show ends here and no
				// label key is set.
				if (uiExtendedLocalize == null)
				{
					return;
				}

				// The upgrade button reads "arsenalupgrade" while the weapon can still be
				// upgraded, and "infopopupheader" once it cannot.
				if (couldBeUpgraded)
				{
					uiExtendedLocalize.SetKey("arsenalupgrade");
				}
				else
				{
					uiExtendedLocalize.SetKey("infopopupheader");
				}

				if (equipped != null) {
					equipped.SetActive(false);
				}

			} else {
				// Equipped: the equip handler is cleared, so a stale handler from an earlier Show
				// cannot fire.
				uiButtonEquip.onClickHandler = null; //remove click

				buyButton.SetActive(false);
				giftButton.SetActive(false);
				trialButton.SetActive(false);
				equipButton.SetActive(false);
				upgradeButton.SetActive(true);
				equipped.SetActive (false);
				lockedButton.SetActive(false);
				var uiExtendedLocalize = upgradeButton.GetComponentInChildren<UIExtendedLocalize>();
				var couldBeUpgraded = weapon.CouldBeUpgraded;
				if (uiExtendedLocalize == null)
				{
					return;
				}
				
				if (couldBeUpgraded)
				{
					uiExtendedLocalize.SetKey("arsenalupgrade");
				}
				else
				{
					uiExtendedLocalize.SetKey("infopopupheader");
				}
			}
		}
	}

	/// <summary>
	/// Maps stateName to its upgrade array; an unknown name or a null array becomes an empty array.
	/// Returns true when the stored upgrade count, clamped to [0, length−1], reaches length−1.
	/// </summary>
	private bool CheckWeaponStateMax(GearItem item, string stateName)
	{
		var semiAutoItem = item as WeaponItem;
		GearItemUpgrade[] upgrades = null;
		switch (stateName)
		{
		case "clipCapacity":
			upgrades = semiAutoItem.upgradesClipCapacity;
			break;
		case "accuracy":
			upgrades = semiAutoItem.upgradesAccuracy;
			break;
		case "fireRate":
			upgrades = semiAutoItem.upgradesFireRate;
			break;
		case "cooldown":
			upgrades = semiAutoItem.upgradesCooldown;
			break;
		}
		if (upgrades == null)
		{
			upgrades = new GearItemUpgrade[0];
		}
		var maxUpgrades = upgrades.Length;
		int damageUpgradesCount = PersistentDataAccessors.IsItemUpgraded(item, stateName);
		// Example: with 4 upgrades, a stored count of 5 clamps to 3 and 3 >= 3 gives true, while a
		// count of 2 gives false; with no upgrades the limit is −1 and the result is true.
		damageUpgradesCount = Mathf.Clamp(damageUpgradesCount, 0, maxUpgrades-1);
		bool maxDamage = damageUpgradesCount >= maxUpgrades - 1; 

		return maxDamage;
	}
}
