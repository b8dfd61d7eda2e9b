using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The armory: weapon lists, the confirmation and slot popups, the overview.</summary>
	public abstract class MenuArmoryTest : MenuTest
	{
		protected UIMap map;
		protected ConfirmationPopup confirmation;
		protected SlotSelection slots;
		protected GameObject weaponButton;

		protected static WeaponItem Weapon(string key)
		{
			return Asset<WeaponItem>("Weapons/" + key);
		}

		/// <summary>The map, the popups and the weapon button prefab of the menu scene.</summary>
		protected void ArmoryScene()
		{
			TutorialPassed();
			MenuServices();
			map = Ui<UIMap>("UI Root");
			confirmation = Ui<ConfirmationPopup>("ConfirmationPopup", map);
			foreach (Transform child in confirmation.transform)
				child.gameObject.SetActive(false);
			slots = Ui<SlotSelection>("SlotSelectionPopup", map);
			Set(slots, "Slots", new[] { Ui<WeaponSlotButton>("slot weapon", slots), Ui<WeaponSlotButton>("slot pistol", slots) });
			slots.gameObject.SetActive(false);
			GameObject prefabs = Child(map, "prefabs");
			prefabs.SetActive(false);
			WeaponBuyEquip button = Ui<WeaponBuyEquip>("weaponButton", prefabs);
			button.giftWeapons = new List<GearItem> { Weapon("mk11") };
			Child(button, "itemPanel");
			weaponButton = button.gameObject;
		}

		/// <summary>A map node whose view lists one category of weapons; a view named "...Get" lists the
		/// owned ones, any other the ones still to buy.</summary>
		protected GearCategory WeaponTab(string node, string view, GearItem.GearItemCategory category)
		{
			GameObject holder = Child(map, node, typeof(UINode));
			GearCategory tab = Ui<GearCategory>(view, holder.transform, "buyComplete", "itemSlot");
			holder.GetComponent<UINode>().view = tab.gameObject;
			tab.gameObject.SetActive(false);
			tab.container.AddComponent<UIPanel>();
			Child(tab.container, "List", typeof(UIGrid));
			tab.collection = Weapons;
			tab.useCategory = true;
			tab.category = category;
			tab.gearsAvailableOnlyWhenBought = new GearItem[0];
			tab.itemImages = new List<GameObject>();
			foreach (GearItem item in Weapons.items)
			{
				if (item.category == category)
					tab.itemImages.Add(Child(tab, item.itemKey + " image", typeof(UISprite)));
			}
			tab.lockedItemImages = tab.itemImages;
			tab.prefabsButton = weaponButton;
			tab.slotPopup = slots;
			return tab;
		}

		protected static WeaponBuyEquip Entry(GearCategory tab, string itemKey)
		{
			foreach (WeaponBuyEquip entry in tab.GetComponentsInChildren<WeaponBuyEquip>())
			{
				if (entry.item.itemKey == itemKey)
					return entry;
			}
			return null;
		}

		/// <summary>The insufficient-balance popup with one coin pack from the store.</summary>
		protected static PurchasePopup InsufficientBalance()
		{
			Store(new PMProductInfo { tabType = PMPurchaseController.TabType.Coins, itemName = "coin1", softValue = 1000 });
			PurchasePopup offer = Ui<PurchasePopup>("Popup - InsufficientBalance", (Component)null, "simplePanel", "confirmPanel", "survivalTip");
			offer.content.AddComponent<UIGrid>();
			GameObject prefabs = Child(offer, "prefabs");
			prefabs.SetActive(false);
			offer.buttonPrefab = Ui<PurchaseButton>("Product button", prefabs).gameObject;
			foreach (UISprite icon in offer.buttonPrefab.GetComponentsInChildren<UISprite>(true))
				icon.gameObject.AddComponent<AutoAtlas>().atlases = new UIAtlas[0];
			return Activate(offer);
		}

		/// <summary>Taps the confirmation's confirm button once its intro is over, and lets the button's
		/// blink finish.</summary>
		protected void Confirm()
		{
			Engine.Step();
			Tap(confirmation.confirmButton);
			Engine.StepSeconds(0.5f);
		}
	}

	public class MenuArmoryTests : MenuArmoryTest
	{
		// Job 9: the arsenal button opens the owned-weapons tab of the equipped weapon; in the
		// shotgun shop tab the SPAS-12 is bought for coins after the confirmation and put into the
		// slot the player picks.
		[Fact]
		public void BuyAWeaponAndPutItInASlot()
		{
			ArmoryScene();
			GearCategory pistols = WeaponTab("pistolTab_get", "PistolsGet", GearItem.GearItemCategory.PISTOL);
			GearCategory shotguns = WeaponTab("shotgunTab", "Shotguns", GearItem.GearItemCategory.SHOTGUN);
			ArsenalButton arsenal = Ui<ArsenalButton>("Button - Arsenal", map);
			UIMapButton shotgunTab = Ui<UIMapButton>("Button - Shotguns", map);
			shotgunTab.viewName = "shotgunTab";
			Activate(map);
			Engine.Step();

			Tap(arsenal);
			Assert.True(pistols.gameObject.activeSelf);
			Assert.True(Entry(pistols, "glock").upgradeButton.activeSelf);
			Engine.Step();
			Tap(shotgunTab);
			Assert.True(shotguns.gameObject.activeSelf);
			WeaponBuyEquip spas = Entry(shotguns, "spas-12");
			Assert.True(spas.buyButton.activeSelf);
			Assert.Equal("900", Text(spas.priceLabel));
			Assert.Equal("28", Text(spas.totalPower));

			Tap(spas.buyButton);
			Assert.True(confirmation.confirmButton.activeSelf);
			Assert.Equal("900", Text(confirmation.price));
			Assert.EndsWith("SPAS-12", Text(confirmation.description));
			Confirm();
			Assert.Equal(3100f, UserPreferences.SoftCurrency);
			Assert.True(PersistentDataAccessors.ItemIsBought(Weapon("spas-12")));
			Assert.False(confirmation.confirmButton.activeSelf);
			Assert.True(slots.gameObject.activeSelf);

			Tap(Get<WeaponSlotButton[]>(slots, "Slots")[0]);
			Assert.Equal("spas-12", PersistentDataAccessors.GetEquippedItemInSlot("weapon"));
			Assert.False(slots.gameObject.activeSelf);
			Assert.Null(Entry(shotguns, "spas-12"));
			Assert.Empty(Engine.Exceptions);
		}

		// Job 9 short of coins: the buy button opens the insufficient-balance popup offering coins,
		// and nothing is bought or charged.
		[Fact]
		public void TooFewCoinsOpensTheCoinOffer()
		{
			ArmoryScene();
			PurchasePopup offer = InsufficientBalance();
			GearCategory shotguns = WeaponTab("shotgunTab", "Shotguns", GearItem.GearItemCategory.SHOTGUN);
			map.defaultDefaultView = "shotgunTab";
			UserPreferences.SoftCurrency = 300;
			Activate(map);
			Engine.Step();

			Tap(Entry(shotguns, "spas-12").buyButton);
			Engine.Step();
			Assert.True(offer.gameObject.activeSelf);
			Assert.True(offer.titleNotEnoughCoins.activeSelf);
			Assert.False(confirmation.confirmButton.activeSelf);
			Assert.Equal(300f, UserPreferences.SoftCurrency);
			Assert.False(PersistentDataAccessors.ItemIsBought(Weapon("spas-12")));
			Assert.Empty(Engine.Exceptions);
		}

		// Job 10: an owned rifle goes into the second slot through the slot popup, its entry then
		// shows it equipped (no equip button), and the overview's switch swaps the two slots.
		[Fact]
		public void EquipAnOwnedWeaponAndSwapTheSlots()
		{
			ArmoryScene();
			PersistentDataAccessors.SetItemAmount("ak-47", 1);
			WeaponIconLoader icons = Ui<WeaponIconLoader>("WeaponIconLoader");
			icons.weapons = Weapons;
			Activate(icons);
			GearCategory rifles = WeaponTab("assaultRifleTab_get", "RiflesGet", GearItem.GearItemCategory.ASSAULT_RIFLE);
			GameObject node = Child(map, "overview", typeof(UINode));
			OverviewPanel overview = Ui<OverviewPanel>("OverviewView", node);
			node.GetComponent<UINode>().view = overview.gameObject;
			overview.gameObject.SetActive(false);
			UIMapButton overviewButton = Ui<UIMapButton>("Button - Overview", map);
			overviewButton.viewName = "overview";
			map.defaultDefaultView = "assaultRifleTab_get";
			Activate(map);
			Engine.Step();

			WeaponBuyEquip ak = Entry(rifles, "ak-47");
			Assert.True(ak.equipButton.activeSelf);
			Tap(ak.equipButton);
			Assert.True(slots.gameObject.activeSelf);
			Tap(Get<WeaponSlotButton[]>(slots, "Slots")[1]);
			Assert.Equal("ak-47", PersistentDataAccessors.GetEquippedItemInSlot("pistol"));
			Assert.Equal("glock", PersistentDataAccessors.GetEquippedItemInSlot("weapon"));
			Assert.False(Entry(rifles, "ak-47").equipButton.activeSelf);

			Engine.Step();
			Tap(overviewButton);
			Assert.Equal("Glock", overview.topName.text);
			Assert.Equal("AK-47", overview.bottomName.text);
			Assert.Equal("20", overview.bottomTotalPowerValue.text);
			Tap(overview.switchButton);
			Assert.Equal("ak-47", PersistentDataAccessors.GetEquippedItemInSlot("weapon"));
			Assert.Equal("glock", PersistentDataAccessors.GetEquippedItemInSlot("pistol"));
			Assert.Equal("AK-47", overview.topName.text);
			Assert.Equal("Glock", overview.bottomName.text);
			Engine.Step(5);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
