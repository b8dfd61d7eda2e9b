/*
 * Runs the shop jobs end to end: each test builds the scene objects a job needs with small helpers
 * (Build, Popup, Monit, Slot, ButtonPrefab), sets the server clock and the saved prefs, then
 * drives the game through taps and engine steps and checks currencies, saved flags and which
 * objects are active. Building inactive, wiring fields, then activating mimics a loaded scene, so
 * each component wakes with its references in place. The store manager and the clock offset are
 * shared across tests: Store clears the manager's public fields on entry and Dispose undoes the
 * test's purchase and offset. Payments go to the Host object, whose calls list the tests inspect
 * and whose nextPaymentPaid flag is set before a payment that should succeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Energy, daily reward, login gifts, packs for real money, restore, promotions,
	/// rewarded ads and mystery boxes, each from the object the engine or NGUI calls first.
	/// </summary>
	public class ShopJobTests : GameTest
	{
		/// <summary>
		/// ConsumeProduct undoes the AddPurchasedProduct call of the restore test, so a later test
		/// does not start with the armor pack recorded as paid; zeroing offsetSeconds undoes
		/// ServerTimeAt. GameTest's own teardown runs after both.
		/// </summary>
		public override void Dispose()
		{
			// The store manager and the time server serve the whole run: leave them as found.
			IAPsManagerEditor.GetInstance().ConsumeProduct("armor_pack");
			TimeServer.offsetSeconds = 0;
			base.Dispose();
		}

		// ---- the scene's objects ----

		static UIText Text(GameObject parent, string name)
		{
			// Child gets both a UILabel and a UIText, and the UIText is returned for tests that
			// read or check its text.
			return Child(parent, name, typeof(UILabel), typeof(UIText)).GetComponent<UIText>();
		}

		static UILabel Label(GameObject parent, string name)
		{
			return Child(parent, name, typeof(UILabel)).GetComponent<UILabel>();
		}

		/// <summary>
		/// Title and message are always wired; ok is wired only when the monit is a ConfirmMonit
		/// and cancel only when it is a ConfirmRejectMonit.
		/// </summary>
		static T Monit<T>(string name) where T : SimpleMonit
		{
			GameObject go = new GameObject(name);
			// AddComponent on an inactive object does not run Awake, so the monit never wakes
			// here; it stays hidden until the game's own code activates it.
			go.SetActive(false);
			T monit = go.AddComponent<T>();
			monit.title = Label(go, "title");
			monit.message = Label(go, "message");
			// The two type checks are independent, so a type that passes both gets both buttons;
			// the give-up popup relies on this, since the tests tap its confirmButton.
			ConfirmMonit confirm = monit as ConfirmMonit;
			if (confirm != null)
			{
				confirm.confirmButton = Child(go, "ok");
			}
			ConfirmRejectMonit reject = monit as ConfirmRejectMonit;
			if (reject != null)
			{
				reject.cancelButton = Child(go, "cancel");
			}
			return monit;
		}

		/// <summary>A player past the tutorial, as TutorialManager leaves the prefs at its end.</summary>
		static void PastTutorial()
		{
			// Both steps are needed: the behind-UTC test skips this helper and sees spent energy
			// stay spent, while tests that call it see energy come back.
			ObscuredPrefs.SetInt(TutorialManager.TUTORIAL_STEP, (int)TutorialManager.TutorialState.stateTutorialCompleted);
			DailyChallengeController.EnableAutoEnergyRefill();
		}

		/// <summary>Lets the server clock run offsetSeconds ahead of now and syncs the game with it.</summary>
		static void ServerTimeAt(long offsetSeconds)
		{
			// The offset counts seconds ahead of the real now and stays in force until Dispose
			// zeroes it; ServerTimeAt(Day) puts the server one day ahead.
			TimeServer.offsetSeconds = offsetSeconds;
			SyncServerTime();
			// A request already on its way may carry the earlier clock: ask once more.
			GetTimeStamp.instance.Refresh();
			// The assertion fails the test if the game has not synced within the limit given to
			// StepUntil, rather than letting it go on with a stale clock.
			Assert.True(Engine.StepUntil(() => GetTimeStamp.instance.IsSync, 3000));
		}

		/// <summary>
		/// Both read the saved currencies as float, so tests compare with float literals. Every
		/// test starts with 100 eagles and 0 coins, as checks such as 100f after a failed payment
		/// show.
		/// </summary>
		static float Eagles { get { return UserPreferences.HardCurrency; } }
		static float Coins { get { return UserPreferences.SoftCurrency; } }

		/// <summary>The energy popup of the menu scene, named as its Instance looks it up.</summary>
		static T EnergyPopup<T>(ConfirmMonit info) where T : NotEnoughEnergyPopup
		{
			// Built with a UIPanel on the same object because the energy test reads its alpha to
			// see the popup faded out; the generic parameter lets one builder serve
			// NotEnoughEnergyPopup and MissionNotEnoughEnergyPopup.
			return Build<T>("Popup - Not enough energy", (p, root) =>
			{
				GameObject go = Child(root, "window");
				p.RefillObj = Child(go, "refill");
				p.AdObj = Child(go, "ad");
				p.refillForEaglesButton = Child(p.RefillObj, "refill button");
				p.watchAdButton = Child(p.AdObj, "watch ad button");
				p.backButton = Button(go, "back");
				p.notEnoughTitle = Child(go, "title not enough");
				p.buyEnergyTitle = Child(go, "title buy");
				p.timerAndDescription = Label(go, "timer");
				p.requiredEagles = Label(p.RefillObj, "price");
				p.infoPopup = info;
				// A 0.3 s clip; the tests step a second after a tap on this popup, so its show or
				// hide animation is done before they check.
				p.animationClip = new AnimationClip("popup", 0.3f);
			}, typeof(UIPanel));
		}

		/// <summary>The insufficient-balance popup with its product button prefab.</summary>
		static PurchasePopup BalancePopup(GameObject buttonPrefab, ConfirmMonit confirm)
		{
			// The same button prefab must also go to Store: the popup fills content, a UIGrid,
			// with product buttons, and the tests walk content's children to read the offered
			// titles.
			return Build<PurchasePopup>("Popup - InsufficientBalance", (p, go) =>
			{
				p.confirmPanel = confirm;
				p.exitButton = Child(go, "exit");
				p.titleNotEnoughCoins = Child(go, "title coins");
				p.titleNotEnoughtEagles = Child(go, "title eagles");
				p.buttonPrefab = buttonPrefab;
				p.content = Child(go, "content", typeof(UIGrid));
			}, typeof(UIPanel));
		}

		/// <summary>
		/// A product button prefab as PMProductsList and PurchasePopup instantiate it: kept under an
		/// inactive holder so that only its copies come alive.
		/// </summary>
		static GameObject ButtonPrefab()
		{
			GameObject holder = new GameObject("prefabs");
			holder.SetActive(false);
			// The button itself is active and only its holder is off, so an instantiated copy
			// under an active parent comes alive while the template never wakes.
			GameObject go = Child(holder, "Product button", typeof(UIWidget), typeof(PurchaseButton));
			PurchaseButton b = go.GetComponent<PurchaseButton>();
			b.mainWidget = go.GetComponent<UIWidget>();
			b.titleLabel = Label(go, "title");
			b.priceLabel = Label(go, "price");
			b.softLabel = Label(go, "soft");
			b.hardLabel = Label(go, "hard");
			b.itemNameLabel = Label(go, "item name");
			// Every widget PurchaseButton uses is wired, including restoreButton, which the
			// restore test checks stays inactive on a product button.
			b.infoLabelsWidget = Child(go, "info", typeof(UIWidget)).GetComponent<UIWidget>();
			b.mainIcon = Icon(go, "main icon");
			b.softIcon = Icon(go, "soft icon");
			b.hardIcon = Icon(go, "hard icon");
			b.smallIcon = Icon(go, "small icon");
			b.speciallOfer = Child(go, "special offer");
			b.restoreButton = Child(go, "restore");
			return go;
		}

		static UISprite Icon(GameObject parent, string name)
		{
			// AutoAtlas gets an empty array rather than being left unset, so it has no atlases to
			// apply.
			GameObject go = Child(parent, name, typeof(UISprite), typeof(AutoAtlas));
			go.GetComponent<AutoAtlas>().atlases = new UIAtlas[0];
			return go.GetComponent<UISprite>();
		}

		/// <summary>PMPurchaseController as the first scene holds it, its products shown with the scene's button prefab.</summary>
		static PMPurchaseController Store(GameObject buttonPrefab = null)
		{
			// The app's one store manager outlives a test's objects: it starts without the
			// listeners of earlier tests' controllers.
			IAPsManager iaps = IAPsManagerEditor.GetInstance();
			// Type.GetFields() with no flags returns every public field, static or not, and each
			// is set to null, dropping references left by earlier tests' controllers; non-public
			// fields are left as they are.
			foreach (System.Reflection.FieldInfo f in typeof(IAPsManager).GetFields())
			{
				f.SetValue(iaps, null);
			}
			// GameTest.Store builds the controller; the callback gives each product the button
			// prefab, or null when none is passed, as in tests that never show a product list.
			return GameTest.Store(c => c.Products.ForEach(p => p.buttonPrefab = buttonPrefab));
		}

		/// <summary>An object whose fields are set before it wakes, as a scene file loads it.</summary>
		static T Build<T>(string name, Action<T, GameObject> fields, params Type[] others) where T : Component
		{
			// The extra component types are added by the constructor, before T, so T finds them
			// when it wakes, such as the UIPanel the popups use.
			GameObject go = new GameObject(name, others);
			go.SetActive(false);
			T component = go.AddComponent<T>();
			fields(component, go);
			// Activation runs T's Awake and OnEnable with the fields already set by the callback.
			go.SetActive(true);
			return component;
		}

		/// <summary>A popup from its prefab in src/Resources/Prefabs/GUI, which holds its reward lists; the
		/// scene's widgets are set before it wakes.</summary>
		static T Popup<T>(string name, Action<T, GameObject> fields) where T : Component
		{
			// Callers such as GiftPopup read the prefab's reward lists inside the callback to
			// decide how many slots to build, so the widgets match the prefab's data; activation
			// comes only after that wiring.
			GameObject go = Example.StartScenes.Prefab("Prefabs/GUI/" + name);
			T popup = go.GetComponent<T>();
			fields(popup, go);
			go.SetActive(true);
			return popup;
		}

		static UIButtonDelegate Button(GameObject parent, string name)
		{
			return Child(parent, name, typeof(UIButtonDelegate)).GetComponent<UIButtonDelegate>();
		}

		/// <summary>A reward slot (DailyRewardField or RewardItem) with its labels and icons.</summary>
		static T Slot<T>(GameObject parent, string name) where T : Component
		{
			// Set assigns each field by name, so one builder serves both slot types, which share
			// these field names; the tests read collectButton, collectedLabel,
			// collectTommorowLabel and rewardValue of each.
			GameObject go = Child(parent, name, typeof(T));
			T slot = go.GetComponent<T>();
			Set(slot, "collectButton", Child(go, "collect"));
			Set(slot, "collectedLabel", Child(go, "collected"));
			Set(slot, "collectTommorowLabel", Child(go, "tomorrow"));
			Set(slot, "rewardValue", Text(go, "value"));
			Set(slot, "rewardName", Text(go, "name"));
			Set(slot, "rewardSprite", Child(go, "sprite", typeof(UISprite)).GetComponent<UISprite>());
			Set(slot, "smallIconSprite", Child(go, "small icon", typeof(UISprite)).GetComponent<UISprite>());
			Set(slot, "soundOnCollect", Child(go, "sound", typeof(UIPlaySound)).GetComponent<UIPlaySound>());
			return slot;
		}

		/// <summary>
		/// Seconds in one day, the unit ServerTimeAt takes: (day - 1) * Day puts day 2 one day
		/// after the first claim and day 5 four days after.
		/// </summary>
		const long Day = 24 * 60 * 60;

		/// <summary>
		/// Only the activity and settings buttons are wired; the tests tap the activity one to open
		/// the activities popup.
		/// </summary>
		internal static TopControl Top()
		{
			return Build<TopControl>("Top control", (t, go) =>
			{
				t.m_buttonActivity = Button(go, "activity");
				t.m_buttonSetting = Button(go, "settings");
			});
		}

		/// <summary>
		/// Its buttons lead to the next-day, daily, days, CZ gift and first-pay popups; the login
		/// gifts test destroys and rebuilds it to enter the menu again on the next day.
		/// </summary>
		internal static ActivitiesMainPopup Activities()
		{
			return Build<ActivitiesMainPopup>("Popup - Activity", (p, go) =>
			{
				p.nextDayLobinBtn = Child(go, "next day");
				p.dailyAwardBtn = Child(go, "daily");
				p.daysAwardBtn = Child(go, "days");
				p.CZGiftBtn = Child(go, "cz gift");
				p.firstPayGiftBtn = Child(go, "first pay");
				p.backButton = Button(go, "back");
			}, typeof(UIPanel));
		}

		/// <summary>A login gift popup (next day, first pay or CZ gift) with one RewardItem per reward.</summary>
		static T GiftPopup<T>(string name) where T : AbstractPopup
		{
			return Popup<T>(name, (p, go) =>
			{
				Set(p, "backButton", Button(go, "back"));
				Set(p, "collectButton", Button(go, "collect"));
				Set(p, "collectedButton", Child(go, "collected"));
				// Every gift type except ActivityMain_CZGiftPopup also gets a
				// collectTomorrowButton; the CZ gift popup is built without one.
				if (typeof(T) != typeof(ActivityMain_CZGiftPopup))
				{
					Set(p, "collectTomorrowButton", Child(go, "tomorrow"));
				}
				List<RewardItem> items = new List<RewardItem>();
				// One RewardItem per entry of the prefab's rewards list, named reward 0, reward 1
				// and so on, so the slot count follows the prefab's data.
				for (int i = 0; i < Get<List<RewardSlot>>(p, "rewards").Count; i++)
				{
					items.Add(Slot<RewardItem>(go, "reward " + i));
				}
				Set(p, "rewardItems", items);
			});
		}

		// ---- 15. energy ----

		EnergyPanel EnergyPanel()
		{
			// Full, empty and caution each start with one sprite child named icon; Lit later
			// counts whatever icons are active under full and caution.
			GameObject go = Make("Energy panel", typeof(EnergyPanel));
			EnergyPanel panel = go.GetComponent<EnergyPanel>();
			panel.energyLabel = Text(go, "label");
			panel.energyCounter = Text(go, "counter");
			panel.energyFull = Child(Child(go, "full"), "icon", typeof(UISprite));
			panel.energyEmpty = Child(Child(go, "empty"), "icon", typeof(UISprite));
			panel.energyCaution = Child(Child(go, "caution"), "icon", typeof(UISprite));
			panel.buyEnergyButton = Child(go, "buy energy");
			return panel;
		}

		/// <summary>
		/// Empty icons are left out: the count is the active icons under full plus caution, which
		/// the energy test expects to equal the energy left, 5 after spending 3 of 8.
		/// </summary>
		static int Lit(EnergyPanel panel)
		{
			int lit = 0;
			foreach (string container in new[] { "full", "caution" })
			{
				foreach (Transform icon in panel.transform.Find(container))
				{
					lit += icon.gameObject.activeSelf ? 1 : 0;
				}
			}
			return lit;
		}

		[Fact]
		public void EnergySpentRefillsOverServerTimeAndIsBoughtForEagles()
		{
			// The server clock is synced first, so the energy state and its refill timer are
			// measured from the server's now.
			ServerTimeAt(0);
			PastTutorial();
			Host();
			NotEnoughEnergyPopup popup = EnergyPopup<NotEnoughEnergyPopup>(Monit<ConfirmMonit>("info"));
			EnergyPanel panel = EnergyPanel();
			Engine.Step(2);
			Assert.Equal("8 / 8", panel.energyLabel.text);
			Assert.False(panel.buyEnergyButton.activeSelf);

			// Spending 3 of 8: the label reads 5 / 8, five icons are lit, and the counter's time
			// to the next point lies between 14:00 and 15:59.
			DailyChallengeController.UseEnergy(3);
			Engine.StepSeconds(1);
			Assert.Equal("5 / 8", panel.energyLabel.text);
			Assert.Equal(5, Lit(panel));
			Assert.Matches("^1[45]:[0-5][0-9]$", panel.energyCounter.text);

			// With at most about 16 minutes to the next point, 40 minutes ahead brings two points
			// back: 5 / 8 becomes 7 / 8, one short of full.
			ServerTimeAt(40 * 60);
			Engine.Step();
			Assert.Equal("7 / 8", panel.energyLabel.text);

			Tap(panel.buyEnergyButton);
			Assert.True(popup.gameObject.activeSelf);
			Assert.True(popup.buyEnergyTitle.activeSelf);
			// The refill is offered for 40 eagles; the player's 100 drop to 60 and energy fills to
			// 8 / 8, so the buy button hides again.
			Assert.Equal("40", popup.requiredEagles.text);
			Tap(popup.refillForEaglesButton);
			Engine.StepSeconds(1);
			Assert.Equal(60f, Eagles);
			Assert.Equal("8 / 8", panel.energyLabel.text);
			Assert.False(panel.buyEnergyButton.activeSelf);
			Assert.Empty(Engine.Exceptions);
			// The popup has faded out even if its object is still active, so alpha rather than
			// activeSelf shows it closed.
			Assert.Equal(0f, popup.GetComponent<UIPanel>().alpha);
		}

		// Before the tutorial's end gives auto refill, spent energy stays spent, also on a device
		// whose clock runs in a time zone behind UTC.
		[Fact]
		public void WithoutAutoRefillSpentEnergyStaysSpentBehindUtc()
		{
			// Setting TZ and clearing TimeZoneInfo's cache makes New York the local zone on
			// runtimes that read TZ; finally restores the old value, which SetEnvironmentVariable
			// removes when it is null, and clears the cache again so later tests see the original
			// zone.
			string zone = Environment.GetEnvironmentVariable("TZ");
			Environment.SetEnvironmentVariable("TZ", "America/New_York");
			TimeZoneInfo.ClearCachedData();
			try
			{
				// No PastTutorial here, so no auto refill: a second after spending 3 the label
				// still reads 5 / 8.
				ServerTimeAt(0);
				EnergyPanel panel = EnergyPanel();
				Engine.Step(2);
				DailyChallengeController.UseEnergy(3);
				Engine.StepSeconds(1);
				Assert.Equal("5 / 8", panel.energyLabel.text);
				Assert.Empty(Engine.Exceptions);
			}
			finally
			{
				Environment.SetEnvironmentVariable("TZ", zone);
				TimeZoneInfo.ClearCachedData();
			}
		}

		[Fact]
		public void NotEnoughEnergyForAMissionAndNotEnoughEaglesToRefill()
		{
			ServerTimeAt(0);
			PastTutorial();
			Host();
			GameObject button = ButtonPrefab();
			Store(button);
			PurchasePopup shop = BalancePopup(button, Monit<ConfirmMonit>("confirm"));
			MissionNotEnoughEnergyPopup popup = EnergyPopup<MissionNotEnoughEnergyPopup>(Monit<ConfirmMonit>("info"));
			// Energy at 0 and 10 eagles, fewer than the 40 a refill costs, so the refill button
			// cannot buy and leads to the balance popup instead.
			DailyChallengeController.UseAllEnergy();
			UserPreferences.HardCurrency = 10;

			// Playing a mission with no energy opens the mission variant of the energy popup with
			// its not-enough title, not its buy title.
			ChallengeMissionSlot.PlayMission(Resources.Load<ChallengeMission>("Worlds/Harbor/Harbor1"), null, true, false);
			Assert.True(popup.notEnoughTitle.activeInHierarchy);
			Assert.False(popup.buyEnergyTitle.activeInHierarchy);
			Tap(popup.refillForEaglesButton);
			Engine.StepSeconds(1);

			Assert.True(shop.gameObject.activeSelf);
			Assert.True(shop.titleNotEnoughtEagles.activeSelf);
			Assert.False(shop.titleNotEnoughCoins.activeSelf);
			List<string> offered = new List<string>();
			foreach (Transform product in shop.content.transform)
			{
				offered.Add(product.GetComponent<PurchaseButton>().titleLabel.text);
			}
			// Both eagle products of the store are offered, the 150 pack first.
			Assert.Equal(new[] { "150 EAGLES", "50 EAGLES" }, offered);
			Tap(shop.exitButton);
			Engine.StepSeconds(1);
			Assert.False(shop.gameObject.activeSelf);
			// Leaving the shop changes nothing: still 10 eagles and 0 energy.
			Assert.Equal(10f, Eagles);
			Assert.Equal(0, DailyChallengeController.GetCurrentEnergy());
			Assert.Empty(Engine.Exceptions);
		}

		// ---- 16. daily reward ----

		internal static DailyRewardPopup DailyPopup()
		{
			// Slots are appended to the prefab's fields list in order, so fields[i] is day i + 1;
			// the tests index it that way.
			return Popup<DailyRewardPopup>("Popup - Daily reward", (p, go) =>
			{
				Set(p, "clickableOverlay", Child(go, "overlay"));
				for (int i = 0; i < 5; i++)
				{
					p.fields.Add(Slot<DailyRewardField>(go, "day " + (i + 1)));
				}
			});
		}

		/// <summary>
		/// Opening the daily popup hides the activities popup; collecting or closing the daily one
		/// brings activities back, which the daily test checks before tapping its back button.
		/// </summary>
		void OpenDaily(TopControl top, ActivitiesMainPopup activities)
		{
			Tap(top.m_buttonActivity);
			Engine.StepSeconds(1);
			Assert.True(activities.gameObject.activeSelf);
			Tap(activities.dailyAwardBtn);
			Engine.StepSeconds(1);
			Assert.False(activities.gameObject.activeSelf);
		}

		[Fact]
		public void DailyRewardDayAfterDayAndBackToDayOneAfterAMissedDay()
		{
			ServerTimeAt(0);
			PastTutorial();
			Host();
			TopControl top = Top();
			ActivitiesMainPopup activities = Activities();
			DailyRewardPopup daily = DailyPopup();

			OpenDaily(top, activities);
			Assert.True(daily.gameObject.activeSelf);
			Assert.True(daily.fields[0].collectButton.activeSelf);
			Assert.True(daily.fields[1].collectTommorowLabel.activeSelf);
			Assert.Equal("200", daily.fields[1].rewardValue.text);
			Tap(daily.fields[0].collectButton);
			Engine.StepSeconds(1);
			Assert.Equal(100f, Coins);
			// Day one pays 100 coins and the saved reward day moves on to 2.
			Assert.Equal(2, ObscuredPrefs.GetInt(DailyRewardController.DAILY_REWARD_DAY));
			Assert.False(daily.gameObject.activeSelf);
			Assert.True(activities.gameObject.activeSelf);

			// Later the same day it is already claimed: the overlay only closes the popup.
			Tap(activities.backButton);
			Engine.StepSeconds(1);
			OpenDaily(top, activities);
			Assert.True(daily.fields[0].collectedLabel.activeSelf);
			Assert.True(daily.fields[1].collectTommorowLabel.activeSelf);
			Assert.False(daily.fields[1].collectButton.activeSelf);
			Tap(Get<GameObject>(daily, "clickableOverlay"));
			Engine.StepSeconds(1);
			Assert.Equal(100f, Coins);
			Assert.False(daily.gameObject.activeSelf);

			// Day after day the next slot pays: coins, eagles and on day 5 a pistol, worn at once.
			for (int day = 2; day <= 5; day++)
			{
				// Each claim raises the saved reward day to day + 1, as the loop's check shows.
				ServerTimeAt((day - 1) * Day);
				Tap(activities.backButton);
				Engine.StepSeconds(1);
				OpenDaily(top, activities);
				Assert.True(daily.fields[day - 2].collectedLabel.activeSelf);
				Tap(daily.fields[day - 1].collectButton);
				Engine.StepSeconds(1);
				Assert.Equal(day + 1, ObscuredPrefs.GetInt(DailyRewardController.DAILY_REWARD_DAY));
			}
			// 100 and 200 coins on days one and two, then the rest of the five slots bring coins
			// to 800 and eagles from 100 to 105.
			Assert.Equal(800f, Coins);
			Assert.Equal(105f, Eagles);
			Assert.Equal("desert_eagle", PersistentDataAccessors.GetEquippedItemInSlot("pistol"));

			// A missed day starts over at day 1.
			ServerTimeAt(6 * Day);
			Tap(activities.backButton);
			Engine.StepSeconds(1);
			OpenDaily(top, activities);
			Assert.True(daily.fields[0].collectButton.activeSelf);
			Assert.False(daily.fields[2].collectButton.activeSelf);
			Tap(daily.fields[0].collectButton);
			Engine.StepSeconds(1);
			Assert.Equal(900f, Coins);
			Assert.Equal(2, ObscuredPrefs.GetInt(DailyRewardController.DAILY_REWARD_DAY));
			Assert.Empty(Engine.Exceptions);
		}

		// ---- 17. login gifts ----

		[Fact]
		public void LoginGiftsOnTheSecondDayAndFirstPayGiftLockedUntilAPayment()
		{
			ServerTimeAt(0);
			PastTutorial();
			Host();
			TopControl top = Top();
			ActivitiesMainPopup activities = Activities();
			ActivityMain_NextDayPopup nextDay = GiftPopup<ActivityMain_NextDayPopup>("Popup - ActivityMain_NextDay");
			ActivityMain_FirstPayGiftPopup firstPay = GiftPopup<ActivityMain_FirstPayGiftPopup>("Popup - FirstPayGiftPopup");
			// The days popup gets only a back button and one slot per prefab reward, named day
			// reward 0, day reward 1 and so on.
			ActivityMain_daysRewardPopup days = Popup<ActivityMain_daysRewardPopup>("Popup - ActivityMain_daysReward", (p, go) =>
			{
				p.backButton = Button(go, "back");
				for (int i = 0; i < p.rewards.Count; i++)
				{
					p.rewardItems.Add(Slot<RewardItem>(go, "day reward " + i));
				}
			});
			Engine.StepSeconds(2);

			// The first day: the next-day gift waits for tomorrow, the first-pay gift for a payment.
			Tap(top.m_buttonActivity);
			Engine.StepSeconds(1);
			Tap(activities.nextDayLobinBtn);
			Engine.StepSeconds(1);
			Assert.True(nextDay.gameObject.activeSelf);
			Assert.True(nextDay.collectTomorrowButton.activeSelf);
			Assert.False(nextDay.collectButton.gameObject.activeSelf);
			Tap(nextDay.backButton);
			Engine.StepSeconds(1);
			Tap(activities.firstPayGiftBtn);
			Engine.StepSeconds(1);
			Assert.True(firstPay.collectTomorrowButton.activeSelf);
			Assert.False(firstPay.collectButton.gameObject.activeSelf);
			Tap(firstPay.backButton);
			Engine.StepSeconds(1);

			// The next day the menu is entered again: the login count goes to 2.
			ServerTimeAt(Day);
			// Destroy takes effect at the end of the frame, so the step lets the old popup go
			// before the new one wakes and only one activities popup exists.
			UnityEngine.Object.Destroy(activities.gameObject);
			Engine.Step();
			activities = Activities();
			Engine.StepSeconds(2);
			Assert.Equal(2, DailyChallengeController.LogindaysCount());
			Tap(top.m_buttonActivity);
			Engine.StepSeconds(1);
			Tap(activities.nextDayLobinBtn);
			Engine.StepSeconds(1);
			Tap(nextDay.collectButton);
			Engine.StepSeconds(1);
			// The next-day gift brings coins from 0 to 1000 and eagles from 100 to 110 and saves
			// next_day_login_reward.
			Assert.Equal(1000f, Coins);
			Assert.Equal(110f, Eagles);
			Assert.True(ObscuredPrefs.GetBool("next_day_login_reward", false));

			Tap(activities.daysAwardBtn);
			Engine.StepSeconds(1);
			Assert.True(days.rewardItems[0].collectButton.activeSelf);
			Assert.True(days.rewardItems[1].collectTommorowLabel.activeSelf);
			Tap(days.rewardItems[0].collectButton);
			Engine.StepSeconds(1);
			// The first days reward adds 500 coins, 1000 to 1500, and the saved days reward count
			// becomes 1.
			Assert.Equal(1500f, Coins);
			Assert.Equal(1, ObscuredPrefs.GetInt(ActivityMain_daysRewardPopup.DAYS_REWARD_DAY, 0));
			Assert.True(days.rewardItems[0].collectedLabel.activeSelf);
			Assert.False(days.rewardItems[1].collectButton.activeSelf);

			// Reopened, the next-day gift shows as collected and pays nothing more.
			Tap(days.backButton);
			Engine.StepSeconds(1);
			Tap(activities.nextDayLobinBtn);
			Engine.StepSeconds(1);
			Assert.True(nextDay.collectedButton.activeSelf);
			Assert.False(nextDay.collectButton.gameObject.activeSelf);
			Assert.Equal(1500f, Coins);
			Assert.Empty(Engine.Exceptions);
		}

		// ---- 18. packs for real money ----

		PMProductsList ShopList(PMPurchaseController.TabType tab, SimpleMonit progress, ConfirmMonit confirm)
		{
			// The list is put under a separate UIPanel object from inside the callback, before it
			// wakes; with the Eagles tab it shows the two eagle packs, with the Packs tab two
			// entries, one of them the armor pack.
			GameObject panel = Make("Shop panel", typeof(UIPanel));
			return Build<PMProductsList>("Products", (l, go) =>
			{
				go.transform.parent = panel.transform;
				l.simplePanel = progress;
				l.confirmPanel = confirm;
				l.confirmCancelPanel = Monit<ConfirmRejectMonit>("confirm or cancel");
				l.extraItems = new GameObject[0];
				l.currentTabType = tab;
			}, typeof(UIGrid));
		}

		/// <summary>
		/// Finds a product button by its shown title; returns null when no title matches.
		/// </summary>
		static PurchaseButton Product(GameObject list, string title)
		{
			foreach (Transform child in list.transform)
			{
				PurchaseButton b = child.GetComponent<PurchaseButton>();
				if (b.titleLabel.text == title)
				{
					return b;
				}
			}
			return null;
		}

		/// <summary>
		/// The shown title is the localized text upper-cased, so titleKey is a localization key,
		/// not the text on screen.
		/// </summary>
		static void AssertShown(SimpleMonit monit, string titleKey)
		{
			Assert.True(monit.gameObject.activeSelf);
			Assert.Equal(Localization.Get(titleKey).ToUpper(), monit.title.text);
		}

		[Fact]
		public void ShopPackFailsUnpaidAndArrivesOncePaid()
		{
			AndroidHost.MUtils host = Host();
			Store(ButtonPrefab());
			SimpleMonit progress = Monit<SimpleMonit>("progress");
			ConfirmMonit confirm = Monit<ConfirmMonit>("confirm");
			PMProductsList list = ShopList(PMPurchaseController.TabType.Eagles, progress, confirm);
			Assert.Equal(2, list.transform.childCount);
			PurchaseButton small = Product(list.gameObject, "50 EAGLES");
			Assert.Equal("$0.99", small.priceLabel.text);

			// The progress popup shows at once on the tap, before any engine step.
			Tap(small);
			AssertShown(progress, "operationInProgressHeader");
			// Two steps let the payment call reach the host and its answer come back: unpaid, so
			// the failure popup replaces the progress one and eagles stay at 100.
			Engine.Step(2);
			Assert.Contains("pay(AndroidInfo, PayCallBack, eagle1)", host.calls);
			AssertShown(confirm, "popuppurchasesucceedfailed");
			Assert.False(progress.gameObject.activeSelf);
			Assert.Equal(100f, Eagles);
			Tap(confirm.confirmButton);

			// From here the host pays: the 150 pack brings eagles from 100 to 250 and saves
			// pay_flag.
			host.nextPaymentPaid = true;
			Tap(Product(list.gameObject, "150 EAGLES"));
			Engine.Step(2);
			Assert.Equal(250f, Eagles);
			AssertShown(confirm, "PopupPurchaseSucceedHeader");
			Assert.StartsWith("150 EAGLES", confirm.message.text);
			Assert.True(ObscuredPrefs.GetBool("pay_flag", false));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void ShortOfEaglesThePopupSellsAPackAndTheEnergyRefillFollows()
		{
			AndroidHost.MUtils host = Host();
			GameObject button = ButtonPrefab();
			Store(button);
			ConfirmMonit confirm = Monit<ConfirmMonit>("confirm");
			PurchasePopup shop = BalancePopup(button, confirm);
			NotEnoughEnergyPopup energy = EnergyPopup<NotEnoughEnergyPopup>(Monit<ConfirmMonit>("info"));
			DailyChallengeController.UseAllEnergy();
			UserPreferences.HardCurrency = 10;
			// ShowBuyPopup opens the energy popup in its buy state; with 10 eagles the refill
			// button opens the balance popup.
			energy.ShowBuyPopup();
			Tap(energy.refillForEaglesButton);
			Engine.StepSeconds(1);

			Tap(Product(shop.content, "50 EAGLES"));
			Engine.Step(2);
			// Unpaid: the problem popup shows, the shop stays open, and eagles and energy are
			// unchanged.
			AssertShown(confirm, "popupproblemheader");
			Assert.True(shop.gameObject.activeSelf);
			Assert.Equal(10f, Eagles);
			Assert.Equal(0, DailyChallengeController.GetCurrentEnergy());
			Tap(confirm.confirmButton);

			// Once paid, the pack and the refill both go through: 10 + 50 - 40 leaves 20 eagles,
			// energy is full at 8 and the shop closes.
			host.nextPaymentPaid = true;
			Tap(Product(shop.content, "50 EAGLES"));
			Engine.StepSeconds(1);
			Assert.Equal(20f, Eagles);
			Assert.Equal(8, DailyChallengeController.GetCurrentEnergy());
			Assert.False(shop.gameObject.activeSelf);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void CzGiftFailsUnpaidThenPaidOnceGrantsItsRewardsAndTheFirstPayGift()
		{
			AndroidHost.MUtils host = Host();
			Store();
			PastTutorial();
			TopControl top = Top();
			ActivitiesMainPopup activities = Activities();
			ConfirmMonit confirm = Monit<ConfirmMonit>("confirm");
			ActivityMain_CZGiftPopup cz = GiftPopup<ActivityMain_CZGiftPopup>("Popup - CZGiftPopup");
			cz.confirmPanel = confirm;
			// Both are set after the popup woke; the test only needs them by the time collect is
			// tapped.
			cz.restoreButton = Child(cz.gameObject, "restore");
			ActivityMain_FirstPayGiftPopup firstPay = GiftPopup<ActivityMain_FirstPayGiftPopup>("Popup - FirstPayGiftPopup");
			Engine.Step();

			Tap(top.m_buttonActivity);
			Engine.StepSeconds(1);
			Tap(activities.CZGiftBtn);
			Engine.StepSeconds(1);
			Tap(cz.collectButton);
			Engine.Step(2);
			// The host records the payment request for the czgift product; unpaid, it grants
			// nothing: coins stay at 0 and eagles at 100.
			Assert.Contains("pay(AndroidInfo, PayCallBack, czgift)", host.calls);
			AssertShown(confirm, "popuppurchasesucceedfailed");
			Assert.Equal(0f, Coins);
			Assert.Equal(100f, Eagles);
			Tap(confirm.confirmButton);

			host.nextPaymentPaid = true;
			Tap(cz.collectButton);
			Engine.StepSeconds(1);
			// Paid, the CZ gift adds 5000 coins and 50 eagles (100 to 150).
			Assert.Equal(5000f, Coins);
			Assert.Equal(150f, Eagles);
			AssertShown(confirm, "PopupPurchaseSucceedHeader");
			Assert.False(cz.gameObject.activeSelf);

			// Owned now: the gift shows as collected and offers no second purchase.
			Tap(activities.CZGiftBtn);
			Engine.StepSeconds(1);
			Assert.True(cz.collectedButton.activeSelf);
			Assert.False(cz.collectButton.gameObject.activeSelf);
			Tap(cz.backButton);
			Engine.StepSeconds(1);

			// The first payment unlocks the first-pay gift.
			Tap(activities.firstPayGiftBtn);
			Engine.StepSeconds(1);
			Tap(firstPay.collectButton);
			Engine.StepSeconds(1);
			// The first-pay gift then adds 20 eagles (150 to 170) and 1500 coins (5000 to 6500)
			// and saves first_pay_gift.
			Assert.Equal(170f, Eagles);
			Assert.Equal(6500f, Coins);
			Assert.True(ObscuredPrefs.GetBool("first_pay_gift", false));
			Assert.Empty(Engine.Exceptions);
		}

		// ---- 19. restore purchases ----

		[Fact]
		public void RestoreButtonBringsBackAPaidPackWhileTheShopListIsOpen()
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
			Engine.Step();
			Host();
			Store(ButtonPrefab());
			SimpleMonit progress = Monit<SimpleMonit>("Operation In Progress");
			// Each monit gets its own named parent object, made active by Make, before the list is
			// built.
			progress.transform.parent = Make("OperationInProgressPopup").transform;
			ConfirmMonit info = Monit<ConfirmMonit>("InfoPanel");
			info.transform.parent = Make("InfoPanelPopup").transform;
			PMProductsList list = ShopList(PMPurchaseController.TabType.Packs, progress, info);
			PurchaseButton pack = Product(list.gameObject, "ARMOR PACK");
			Assert.Equal(2, list.transform.childCount);
			// The product button offers no restore of its own.
			Assert.False(pack.restoreButton.activeSelf);
			// The restore button is its own object carrying ButtonRestorePurchases, apart from the
			// product list.
			GameObject restore = Make("Restore purchases", typeof(ButtonRestorePurchases));
			GearItem vest = Resources.Load<GearItem>("Gear/armor_vest");
			Assert.False(PersistentDataAccessors.ItemIsBought(vest));

			// Only a test's own call records a payment in the store.
			IAPsManagerEditor.GetInstance().AddPurchasedProduct("armor_pack");
			// The tap shows the restore header at once; the pack's vest is granted and armor_pack
			// saved, but no coins arrive and the open list keeps its two entries.
			Tap(restore);
			AssertShown(info, "PopupRestoreHeader");
			Assert.False(progress.gameObject.activeSelf);
			Assert.True(PersistentDataAccessors.ItemIsBought(vest));
			Assert.True(ObscuredPrefs.GetBool("armor_pack", false));
			Assert.Equal(0f, Coins);
			Assert.Equal(2, list.transform.childCount);
			Assert.Empty(Engine.Exceptions);
		}

		// ---- 20. special offers and promotions ----

		static PromotionController Banner(ConfirmMonit info)
		{
			// Fields are set by name through Set; with no promotion the banner's name shows the
			// generic header, which the tests use to see that no promotion is current.
			return Build<PromotionController>("Promotion banner", (c, go) =>
			{
				Set(c, "InfoPopup", info);
				Set(c, "promotionName", Child(go, "name", typeof(UILabelExt)).GetComponent<UILabelExt>());
				Set(c, "promotionTimeLeft", Child(go, "time left", typeof(UILabelExt)).GetComponent<UILabelExt>());
				Set(c, "baner", Child(go, "banner", typeof(UISprite)).GetComponent<UISprite>());
				Set(c, "promoTimer", Child(go, "timer", typeof(PromoTimer)).GetComponent<PromoTimer>());
				Set(c, "freeEaglesBaner", "banner_free_eagles");
				Set(c, "genericPackBaner", "banner_packs");
			});
		}

		static string BannerName(PromotionController banner)
		{
			return Get<UILabelExt>(banner, "promotionName").text;
		}

		SpecialOfferPopup Offer(ConfirmMonit info, SimpleMonit progress)
		{
			return Build<SpecialOfferPopup>("Special offer", (p, go) =>
			{
				p.confirmButtonGO = Child(go, "buy", typeof(UISprite));
				p.rejectButtonGO = Child(go, "give up", typeof(UISprite));
				p.softCurrencyIcon = Child(go, "soft icon");
				p.hardCurrencyIcon = Child(go, "hard icon");
				p.weaponLabel1 = Text(go, "line 1");
				p.weaponLabel2 = Text(go, "line 2");
				p.weaponLabel3 = Text(go, "line 3");
				p.headerText = Text(go, "header");
				p.headerTextLittle = Text(go, "small header");
				p.itemImage = Icon(go, "image");
				p.previousPriceText = Text(go, "old price");
				p.currentPriceText = Text(go, "price");
				p.currentPriceTextBig = Text(go, "big price");
				p.currentPriceTextCenter = Text(go, "centre price");
				p.currenciesGO = Child(go, "currencies");
				p.goldLabel = Text(p.currenciesGO, "coins");
				p.eaglesLabel = Text(p.currenciesGO, "eagles");
				p.promoTimer = Child(go, "timer", typeof(PromoTimer)).GetComponent<PromoTimer>();
				p.confirmMonit = info;
				p.simpleMonit = progress;
				// Hidden before it wakes, so it only appears when a promotion shows it.
				p.SetThisVisible(false);
			});
		}

		/// <summary>
		/// pairs must alternate key and value: Engage("X", "productID", "p", "duration", 3600L)
		/// gives engageAction X, productID p and duration 3600. The heading is always ARMOR WEEK.
		/// </summary>
		static DeltaEngageParams Engage(string action, params object[] pairs)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object> { { "engageAction", action } };
			for (int i = 0; i < pairs.Length; i += 2)
			{
				parameters[(string)pairs[i]] = pairs[i + 1];
			}
			return GameAnalytics.GetEngageParams(new Dictionary<string, object> { { "parameters", parameters }, { "heading", "ARMOR WEEK" } }, true);
		}

		[Fact]
		public void SpecialOfferPackOnTheBannerFailsUnpaidAndOncePaidIsNotOfferedAgain()
		{
			AndroidHost.MUtils host = Host();
			Store();
			ConfirmMonit info = Monit<ConfirmMonit>("info");
			PromotionController banner = Banner(info);
			SpecialOfferPopup offer = Offer(info, Monit<SimpleMonit>("progress"));
			GearItem vest = Resources.Load<GearItem>("Gear/armor_vest");
			Engine.Step();
			Assert.Equal(Localization.Get("topBarPromotionGenericHeader"), BannerName(banner));

			// The engage service's answer: the promo pack against its base pack, for an hour.
			DeltaEngageParams engage = Engage("SPECIAL_OFFER_IAP", "productID", "armor_pack_promo", "baseProductID", "armor_pack", "duration", 3600L);
			GameAnalytics.instance.SetIAPPromo(engage, banner.gameObject, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.True(offer.confirmButtonGO.activeSelf);
			// The offer compares the promo pack with its base pack: $4.99 now against $9.99
			// before, with 2000 coins in the pack.
			Assert.Equal("200% MORE VALUE!", offer.headerText.text);
			Assert.Equal("$9.99", offer.previousPriceText.text);
			Assert.Equal("$4.99", offer.currentPriceTextCenter.text);
			Assert.Equal("2000", offer.goldLabel.text);
			Assert.Equal("ARMOR PACK PROMO", BannerName(banner));
			Engine.Step();
			Assert.Matches("^(01:00:00|00:59:[0-5][0-9])$", Get<UILabelExt>(banner, "promotionTimeLeft").text);
			Assert.StartsWith("TIME LEFT: ", offer.headerTextLittle.mainLabel.text);

			Tap(offer.confirmButtonGO);
			Engine.StepSeconds(1);
			Assert.Contains("pay(AndroidInfo, PayCallBack, armor_pack_promo)", host.calls);
			AssertShown(info, "PopupPurchaseSucceedFailed");
			Assert.Equal(0f, Coins);
			Assert.False(PersistentDataAccessors.ItemIsBought(vest));
			Tap(info.confirmButton);

			host.nextPaymentPaid = true;
			Tap(offer.confirmButtonGO);
			Engine.StepSeconds(1);
			// Paid, the promo pack adds 2000 coins, 20 eagles (100 to 120) and the vest; the promo
			// list empties and the banner returns to the generic header.
			Assert.Equal(2000f, Coins);
			Assert.Equal(120f, Eagles);
			Assert.True(PersistentDataAccessors.ItemIsBought(vest));
			AssertShown(info, "PopupPurchaseSucceedHeader");
			Assert.False(offer.confirmButtonGO.activeSelf);
			Assert.Empty(PeriodicalPromotions.GetCurrIAPPromos());
			Assert.Equal(Localization.Get("topBarPromotionGenericHeader"), BannerName(banner));

			// Owned now: the same offer is not shown again.
			GameAnalytics.instance.SetIAPPromo(engage, banner.gameObject, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.False(offer.confirmButtonGO.activeSelf);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AnAk47PromoOpensThePromotionPopupWhichFailsUnpaidAndCanBeGivenUp()
		{
			AndroidHost.MUtils host = Host();
			Store();
			ConfirmMonit info = Monit<ConfirmMonit>("info");
			ConfirmRejectMonit giveUp = Monit<ConfirmRejectMonit>("give up?");
			PromotionController banner = Banner(info);
			PromotionPopup promo = Build<PromotionPopup>("Promotion popup", (p, go) =>
			{
				p.confirmButtonGO = Child(go, "buy", typeof(UISprite));
				p.rejectButtonGO = Child(go, "give up", typeof(UISprite));
				p.softCurrencyGO = Child(go, "coins");
				p.hardCurrencyGO = Child(go, "eagles");
				p.confirmButtonText = Text(p.confirmButtonGO, "label");
				p.goldLabel = Text(go, "coin amount");
				p.eaglesLabel = Text(go, "eagle amount");
				p.weaponLabel1 = Text(go, "line 1");
				p.weaponLabel2 = Text(go, "line 2");
				p.headerText = Text(go, "header");
				p.previousPriceText = Text(go, "old price");
				p.currentPriceText = Text(go, "price");
				p.promoNameText = Text(go, "name");
				p.timerText = Text(go, "timer");
				p.itemImage = Icon(go, "image");
				p.promoTimer = Child(go, "promo timer", typeof(PromoTimer)).GetComponent<PromoTimer>();
				p.confirmRejectMonit = giveUp;
				p.confirmMonit = info;
				p.simpleMonit = Monit<SimpleMonit>("progress");
				p.SetThisVisible(false);
			});
			// A special offer popup exists as well; the checks below show the promotion popup is
			// the one that opens for this product.
			Offer(info, Monit<SimpleMonit>("progress"));
			Engine.Step();

			// Two hours, 7200 seconds, for the golden ak promo against its base product.
			GameAnalytics.instance.SetIAPPromo(Engage("SPECIAL_OFFER_IAP", "productID", "golden_ak_promo", "baseProductID", "golden_ak", "duration", 7200L), banner.gameObject, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.True(promo.confirmButtonGO.activeSelf);
			// The promo sells at $9.99 against $19.99 before, and the banner names the promo.
			Assert.Equal("BUY $9.99", promo.confirmButtonText.text);
			Assert.Equal("$19.99", promo.previousPriceText.text);
			Assert.EndsWith("AK 47 GOLDEN PACK", promo.promoNameText.text);
			Assert.Equal("ak-47_desert_sprite", promo.itemImage.spriteName);
			Assert.Equal("GOLDEN AK PROMO", BannerName(banner));

			Tap(promo.confirmButtonGO);
			Engine.StepSeconds(1);
			Assert.Contains("pay(AndroidInfo, PayCallBack, golden_ak_promo)", host.calls);
			AssertShown(info, "PopupPurchaseSucceedFailed");
			Tap(info.confirmButton);

			// Giving up asks first; confirming hides the promo without granting the weapon, and
			// eagles stay at 100.
			Tap(promo.rejectButtonGO);
			AssertShown(giveUp, "confirmationConfirm");
			Tap(giveUp.confirmButton);
			Engine.StepSeconds(1);
			Assert.False(promo.confirmButtonGO.activeSelf);
			Assert.False(PersistentDataAccessors.ItemIsBought(Resources.Load<GearItem>("Weapons/golden_ak")));
			Assert.Equal(100f, Eagles);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void CurrencyBonusWaitsForTheOpenOfferAndPaysOnConfirm()
		{
			Host();
			Store();
			ConfirmMonit info = Monit<ConfirmMonit>("info");
			SpecialOfferPopup offer = Offer(info, Monit<SimpleMonit>("progress"));
			CurrencyBonusPopup bonus = Build<CurrencyBonusPopup>("Currency bonus", (p, go) =>
			{
				p.confirmButtonGO = Child(go, "collect");
				p.headerText = Text(go, "header");
				p.descriptionText = Text(go, "description");
				p.currencyAmountText = Text(go, "amount");
				p.hardCurrencyIcon = Child(go, "eagle");
				p.softCurrencyIcon = Child(go, "coin");
			}, typeof(AudioSource));
			// Hidden before any promo so its collect button starts off.
			bonus.Hide();
			Engine.Step();

			// No duration or base product: the offer shows the engage heading as its header and
			// the product's price in the big price label.
			GameAnalytics.instance.SetIAPPromo(Engage("SPECIAL_OFFER_IAP", "productID", "armor_pack"), info.gameObject, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.True(offer.confirmButtonGO.activeSelf);
			Assert.Equal("ARMOR WEEK", offer.headerText.text);
			Assert.Equal("$9.99", offer.currentPriceTextBig.text);
			DeltaEngageParams gift = Engage("CURRENCY_BONUS", "virtualCurrencyName", "PREMIUM", "virtualCurrencyAmount", 30L);
			// PREMIUM is not a soft currency, so the bonus is paid in eagles and shows the eagle
			// icon; while the offer is open its collect button stays hidden.
			bonus.Show(gift.currencyAmount, GameAnalytics.IsCurrencyTypeSoft(gift.currencyName), gift.messageHead, gift.messageBody);
			Assert.False(bonus.confirmButtonGO.activeSelf);

			// Rejecting the offer lets the waiting bonus show; collecting it adds 30 eagles, 100
			// to 130.
			Tap(offer.rejectButtonGO);
			Assert.True(bonus.confirmButtonGO.activeSelf);
			Assert.Equal("30", bonus.currencyAmountText.text);
			Assert.True(bonus.hardCurrencyIcon.activeSelf);
			Assert.False(offer.confirmButtonGO.activeSelf);
			Tap(bonus.confirmButtonGO);
			Assert.Equal(130f, Eagles);
			Assert.False(bonus.confirmButtonGO.activeSelf);
			Assert.Empty(Engine.Exceptions);
		}

		// ---- 21. rewarded ads ----

		[Fact]
		public void NoAdIsOfferedOrWatchedSoNoEaglesArrive()
		{
			Host();
			Store();
			ConfirmMonit info = Monit<ConfirmMonit>("info");
			// The static default view is cleared before the map wakes, so the map starts from its
			// own defaultDefaultView, mainScreen.
			UIMap.defaultView = string.Empty;
			GameObject packs = null;
			Build<UIMap>("UI Root", (m, go) =>
			{
				m.defaultDefaultView = "mainScreen";
				foreach (string name in new[] { "mainScreen", "packs" })
				{
					UINode node = Child(go, name, typeof(UINode)).GetComponent<UINode>();
					node.view = Child(node.gameObject, name + " view");
					node.view.SetActive(false);
					node.trackHistory = true;
					// The loop runs mainScreen then packs, so packs ends as the packs node's view.
					packs = node.view;
				}
			});
			PromotionController banner = Banner(info);
			// The callback only adds a child named playing; no field of the advert popup is set.
			AdvertPopup advert = Build<AdvertPopup>("Advert popup", (p, go) => Child(go, "playing"));
			NotEnoughEnergyPopup energy = EnergyPopup<NotEnoughEnergyPopup>(info);
			Engine.Step();

			// The banner keeps looking for an ad and stays on the packs offer.
			Engine.StepSeconds(6);
			Assert.Equal(Localization.Get("topBarPromotionGenericHeader"), BannerName(banner));
			Tap(banner);
			Engine.Step();
			Assert.True(packs.activeSelf);

			bool? rewarded = null;
			// With no ad available the advert popup stays closed and the callback is never called,
			// so rewarded stays null.
			advert.Show(Adverts.Type.rewarded, "freeEagles", r => rewarded = r);
			Assert.False(advert.gameObject.activeSelf);
			Assert.Null(rewarded);

			// Short of energy, only the eagles refill is offered.
			energy.ShowBuyPopup();
			Assert.True(energy.RefillObj.activeSelf);
			Assert.False(energy.AdObj.activeSelf);
			Assert.False(info.gameObject.activeSelf);
			Assert.Equal(100f, Eagles);
			Assert.Empty(Engine.Exceptions);
		}

		// ---- 22. mystery boxes ----

		[Fact]
		public void MysteryBoxesOpenOneAfterAnotherUntilNoneIsLeft()
		{
			Host();
			MysteryBoxItem box = Resources.Load<MysteryBoxItem>("Gear/mystery_box");
			PersistentDataAccessors.AddItemFree(box, 2);
			GameObject holder = new GameObject("prefabs");
			holder.SetActive(false);
			GameObject content = Child(holder, "MysteryBoxContent");
			// The content prefab holds object, with a BoxCollider, then model and Bone002 under
			// it; the test taps object.
			Child(Child(Child(content, "object", typeof(BoxCollider)), "model"), "Bone002");
			GameObject menu = Make("Menu UI");
			MysteryBoxScreen screen = Build<MysteryBoxScreen>("Mystery box screen", (m, go) =>
			{
				m.mysteryBox = box;
				m.contentPrefab = content;
				m.UIToDisable = menu;
				Child(go, "rays", typeof(UIWidget));
				Text(go, "you got");
				Child(Child(go, "tap to open", typeof(UIWidget)), "label - outline", typeof(UIWidget));
			});
			List<int> coins = new List<int>();
			List<int> eagles = new List<int>();
			// Each reward the box gives is sorted by type: CoinItem amounts go to coins, any other
			// item's amount to eagles.
			EvtDelegate<GearItem, int> got = (item, amount) => (item is CoinItem ? coins : eagles).Add(amount);
			Evt<GearItem, int>.Register("geItemFromMysteryBox", got);
			// finally unregisters the delegate even when an assertion fails, so it does not
			// outlive the test.
			try
			{
				// Showing at start hides the menu UI and puts a clone of the content prefab under
				// the screen within one step.
				Make("Show at start", typeof(ShowMysteryBoxAtStart));
				Engine.Step();
				Assert.False(menu.activeSelf);
				Assert.NotNull(screen.transform.Find("MysteryBoxContent(Clone)"));
				Transform boxTap = screen.transform.Find("MysteryBoxContent(Clone)/object");

				// A tap on the box opens it; a tap while it spins in is not taken.
				Tap(boxTap);
				// The first tap comes while the box spins in, so both boxes are still owned.
				Assert.Equal(2, PersistentDataAccessors.AmountOfItem(box));
				for (int opened = 1; opened <= 2; opened++)
				{
					// 1.5 s lets the box settle so the tap opens one, and 3.2 s lets the reward
					// show end before the next box.
					Engine.StepSeconds(1.5f);
					Tap(boxTap);
					Assert.Equal(2 - opened, PersistentDataAccessors.AmountOfItem(box));
					Assert.StartsWith("you got ", screen.transform.Find("you got").GetComponent<UIText>().text);
					Engine.StepSeconds(3.2f);
				}
			}
			finally
			{
				Evt<GearItem, int>.Unregister("geItemFromMysteryBox", got);
			}
			// Two boxes, two rewards: coins 100 to 300 each, eagles 5 to 10 each; coins start at 0
			// and eagles at 100, so the totals are these sums.
			Assert.Equal(2, coins.Count + eagles.Count);
			Assert.All(coins, a => Assert.InRange(a, 100, 300));
			Assert.All(eagles, a => Assert.InRange(a, 5, 10));
			Assert.Equal(coins.Sum(), (int)Coins);
			Assert.Equal(100 + eagles.Sum(), (int)Eagles);
			// After the last box the menu is active again and the content clone is gone.
			Assert.True(menu.activeSelf);
			Assert.Null(screen.transform.Find("MysteryBoxContent(Clone)"));
			Assert.Empty(Engine.Exceptions);
		}
	}
}
