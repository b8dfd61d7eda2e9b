/*
 * One reward slot in a reward list. SetValueAndState stores the slot data and flags, toggles the
 * collected, collect-now and tomorrow indicators, and UpdateView picks the art and labels for the
 * reward type. The collect button calls Collect, which credits the reward once, marks the slot
 * collected and dispatches "rewardItemCollect". Every view reference is optional and checked for
 * null.
 */
using UnityEngine;
using UnityHelpers;

public class RewardItem : MonoBehaviour 
{
	public GameObject collectButton;
	public GameObject collectedLabel;
	public GameObject collectTommorowLabel;

	public UIText rewardValue;
	public UIText rewardName;
	public UISprite rewardSprite;
    public UISprite smallIconSprite; //uiSprite Movie A number of the icon bottom right

    public UIPlaySound soundOnCollect;  //for soft and eg currency. weapons should have own sound handling in WeaponUnlockView

    // Data:
    private RewardSlot _rewardSlotData;
	/// <summary>
	/// _collected and _collectNow together gate Collect: it only credits a slot that is collectable
	/// now and not yet collected.
	/// </summary>
	private bool _collected;
	private bool _collectNow;

	// ===========================================================
	// Public methods
	// ===========================================================
	
	public void SetValueAndState(RewardSlot pRewardSlotData, bool collected = false, bool collectNow = false, bool collectTommorow = false)
	{
		_rewardSlotData = pRewardSlotData;
		_collected = collected;
		_collectNow = collectNow;
		
		if (rewardValue != null)
		{
			rewardValue.text = pRewardSlotData.amount.ToString();
		}
		
		if (collectedLabel != null)
		{
			collectedLabel.SetActive(collected);
		}
		
		if (collectButton != null)
		{
			if (_collectNow)
			{
				collectButton.SetActive(true);

				// Assigned with =, so reconfiguring the slot replaces the old handler rather than
				// adding another.
				collectButton.SafeComponent<UIButtonDelegate>().onClickHandler = delegate() 
				{
					Collect();
				};
			}
			else
			{
				collectButton.SetActive(false);
			}
		}

		if (collectTommorowLabel != null)
		{
			collectTommorowLabel.SetActive(collectTommorow);
		}
		
		UpdateView();
	}

	private void UpdateView()
	{
		// These defaults apply to any type the switch doesn't list, such as PACK_BOOSTS: both
		// labels shown, empty sprite names, and a 0 by 0 main sprite because pixel-perfect sizing
		// stays off.
		bool switchNumberLabelVisibilityTo = true;
		bool switchNameLabelVisibilityTo = true;
		string spriteName = "";
		string smallIconSpriteName = "";
		bool shouldPixelPerfect = false;
		int fixedWidth = 0;
		int fixedHeight = 0;

		string itemName = string.Empty;
		
		switch (_rewardSlotData.type)
		{
		// Currency rewards show the amount and a small currency icon, hide the name, and size the
		// sprite from its atlas pixels.
		case RewardType.SOFT_CURRENCY:
			switchNumberLabelVisibilityTo = true;
			switchNameLabelVisibilityTo = false;
			shouldPixelPerfect = true;
			
			spriteName = "fundsIcons/Pile_of_Coins";
			smallIconSpriteName = "soft_currency_emoticon";
			break;
		case RewardType.HARD_CURRENCY:
			switchNumberLabelVisibilityTo = true;
			switchNameLabelVisibilityTo = false;
			shouldPixelPerfect = true;
			
			spriteName = "fundsIcons/Bunch_of_Eagles_small";
			smallIconSpriteName = "eagle_icon";
			break;
		// Weapon rewards hide the amount and icon, show a fixed name, and force the sprite to a
		// set square size.
		case RewardType.DESERT_EAGLE:
			switchNumberLabelVisibilityTo = false;
			switchNameLabelVisibilityTo = true;

			spriteName = "shop_gear_previews/desert_eagle";

            fixedWidth = 128;
            fixedHeight = 128;
            itemName = "Desert Eagle";
			break;
		case RewardType.GLOCK:
			switchNumberLabelVisibilityTo = false;
			switchNameLabelVisibilityTo = true;

			spriteName = "shop_gear_previews/glock_preview";

            fixedWidth = 156;
            fixedHeight = 156;
			itemName = "Glock";
			break;
		}

		switchRewardSmallIconAndCount(switchNumberLabelVisibilityTo);

		if (rewardSprite != null)
        {
            rewardSprite.spriteName = spriteName;
            
			if (shouldPixelPerfect) {
				rewardSprite.MakePixelPerfect ();
			} else {
				rewardSprite.width = fixedWidth;
				rewardSprite.height = fixedHeight;
			}
        } 

        if (smallIconSprite != null)
        {
            smallIconSprite.spriteName = smallIconSpriteName;
        }

		if (rewardName != null)
		{
			switchRewardNameLabel(switchNameLabelVisibilityTo);
			rewardName.text = itemName;
		}
	}

	private void switchRewardNameLabel(bool pEnabled)
	{
		if (rewardName != null)
		{
            rewardName.gameObject.SetActive(pEnabled);
		}
	}

	private void switchRewardSmallIconAndCount(bool pEnabled)
	{
		if (smallIconSprite != null)
		{
			smallIconSprite.gameObject.SetActive(pEnabled);
		}
		
		if (rewardValue != null)
		{
			rewardValue.gameObject.SetActive(pEnabled);
		}
	}

	public void Collect()
	{
		// Precondition: [SOLELY HERE] Item is NOT already collected and is physically available for collecting:
		if (!_collectNow || _collected)
		{
			return;
		}
		
		// Currency amounts are added to the stored balance, weapons are unlocked and equipped, and
		// boost packs are added free with the slot's amount.
		switch (_rewardSlotData.type)
		{
		case RewardType.SOFT_CURRENCY:
			int softCurrencyBalance = _rewardSlotData.amount;
            UserPreferences.SoftCurrency += softCurrencyBalance;
			break;
		case RewardType.HARD_CURRENCY:
			softCurrencyBalance = _rewardSlotData.amount;
            UserPreferences.HardCurrency += softCurrencyBalance;
			break;
		case RewardType.DESERT_EAGLE:
			GearItem desertEagleItem = _rewardSlotData.item;
			PersistentDataAccessors.UnlockAndWearGear(desertEagleItem);
			break;
		case RewardType.GLOCK:
			GearItem glockItem = _rewardSlotData.item;
			PersistentDataAccessors.UnlockAndWearGear(glockItem);
			break;
		case RewardType.PACK_BOOSTS: 
			GearItem packBoost = _rewardSlotData.item;			
			PersistentDataAccessors.AddItemFree(packBoost, _rewardSlotData.amount);			
			break;
		}
		
		// Set before the dispatch, so a listener that calls Collect again is stopped by the guard
		// at the top.
		_collected = true;
		
		// Sent after the reward has been credited.
		Evt.Dispatch("rewardItemCollect");
	}
}
