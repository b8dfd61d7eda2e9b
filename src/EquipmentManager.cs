/*
 * Singleton, kept across scene loads, that answers gear queries: which weapons the player owns,
 * has equipped or could buy next, and which armor and hands are equipped. For armor and hands it
 * equips a free item when the stored one is missing. Ownership, slots and counts come from
 * PersistentDataAccessors, combined with the GearItemCollection fields and
 * PersistentAssets.instance.weaponsToBuy. Slot-based weapon lookups index into
 * GetAllAvailableWeapons, a cached set of cloned weapons that is cleared on each level load.
 * Powerups are found by type in allAvailableInGamePowerups and applied either from inventory,
 * consuming one on success, or for free.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using UnityHelpers;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Class for managing summary and weapon and their upgrading.
/// </summary>
public class EquipmentManager : MonoBehaviour
{
    /// <summary>
    /// Set default equipped weapon if you're not using palyers inventory
    /// </summary>
    public WeaponItem defaultEquippedWeapon;

    /// <summary>
    /// Set default equipped weapon if you're not using palyers inventory
    /// </summary>
    public WeaponItem defaultEquippedPistol;

    /// <summary>
    /// Final name for this slots
    /// </summary>
    public string weaponSlotName;
    /// <summary>
    /// Slot keys passed to PersistentDataAccessors for hands and armor; InternalChecks logs an
    /// error when either is empty. weaponSlotName is used only by the fallback equip in
    /// GetAllAvailableWeapons, while the primary and secondary lookups read the literal slots
    /// "pistol" and "weapon".
    /// </summary>
    public string handsSlotName;
    public string armorSlotName;

    /// <summary>
    /// Full list of weapons, hardware slots and so on.
    /// It's player's assets - collection of all items which could be
    /// being found in game or could be bought in shop.
    /// All collections are divided on per item type.
    /// </summary>
    public GearItemCollection allAvailableInGameWeapons;
    /// <summary>
    /// GetEquipedArmor and GetEquipedHands search the armor and hands collections and return those
    /// assets themselves, not clones. allAvailableInGamePowerups is the pool that GetPowerupItem
    /// searches by type.
    /// </summary>
    public GearItemCollection allAvailableInGameArmors;
    public GearItemCollection allAvailableInGameHands;
    public GearItemCollection allAvailableInGamePowerups;
    public GearItemCollection afterRevivePowerups;      // Collection of powerups activated right after player resurrection        
    public GearItemCollection afterTutorialPowerups;    // Collection of powerup activated right after player had passed a tutorial    
    public GearItemCollection beforeTutorialPowerups;   // Collection of powerup activated right before player had started a tutorial       
    /// <summary>
    /// The order of shopWeapons decides every shop pick: the unlock and spec-ops searches scan it
    /// front to back, and each of them falls back to its first entry, so it must not be empty.
    /// </summary>
    public GearItemCollection shopWeapons;

    /// <summary>
    /// Indexed by the integer value of GearItem.category, so entry n must name the tab for the enum
    /// member whose value is n; a value past the array's end throws.
    /// </summary>
    public string[] categoryMapNames;

    /// <summary>
    /// Item, that is currently to show.
    /// </summary>
    public GearItem itemToShow;

    /// <summary>
    /// Cached collection of user's items
    /// </summary>
    private GearItemCollection _cachedItemCollection;

    /// <summary>
    /// Set by the first Awake; later copies destroy themselves, so this holds the one surviving
    /// manager.
    /// </summary>
    private static EquipmentManager instance = null;

    void Awake()
    {
        // A second manager, for example one in a scene loaded later, destroys its own GameObject
        // and returns before touching the instance or running any checks.
        if (instance != null)
        {
            GameObject.Destroy(gameObject);
            return;
        }
        // The manager outlives scene changes, so its weapon cache is reset in OnLevelWasLoaded
        // rather than by a new manager being created.
        GameObject.DontDestroyOnLoad(gameObject);

        instance = this;

        InternalChecks();

        // Runs after InternalChecks, so a missing weapons collection has already been logged
        // before GetAllAvailableWeapons reads it.
        PrepareDefaults();
    }

    public static EquipmentManager Instance
    {
        get
        {
            // Reading this before any Awake has run logs an error but still returns null, so the
            // failure surfaces at the caller's first member access.
            if (instance == null)
            {
                DDebug.LogError("Instance was not created", LogTags.EquipmentManager);
            }

            return instance;
        }
    }

    /// <summary>
    /// Do internal checks to properly setup properties in editor.
    /// All failures will be logged in Consol.
    /// </summary>
    void InternalChecks()
    {
        // Problems are only logged; Awake continues, so a misconfigured manager still becomes the
        // instance.
        if (allAvailableInGameWeapons == null)
        {
            DDebug.LogError("Any \"All available in game weapons per slot\" set was not defined", LogTags.EquipmentManager);
        }

        // Both a missing collection and one with zero items fail this check, because null is
        // tested first and || short-circuits.
        if (allAvailableInGamePowerups == null || allAvailableInGamePowerups.items.Count <= 0)
        {
            DDebug.LogError("Collection allAvailableInGamePowerups is empty", LogTags.EquipmentManager);
        }

        if (String.IsNullOrEmpty(handsSlotName))
        {
            DDebug.LogError("Invalid hands slot name.", LogTags.EquipmentManager);
        }

        if (String.IsNullOrEmpty(armorSlotName))
        {
            DDebug.LogError("Invalid armor slot name.", LogTags.EquipmentManager);
        }
    }

    void PrepareDefaults()
    {
        // Builds the weapon cache once at startup; if no weapon can be cloned, this is where the
        // fallback equips a free weapon to weaponSlotName.
        GearItemCollection gearItemCollection = GetAllAvailableWeapons();

        if (gearItemCollection != null)
        {
            // Destroy is deferred to the end of the frame. After that, Unity's overloaded null
            // comparison treats the destroyed cache as null, so the next GetAllAvailableWeapons
            // call builds a fresh set.
            GameObject.Destroy(gearItemCollection);
        }
    }

    public void SetStartingItems()
    {
        // Overwrites both balances with fixed amounts rather than adding to them, so calling this
        // again resets any currency earned since.
        UserPreferences.SoftCurrency = 4000;
        UserPreferences.HardCurrency = 100;
        // Writes the starting weapon's key to ObscuredPrefs and then equips it in the "weapon"
        // slot, the same slot GetSecondaryWeaponIndex reads.
        ObscuredPrefs.SetInt("glock", 1);
        PersistentDataAccessors.EquipItemToSlot("weapon", "glock");
        DailyChallengeController.EnableAutoEnergyRefill();
    }

    /// <summary>
    /// Get next not unlocked weapon
    /// </summary>
    public GearItem GetFirstNotUnlockedWeapon()
    {
        // Until the tutorial is passed, the first shop weapon is returned whatever the player
        // owns. Afterwards the first non-consumable, unbought weapon in shop order wins, and null
        // means every such weapon is owned.
        if (!TutorialManager.TutorialPassed())
        {
            return shopWeapons.items[0];
        }

        foreach (GearItem item in shopWeapons.items)
        {
            if (!item.consumable && !PersistentDataAccessors.ItemIsBought(item))
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Get weapon with a higher or approximately equal to totalPower
    /// </summary>
    public GearItem GetFirstNotUnlockedWeaponWithTotalPower(int totalPower)
    {
        // Walks shopWeapons in order over unbought non-consumables. The first whose base power
        // reaches totalPower is returned at once; otherwise the strongest one below it is kept.
        // Example: with totalPower 50 and unbought base powers 20, 40, 30, the 40 weapon is
        // returned; with 20, 60, 80, the 60 weapon is returned as soon as it is reached.
        // weaponBasePower is compared, not WeaponPower.
        if (!TutorialManager.TutorialPassed())
        {
            return shopWeapons.items[0];
        }

        int maxPower = 0;
        GearItem resultItem = null;

        foreach (GearItem item in shopWeapons.items)
        {
            if (!item.consumable && !PersistentDataAccessors.ItemIsBought(item))
            {
                WeaponItem weapon = item as WeaponItem;
                if (weapon.weaponBasePower >= totalPower)
                {
                    return item;
                }
                else if (weapon.weaponBasePower > maxPower)
                {
                    maxPower = weapon.weaponBasePower;
                    resultItem = weapon;
                }
            }
        }

        // Reached when nothing is left unbought or every unbought base power is 0, since maxPower
        // starts at 0 and only a strictly greater value is kept.
        if (resultItem == null)
        {
            return shopWeapons.items[0];
        }

        return resultItem;
    }

    /// <summary>
    /// Get best available weapon for spec ops
    /// </summary>
    public GearItem GetWeaponForSpecOpsWithTier(int tier)
    {
        // Before the tutorial is passed, the first shop weapon is returned, as in the other shop
        // searches.
        if (!TutorialManager.TutorialPassed())
        {
            return shopWeapons.items[0];
        }

        int maxPower = 0;
        GearItem resultItem = null;

        foreach (GearItem item in shopWeapons.items)
        {
            // First pass: among weapons of the requested tier that the player already has, with
            // consumables counted as owned here, keep the highest WeaponPower. A power of 0 never
            // beats the starting maxPower, and among equal powers the first one stays.
            if (item.consumable || PersistentDataAccessors.ItemIsBought(item))
            {
                WeaponItem weapon = item as WeaponItem;
                // The comparison and the stored maximum both use WeaponPower, so upgrades count.
                if (weapon.tier == tier && weapon.WeaponPower > maxPower)
                {
                    maxPower = weapon.WeaponPower;
                    resultItem = weapon;
                }
            }
        }

        if (resultItem != null)
        {
            return resultItem;
        }

        // Second pass, used only when nothing owned matches the tier: the first unbought
        // non-consumable of that tier in shop order is returned.
        foreach (GearItem item in shopWeapons.items)
        {
            if (!item.consumable && !PersistentDataAccessors.ItemIsBought(item))
            {
                WeaponItem weapon = item as WeaponItem;
                if (weapon.tier == tier)
                {
                    return weapon;
                }
            }
        }

        // No weapon of this tier was found in either pass, so the first shop entry is returned
        // even though its tier may differ.
        return shopWeapons.items[0];
    }

    public string GetTabNameForItem(GearItem item)
    {
        // Casts the category enum to its integer to index categoryMapNames; see that field for the
        // ordering this needs.
        return categoryMapNames[(int)item.category];
    }

    public string GetTabNameForFirstLockedItem()
    {
        // GetFirstNotUnlockedWeapon returns null once every weapon is owned; the first shop entry
        // is then the fallback.
        GearItem gearItem = Instance.GetFirstNotUnlockedWeapon() ?? shopWeapons.items[0];
        return categoryMapNames[(int)gearItem.category];
    }

    /// <summary>
    /// Get upgrade weapon list index
    /// </summary>
    /// <returns></returns>
    public int GetPrimaryWeaponIndex()
    {
        // The primary weapon lives in the "pistol" slot. The index is a position in the cloned set
        // from GetAllAvailableWeapons, so it is only meaningful against that same collection.
        GearItemCollection gearItemCollection = GetAllAvailableWeapons();
        string weaponName = PersistentDataAccessors.GetEquippedItemInSlot("pistol");

        int valueIndex = 0;
        // An empty slot gives index 0, the first weapon of the set.
        if (string.IsNullOrEmpty(weaponName))
        {
            valueIndex = 0;
        }
        else
        {
            // The loop stops with valueIndex at the first key match. With no match it runs to
            // items.Count, which the check below turns into an error log and index 0. Example: 3
            // weapons and an unknown key end the loop at 3, so 0 is returned.
            for (valueIndex = 0; valueIndex < gearItemCollection.items.Count; valueIndex++)
            {
                if (gearItemCollection.items[valueIndex].itemKey == weaponName)
                {
                    break;
                }
            }
        }

        if (valueIndex >= gearItemCollection.items.Count)
        {
            DDebug.LogError("Wrong weapon name", LogTags.EquipmentManager);
            return 0;
        }

        return valueIndex;
    }

    public WeaponItem GetPrimaryWeapon()
    {
        GearItemCollection gearItemCollection = GetAllAvailableWeapons();

        int selWeaponId = GetPrimaryWeaponIndex();
        // Every entry of the set was added as a WeaponItem, so this cast returns the clone itself;
        // GetPrimaryWeaponPower still maps a null result to 0.
        WeaponItem weaponItem = gearItemCollection.items[selWeaponId] as WeaponItem;

        return weaponItem;
    }

    public int GetPrimaryWeaponPower()
    {
        WeaponItem weaponItem = GetPrimaryWeapon();

        // Uses WeaponPower rather than weaponBasePower.
        if (weaponItem != null)
        {
            return weaponItem.WeaponPower;
        }

        return 0;
    }

    /// <summary>
    /// Get weapon list index
    /// </summary>
    /// <returns></returns>
    public int GetSecondaryWeaponIndex()
    {
        GearItemCollection gearItemCollection = GetAllAvailableWeapons();
        // Mirror of GetPrimaryWeaponIndex for the "weapon" slot, with the same fallbacks: an empty
        // slot and an unknown key both give index 0, the latter with an error log.
        string weaponName = PersistentDataAccessors.GetEquippedItemInSlot("weapon");

        int valueIndex = 0;
        if(string.IsNullOrEmpty(weaponName))
        {
            valueIndex = 0;
        }
        else
        {
            for(valueIndex = 0; valueIndex < gearItemCollection.items.Count; valueIndex++)
            {
                if(gearItemCollection.items[valueIndex].itemKey == weaponName)
                {
                    break;
                }
            }
        }

        if(valueIndex >= gearItemCollection.items.Count)
        {
            DDebug.LogError("Wrong weapon name", LogTags.EquipmentManager);
            return 0;
        }

        return valueIndex;
    }

    public WeaponItem GetSecondaryWeapon()
    {
        GearItemCollection gearItemCollection = GetAllAvailableWeapons();

        int selWeaponId = GetSecondaryWeaponIndex();
        WeaponItem weaponItem = gearItemCollection.items[selWeaponId] as WeaponItem;

        return weaponItem;
    }

    public int GetSecondaryWeaponPower()
    {
        WeaponItem weaponItem = GetSecondaryWeapon();

        if (weaponItem != null)
        {
            return weaponItem.WeaponPower;
        }

        return 0;        
    }

    // Get user top weapon regardless of equipped spot or not
    public static WeaponItem GetBestWeapon()
    {
        // Starts from the first bought weapon and replaces it only on strictly higher WeaponPower,
        // so ties keep the earlier one in weaponsToBuy order. Pistols are included. With no bought
        // weapons the [0] access throws, so callers need at least one owned weapon.
        List<GearItem> boughtWeaponsItems = GetBoughtWeapons();
        WeaponItem bestWeapon = boughtWeaponsItems[0] as WeaponItem;

        foreach (WeaponItem weaponItem in boughtWeaponsItems)
        {
            if (weaponItem.WeaponPower > bestWeapon.WeaponPower)
            {
                bestWeapon = weaponItem;
            }
        }

        return bestWeapon;
    }

    // Get user second top weapon regardless of equipped spot or not
    public static WeaponItem GetSecondBestWeapon()
    {
        List<GearItem> boughtWeaponsItems = GetBoughtWeapons();
        // Keeps the strongest bought weapon whose itemKey differs from the best one, the first on
        // ties. Example: powers A 30, B 50, C 40 with B best. A is taken because the slot is
        // empty, B is skipped by key, and C replaces A at 40, so C is returned. With only one
        // bought weapon the result is null.
        WeaponItem bestWeapon = GetBestWeapon();
        WeaponItem secondBestWeapon = null;

        foreach (WeaponItem weapon in boughtWeaponsItems)
        {
            if (secondBestWeapon == null
                || weapon.WeaponPower > secondBestWeapon.WeaponPower)
            {
                if (weapon.itemKey != bestWeapon.itemKey)
                {
                    secondBestWeapon = weapon;
                }
            }
        }

        return secondBestWeapon;
    }

    public static int GetBestWeaponPower()
    {
        int bestPower = 0;
        List<GearItem> boughtWeaponsItems = GetBoughtWeapons();

        foreach (var weapon in boughtWeaponsItems)
        {
            WeaponItem weaponItem = weapon as WeaponItem;

            // Excludes pistol-category weapons, unlike GetBestWeapon and the tier overload. It
            // starts at 0, so the result is 0 when nothing qualifies.
            if (weaponItem.WeaponPower > bestPower && weaponItem.category != GearItem.GearItemCategory.PISTOL)
            {
                bestPower = weaponItem.WeaponPower;
            }
        }

        return bestPower;
    }

    public int GetBestWeaponPower(int tier)
    {
        int bestPower = 0;
        List<GearItem> boughtWeaponsItems = GetBoughtWeapons();

        foreach (var weapon in boughtWeaponsItems)
        {
            WeaponItem weaponItem = weapon as WeaponItem;

            // Includes every category, pistols too; returns 0 when no bought weapon has this tier.
            if (weaponItem.tier == tier && weaponItem.WeaponPower > bestPower)
            {
                bestPower = weaponItem.WeaponPower;
            }
        }

        return bestPower;
    }

    public bool IsUpgradingSecondaryWeaponPossible()
    {
        // Looks only at the weapon equipped in the "weapon" slot, not the one in the pistol slot.
        WeaponItem weaponToUpgrade = GetSecondaryWeapon();
        return weaponToUpgrade.CouldBeUpgraded;
    }

    public int GetBestEquippedWeaponPower()
    {
        int secondaryPower = GetSecondaryWeaponPower();
        int primaryPower = GetPrimaryWeaponPower();

        // The higher WeaponPower of the two slot weapons. Unlike GetBestWeapon, this ignores owned
        // weapons that are not equipped.
        if (secondaryPower > primaryPower)
        {
            return secondaryPower;
        }

        return primaryPower;
    }    

    public int GetWeaponTier()
    {
        // Tier of the "weapon" slot weapon only, or 0 when there is none.
        WeaponItem weaponItem = GetSecondaryWeapon();
        if (weaponItem != null)
        {
            return weaponItem.tier;
        }

        return 0;
    }

    void OnLevelWasLoaded(int level)
    {
        // Dropping the reference makes the next GetAllAvailableWeapons call clone a fresh set for
        // the newly loaded scene.
        _cachedItemCollection = null;
    }

    /// <summary>
    /// Get collection of all weapons which could be obtained right now - in current moment.
    /// Use this method instead of assess to property <see cref="allAvailableInGameWeapons"/>
    /// because internally it will do a checks on which weapons are forbidden or not.
    /// 
    /// Result collection will be cached in _cachedItemCollection.
    /// </summary>
    /// <returns></returns>
    public GearItemCollection GetAllAvailableWeapons()
    {
        // The set is built once and reused until OnLevelWasLoaded clears it or it is destroyed, as
        // PrepareDefaults does at startup.
        if (_cachedItemCollection != null)
        {
            return _cachedItemCollection;
        }

        // A runtime ScriptableObject created in memory, not a saved asset.
        _cachedItemCollection = ScriptableObject.CreateInstance<GearItemCollection>();

        List<GearItem> items = _cachedItemCollection.items;

        foreach (GearItem item in allAvailableInGameWeapons.items)
        {
            // Each entry is cloned with Instantiate before the type check, so field changes on the
            // copies do not reach the assets in allAvailableInGameWeapons.
            WeaponItem resultWeaponItem = Instantiate(item) as WeaponItem;

            if (resultWeaponItem == null)
            {
                DDebug.LogError("One of items in allAvailableInGameWeapons is not a weapon item", LogTags.EquipmentManager);
                continue;
            }

            items.Add(resultWeaponItem);        
        }

        // The fallback runs only when the first pass added nothing. It walks the assets again,
        // skips keys already present, and for each entry priced 0 or less equips that key to
        // weaponSlotName and adds a clone.
        if (items.Count <= 0)
        {                     
            DDebug.Log("Any weapon was not equiped. First free from provided list will be selected.", LogTags.EquipmentManager);

            foreach(GearItem item in allAvailableInGameWeapons.items)
            {
                bool uniqueItem = true;

                foreach(WeaponItem addedItem in items)
                {
                    if (item.itemKey == addedItem.itemKey)
                    {
                        uniqueItem = false;
                        break;
                    }
                }

                if (uniqueItem)
                {                    
                    // Get first free items
                    if (item.price <= 0)
                    {
                        WeaponItem resultItem = item as WeaponItem;

                        if (resultItem == null)
                        {
                            DDebug.LogError("One of items in allAvailableInGameWeapons is not a weapon item", LogTags.EquipmentManager);
                            continue;
                        }

                        PersistentDataAccessors.EquipItemToSlot(weaponSlotName, item.itemKey);

                        WeaponItem defaultSet = (WeaponItem)Instantiate(item);
                        items.Add(defaultSet);
                    }
                }
            }
        }

        // Still empty after the fallback: the error is logged, and the empty collection is still
        // cached and returned.
        if (items.Count <= 0)
        {     
            DDebug.LogError("Can't find any default weapon!", LogTags.EquipmentManager);
        }

        return _cachedItemCollection;

    }

    /// <summary>
    /// Get weapons which are bought by current user now
    /// </summary>    
    public static List<GearItem> GetBoughtWeapons()
    {
        // Filters PersistentAssets.instance.weaponsToBuy, not the cloned set or shopWeapons. It
        // keeps that collection's order and only the WeaponItem entries the player has bought, and
        // the returned list holds those asset objects.
        GearItemCollection gearItemCollection = PersistentAssets.instance.weaponsToBuy;
        List<GearItem> boughtWeaponsItems = new List<GearItem>();

        foreach (var tmpGearItem in gearItemCollection.Items)
        {
            var tmpWeaponItem = tmpGearItem as WeaponItem;
            if (tmpWeaponItem != null && PersistentDataAccessors.ItemIsBought(tmpWeaponItem))
            {
                boughtWeaponsItems.Add(tmpWeaponItem);
            }
        }

        return boughtWeaponsItems;
    }

    public static List<GearItem> GetWeaponsNotBoughtYet()
    {
        List<GearItem> availableBoughtWeapons = PersistentAssets.instance.weaponsToBuy.Items;
        List<GearItem> ourWeaponsItems = EquipmentManager.GetBoughtWeapons();
        List<GearItem> suggestedItems = new List<GearItem>();

        foreach (var availableWeapon in availableBoughtWeapons)
        {
            // Both lists are drawn from weaponsToBuy, so Contains matches the same objects. The
            // result is every weapon in that collection the player has not bought, in its order.
            if (availableWeapon is WeaponItem && !ourWeaponsItems.Contains(availableWeapon))
            {
                suggestedItems.Add(availableWeapon);
            }
        }

        return suggestedItems;
    }

    public static List<GearItem> GetWeaponsBetterThanUserOwns(bool forGold = true, bool forEagles = true)
    {
        // With both filters off no currency qualifies, so an empty list is returned before any
        // lookup.
        if (!forGold && !forEagles)
        {
            return new List<GearItem>();
        }
        List<GearItem> suggestedItems = EquipmentManager.GetWeaponsNotBoughtYet();

        // The bar is the best bought non-pistol WeaponPower, compared against each candidate's
        // weaponBasePower. Example: with an owned best of 40 and candidates at base 35 and 55,
        // only 55 passes.
        int bestWeaponPower = EquipmentManager.GetBestWeaponPower();
        bool forBoth = forGold && forEagles;
        List<GearItem> filteredItems = new List<GearItem>();
        foreach (var suggestedItem in suggestedItems)
        {
            if ((suggestedItem as WeaponItem).weaponBasePower > bestWeaponPower)
            {
                // forGold keeps soft-currency items and forEagles keeps the others; with both on,
                // every currency passes.
                if (forBoth 
                    || (suggestedItem.currencyTypeIsSoft && forGold) 
                    || (!suggestedItem.currencyTypeIsSoft && forEagles))                    
                {
                    filteredItems.Add(suggestedItem);
                }
            }
        }
        // Lists of one or two keep weaponsToBuy order; longer ones are sorted by ascending price.
        if (filteredItems.Count > 2)
        {
            filteredItems.Sort((a, b) => a.price < b.price ? -1 : 1);
        }
        return filteredItems;
    }

    /// <summary>
    /// Get hands item equipped by the user.
    /// If nothing valid is equipped, the first free hands item gets equipped.
    /// </summary>
    /// <returns></returns>
    public HandItem GetEquipedHands()
    {
        HandItem resultHandItem = null;

        // First pass: the stored key is looked up in allAvailableInGameHands. An entry with that
        // key that is not a HandItem is logged, and the search continues.
        string itemName = PersistentDataAccessors.GetEquippedItemInSlot(handsSlotName);

        if (!string.IsNullOrEmpty(itemName))
        {
            foreach (GearItem item in allAvailableInGameHands.items)
            {
                if (item.itemKey == itemName)
                {
                    if (item is HandItem)
                    {
                        resultHandItem = item as HandItem;
                        break;
                    }
                    else
                    {
                        DDebug.LogError("Invalid item in allAvailableInGameHands - all items must be a ArmorItem objects.", LogTags.EquipmentManager);
                    }
                }
            }
        }

        // Second pass, when the slot is empty or its key is unknown: the first HandItem priced 0
        // or less is returned and written to handsSlotName, so the next call finds it in the first
        // pass.
        if (resultHandItem == null)
        {
            foreach (GearItem item in allAvailableInGameHands.items)
            {
                if (item.price <= 0)
                {
                    if (item is HandItem)
                    {
                        resultHandItem = item as HandItem;
                        PersistentDataAccessors.EquipItemToSlot(handsSlotName, resultHandItem.itemKey);
                        break;
                    }
                    else
                    {
                        DDebug.LogError("Invalid item in allAvailableInGameHands - all items must be a ArmorItem objects.", LogTags.EquipmentManager);
                    }
                }
            }
        }

        // Null reaches the caller when neither pass finds a HandItem.
        if (resultHandItem == null)
        {
            DDebug.LogError("Can;t find any default hands!", LogTags.EquipmentManager);
        }

        return resultHandItem;
    }
    /// <summary>
    /// Get armor item equipped by the user.
    /// If nothing valid is equipped, the first free armor item gets equipped.
    /// </summary>
    /// <returns></returns>
    public ArmorItem GetEquipedArmor()
    {
        ArmorItem resultArmorItem = null;

        // Same two passes as GetEquipedHands, over allAvailableInGameArmors and armorSlotName; the
        // items returned are the collection's assets, not clones.
        string itemName = PersistentDataAccessors.GetEquippedItemInSlot(armorSlotName);

        if (!string.IsNullOrEmpty(itemName))
        {
            foreach (GearItem item in allAvailableInGameArmors.items)
            {
                if (item.itemKey == itemName)
                {
                    if(item is ArmorItem)
                    {
                        resultArmorItem = item as ArmorItem;
                        break;
                    }
                    else
                    {
                        DDebug.LogError("Invalid item in allAvailableInGameArmors - all items must be a ArmorItem objects.", LogTags.EquipmentManager);
                    }
                }
            }
        }

        if (resultArmorItem == null)
        {
            foreach (GearItem item in allAvailableInGameArmors.items)
            {
                if (item.price <= 0)
                {
                    if (item is ArmorItem)
                    {
                        resultArmorItem = item as ArmorItem;
                        // Saving the fallback makes it the equipped armor from then on, as with
                        // hands.
                        PersistentDataAccessors.EquipItemToSlot(armorSlotName, item.itemKey);
                        break;
                    }
                    else
                    {
                        DDebug.LogError("Invalid item in allAvailableInGameArmors - all items must be a ArmorItem objects.", LogTags.EquipmentManager);
                    }
                }
            }
        }

        if (resultArmorItem == null)
        {
            DDebug.LogError("Can't find any default amor!", LogTags.EquipmentManager);
        }

        return resultArmorItem;
    }

    /// <summary>
    /// Reads the count straight from PersistentDataAccessors; UseInventoryItem checks this same
    /// number before applying a powerup.
    /// </summary>
    public int GetInventoryItemCount(GearItem item)
    {
        //get Personal Inventory Item count
        return PersistentDataAccessors.AmountOfItem(item);
    }

    public void UseInventoryItem(GearItem item)
    {
        if (item == null)
        {
            DDebug.LogError("Null reference", LogTags.EquipmentManager);
            return;
        }

        // Dispatches on the runtime type. Each branch checks the stored count first and consumes
        // one only when the player component accepts the effect, so a refused powerup keeps its
        // count.
        ScoreManager scoreManager = ScoreManager.Instance;

        //use Item
        MedikitItem medikitItem = item as MedikitItem;
        if (medikitItem != null)
        {
            DDebug.Log("Use Medikit", LogTags.EquipmentManager);

            int Amount = PersistentDataAccessors.AmountOfItem(medikitItem);

            if (Amount > 0)
            {
                float plusValue = medikitItem.plusHealth;

                // Each branch finds the player by the "Player" tag, so these calls need a tagged
                // player in the loaded scene.
                GameObject player = GameObject.FindGameObjectWithTag("Player");

                //check max health : only for small medikit
                PlayerHealth playerHealth = player.GetComponent<PlayerHealth>();
                // Restores health only while Health is below 1.0; the free path in UseFreeItem
                // uses 100.0 as its limit. The item is consumed and activateBonus dispatched
                // before health is restored.
                if (playerHealth.Health < 1.0f)
                {
                    DDebug.Log("Small Medikit - CONSUMED", LogTags.EquipmentManager);

                    PersistentDataAccessors.ConsumeItem(medikitItem);

                    Evt<GearItem>.Dispatch("activateBonus", medikitItem);

                    playerHealth.RestoreHealth(plusValue);

                    if (scoreManager != null)
                    {
                        scoreManager.UsedPowerupMedikit();
                    }
                }
            }

            return;
        }

        //use Item
        GrenadeItem grenadeItem = item as GrenadeItem;
        if (grenadeItem != null)
        {
            DDebug.Log("Use Grenade", LogTags.EquipmentManager);

            int Amount = PersistentDataAccessors.AmountOfItem(grenadeItem);

            if (Amount > 0)
            {
                GameObject player = GameObject.FindGameObjectWithTag("Player");
                PlayerWeapon playerWeapon = player.GetComponent<PlayerWeapon>();
                // Consumed only if ThrowGrenade reports success. This branch has no return, so the
                // type checks below still run for a grenade.
                if (playerWeapon.ThrowGrenade())
                {
                    PersistentDataAccessors.ConsumeItem(grenadeItem);
                }
            }
        }

        //use Item
        AwesomeAmmoItem awesomeAmmoItem = item as AwesomeAmmoItem;
        if (awesomeAmmoItem != null)
        {
            DDebug.Log("Use Awesome Ammo", LogTags.EquipmentManager);

            int Amount = PersistentDataAccessors.AmountOfItem(awesomeAmmoItem);

            if (Amount > 0)
            {
                GameObject player = GameObject.FindGameObjectWithTag("Player");
                PlayerWeapon playerWeapon = player.GetComponent<PlayerWeapon>();

                if (playerWeapon.ApplyAwesomeAmmo(awesomeAmmoItem))
                {
                    PersistentDataAccessors.ConsumeItem(awesomeAmmoItem);

                    DDebug.Log("Awesome Ammo - CONSUMED", LogTags.EquipmentManager);

                    if (scoreManager != null)
                    {
                        scoreManager.UsedPowerupAswsomeAmmo();
                    }
                }
            }

            return;
        }

        //use Item
        MegaClipItem megaClipItem = item as MegaClipItem;
        if (megaClipItem != null)
        {
            DDebug.Log("Use Mega Clip", LogTags.EquipmentManager);

            int Amount = PersistentDataAccessors.AmountOfItem(megaClipItem);

            if (Amount > 0)
            {
                GameObject player = GameObject.FindGameObjectWithTag("Player");
                PlayerWeapon playerWeapon = player.GetComponent<PlayerWeapon>();
                if (playerWeapon.ApplyMegaClip(megaClipItem))
                {
                    PersistentDataAccessors.ConsumeItem(megaClipItem);

                    DDebug.Log("Mega Clip - CONSUMED", LogTags.EquipmentManager);

                    if (scoreManager != null)
                    {
                        scoreManager.UsedPowerupMegaClip();
                    }
                }
            }

            return;
        }

        //use Item
        DieHardItem dieHardItem = item as DieHardItem;
        if (dieHardItem != null)
        {
            DDebug.Log("Use Die Hard Powerup", LogTags.EquipmentManager);

            int Amount = PersistentDataAccessors.AmountOfItem(dieHardItem);

            if (Amount > 0)
            {
                GameObject player = GameObject.FindGameObjectWithTag("Player");
                PlayerHealth playerHealth = player.GetComponent<PlayerHealth>();
                if (playerHealth.ApplyDieHard(dieHardItem))
                {
                    PersistentDataAccessors.ConsumeItem(dieHardItem);

                    DDebug.Log("Die Hard - CONSUMED", LogTags.EquipmentManager);

                    if (scoreManager != null)
                    {
                        scoreManager.UsedPowerupDieHard();
                    }
                }
            }

            return;
        }

        //use Item
        BulletTimeItem bulletTimeItem = item as BulletTimeItem;
        if (bulletTimeItem != null)
        {
            DDebug.Log("Use Bullet Time Powerup", LogTags.EquipmentManager);

            int Amount = PersistentDataAccessors.AmountOfItem(bulletTimeItem);

            if (Amount > 0)
            {
                GameObject player = GameObject.FindGameObjectWithTag("Player");
                PlayerWeapon playerWeapon = player.GetComponent<PlayerWeapon>();
                // Bullet time from inventory goes through PlayerWeapon.UseSyringe, whereas the
                // free path calls PlayerManager.ApplyBulletTime.
                if (playerWeapon.UseSyringe(bulletTimeItem))
                {
                    PersistentDataAccessors.ConsumeItem(bulletTimeItem);

                    DDebug.Log("Bullet Time - CONSUMED", LogTags.EquipmentManager);

                    if (scoreManager != null)
                    {
                        scoreManager.UsedPowerupSlowMotion();
                    }
                }
            }

            return;
        }
    }

    public void UseFreeItem(GearItem item)
    {
        if (item == null)
        {
            DDebug.LogError("Null reference", LogTags.EquipmentManager);
            return;
        }

        // Same type dispatch as UseInventoryItem, but it reads and consumes no inventory.
        // Successful effects dispatch their own activate_ events instead of activateBonus, and
        // types not handled here, such as grenades, do nothing.
        ScoreManager scoreManager = ScoreManager.Instance;

        //use Item
        MedikitItem medikitItem = item as MedikitItem;
        if (medikitItem != null)
        {
            float plusValue = medikitItem.plusHealth;

            GameObject player = GameObject.FindGameObjectWithTag("Player");

            //check max health : only for small medikit
            PlayerHealth playerHealth = player.GetComponent<PlayerHealth>();
            // The limit here is 100.0, and no event is dispatched for a free medikit.
            if (playerHealth.Health < 100.0f)
            {
                DDebug.Log("Small Medikit - CONSUMED FREE", LogTags.EquipmentManager);

                playerHealth.RestoreHealth(plusValue);

                if (scoreManager != null)
                {
                    scoreManager.UsedPowerupMedikit();
                }
            }

            return;
        }

        //use Item        
        AwesomeAmmoItem awesomeAmmoItem = item as AwesomeAmmoItem;
        if (awesomeAmmoItem != null)
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            PlayerWeapon playerWeapon = player.GetComponent<PlayerWeapon>();

            if (playerWeapon.ApplyAwesomeAmmo(awesomeAmmoItem))
            {
                DDebug.Log("Awesome Ammo - CONSUMED FREE", LogTags.EquipmentManager);

                if (scoreManager != null)
                {
                    scoreManager.UsedPowerupAswsomeAmmo();
                }

                Evt.Dispatch("activate_doubleDamage");
            }

            return;
        }

        //use Item
        MegaClipItem megaClipItem = item as MegaClipItem;
        if (megaClipItem != null)
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            PlayerWeapon playerWeapon = player.GetComponent<PlayerWeapon>();

            if (playerWeapon.ApplyMegaClip(megaClipItem))
            {
                DDebug.Log("Mega Clip - CONSUMED FREE", LogTags.EquipmentManager);

                if (scoreManager != null)
                {
                    scoreManager.UsedPowerupMegaClip();
                }

                Evt.Dispatch("activate_unlimitedAmmo");
            }

            return;
        }

        //use Item
        DieHardItem dieHardItem = item as DieHardItem;
        if (dieHardItem != null)
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            PlayerHealth playerHealth = player.GetComponent<PlayerHealth>();

            if (playerHealth.ApplyDieHard(dieHardItem))
            {
                DDebug.Log("Die Hard - CONSUMED FREE", LogTags.EquipmentManager);

                if (scoreManager != null)
                {
                    scoreManager.UsedPowerupDieHard();
                }

                Evt.Dispatch("activate_immortality");
            }

            return;
        }

        //use Item
        BulletTimeItem bulletTimeItem = item as BulletTimeItem;
        if (bulletTimeItem != null)
        {   
            PlayerManager playerManager = PlayerManager.instance;
            // Bullet time goes through PlayerManager.instance rather than through a component on
            // the player object.
            if (playerManager.ApplyBulletTime(bulletTimeItem))
            {
                DDebug.Log("Bullet Time - CONSUMED FREE", LogTags.EquipmentManager);

                if (scoreManager != null)
                {
                    scoreManager.UsedPowerupSlowMotion();
                }

                Evt.Dispatch("activate_bulletTime");
            }

            return;
        }

        //use Item
        CoinVacuumItem coinVacuumItem = item as CoinVacuumItem;
        if (coinVacuumItem != null)
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            CoinVacuumSettings settings = player.GetComponent<CoinVacuumSettings>();
            // Coin vacuum has no success check: it is enabled and its event dispatched on every
            // call.
            settings.EnableVacuum(coinVacuumItem);

            Evt.Dispatch("activate_coinMagnet");

            return;
        }

        //use Item
        MysteryBoxItem mbItem = item as MysteryBoxItem;
        if (mbItem != null)
        {
            // A free mystery box is not opened here; one is added to the inventory instead.
            PersistentDataAccessors.AddItemFree(mbItem, 1);
            return;
        }
    }

    public T GetPowerupItem<T>() where T: GearItem 
    {
        // Returns the first entry that is T or derives from it, in collection order. When none
        // matches it logs an error and returns null, and UseFreeItem and UseInventoryItem then log
        // a null reference and do nothing.
        GearItemCollection gearItemCollection = allAvailableInGamePowerups;

        foreach (GearItem item in gearItemCollection.items)
        {
            if (item is T)
            {
                return item as T;
            }
        }

        DDebug.LogError("Ordered powerup doesn't exist", LogTags.EquipmentManager);
        return null;
    }

    private GearItem GetPowerupItem(string className)
    {
        GearItemCollection gearItemCollection = allAvailableInGamePowerups;

        foreach (GearItem item in gearItemCollection.items)
        {
            // Matches the exact runtime class name, so unlike the generic overload, a subclass
            // does not match its base class's name.
            if (item.GetType().Name == className)
            {
                return item;
            }
        }

        DDebug.LogError("Ordered powerup doesn't exist", LogTags.EquipmentManager);
        return null;
    }

    public void ActivatePowerup<T>() where T : GearItem
    {
        T gearItemType = GetPowerupItem<T>();

        UseFreeItem(gearItemType as GearItem);   
    }

    public void ActivatePowerup(string className)
    {
        GearItem gearItemType = GetPowerupItem(className);

        UseFreeItem(gearItemType as GearItem);
    }

    public void ActivateConsumablePowerup<T>() where T : GearItem
    {
        // Goes through UseInventoryItem, so it needs a stored count above zero and consumes one on
        // success.
        T gearItemType = GetPowerupItem<T>();
        UseInventoryItem(gearItemType as GearItem);
    }

    public void ActivateConsumablePowerup(string className)
    {
        GearItem gearItemType = GetPowerupItem(className);
        UseInventoryItem(gearItemType as GearItem);
    }

    public void ActivateRevivePowerups()
    {
        // Revive powerups are applied for free and, unlike the tutorial sets, dispatch no
        // activateBonus event.
        foreach (GearItem gearItemType in afterRevivePowerups.items)
        {   
            UseFreeItem(gearItemType as GearItem);
        }
    }

    public void ActivateBeforeTutorialPowerups()
    {
        foreach (GearItem gearItemType in beforeTutorialPowerups.items)
        {
            // activateBonus is dispatched for each item whether or not UseFreeItem applied it.
            UseFreeItem(gearItemType as GearItem);
            Evt<GearItem>.Dispatch("activateBonus", gearItemType);
        }
    }

    public void ActivateAfterTutorialPowerups()
    {
        foreach (GearItem gearItemType in afterTutorialPowerups.items)
        {
            UseFreeItem(gearItemType as GearItem);
            Evt<GearItem>.Dispatch("activateBonus", gearItemType);
        }
    }
}
