/*
 * Powerup gear whose use price and duration follow its stored duration-upgrade level, clamped to
 * the upgradesDuration tiers.
 */
using UnityEngine;

public class PowerupItem : GearItem {
	private const int baseUsePrice = 1; // 1 hc
	private const int UsePricePerLevelIncrease = 1; // 1 hc
	public GearItemUpgrade[] upgradesDuration;

	public AudioClip powerupSound;
	public int GetDurationUpgradeIndex()
    {
        return PersistentDataAccessors.IsItemUpgraded(this,GameConsts.UPGRADE_NAME_DURATION);
    }
	public void PlayPowerupSound()
    {
        if (powerupSound != null)
        {
			NGUITools.PlaySound (powerupSound);
        }
    }
    public int GetDurationUpgradesCount()
    {
        return upgradesDuration.Length;
    }
	public int UsePrice
	{
		get{
			int value = GetDurationUpgradeIndex ();
			// Example: with four tiers, level 2 costs 1 + 2 × 1 = 3, and a level of 7 clamps to 3
			// and costs 4.
			return baseUsePrice + Mathf.FloorToInt(Mathf.Clamp(value, 0, Mathf.Max(0, upgradesDuration.Length - 1)))*UsePricePerLevelIncrease; }
	}
	public float duration = 10;	
	
	public float Duration {
		get {
			int value = GetDurationUpgradeIndex ();
			// With no tiers, the duration field's value (default 10) is used.
			return upgradesDuration.Length > 0 ? upgradesDuration[Mathf.Clamp(value, 0, upgradesDuration.Length - 1)].theValue : duration;
		}
	}	
}
