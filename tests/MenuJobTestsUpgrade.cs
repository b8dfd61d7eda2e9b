using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class MenuUpgradeTests : MenuArmoryTest
	{
		WeaponStatsPanel stats;
		GearCategory pistols;

		/// <summary>The armory over the objects the start makes, with the pistol tab open and the upgrade
		/// screen that its entries' upgrade buttons lead to, with the delivery restorer of the menu scene.</summary>
		void UpgradeScene()
		{
			ArmoryScene(fromStart: true);
			Activate(Ui<RestoreUpgradesDelivery>("RestoreUpgradesDelivery"));
			UIWeaponUpgradeMapButton upgrade = weaponButton.GetComponent<WeaponBuyEquip>().upgradeButton.AddComponent<UIWeaponUpgradeMapButton>();
			upgrade.viewName = "upgradeBackToOverview";
			pistols = WeaponTab("pistolTab_get", "PistolsGet", GearItem.GearItemCategory.PISTOL);
			GameObject node = Child(map, "upgradeBackToOverview", typeof(UINode));
			WeaponUpgradePanel panel = Ui<WeaponUpgradePanel>("UpgradeView", node);
			node.GetComponent<UINode>().view = panel.gameObject;
			panel.gameObject.SetActive(false);
			panel.backButton = Ui<UIMapButton>("back", panel);
			MissionScene.Add<AutoAtlas>(panel.secondaryIcon.gameObject);
			stats = Ui<WeaponStatsPanel>("UpgradeStats", panel);
			panel.upgradeStats = stats;
			foreach (FieldInfo f in typeof(WeaponStatsPanel).GetFields())
			{
				object value = f.GetValue(stats);
				if (f.FieldType == typeof(UpgradeStepsController))
					f.SetValue(stats, Steps(stats, f.Name));
				else if (f.Name.StartsWith("startUpgrading"))
					((GameObject)value).AddComponent<UISelectSprite>().gameObject.AddComponent<BoxCollider>();
				else if (f.Name.StartsWith("upgradeDelivery") && f.Name.EndsWith("Panel"))
					Fill(((GameObject)value).AddComponent<UpgradeDeliveryButton>());
				else if (value is UIText && f.Name.EndsWith("Label") && !f.Name.Contains("By"))
					((UIText)value).gameObject.AddComponent<BoxCollider>();
			}
			stats.advertBtn.AddComponent<AdvertsUpgradeWweaponButton>();
			map.defaultDefaultView = "pistolTab_get";
			Activate(map);
			Engine.Step();
		}

		/// <summary>Opens the glock's upgrade screen from its armory entry and starts the suggested
		/// accuracy upgrade for coins.</summary>
		void StartGlockUpgrade()
		{
			Tap(Entry(pistols, "glock").upgradeButton);
			Engine.StepSeconds(0.5f);
			Assert.Equal("Glock", Text(stats.weaponName));
			Assert.True(stats.upgradeDamageButton.activeSelf);
			Assert.Equal("200", Text(stats.upgradeDamagePrice));
			Tap(stats.upgradeDamageButton);
			Assert.EndsWith("30s", Text(confirmation.additionalInfo));
			Confirm();
			Assert.Equal(3800f, UserPreferences.SoftCurrency);
			Assert.True(stats.upgradeDeliveryAccuracyPanel.activeSelf);
			Assert.Equal(0, PersistentDataAccessors.IsItemUpgraded(Weapon("glock"), "accuracy"));
		}

		// An upgrade bought for coins is delivered after its 30 seconds, counting down on
		// the delivery button, and then raises the weapon's power; the delivery's event (which
		// analytics reads) carries the step that was delivered.
		[Fact]
		public void UpgradeArrivesWhenItsTimeHasPassed()
		{
			GearItemUpgrade delivered = null;
			Evt<GearItem, string, GearItemUpgrade, int>.Register("UserUpgradeItem", (item, stat, step, level) => delivered = step);
			UpgradeScene();
			StartGlockUpgrade();
			UpgradeDeliveryButton delivery = stats.upgradeDeliveryAccuracyPanel.GetComponent<UpgradeDeliveryButton>();
			Assert.Equal("0:30", Text(delivery.deliveryTime));
			Assert.Equal("1", Text(delivery.deliveryPrice));
			Engine.StepSeconds(31);
			Assert.Equal(1, PersistentDataAccessors.IsItemUpgraded(Weapon("glock"), "accuracy"));
			Assert.False(PersistentDataAccessors.IsWaitingForUpgradeDelivery(Weapon("glock"), "accuracy"));
			Assert.Equal("14", Text(stats.totalPowerValue));
			Assert.Same(Asset<GearItemUpgrade>("Upgrades/Acc1"), delivered);
			Assert.Empty(Engine.Exceptions);
		}

		// Eagles finish a pending delivery at once.
		[Fact]
		public void EaglesFinishTheDeliveryAtOnce()
		{
			UpgradeScene();
			StartGlockUpgrade();
			Tap(stats.instantDeliveryAccuracyButton);
			Assert.Equal("1", Text(confirmation.price));
			Confirm();
			Assert.Equal(99f, UserPreferences.HardCurrency);
			Assert.Equal(1, PersistentDataAccessors.IsItemUpgraded(Weapon("glock"), "accuracy"));
			Assert.Equal("14", Text(stats.totalPowerValue));
			Engine.StepSeconds(31);
			Assert.Equal(1, PersistentDataAccessors.IsItemUpgraded(Weapon("glock"), "accuracy"));
			Assert.Empty(Engine.Exceptions);
		}

		// Short of eagles: finishing now opens the eagle offer and the delivery goes on.
		[Fact]
		public void TooFewEaglesKeepsTheDeliveryWaiting()
		{
			UpgradeScene();
			PurchasePopup offer = InsufficientBalance();
			StartGlockUpgrade();
			UserPreferences.HardCurrency = 0;
			Tap(stats.instantDeliveryAccuracyButton);
			Engine.Step();
			Assert.True(offer.titleNotEnoughtEagles.activeSelf);
			Assert.False(confirmation.confirmButton.activeSelf);
			Assert.True(PersistentDataAccessors.IsWaitingForUpgradeDelivery(Weapon("glock"), "accuracy"));
			Assert.Equal(0, PersistentDataAccessors.IsItemUpgraded(Weapon("glock"), "accuracy"));
		}

		// One-key full upgrade: the store's product is paid through the Android side; unpaid
		// it changes nothing, paid (a test's own call) it maxes every stat.
		[Fact]
		public void OneKeyUpgradeMaxesTheWeaponOnlyWhenPaid()
		{
			UpgradeScene();
			PurchaseInfoPopup info = Activate(Ui<PurchaseInfoPopup>("Popup - PurchaseInfoPopup"));
			Tap(Entry(pistols, "glock").upgradeButton);
			Engine.StepSeconds(0.5f);
			Tap(stats.oneKeyUpgradeButton);
			Assert.True(info.gameObject.activeSelf);
			Assert.Equal("FULL UPGRADE", info.titleLabel.text);
			Tap(info.buyButton);
			Engine.Step(2);
			Assert.Contains("pay(AndroidInfo, PayCallBack, onekey)", host.calls);
			Assert.True(info.gameObject.activeSelf);
			Assert.Equal(0, PersistentDataAccessors.IsItemUpgraded(Weapon("glock"), "fireRate"));
			Assert.Equal("10", Text(stats.totalPowerValue));

			host.nextPaymentPaid = true;
			Tap(info.buyButton);
			Engine.StepSeconds(0.5f);
			Assert.False(info.gameObject.activeSelf);
			Assert.Equal(2, PersistentDataAccessors.IsItemUpgraded(Weapon("glock"), "fireRate"));
			Assert.Equal("41", Text(stats.totalPowerValue));
			Assert.False(stats.oneKeyUpgradeButton.activeSelf);
			Assert.Empty(Engine.Exceptions);
		}

		// Across a restart: a delivery whose server time has passed while the game was closed
		// arrives when the menu's RestoreUpgradesDelivery starts.
		[Fact]
		public void DeliveryDueAfterARestartArrivesAtStart()
		{
			UpgradeScene();
			StartGlockUpgrade();
			Engine.Reset();
			PlayerPrefs.Reload();
			try
			{
				TimeServer.offsetSeconds = 120;
				StartToMainMenu();
				Activate(Ui<RestoreUpgradesDelivery>("RestoreUpgradesDelivery"));
				Engine.Step();
				Assert.Equal(1, PersistentDataAccessors.IsItemUpgraded(Weapon("glock"), "accuracy"));
				Assert.False(PersistentDataAccessors.IsWaitingForUpgradeDelivery(Weapon("glock"), "accuracy"));
			}
			finally
			{
				TimeServer.offsetSeconds = 0;
			}
		}
	}
}

