/*
 * Plays a sound whenever the UserBuyItem or UserUpgradeItem event fires while this component is
 * enabled. Each handler first looks up the item's gear name in specialSoundsGearNames and plays
 * the clip at the same index in specialSoundsClips. Only when that finds nothing does it fall back
 * to the weapon clip for weapon items, or to defaultSound otherwise. Every sound goes through
 * PlayOneShot on this object's AudioSource.
 */
using UnityEngine;
using UnityHelpers;
using System.Collections.Generic;

public class SpecificBuySounds : MonoBehaviour 
{

	void Start () 
    {
	
	}

    /// <summary>
    /// Registration follows the enabled state, so a disabled component hears neither event.
    /// </summary>
    void OnEnable()
    {
        EvtBase<EvtDelegate<GearItem>>.Register("UserBuyItem", HandleBuy);
        EvtBase<EvtDelegate<GearItem, string, GearItemUpgrade, int>>.Register("UserUpgradeItem", HandleUpgrade);
    }

    void OnDisable()
    {
        EvtBase<EvtDelegate<GearItem>>.Unregister("UserBuyItem", HandleBuy);
        EvtBase<EvtDelegate<GearItem, string, GearItemUpgrade, int>>.Unregister("UserUpgradeItem", HandleUpgrade);
    }

    void HandleUpgrade(GearItem item, string statName, GearItemUpgrade upgrade, int upgradeLevel)
    {
        var playedSound = PlaySpecialSound(item.gearName);
        if (playedSound)
        {
            return;
        }

        // When weaponUpgradeSound is null, weapon upgrades also use defaultSound.
        if (weaponUpgradeSound != null && item is WeaponItem)
        {
            PlaySound(weaponUpgradeSound);
        }
        else
        {
            PlaySound(defaultSound);
        }
    }

    void HandleBuy(GearItem item)
    {
        var playedSound = PlaySpecialSound(item.gearName);
        if (playedSound)
        {
            return;
        }

        if (weaponBuySound != null && item is WeaponItem)
        {
            PlaySound(weaponBuySound);
        }
        else
        {
            PlaySound(defaultSound);
        }
    }

    /// <summary>
    /// When no name matches, index ends equal to the name count, which fails the check when both
    /// lists have the same length, so the two lists must be kept paired in order. Example: with
    /// names A and B and clips x and y, gear B gives index 1 and plays y, while gear C gives index
    /// 2 and plays nothing.
    /// </summary>
    bool PlaySpecialSound(string gearName)
    {
        var index = 0;
        foreach (var name in specialSoundsGearNames)
        {
            if (name == gearName)
            {
                break;
            }
            index++;
        }
        if (index < specialSoundsClips.Count)
        {
            PlaySound(specialSoundsClips[index]);
            return true;
        }
        return false;
    }

    void PlaySound(AudioClip clip)
    {
        var source = gameObject.SafeComponent<AudioSource>();
        source.PlayOneShot(clip);
    }

    public List<string> specialSoundsGearNames;
    public List<AudioClip> specialSoundsClips;
    public AudioClip weaponBuySound;
    public AudioClip weaponUpgradeSound;
    public AudioClip defaultSound;
}
