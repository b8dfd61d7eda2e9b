/*
 * Weapon data assets. WeaponSkin describes one skin's key, shop text and art, and
 * WeaponSkinPartItem is a gear item that grants a skin. WeaponItem holds a weapon's base stats,
 * sounds and upgrade tiers. Each stat property reads the stored upgrade level for one track,
 * clamps it into that track's tier array and returns the tier value, or a fixed default when the
 * array is empty. Power, upgrade availability, lock state and the unlock mission come from the
 * same tiers and from persistent data.
 */
using UnityEngine;
using UnityHelpers;

[System.Serializable]
public class WeaponSkin : ScriptableObject {
    /// <summary>
    /// Identifies the skin in persistent data; MysteryBoxItem passes it to IsSkinLocked to skip
    /// skins that are already unlocked.
    /// </summary>
    public string uniqueKey = string.Empty;

    // Shown in the GUI (the shop).
    public string displayName = "a skin";
    public bool currencyTypeIsSoft = true;
    public string shopItemSpriteName = string.Empty;
    public string iconTextureName = string.Empty;

    //applied with Init method if weapon is choosen. 
    public string inGameMaterialName = "materialName";


}


public class WeaponSkinPartItem : GearItem
{
    public WeaponSkin skin;
}

public class WeaponItem : GearItem {
    public string defaultSkinMaterialName;
    public string defaultSkinSpriteName;
	public float damage = 1; // attack strength
    public float firstShootDelay;
	public int bulletsPerShot = 1;

	// Spread and Sight (Accuracy)
	public bool alwaysShowSign;
	public RecoilParameters recoilParameters;

	/// <summary>
	/// Each array holds one entry per upgrade level of a track; the track's stored level indexes
	/// it, clamped to the array bounds.
	/// </summary>
	public GearItemUpgrade[] upgradesAccuracy;
    public GearItemUpgrade[] upgradesFireRate;
	public GearItemUpgrade[] upgradesClipCapacity;
	public GearItemUpgrade[] upgradesCooldown;


    public WeaponSkin[] availableSkins;

	public string animationWeaponName;
	
	// Weapon Audio Setup - WeaponAnimation should get typeof(weaponAudio)
	public AudioClip[] startShootingSounds;
	public AudioClip[] stopShootingSounds;
	public AudioClip[] shootSounds;
	public AudioClip[] betweenShotsSounds;
    public AudioClip[] echoSounds;
	public AudioClip reloadSound;
    public AudioClip[] ricochetSound;
    public float reloadSoundDelay = 0;
	public float Accuracy {
		get{

			// Example: with three accuracy tiers, a stored level of 5 reads tier 2 and a negative
			// level reads tier 0; with no tiers the result is 80.
			int value = PersistentDataAccessors.IsItemUpgraded (this,"accuracy");
			return upgradesAccuracy.Length > 0 ? upgradesAccuracy[Mathf.Clamp(value, 0, upgradesAccuracy.Length - 1)].theValue : 80;
		}
	}

    public float AccuracyProcent(float acc)
    {
        // Example: sightMinSize 20, accuracyMin 50 and acc 1 give 80 × 0.5 × 1 + 26 = 66; acc 2
        // gives the floor of 26, and a lower acc raises the result.
        return 
            (100f - recoilParameters.sightMinSize) *
            (recoilParameters.accuracyMin/100f) * 
            (2 - acc) + 26; //finally 26 procent is mimnimal accuracy size
    }
	
	public int ClipCapacity {
		get{
			int value = PersistentDataAccessors.IsItemUpgraded (this,"clipCapacity");
			// The tier value is truncated to int, e.g. 12.9 becomes 12; with no tiers the capacity
			// is 10.
			return upgradesClipCapacity.Length > 0 ? (int)upgradesClipCapacity[Mathf.Clamp(value, 0, upgradesClipCapacity.Length - 1)].theValue : 10;
		}
	}
	
	public float RateOfFire {
		get{

			int value = PersistentDataAccessors.IsItemUpgraded (this,"fireRate");
            // Same clamped lookup as Accuracy, giving 5 here and 10 for Cooldown when there are no
            // tiers.
            return upgradesFireRate.Length > 0 ? upgradesFireRate[Mathf.Clamp(value, 0, upgradesFireRate.Length - 1)].theValue : 5;
		}
	}

