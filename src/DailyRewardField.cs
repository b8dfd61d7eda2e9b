/*
 * Drives one slot of the daily reward popup: SetValueAndState fills it with a reward and its
 * state, UpdateView picks sprites and labels by reward type, and Collect grants the reward.
 * Collect then has the controller save progress and hides the popup, so only a slot set up as
 * collectable today and not yet collected does anything.
 */
using UnityEngine;
using UnityHelpers;

public class DailyRewardField : MonoBehaviour
{
	public GameObject collectButton;

	public GameObject collectedLabel;

	public UIText rewardValue;

	public UIText rewardName;

	public GameObject collectTommorowLabel;

	public UISprite rewardSprite;

	public UISprite smallIconSprite;

	public UIPlaySound soundOnCollect;

	private RewardSlot _rewardSlotData;

	private bool _collected;

	private bool _collectNow;

	private void Awake()
	{
		_collected = false;
	}

	public void SetValueAndState(RewardSlot pRewardSlotData, bool collected, bool collectNow, bool collectTommorow)
	{
		_rewardSlotData = pRewardSlotData;
		_collected = collected;
		_collectNow = collectNow;
		rewardValue.text = pRewardSlotData.amount.ToString();
		collectedLabel.SetActive(collected);
		// Only today's slot gets a live collect button; other slots hide it, so their Collect is
		// reached only through the popup overlay, where its guard stops it.
		if (_collectNow)
		{
			collectButton.SetActive(true);
			collectButton.SafeComponent<UIButtonDelegate>().onClickHandler = delegate
			{
				Collect();
			};
		}
		else
		{
			collectButton.SetActive(false);
		}
		collectTommorowLabel.SetActive(collectTommorow);
		UpdateView();
	}

	public void assignAudioClipOnCollect(AudioClip pAC)
	{
		soundOnCollect.audioClip = pAC;
	}

	private void UpdateView()
	{
		switch (_rewardSlotData.type)
		{
		// Soft currency keeps whatever large sprite the slot already has; only the small icon
		// changes.
		case RewardType.SOFT_CURRENCY:
			switchRewardSmallIconAndCount(true);
			switchRewardNameLabel(false);
			smallIconSprite.spriteName = "soft_currency_emoticon";
			break;
		case RewardType.HARD_CURRENCY:
			rewardSprite.spriteName = "fundsIcons/Bunch_of_Eagles_small";
			rewardSprite.MakePixelPerfect();
			switchRewardSmallIconAndCount(true);
			switchRewardNameLabel(false);
			smallIconSprite.spriteName = "eagle_icon";
			break;
		// Weapon rewards hide the amount and small icon and show a name label instead, with a
		// fixed sprite size.
		case RewardType.DESERT_EAGLE:
			rewardSprite.spriteName = "shop_gear_previews/desert_eagle";
			rewardSprite.width = 128;
			rewardSprite.height = 128;
			switchRewardSmallIconAndCount(false);
			switchRewardNameLabel(true);
			rewardName.text = "Desert Eagle";
			break;
		case RewardType.GLOCK:
			rewardSprite.spriteName = "shop_gear_previews/glock_preview";
			rewardSprite.width = 156;
			rewardSprite.height = 156;
			switchRewardSmallIconAndCount(false);
			switchRewardNameLabel(true);
			rewardName.text = "Glock";
			break;
		}
	}

	private void switchRewardNameLabel(bool pEnabled)
	{
		rewardName.gameObject.SetActive(pEnabled);
	}

	private void switchRewardSmallIconAndCount(bool pEnabled)
	{
		smallIconSprite.gameObject.SetActive(pEnabled);
		rewardValue.gameObject.SetActive(pEnabled);
	}

	public void Collect()
	{
		// The popup overlay calls Collect on every field, so this guard leaves only today's
		// uncollected slot to act.
		if (!_collectNow || _collected)
		{
			return;
		}
		switch (_rewardSlotData.type)
		{
		case RewardType.SOFT_CURRENCY:
		{
			// The amount is read back from the label text that SetValueAndState wrote, e.g. "50"
			// adds 50.
			int amount = int.Parse(rewardValue.text);
			UserPreferences.SoftCurrency += amount;
			Evt<bool, int, GearItem>.Dispatch("GameAnalytics.DailyBonusCollected", true, amount, null);
			break;
		}
		case RewardType.HARD_CURRENCY:
		{
			int amount = int.Parse(rewardValue.text);
			UserPreferences.HardCurrency += amount;
			Evt<bool, int, GearItem>.Dispatch("GameAnalytics.DailyBonusCollected", false, amount, null);
			break;
		}
		case RewardType.DESERT_EAGLE:
		{
			GearItem gearItem = _rewardSlotData.item;
			PersistentDataAccessors.UnlockAndWearGear(gearItem);
			Evt<bool, int, GearItem>.Dispatch("GameAnalytics.DailyBonusCollected", false, 1, gearItem);
			break;
		}
		case RewardType.GLOCK:
		{
			GearItem gearItem = _rewardSlotData.item;
			PersistentDataAccessors.UnlockAndWearGear(gearItem);
			Evt<bool, int, GearItem>.Dispatch("GameAnalytics.DailyBonusCollected", false, 1, gearItem);
			break;
		}
		}
		// Saving happens before the popup hides; UpdateDailyReward throws if no check set the
		// controller state.
		DailyRewardController.UpdateDailyReward();
		DailyRewardPopup.Instance.Hide();
		_collected = true;
	}
}
