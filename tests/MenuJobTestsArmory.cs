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

		/// <summary>The map, the popups and the weapon button prefab of the menu scene, over the menu's
		/// services or, fromStart, over the objects the start makes.</summary>
		protected void ArmoryScene(bool fromStart = false)
		{
			TutorialPassed();
			if (fromStart)
				StartToMainMenu();
			else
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
			button.giftWeapons = new List<GearItem> { Weapon("spas-12") };
			Child(button, "itemPanel");
			weaponButton = button.gameObject;
		}

		/// <summary>A map node whose view lists one category of weapons; a view named "...Get" lists the
		/// owned ones, any other the ones still to buy.</summary>
		protected GearCategory WeaponTab(string node, string view, GearItem.GearItemCategory? category = null)
		{
			GameObject holder = Child(map, node, typeof(UINode));
			GearCategory tab = Ui<GearCategory>(view, holder.transform, "itemSlot");
			holder.GetComponent<UINode>().view = tab.gameObject;
			tab.gameObject.SetActive(false);
			tab.container.AddComponent<UIPanel>();
			Child(tab.container, "List", typeof(UIGrid));
			tab.collection = Weapons;
			tab.useCategory = category != null;
			tab.category = category ?? default(GearItem.GearItemCategory);
			tab.gearsAvailableOnlyWhenBought = new GearItem[0];
			tab.itemImages = new List<GameObject>();
			foreach (GearItem item in Weapons.items)
			{
				if (category == null || item.category == category)
					tab.itemImages.Add(Child(tab, item.itemKey + " image", typeof(UISprite)));
			}
			tab.lockedItemImages = tab.itemImages;
			tab.prefabsButton = weaponButton;
			tab.slotPopup = slots;
			return tab;
		}

		protected static WeaponBuyEquip Entry(Component tab, string itemKey)
		{
			foreach (WeaponBuyEquip entry in tab.GetComponentsInChildren<WeaponBuyEquip>())
			{
				if (entry.item.itemKey == itemKey)
					return entry;
			}
			return null;
		}

		/// <summary>The insufficient-balance popup with the store's coin packs.</summary>
		protected static PurchasePopup InsufficientBalance()
		{
			Store();
			PurchasePopup offer = Ui<PurchasePopup>("Popup - InsufficientBalance", (Component)null, "simplePanel", "confirmPanel", "survivalTip");
			offer.content.AddComponent<UIGrid>();
			GameObject prefabs = Child(offer, "prefabs");
			prefabs.SetActive(false);
			offer.buttonPrefab = Ui<PurchaseButton>("Product button", prefabs).gameObject;
			foreach (UISprite icon in offer.buttonPrefab.GetComponentsInChildren<UISprite>(true))
				icon.gameObject.AddComponent<AutoAtlas>().atlases = new UIAtlas[0];
			return Activate(offer);
		}

		protected static UpgradeStepsController Steps(Component parent, string name)
		{
			UpgradeStepsController steps = Ui<UpgradeStepsController>(name, parent);
			for (int i = 0; i < 3; i++)
				steps.steps.Add(Ui<UpgradeStepUI>("step" + i, steps));
			foreach (UpgradeStepUI step in steps.steps)
				step.curve = AnimationCurve.Linear(0, 0, 1, 1);
			return steps;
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
		// The arsenal button opens the owned-weapons tab of the equipped weapon; in the shop
		// tab the AK-47 is bought for coins and the MK11 for eagles, each after the confirmation, and
		// put into the slot the player picks.
		[Fact]
		public void BuyWeaponsAndPutThemInSlots()
		{
			// Finishing Harbor1 and Harbor3 has unlocked the AK-47 and the MK11.
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool(ChallengeMission.MISSION_FINISHED_KEY + "Harbor1", true);
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool(ChallengeMission.MISSION_FINISHED_KEY + "Harbor3", true);
			ArmoryScene();
			GearCategory pistols = WeaponTab("pistolTab_get", "PistolsGet", GearItem.GearItemCategory.PISTOL);
			GearCategory shop = WeaponTab("weaponsTab", "Weapons");
			ArsenalButton arsenal = Ui<ArsenalButton>("Button - Arsenal", map);
			UIMapButton shopTab = Ui<UIMapButton>("Button - Weapons", map);
			shopTab.viewName = "weaponsTab";
			Activate(map);
			Engine.Step();

			Tap(arsenal);
			Assert.True(pistols.gameObject.activeSelf);
			Assert.True(Entry(pistols, "glock").upgradeButton.activeSelf);
			Engine.Step();
			Tap(shopTab);
			Assert.True(shop.gameObject.activeSelf);
			Assert.True(Entry(shop, "spas-12").trialButton.activeSelf);
			WeaponBuyEquip ak = Entry(shop, "ak-47");
			Assert.Equal("500", Text(ak.priceLabel));
			Assert.Equal("20", Text(ak.totalPower));

			Tap(ak.buyButton);
			Assert.Equal("500", Text(confirmation.price));
			Assert.EndsWith("AK-47", Text(confirmation.description));
			Confirm();
			Assert.Equal(3500f, UserPreferences.SoftCurrency);
			Assert.False(confirmation.confirmButton.activeSelf);
			Assert.True(slots.gameObject.activeSelf);
			Tap(Get<WeaponSlotButton[]>(slots, "Slots")[0]);
			Assert.Equal("ak-47", PersistentDataAccessors.GetEquippedItemInSlot("weapon"));
			Assert.False(slots.gameObject.activeSelf);
			Assert.Null(Entry(shop, "ak-47"));

			WeaponBuyEquip mk11 = Entry(shop, "mk11");
			Assert.True(mk11.priceIcon.iconHard.activeSelf);
			Tap(mk11.buyButton);
			Assert.True(confirmation.hardCurrency.activeSelf);
			Confirm();
			Assert.Equal(60f, UserPreferences.HardCurrency);
			Assert.Equal(3500f, UserPreferences.SoftCurrency);
			Tap(Get<WeaponSlotButton[]>(slots, "Slots")[1]);
			Assert.Equal("mk11", PersistentDataAccessors.GetEquippedItemInSlot("pistol"));
			Assert.True(PersistentDataAccessors.ItemIsBought(Weapon("mk11")));
			Assert.Empty(Engine.Exceptions);
		}

		// Short of coins: the buy button opens the insufficient-balance popup offering coins,
		// and nothing is bought or charged.
		[Fact]
		public void TooFewCoinsOpensTheCoinOffer()
		{
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool(ChallengeMission.MISSION_FINISHED_KEY + "Harbor1", true);
			ArmoryScene();
			PurchasePopup offer = InsufficientBalance();
			GearCategory shop = WeaponTab("weaponsTab", "Weapons");
			map.defaultDefaultView = "weaponsTab";
			UserPreferences.SoftCurrency = 300;
			Activate(map);
			Engine.Step();

			Tap(Entry(shop, "ak-47").buyButton);
			Engine.Step();
			Assert.True(offer.gameObject.activeSelf);
			Assert.True(offer.titleNotEnoughCoins.activeSelf);
			Assert.False(confirmation.confirmButton.activeSelf);
			Assert.Equal(300f, UserPreferences.SoftCurrency);
			Assert.False(PersistentDataAccessors.ItemIsBought(Weapon("ak-47")));
			Assert.Empty(Engine.Exceptions);
		}

		// A buy shows the BuyComplete banner, which sweeps across and hides again.
		[Fact]
		public void ABuyShowsTheBuyCompleteBanner()
		{
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool(ChallengeMission.MISSION_FINISHED_KEY + "Harbor1", true);
			ArmoryScene();
			GearCategory shop = WeaponTab("weaponsTab", "Weapons");
			shop.buyComplete = Child(map, "BuyComplete", typeof(BuyComplete));
			Child(shop.buyComplete, "sprite", typeof(UISprite));
			shop.buyComplete.SetActive(false);
			map.defaultDefaultView = "weaponsTab";
			Activate(map);
			Engine.Step();

			Tap(Entry(shop, "ak-47").buyButton);
			Confirm();
			Assert.True(shop.buyComplete.activeSelf);
			Engine.StepSeconds(1);
			Assert.False(shop.buyComplete.activeSelf);
			Assert.Empty(Engine.Exceptions);
		}

		// From a factory list: the bought weapon goes into the picked slot and the slot popup
		// closes.
		[Fact]
		public void BuyFromAFactoryList()
		{
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool(ChallengeMission.MISSION_FINISHED_KEY + "Harbor1", true);
			ArmoryScene();
			GearCategory_factory list = Ui<GearCategory_factory>("WeaponsGet", map, "itemSlot", "next", "previous");
			Child(list, "List", typeof(UIGrid));
			list.collection = Weapons;
			list.gearsAvailableOnlyWhenBought = new GearItem[0];
			list.itemImages = Weapons.items.ConvertAll(item => Child(list, item.itemKey + " image", typeof(UISprite)));
			list.lockedItemImages = Weapons.items.ConvertAll(item => Child(list, item.itemKey + " locked image", typeof(UISprite)));
			list.prefabsButton = weaponButton;
			list.slotPopup = slots;
			Activate(map);
			Engine.Step();

			Tap(Entry(list, "ak-47").buyButton);
			Confirm();
			Tap(Get<WeaponSlotButton[]>(slots, "Slots")[0]);
			Engine.StepSeconds(0.5f);
			Assert.Equal("ak-47", PersistentDataAccessors.GetEquippedItemInSlot("weapon"));
			Assert.False(slots.gameObject.activeSelf);
			Assert.Empty(Engine.Exceptions);
		}

		// An owned rifle goes into the second slot through the slot popup, its entry then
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

namespace Tests
{
	public class MenuTrialTests : MenuArmoryTest
	{
		GearCategory shotguns;

		void TrialScene()
		{
			ArmoryScene(fromStart: true);
			// The SPAS-12 is a gift weapon, offered to try.
			shotguns = WeaponTab("shotgunTab", "Shotguns", GearItem.GearItemCategory.SHOTGUN);
			map.defaultDefaultView = "shotgunTab";
			Activate(map);
			Engine.Step();
		}

		// The trial button puts the SPAS-12 into the weapon slot for one mission and starts it;
		// leaving the mission gives the old weapon back and returns to the world map.
		[Fact]
		public void TryAWeaponForOneMission()
		{
			TrialScene();
			WeaponBuyEquip spas = Entry(shotguns, "spas-12");
			Assert.True(spas.trialButton.activeSelf);
			Assert.False(spas.buyButton.activeSelf);
			Tap(spas.trialButton);
			Assert.Equal("spas-12", PersistentDataAccessors.GetEquippedItemInSlot("weapon"));
			Engine.StepSeconds(3);
			Assert.Equal(new[] { "Harbor_01", "SharedScene" }, Engine.LoadedScenes.GetRange(Engine.LoadedScenes.Count - 2, 2));

			Tap(Child(new GameObject("PauseMenu"), "Exit", typeof(ExitToMainMenuButton)));
			Engine.StepSeconds(3);
			Assert.Equal("glock", PersistentDataAccessors.GetEquippedItemInSlot("weapon"));
			Assert.False(ChallengeTrialWeapon.Instance.trialWeaponFlag);
			Assert.Equal("MainMenu", Engine.LoadedScenes[Engine.LoadedScenes.Count - 1]);
			Assert.Equal("harborIn", UIMap.defaultView);
			Assert.Empty(Engine.Exceptions);
		}

		// When the game is closed during the trial mission: the next start gives the old
		// weapon back, once; the weapon the player equips afterwards stays at later starts.
		[Fact]
		public void ClosingTheGameDuringATrialGivesTheOldWeaponBack()
		{
			TrialScene();
			Tap(Entry(shotguns, "spas-12").trialButton);
			Engine.StepSeconds(3);
			Assert.Equal("spas-12", PersistentDataAccessors.GetEquippedItemInSlot("weapon"));
			Engine.Reset();
			PlayerPrefs.Reload();
			Activate(Ui<ChallengeTrialWeapon>("ChallengeTrialWeapon"));
			Assert.Equal("glock", PersistentDataAccessors.GetEquippedItemInSlot("weapon"));
			PersistentDataAccessors.EquipItemToSlot("weapon", "ak-47");
			Engine.Reset();
			PlayerPrefs.Reload();
			Activate(Ui<ChallengeTrialWeapon>("ChallengeTrialWeapon"));
			Assert.Equal("ak-47", PersistentDataAccessors.GetEquippedItemInSlot("weapon"));
		}
	}
}

namespace Tests
{
	public class MenuSkinTests : MenuArmoryTest
	{
		// The skins button opens the skin panel over the owned rifles: it fades in with a
		// copy of the weapon's picture showing the equipped skin, one slot per skin, and stops the
		// list's swipes; a swipe and a tap on a slot show other skins; a swipe right after reopening
		// is ignored; closing gives the list its swipes back and refreshes it.
		[Fact]
		public void OpenTheSkinPanelAndBrowseTheSkins()
		{
			PersistentDataAccessors.SetItemAmount("ak-47", 1);
			PersistentDataAccessors.SetEquippedSkin("ak-47", "ak-47_desert");
			ArmoryScene();
			GearCategory rifles = WeaponTab("assaultRifleTab_get", "RiflesGet", GearItem.GearItemCategory.ASSAULT_RIFLE);
			SwipeDetect swipes = rifles.gameObject.AddComponent<SwipeDetect>();
			SkinPanel skins = Ui<SkinPanel>("SkinPanel", map, "purchasePopup");
			skins.gameObject.AddComponent<SwipeDetect>();
			skins.gearPanel = rifles;
			GameObject slots = Child(skins, "skins");
			SwitchNavigatorFree navigator = skins.GetComponent<SwitchNavigatorFree>();
			navigator.navigatePointsInOrder = new[] { Child(skins, "left").transform, Child(skins, "centre").transform, Child(skins, "offscreen").transform };
			navigator.offScreenTransform1 = navigator.navigatePointsInOrder[2];
			Child(skins.unlockButton, "icon", typeof(CurrencyIcon));
			Child(skins.unlockButton, "label", typeof(UILabel), typeof(UIText));
			skins.gameObject.SetActive(false);
			ButtonOpenSkinPanel open = Ui<ButtonOpenSkinPanel>("Button - Skins", map);
			open.skinPanel = skins;
			ButtonCloseSkinPanel close = Ui<ButtonCloseSkinPanel>("Button - Close skins", skins);
			close.skinPanel = skins;
			close.gearCategory = rifles;
			map.defaultDefaultView = "assaultRifleTab_get";
			Activate(map);
			Engine.Step();

			Tap(open);
			Engine.Step();
			Assert.True(skins.gameObject.activeSelf);
			Assert.False(swipes.enabled);
			Assert.Equal(1, skins.weaponPanel.transform.childCount);
			Assert.StartsWith("ak-47 image", skins.weaponPanel.transform.GetChild(0).name);
			UISprite picture = skins.weaponPanel.GetComponentInChildren<UISprite>();
			Assert.Equal("ak-47_desert_sprite", picture.spriteName);
			Assert.Equal(3, slots.transform.childCount);
			Assert.False(skins.unlockButton.activeSelf);
			Engine.StepSeconds(1.5f);
			Assert.Equal(1f, skins.GetComponent<UIPanel>().alpha);

			// A finger drawn up the screen.
			Input.mousePosition = new Vector3(600f, 200f, 0f);
			Input.SetMouseButton(0, true);
			Engine.Step();
			Input.mousePosition = new Vector3(610f, 400f, 0f);
			Input.SetMouseButton(0, false);
			Engine.StepSeconds(0.5f);
			Assert.Equal("ak-47_jungle_sprite", picture.spriteName);
			// The tiger slot is two places behind the front one.
			Tap(slots.transform.GetChild(2).GetChild(0));
			Engine.StepSeconds(0.5f);
			Assert.Equal("ak-47_tiger_sprite", picture.spriteName);

			Tap(close);
			Tap(open);
			skins.SendMessage("SwipeUpDetected");
			Engine.StepSeconds(0.5f);
			picture = skins.weaponPanel.GetComponentInChildren<UISprite>();
			Assert.Equal("ak-47_desert_sprite", picture.spriteName);
			Assert.Equal(3, slots.transform.childCount);
			skins.SendMessage("SwipeUpDetected");
			Engine.StepSeconds(0.5f);
			Assert.Equal("ak-47_jungle_sprite", picture.spriteName);

			Tap(close);
			Assert.False(skins.gameObject.activeSelf);
			Assert.True(swipes.enabled);
			Assert.NotNull(Entry(rifles, "ak-47"));
			Assert.Empty(Engine.Exceptions);
		}
	}
}
