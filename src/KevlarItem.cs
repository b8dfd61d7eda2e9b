/*
 * Gear item whose Health is the upgrade entry at the upgrade level clamped into range, or the base
 * health when there are no upgrades.
 */
using UnityEngine;

public class KevlarItem : GearItem
{
	public float health;
	public GearItemUpgrade[] upgradesHealth;

	public int UpgradeLevel
	{
		get
		{
			return PersistentDataAccessors.IsItemUpgraded( this, GameConsts.UPGRADE_NAME_HEALTH );
		}
	}

	public float Health
	{
		get
		{
			return upgradesHealth.Length > 0 ? upgradesHealth[Mathf.Clamp( UpgradeLevel, 0, upgradesHealth.Length - 1 )].theValue : health;
		}
	}
}