    public float Cooldown {
        get{

			int value = PersistentDataAccessors.IsItemUpgraded (this,"cooldown");
			return upgradesCooldown.Length > 0 ? upgradesCooldown[Mathf.Clamp(value, 0, upgradesCooldown.Length - 1)].theValue : 10;
        }
    }

	public int WeaponPower {
		get{
			// Sums weaponBasePower with the powerIncrease of the current tier on each of the four
			// tracks, and an empty track adds 0. Example: base 100 with bonuses 5, 10, 0 and 3
			// gives 118.
			int accValue = PersistentDataAccessors.IsItemUpgraded (this,"accuracy");
			int fireRateValue = PersistentDataAccessors.IsItemUpgraded (this,"fireRate");
			int clipCapacityValue = PersistentDataAccessors.IsItemUpgraded (this,"clipCapacity");
			int cooldownValue = PersistentDataAccessors.IsItemUpgraded (this,"cooldown");
			

			int accValueBonus = upgradesAccuracy.Length > 0 ? upgradesAccuracy[Mathf.Clamp(accValue, 0, upgradesAccuracy.Length - 1)].powerIncrease : 0;
			int fireRateValueBonus = upgradesFireRate.Length > 0 ? upgradesFireRate[Mathf.Clamp(fireRateValue, 0, upgradesFireRate.Length - 1)].powerIncrease : 0;
			int clipCapacityValueBonus = upgradesClipCapacity.Length > 0 ? upgradesClipCapacity[Mathf.Clamp(clipCapacityValue, 0, upgradesClipCapacity.Length - 1)].powerIncrease : 0;
			int cooldownValueBonus = upgradesCooldown.Length > 0 ? upgradesCooldown[Mathf.Clamp(cooldownValue, 0, upgradesCooldown.Length - 1)].powerIncrease : 0;
						
			return weaponBasePower + accValueBonus + fireRateValueBonus + + clipCapacityValueBonus + cooldownValueBonus;
		}
	}
		
	public int MaxWeaponPower {
		get{
			// Same sum as WeaponPower but using each track's last tier, the power reached when
			// fully upgraded.
			int accValueBonus = upgradesAccuracy.Length > 0 ? upgradesAccuracy[upgradesAccuracy.Length - 1].powerIncrease : 0;
			int fireRateValueBonus = upgradesFireRate.Length > 0 ? upgradesFireRate[upgradesFireRate.Length - 1].powerIncrease : 0;
			int clipCapacityValueBonus = upgradesClipCapacity.Length > 0 ? upgradesClipCapacity[upgradesClipCapacity.Length - 1].powerIncrease : 0;
			int cooldownValueBonus = upgradesCooldown.Length > 0 ? upgradesCooldown[upgradesCooldown.Length - 1].powerIncrease : 0;

			return weaponBasePower + accValueBonus + fireRateValueBonus + + clipCapacityValueBonus + cooldownValueBonus;
		}
	}
	
	
	public bool CouldBeUpgraded {
		get{
			// True as soon as any track has a tier above its stored level, checking accuracy, fire
			// rate, clip capacity and cooldown in that order. Example: with four tiers, level 2
			// returns true, and level 3 on every track returns false.
			int accValue = PersistentDataAccessors.IsItemUpgraded (this,"accuracy");
			if (upgradesAccuracy.Length > 0 && upgradesAccuracy.Length - 1 > accValue) {
				return true;
			}
			int fireRateValue = PersistentDataAccessors.IsItemUpgraded ( this,"fireRate");
			if (upgradesFireRate.Length > 0 && upgradesFireRate.Length - 1 > fireRateValue) {
				return true;
			}
			int clipCapacityValue = PersistentDataAccessors.IsItemUpgraded ( this,"clipCapacity");
			if (upgradesClipCapacity.Length > 0 && upgradesClipCapacity.Length - 1 > clipCapacityValue) {
				return true;
			}
			int cooldownValue = PersistentDataAccessors.IsItemUpgraded ( this,"cooldown");
			if (upgradesCooldown.Length > 0 && upgradesCooldown.Length - 1 > cooldownValue) {
				return true;
			}
			
			return false;
		}
	}
	/// <summary>
	/// Starting value for WeaponPower and MaxWeaponPower before tier bonuses are added.
	/// </summary>
	public int weaponBasePower = 100;
    public int tier = 1; //Weapon Slot Category tier a 4 weapons. (tier = 2 mean 5-8 weapons shown in activation slot)

