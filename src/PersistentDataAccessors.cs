/*
 * Stores the player's gear counts, equipped slots, weapon locks, skins, upgrade levels, rank and
 * score multiplier as ObscuredPrefs keys, and most writes call Save right away. A gear item's
 * count is stored under its itemKey, and a count above zero means it is bought. Upgrade levels and
 * delivery timers share the key itemKey + "_" + statName; the timers are handled by
 * DailyChallengeController. Purchases go through UserPreferences for the cost, then bump the
 * stored count and dispatch an Evt so listeners can react. AbsorbBoughtProduct applies a finished
 * in-app purchase: it adds currency, grants the product's gears and equips weapons.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class PersistentDataAccessors
{
	/// <summary>
	/// Reading has side effects. The first time a price-0 item is checked, a count of 1 is written.
	/// A consumable with freeConsumable &gt; 0 gets that many once, and the grant is marked by the
	/// key itemKey + "_free". For example, with a stored count of 0, freeConsumable 3 and no
	/// marker, it writes the marker and a count of 3 and returns true. Once those are used up, the
	/// marker blocks any refill.
	/// </summary>
	public static bool ItemIsBought(GearItem item)
	{
		bool bought = ObscuredPrefs.GetInt(item.itemKey, 0) > 0;
        if (!bought)
        {
            if (item.price == 0)
            {
                bought = true;
                ObscuredPrefs.SetInt(item.itemKey, 1);
                ObscuredPrefs.Save();
            }
            bool tmp = ObscuredPrefs.GetInt(item.itemKey + "_free", 0) > 0 ? true : false;
            // This runs after the price check, so a free consumable that is granted here has its
            // count of 1 replaced by freeConsumable.
            if (item.consumable && item.freeConsumable > 0 && !tmp)
            {
                 ObscuredPrefs.SetInt(item.itemKey + "_free", 1);
                 bought = true;
                 ObscuredPrefs.SetInt(item.itemKey, item.freeConsumable);
                 ObscuredPrefs.Save();
            }
        }
		return bought;
	}

    /// <summary>
    /// Plain read of the count by key, with none of the free-item grants that AmountOfItem applies;
    /// a null or empty key logs and returns 0.
    /// </summary>
    public static int AmounfOfItem(string itemKey){
        if (string.IsNullOrEmpty(itemKey)){
            DDebug.LogError("item is null", LogTags.ITEMS);
            return 0;
        }
    
        int amount = ObscuredPrefs.GetInt(itemKey, 0);
        return amount;
    }

	/// <summary>
	/// Applies the same first-read grants as ItemIsBought but returns the resulting count instead
	/// of a bool. For example, an unbought consumable with freeConsumable 2 returns 2 the first
	/// time.
	/// </summary>
	public static int AmountOfItem(GearItem item)
	{	
        if (item == null){
            DDebug.LogError("item is null", LogTags.ITEMS);
            return 0;
        }
    
        int amount = ObscuredPrefs.GetInt(item.itemKey, 0);
        if (amount == 0){
            if (item.price == 0){
                amount = 1;
                ObscuredPrefs.SetInt(item.itemKey, 1);
                ObscuredPrefs.Save();  
            }
            bool tmp = ObscuredPrefs.GetInt(item.itemKey + "_free", 0) > 0 ? true : false;
            if (item.consumable && item.freeConsumable > 0 && !tmp){
                ObscuredPrefs.SetInt(item.itemKey + "_free", 1);
                amount = item.freeConsumable;
                ObscuredPrefs.SetInt(item.itemKey, item.freeConsumable);
                ObscuredPrefs.Save(); 
            }
        }
		return amount;
	}

	/// <summary>
	/// Applies a completed in-app purchase: it adds the soft and hard currency, clears any active
	/// promotion tied to the product ID, grants each gear, and hides non-consumable products from
	/// the store.
	/// </summary>
	public static void AbsorbBoughtProduct(PMProductInfo product)
	{
		if (product.softValue > 0) UserPreferences.SoftCurrency += product.softValue;
		if (product.hardValue > 0) UserPreferences.HardCurrency += product.hardValue;
        
        var promo = PeriodicalPromotions.GetIAPPromoByID(product.productID);
        if (promo != null)
        {
            // Non-consumables are hidden on both the promo's base product and the purchased
            // product, so neither offer shows again.
            PeriodicalPromotions.ClearIAPPromo(product);
            if (!product.consumable)
            {
                promo.baseProductInfo.visibleInStore = false;
                product.visibleInStore = false;
                Debug.Log("dong ci da ci 6");
            }
        }
	
		if (product.gears != null)
		{
            for (int i = 0; i < product.gears.Length; i++)
			{
				var gearItem = product.gears[i].gearItem;
				// AddItemFree also adds to currency when the gear is a CoinItem or EagleItem.
				AddItemFree(gearItem);
		
				if (gearItem is WeaponItem)
				{
					// Both current weapons are read before the new one is equipped, so the
					// stronger of them can be moved into the "pistol" slot.
					var secWeapon = EquipmentManager.Instance.GetSecondaryWeapon();
					var prWeapon = EquipmentManager.Instance.GetPrimaryWeapon();
					// A tie keeps the primary. For example, secondary 40 against primary 55 picks
					// the primary.
					var strongestWeapon = (secWeapon.WeaponPower > prWeapon.WeaponPower) ? secWeapon : prWeapon;
					EquipItemToSlot("weapon", gearItem.itemKey);
					EquipItemToSlot("pistol", strongestWeapon.itemKey);
					if(product.gears[i].skin != null)
						SetEquippedSkin(gearItem.itemKey, product.gears[i].skin.uniqueKey);
				}
			}
		}
        
        if (!product.consumable){
            product.visibleInStore = false;
            Debug.Log("product Info!!!!!:"+product.productID);
            Debug.Log("dong ci da ci 5");
        }
		ObscuredPrefs.Save();
	}


	/// <summary>
	/// UserPreferences.PurchaseItem decides whether the purchase goes through. Only on success is
	/// the stored count raised by one and "UserBuyItem" dispatched.
	/// </summary>
	public static bool BuyItem(GearItem item)
	{
		if (UserPreferences.PurchaseItem(item))
		{
			//purchase successful
			int amount = ObscuredPrefs.GetInt(item.itemKey, 0);
			ObscuredPrefs.SetInt(item.itemKey, amount+1);
			ObscuredPrefs.Save();
			Evt<GearItem>.Dispatch("UserBuyItem", item);
			return true;
		}
		return false;
	}

    /// <summary>
    /// Charges hard currency directly rather than going through UserPreferences.
    /// "itemHasBeenPurchased" is dispatched before the count is raised, and "UserBuyItem" after.
    /// </summary>
    public static bool BuyPowerup(PowerupItem powerup){
        if (UserPreferences.HardCurrency >= powerup.price){
            UserPreferences.HardCurrency -= powerup.price;
            Evt<GearItem>.Dispatch("itemHasBeenPurchased", powerup);

			int amount = ObscuredPrefs.GetInt(powerup.itemKey, 0);
			ObscuredPrefs.SetInt(powerup.itemKey, amount+1);
			ObscuredPrefs.Save();
			Evt<GearItem>.Dispatch("UserBuyItem", powerup);
            return true;
        }
        return false;
    }


	/// <summary>
	/// Adds amount to the stored count with no cost; for CoinItem or EagleItem the same amount also
	/// goes to soft or hard currency.
	/// </summary>
	public static void AddItemFree(GearItem item, int amount = 1)
	{
	
        int itemsAmount = ObscuredPrefs.GetInt(item.itemKey, 0);
		ObscuredPrefs.SetInt(item.itemKey, itemsAmount+amount);
		ObscuredPrefs.Save();
	
        if (item is CoinItem) UserPreferences.SoftCurrency+=amount;
        else if (item is EagleItem) UserPreferences.HardCurrency+=amount;
	}

	/// <summary>
	/// The lock flag defaults to true, and any bought item counts as unlocked. Because ItemIsBought
	/// is called here, this check can also trigger its free-item grants.
	/// </summary>
	public static bool IsWeaponLocked(WeaponItem weapon)
	{
		return ObscuredPrefs.GetBool("IsWeaponLocked_"+weapon.itemKey, true)&&!ItemIsBought(weapon);
	}

	/// <summary>
	/// These setter overloads write only the flag, without Save, so the change is persisted by the
	/// next Save call elsewhere.
	/// </summary>
	public static void IsWeaponLocked (WeaponItem weapon, bool isLocked)
	{
        ObscuredPrefs.SetBool("IsWeaponLocked_"+weapon.itemKey, isLocked);

	}

	public static void IsWeaponLocked (string weaponItemKey, bool isLocked)
	{
		ObscuredPrefs.SetBool("IsWeaponLocked_"+weaponItemKey, isLocked);
	}

    /// <summary>
    /// Acts only on PISTOL-category gear that is a WeaponItem and not yet bought: it grants one
    /// copy and equips it in the "pistol" slot.
    /// </summary>
    public static void UnlockAndWearGear(GearItem pGearItem)
    {
        if(pGearItem.category == GearItem.GearItemCategory.PISTOL)
        {
            WeaponItem lPistol = pGearItem as WeaponItem;

            if (lPistol && !ItemIsBought(lPistol))
            {
                AddItemFree(lPistol);
                EquipItemToSlot("pistol", lPistol.itemKey);
            }
        }
    }

	/// <summary>
	/// Overwrites the count outright; it does not add to it.
	/// </summary>
	public static void SetItemAmount(string itemKey, int amount)
    {
        ObscuredPrefs.SetInt(itemKey, amount);
        ObscuredPrefs.Save();
    }
	/// <summary>
	/// Lowers the count by one and returns true only if the count was above zero. At zero nothing
	/// changes and it returns false.
	/// </summary>
	public static bool ConsumeItem(GearItem item){
		int itemAmount = ObscuredPrefs.GetInt(item.itemKey, 0);
		if (itemAmount > 0){
            ObscuredPrefs.SetInt(item.itemKey, itemAmount-1);
			ObscuredPrefs.Save();
			
            Evt<GearItem>.Dispatch("consumeItem", item);
			
			// Grenades, medikits and bullet time also send a level analytics event carrying the
			// current mission index from ChallengeBalance.
			if (item is GrenadeItem){
				GameEventCollection.EventSend_level(GameEvent.USE_GRENADE, UnityHelpers.MonoSingleton<ChallengeBalance>.instance.currentMission.missionIndex.ToString());
			}
			else if (item is MedikitItem){
				GameEventCollection.EventSend_level(GameEvent.USE_KIT, UnityHelpers.MonoSingleton<ChallengeBalance>.instance.currentMission.missionIndex.ToString());
			}
			else if (item is BulletTimeItem){
				GameEventCollection.EventSend_level(GameEvent.USE_OVERCLOCK, UnityHelpers.MonoSingleton<ChallengeBalance>.instance.currentMission.missionIndex.ToString());
			}
			return true;
		}
		else return false;
	}

	/// <summary>
	/// Deleting the key makes later reads fall back to 0, which is the unbought state, and the
	/// free-item grants can then apply again.
	/// </summary>
	public static void SetItemAsNotBought (GearItem item)
	{
        ObscuredPrefs.DeleteKey(item.itemKey);
		ObscuredPrefs.Save();
	}

	public static string GetEquippedItemInSlot(string slot)
	{
		return ObscuredPrefs.GetString(slot);
	}

	/// <summary>
	/// Throws if key is null; an empty slot is compared against whatever GetString returns for a
	/// missing key.
	/// </summary>
	public static bool ItemIsEquippedInSlot(string slot, string key)
	
	{
		return key.Equals(ObscuredPrefs.GetString(slot));
	}
	
	public static void EquipItemToSlot (string slot, string key)
	{
		ObscuredPrefs.SetString(slot, key);
		ObscuredPrefs.Save();
	}

	public static void RemoveItemFromSlot (string slot , string key)
	{
		ObscuredPrefs.DeleteKey(slot);
		ObscuredPrefs.Save();
	}


	/// <summary>
	/// Returns the stored upgrade level for the stat, not a bool. It is 0 when the stat has never
	/// been upgraded.
	/// </summary>
	public static int IsItemUpgraded(GearItem item, string statName)
	{
		string key = item.itemKey+"_"+statName;
		return ObscuredPrefs.GetInt(key, 0);
	}

	/// <summary>
	/// The delivery methods below build the same itemKey + "_" + statName key and pass it to
	/// DailyChallengeController, which holds the timing state.
	/// </summary>
	public static void AcceptUpgradeDelivery(GearItem item, string statName)
	{
		string key = item.itemKey+"_"+statName;
		DailyChallengeController.RemoveOngoingUpgrade(key);
	}

	public static bool IsWaitingForUpgradeDelivery(GearItem item, string statName)
	{
		string key = item.itemKey+"_"+statName;
		return DailyChallengeController.IsUpgrading(key);
	}

    public static long TimeUntilUpgradeDelivery(GearItem item, string statName)
    {
        string key = item.itemKey+"_"+statName;
        return DailyChallengeController.GetTimeUntilUpgradeDelivery(key);
    }

	public static void StartUpgradeDelivery(GearItem item, string statName, GearItemUpgrade upgrade, int upgradeLevel)
	{
		string key = item.itemKey+"_"+statName;
        // The delivery time depends on the item and the target upgrade level, as computed by
        // DailyChallengeController.
        int timeForDelivery = DailyChallengeController.GetUpgradeDeliveryTimeFor(item, upgradeLevel);
        DailyChallengeController.StartUpgradeDelivery(key, timeForDelivery);
	}

	public static void ResetUpgradeDelivery(GearItem item, string statName, long deltaTime)
	{
		string key = item.itemKey+"_"+statName;
		DailyChallengeController.ResetUpgradeDelivery(key, deltaTime);
	}

	public static void BuyInstantUpgradeDelivery(GearItem item, string statName)
	{
		string key = item.itemKey+"_"+statName;
		DailyChallengeController.BuyInstantUpgradeDelivery(key);
	}

	/// <summary>
	/// The cost is charged through UserPreferences.PurchaseUpgrade. On success the level is raised
	/// and the new level is dispatched; for example, a stored 2 becomes 3 and "UserUpgradeItem"
	/// carries 3.
	/// </summary>
	public static bool UpgradeItem(GearItem item, string statName, GearItemUpgrade upgrade)
	{
		if (UserPreferences.PurchaseUpgrade(upgrade))
		{
			string key = item.itemKey+"_"+statName;
			int upgradeLevel = ObscuredPrefs.GetInt(key, 0);
			upgradeLevel++;
			ObscuredPrefs.SetInt(key, upgradeLevel);
			ObscuredPrefs.Save();
			Evt<GearItem, string, GearItemUpgrade, int>.Dispatch("UserUpgradeItem", item, statName, upgrade, upgradeLevel);
			return true;
		}
		return false;
	}
	public static int UserMilitaryRank
	{	
		get {return ObscuredPrefs.GetInt("militaryRank", 0);}
		set {
			ObscuredPrefs.SetInt("militaryRank", value);
			ObscuredPrefs.Save();
		}
	}
	
	public static void SetScoreMultiplier(float value){
		ObscuredPrefs.SetFloat("scoreMult", value);
        ObscuredPrefs.Save();
	}
	/// <summary>
	/// Defaults to 1 when no multiplier has been stored.
	/// </summary>
	public static float ScoreMultiplier(){
		return ObscuredPrefs.GetFloat("scoreMult", 1);
	}

	public static string GetEquippedSkin(string weaponKey)
	{
		return ObscuredPrefs.GetString("skin_"+weaponKey, string.Empty);
	}

	public static void SetEquippedSkin(string weaponKey, string skinKey)
	{
		ObscuredPrefs.SetString("skin_"+weaponKey, skinKey);
		ObscuredPrefs.Save();
	}

	/// <summary>
	/// Skins count as locked until UnlockSkin writes 0. This key has no separator, unlike the
	/// "skin_" prefix used for equipped skins.
	/// </summary>
	public static bool IsSkinLocked(string skinKey)
	{
		return ObscuredPrefs.GetInt("skin_is_locked"+skinKey, 1)>0;
	}

	public static void UnlockSkin(string skinKey)
	{
		ObscuredPrefs.SetInt("skin_is_locked"+skinKey, 0);
		ObscuredPrefs.Save();
	}

}
