using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The loading screen's advisor, one new Advisor per loading screen as each scene holds it.</summary>
	public class LoadingAdvisorTests : GameTest
	{
		public LoadingAdvisorTests()
		{
			ForgetHintOrders();
		}

		public override void Dispose()
		{
			base.Dispose();
			ForgetHintOrders();
		}

		/// <summary>The hint orders are static, as for one process; each test is a new one.</summary>
		static void ForgetHintOrders()
		{
			foreach (string field in new[] { "hintsToShowIndices", "advisorsToShowIndices" })
			{
				typeof(Advisor).GetField(field, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
			}
		}

		static string LoadingScreenHint()
		{
			GameObject go = new GameObject("Advisor");
			go.SetActive(false);
			Advisor advisor = go.AddComponent<Advisor>();
			advisor.hintsList = new[] { "Hint A", "Hint B", "Hint C" };
			advisor.tutorialHintsList = new[] { "Tutorial hint" };
			advisor.textField = new GameObject("Hint", typeof(UILabel)).GetComponent<UILabel>();
			go.SetActive(true);
			Engine.Step();
			UnityEngine.Object.Destroy(go);
			return advisor.textField.text;
		}

		// After a tutorial loading screen, the later loading screens still go through every hint.
		[Fact]
		public void AfterTheTutorialEveryHintComesInTurn()
		{
			Assert.Equal("Tutorial hint", LoadingScreenHint());
			ObscuredPrefs.SetInt(TutorialManager.TUTORIAL_STEP, (int)TutorialManager.TutorialState.stateTutorialCompleted);
			HashSet<string> shown = new HashSet<string> { LoadingScreenHint(), LoadingScreenHint(), LoadingScreenHint() };
			Assert.Equal(3, shown.Count);
			Assert.Empty(Engine.Exceptions);
		}
	}

	/// <summary>The daily reward in the second set of five days, from the activities button as in the menu.</summary>
	public class DailyRewardSecondSetTests : GameTest
	{
		/// <summary>A tap, then a second for the popups' fades (the scene is ShopJobTests' daily reward scene).</summary>
		static new void Tap(GameObject button)
		{
			button.SendMessage("OnClick");
			Engine.StepSeconds(1);
		}

		// Day 6 is collected; reopened the same day, day 7 waits for tomorrow and pays nothing.
		[Fact]
		public void InTheSecondSetTodaysRewardIsCollectedOnce()
		{
			SyncServerTime();
			ObscuredPrefs.SetInt(TutorialManager.TUTORIAL_STEP, (int)TutorialManager.TutorialState.stateTutorialCompleted);
			Host();
			// Five days collected, the last one yesterday.
			ObscuredPrefs.SetInt(DailyRewardController.DAILY_REWARD_DAY, 6);
			ObscuredPrefs.SetLong(DailyRewardController.DAILY_REWARD_LAST_TIMESTAMP, DailyChallengeController.serverTime - 24 * 60 * 60);
			TopControl top = ShopJobTests.Top();
			ActivitiesMainPopup activities = ShopJobTests.Activities();
			DailyRewardPopup daily = ShopJobTests.DailyPopup();

			Tap(top.m_buttonActivity.gameObject);
			Tap(activities.dailyAwardBtn);
			Tap(daily.fields[0].collectButton);
			Assert.Equal(300f, UserPreferences.SoftCurrency);
			Assert.Equal(7, ObscuredPrefs.GetInt(DailyRewardController.DAILY_REWARD_DAY));

			Tap(activities.dailyAwardBtn);
			Assert.True(daily.gameObject.activeSelf);
			Assert.True(daily.fields[0].collectedLabel.activeSelf);
			Assert.True(daily.fields[1].collectTommorowLabel.activeSelf);
			Assert.False(daily.fields[1].collectButton.activeSelf);
			Tap(Get<GameObject>(daily, "clickableOverlay"));
			Assert.Equal(300f, UserPreferences.SoftCurrency);
			Assert.Equal(7, ObscuredPrefs.GetInt(DailyRewardController.DAILY_REWARD_DAY));
			Assert.Empty(Engine.Exceptions);
		}
	}

	/// <summary>An upgrade delivery across a time-server outage, in the menu with its delivery restorer, over the objects the start makes.</summary>
	public class UpgradeDeliveryOutageTests : MenuTest
	{
		public override void Dispose()
		{
			TimeServer.answering = true;
			base.Dispose();
		}

		// The first accuracy step is bought online and finished at once; the second (5 min) is bought
		// while the time server is away. Once server time is back it still waits and costs its price,
		// not the 30 s deadline that the first delivery left.
		[Fact]
		public void ADeliveryStartedOfflineWaitsItsTimeOnceOnlineAgain()
		{
			TutorialPassed();
			StartToMainMenu();
			Activate(Ui<RestoreUpgradesDelivery>("RestoreUpgradesDelivery"));
			Engine.Step();
			WeaponItem glock = Asset<WeaponItem>("Weapons/glock");
			PersistentDataAccessors.StartUpgradeDelivery(glock, "accuracy", glock.upgradesAccuracy[0], 1);
			PersistentDataAccessors.BuyInstantUpgradeDelivery(glock, "accuracy");
			Assert.Equal(1, PersistentDataAccessors.IsItemUpgraded(glock, "accuracy"));

			TimeServer.answering = false;
			Engine.Pause(true);
			Engine.Pause(false);
			Assert.False(DailyChallengeController.isSync);
			PersistentDataAccessors.StartUpgradeDelivery(glock, "accuracy", glock.upgradesAccuracy[1], 2);
			// The upgrade screen's delivery button counts the wait down.
			GameObject panel = new GameObject("upgradeDeliveryAccuracyPanel");
			panel.SetActive(false);
			UpgradeDeliveryButton delivery = panel.AddComponent<UpgradeDeliveryButton>();
			delivery.deliveryPrice = Child(panel, "price", typeof(UILabel), typeof(UIText)).GetComponent<UIText>();
			delivery.deliveryTime = Child(panel, "time", typeof(UILabel), typeof(UIText)).GetComponent<UIText>();
			delivery.SetItem(glock, "accuracy");
			panel.SetActive(true);
			Engine.Step();
			Assert.Matches("^(5:00|4:5[0-9])$", delivery.deliveryTime.text);

			TimeServer.answering = true;
			Assert.True(Engine.StepUntil(() => DailyChallengeController.isSync, 3000));
			Engine.StepSeconds(1);
			Assert.True(panel.activeSelf);
			Assert.Matches("^(5:00|4:[0-5][0-9])$", delivery.deliveryTime.text);
			Assert.Equal("10", delivery.deliveryPrice.text);
			Assert.Equal(1, PersistentDataAccessors.IsItemUpgraded(glock, "accuracy"));
			Assert.True(PersistentDataAccessors.IsWaitingForUpgradeDelivery(glock, "accuracy"));
			Assert.Empty(Engine.Exceptions);
		}
	}
}