    public bool aimModeAvailable = true;
	
	/// <summary>
	/// Reads and writes the lock flag through persistent data rather than a field on this asset.
	/// </summary>
	public bool Locked {
		get {
			return PersistentDataAccessors.IsWeaponLocked(this);
        }
		set {
			PersistentDataAccessors.IsWeaponLocked(this, value);
        }
    }

    public ChallengeMission UnlockMission
	{
		get
		{
            // Scans each mission set's missions, then its specOps, then its boss list, and returns
            // the first mission whose unlockGunReward holds a weapon with this itemKey, or null.
            // The full scan repeats on every read.
            PersistentAssets assets = MonoSingleton<PersistentAssets>.instance;
            
            foreach (ChallengeMissionSet missionSet in assets.allWorldsMissions.missionSets)
            {
                foreach (ChallengeMission mission in missionSet.missions)
                {
                    if (mission.unlockGunReward != null)
                    {
                        foreach (WeaponItem weaponItem in mission.unlockGunReward)
                        {
                            if (weaponItem != null && weaponItem.itemKey == this.itemKey)
                            {
                                return mission;
                            }
                        }
                    }
                }

                foreach (ChallengeMission mission in missionSet.specOps)
                {
                    if (mission.unlockGunReward != null)
                    {
                        foreach (WeaponItem weaponItem in mission.unlockGunReward)
                        {
                            if (weaponItem != null && weaponItem.itemKey == this.itemKey)
                            {
                                return mission;
                            }
                        }
                    }
                }

                foreach (ChallengeMission mission in missionSet.boss)
                {
                    if (mission.unlockGunReward != null)
                    {
                        foreach (WeaponItem weaponItem in mission.unlockGunReward)
                        {
                            if (weaponItem != null && weaponItem.itemKey == this.itemKey)
                            {
                                return mission;
                            }
                        }
                    }
                }
            }

            return null;
		}
	}

	public string LockedText
	{
		get
		{
			// Builds the text from the unlock mission's localized set name and type label; primary
			// and spec-op missions append the mission index, boss missions don't. With no unlock
			// mission, or another mission type, it returns the "comingSoon" text.
			ChallengeMission unlockMission = UnlockMission;
			if (unlockMission != null)
			{
				string naemAsText = unlockMission.missionSet.missionNameLocalizationKey;

				if (unlockMission.missionType == ChallengeMission.Type.primary)
				{
					string separatorText = Localization.Get("missionTypePrimary");
                    return string.Format(Localization.Get("weaponLockedPopupDescription"), Localization.Get(unlockMission.missionSet.missionNameLocalizationKey) + " " + separatorText + " " + unlockMission.missionIndex);
                }
				else if (unlockMission.missionType == ChallengeMission.Type.specOp)
				{
					string separatorText = Localization.Get("missionTypeSpecOps");
                    return string.Format(Localization.Get("weaponLockedPopupDescription"), Localization.Get(unlockMission.missionSet.missionNameLocalizationKey) + " " + separatorText + " " + unlockMission.missionIndex);
                }
				else if (unlockMission.missionType == ChallengeMission.Type.boss)
				{
					string separatorText = Localization.Get("missionTypeBoss");
                    return string.Format(Localization.Get("weaponLockedPopupDescription"), Localization.Get(unlockMission.missionSet.missionNameLocalizationKey) + " " + separatorText);
                }
			}

			return Localization.Get("comingSoon");
		}
	}

    #region Sounds
    public bool shootSoundIsSingle = true; //single means non loop audio clip. 
    public float switchTime = 1f;
    #endregion Sounds
}