namespace Tests
{
	public class MenuPowerupTests : MenuArmoryTest
	{
		PowerupUpgrade Upgrade(string name, string item)
		{
			PowerupUpgrade upgrade = Ui<PowerupUpgrade>(name, map);
			upgrade.steps = Steps(upgrade, "steps");
			upgrade.item = Asset<GearItem>("Gear/" + item);
			upgrade.showOnEnable = true;
			return upgrade;
		}

		// The slow motion's duration and the kevlar's armor are each upgraded one step for
		// coins after the confirmation; the panels then show the new values and the next prices.
		[Fact]
		public void UpgradeAPowerupsDurationAndTheKevlar()
		{
			ArmoryScene();
			PowerupUpgrade slowMotion = Upgrade("slowMotion", "slowMotion");
			PowerupUpgrade kevlar = Upgrade("kevlar", "kevlar");
			Activate(map);
			Engine.Step();
			Assert.Equal("10 S", Text(slowMotion.statValue));
			Assert.Equal("+2.5", Text(slowMotion.statIncrease));
			Assert.Equal("400", Text(slowMotion.priceLabel));
			Assert.Equal("20", Text(kevlar.statValue));

			Tap(slowMotion.upgradeButton);
			Confirm();
			Assert.Equal(3600f, UserPreferences.SoftCurrency);
			Assert.Equal(1, PersistentDataAccessors.IsItemUpgraded(slowMotion.item, "duration"));
			Assert.Equal("12.5 S", Text(slowMotion.statValue));
			Assert.Equal("20", Text(slowMotion.priceLabel));
			Assert.True(slowMotion.priceIcon.iconHard.activeSelf);

			Tap(kevlar.upgradeButton);
			Confirm();
			Assert.Equal(3000f, UserPreferences.SoftCurrency);
			Assert.Equal(1, PersistentDataAccessors.IsItemUpgraded(kevlar.item, "health"));
			Assert.Equal("30", Text(kevlar.statValue));
			Assert.Equal("+15", Text(kevlar.statIncrease));
			Assert.Empty(Engine.Exceptions);
		}

		// Short of coins: the upgrade opens the coin offer instead of the confirmation.
		[Fact]
		public void TooFewCoinsForTheKevlarOpensTheCoinOffer()
		{
			ArmoryScene();
			PurchasePopup offer = InsufficientBalance();
			PowerupUpgrade kevlar = Upgrade("kevlar", "kevlar");
			UserPreferences.SoftCurrency = 100;
			Activate(map);
			Engine.Step();
			Tap(kevlar.upgradeButton);
			Engine.Step();
			Assert.True(offer.titleNotEnoughCoins.activeSelf);
			Assert.False(confirmation.confirmButton.activeSelf);
			Assert.Equal(0, PersistentDataAccessors.IsItemUpgraded(kevlar.item, "health"));
			Assert.Equal(100f, UserPreferences.SoftCurrency);
		}
	}
}
