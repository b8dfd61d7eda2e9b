/*
 * Shows the upgrade state of a powerup's duration or a kevlar item's armor, and wires the upgrade
 * button to buy the next tier. Show fills in the name, the current value and the step indicator,
 * plus the increase and price of the next tier when one exists; at the last tier the button and
 * the increase are hidden. When the player can pay, a click confirms and upgrades straight away.
 * Otherwise it first opens the purchase popup and confirms from that popup's callback. A
 * successful upgrade re-runs Show with animation and dispatches "somethingHasBeenUpgraded". Items
 * of any other type only get their name set.
 */
using UnityEngine;
using UnityHelpers;

public class PowerupUpgrade : MonoBehaviour
{
	public GameObject upgradeButton;

	public CurrencyIcon priceIcon;

	public UIText priceLabel;

	public UIText nameLabel;

	public UpgradeStepsController steps;

	public UIText statValue;

	public UIText statIncrease;

	public UIText statName;

	public GearItem item;

	public bool showOnEnable;

	private void OnEnable()
	{
		// Redraws the preset item on every enable when showOnEnable is set.
		if (showOnEnable && item != null)
		{
			Show(item);
		}
	}

	public void Show(GearItem item, bool animate = false)
	{
		PowerupItem powerup = item as PowerupItem;
		KevlarItem kevlar = item as KevlarItem;
		nameLabel.text = item.gearName;
		if (powerup != null)
		{
			int durationUpgradeIndex = powerup.GetDurationUpgradeIndex();
			float duration = powerup.Duration;
			statName.text = "Duration:";
			// Uses two decimals only when the fractional part prints longer than four characters:
			// 7.5 gives "7.5 S", while 7.3333 gives "7.33 S".
			statValue.text = (((duration - Mathf.Floor(duration)).ToString().Length > 4) ? duration.ToString("0.00") : duration.ToString()) + " S";
			steps.SetUpgradeLevel(durationUpgradeIndex + 1, true, false, animate);
			// With 5 duration tiers, index 4 is the last one, so the button is hidden.
			bool hasNextTier = durationUpgradeIndex < powerup.GetDurationUpgradesCount() - 1;
			upgradeButton.SetActive(hasNextTier);
			if (!hasNextTier)
			{
				statIncrease.gameObject.SetActive(false);
				return;
			}
			GearItemUpgrade gearItemUpgrade = powerup.upgradesDuration[durationUpgradeIndex];
			GearItemUpgrade nextUpgrade = powerup.upgradesDuration[durationUpgradeIndex + 1];
			statIncrease.gameObject.SetActive(true);
			float increase = nextUpgrade.theValue - gearItemUpgrade.theValue;
			string increaseText = increase.ToString();
			if ((increase - Mathf.Floor(increase)).ToString().Length > 4)
			{
				increaseText = increase.ToString("0.00");
			}
			statIncrease.text = ((increase > 0f) ? ("+" + increaseText) : increaseText);
			priceLabel.text = nextUpgrade.price.ToString();
			priceIcon.SetSoft(nextUpgrade.currencyTypeIsSoft);
			// The handler is replaced on each Show, so it always captures the tier currently
			// shown.
			upgradeButton.SafeComponent<UIButtonDelegate>().onClickHandler = delegate
			{
				if (UserPreferences.HasMoneyForUpgrade(nextUpgrade))
				{
					ConfirmationPopup.Instance.Show(powerup, nextUpgrade, durationUpgradeIndex + 1, delegate
					{
						if (PersistentDataAccessors.UpgradeItem(powerup, GameConsts.UPGRADE_NAME_DURATION, nextUpgrade))
						{
							Show(item, true);
							Evt.Dispatch("somethingHasBeenUpgraded");
						}
					});
				}
				else
				{
					PurchasePopup.Instance.Show(powerup.upgradesDuration[durationUpgradeIndex + 1], "POWERUP_UPGRADE", delegate
					{
						ConfirmationPopup.Instance.Show(powerup, nextUpgrade, durationUpgradeIndex + 1, delegate
						{
							if (PersistentDataAccessors.UpgradeItem(powerup, GameConsts.UPGRADE_NAME_DURATION, nextUpgrade))
							{
								Show(item, true);
								Evt.Dispatch("somethingHasBeenUpgraded");
							}
						});
					});
				}
			};
		}
		else
		{
			if (kevlar == null)
			{
				return;
			}
			int upgradeLevel = kevlar.UpgradeLevel;
			statName.text = "Armor:";
			statValue.text = kevlar.Health.ToString();
			// The kevlar level is passed to the steps two higher, where the powerup path adds one.
			steps.SetUpgradeLevel(upgradeLevel + 2, true, true, animate);
			bool hasNextTier = upgradeLevel < kevlar.upgradesHealth.Length - 1;
			upgradeButton.SetActive(hasNextTier);
			if (!hasNextTier)
			{
				statIncrease.gameObject.SetActive(false);
				return;
			}
			GearItemUpgrade gearItemUpgrade2 = kevlar.upgradesHealth[upgradeLevel];
			GearItemUpgrade nextUpgrade2 = kevlar.upgradesHealth[upgradeLevel + 1];
			statIncrease.gameObject.SetActive(true);
			// The armor increase is floored to a whole number and always prefixed with "+".
			statIncrease.text = "+" + Mathf.FloorToInt(nextUpgrade2.theValue - gearItemUpgrade2.theValue);
			priceLabel.text = nextUpgrade2.price.ToString();
			priceIcon.SetSoft(nextUpgrade2.currencyTypeIsSoft);
			upgradeButton.SafeComponent<UIButtonDelegate>().onClickHandler = delegate
			{
				if (UserPreferences.HasMoneyForUpgrade(nextUpgrade2))
				{
					ConfirmationPopup.Instance.Show(kevlar, nextUpgrade2, upgradeLevel + 1, delegate
					{
						if (PersistentDataAccessors.UpgradeItem(kevlar, GameConsts.UPGRADE_NAME_HEALTH, nextUpgrade2))
						{
							Show(item, true);
							Evt.Dispatch("somethingHasBeenUpgraded");
						}
					});
				}
				else
				{
					PurchasePopup.Instance.Show(nextUpgrade2, "POWERUP_UPGRADE", delegate
					{
						ConfirmationPopup.Instance.Show(kevlar, nextUpgrade2, upgradeLevel + 1, delegate
						{
							if (PersistentDataAccessors.UpgradeItem(kevlar, GameConsts.UPGRADE_NAME_HEALTH, nextUpgrade2))
							{
								Show(item, true);
								Evt.Dispatch("somethingHasBeenUpgraded");
							}
						});
					});
				}
			};
		}
	}
}
