using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The game's stored state rests on ObscuredPrefs over the PlayerPrefs file. (The JsonFx
	/// shapes LocalizationExtension casts to are exercised by FoundationLocalizationTests.)
	/// </summary>
	public class FoundationStoredStateTests : FoundationTest
	{
		[Fact]
		public void AWeaponPurchase_IsStoredAndReadBackAfterARestart()
		{
			WeaponItem ak = Resources.Load<WeaponItem>("Weapons/ak-47");
			WeaponItem spas = Resources.Load<WeaponItem>("Weapons/spas-12");
			UserPreferences.SoftCurrency = 800;
			Assert.Equal(100f, UserPreferences.HardCurrency);

			Assert.True(PersistentDataAccessors.IsWeaponLocked(ak));
			ak.Locked = false;
			Assert.True(PersistentDataAccessors.BuyItem(ak));
			PersistentDataAccessors.EquipItemToSlot("weapon", ak.itemKey);
			Assert.True(PersistentDataAccessors.UpgradeItem(ak, "accuracy", ak.upgradesAccuracy[1]));
			float coins = 800 - ak.price - ak.upgradesAccuracy[1].price;
			// Not enough coins left: nothing is charged and nothing is stored.
			Assert.False(PersistentDataAccessors.BuyItem(spas));
			Assert.Equal(coins, UserPreferences.SoftCurrency);

			PlayerPrefs.Reload();

			Assert.True(PersistentDataAccessors.ItemIsBought(ak));
			Assert.False(PersistentDataAccessors.IsWeaponLocked(ak));
			Assert.Equal("ak-47", PersistentDataAccessors.GetEquippedItemInSlot("weapon"));
			Assert.Equal(1, PersistentDataAccessors.IsItemUpgraded(ak, "accuracy"));
			Assert.Equal(ak.upgradesAccuracy[1].theValue, ak.Accuracy);
			Assert.Equal(coins, UserPreferences.SoftCurrency);
			Assert.Equal(100f, UserPreferences.HardCurrency);
			Assert.False(PersistentDataAccessors.ItemIsBought(spas));
			Assert.True(PersistentDataAccessors.IsWeaponLocked(spas));
			Assert.False(ObscuredPrefs.HasKey(spas.itemKey));
		}
	}
}
