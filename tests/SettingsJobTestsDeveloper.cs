/*
 * Covers developer mode, which a sequence of taps on the credits screen's three buttons unlocks,
 * and what its menu's actions leave saved after Restart; another test drives the in-game developer
 * panel with simulated mouse input. A second class covers the weapon-upgrade menu guide, the
 * upgrade screen's tooltip steps, the queued tutorial popups and the reminders. Each builder
 * assigns every field while its root is off, then switches it on and steps once. Tests tap
 * buttons, dispatch named events or send animation messages, step the engine and then check
 * labels, active flags and values in saved preferences.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityHelpers;
using Xunit;
using static Tests.SettingsScene;

namespace Tests
{
	/// <summary>Developer mode.</summary>
	public class SettingsDeveloperTests : SettingsTest
	{
		/// <summary>
		/// Handles on the credits buttons' owner, the developer toggle, the developer panel and its
		/// buttons, returned by Scene so the tests can tap them.
		/// </summary>
		class Dev
		{
			public DeveloperOptions options;
			public GameObject toggle, panel;
			public UIButton addMoney, unlockWorld;
			public EngageURLSwitchButton engage;
			public ForceWinMission forceWin;
		}

		/// <summary>The credits screen with its three buttons, the top bar's developer button, and the developer menu wired to MainMenuLogic.</summary>
		static Dev Scene()
		{
			// The persistent assets get the list of all worlds' missions before MainMenuLogic is
			// made; after Restart the first test checks that Harbor is unlocked and that Metro's
			// first mission is still locked.
			MonoSingleton<PersistentAssets>.instance.allWorldsMissions = Resources.Load<AllChallengeMissions>("Worlds/AllWorlds");
			Dev d = new Dev();
			GameObject credits = Inactive("Credits");
			d.options = credits.AddComponent<DeveloperOptions>();
			d.options.galnoviaButton = Child<UIButtonDelegate>(credits, "Credit1");
			d.options.diveButton = Child<UIButtonDelegate>(credits, "Credit2");
			d.options.factoryButton = Child<UIButtonDelegate>(credits, "Credit3");
			credits.SetActive(true);
			MainMenuLogic logic = Make("MainMenu", typeof(MainMenuLogic)).GetComponent<MainMenuLogic>();
			d.toggle = Make("DeveloperButton", typeof(DeveloperButtonToggle));
			GameObject menu = Inactive("DeveloperOptions");
			menu.AddComponent<MenuDeveloperOptions>();
			d.panel = Child(menu, "Panel");
			// The panel starts hidden; the first test expects it shown only after the right combo
			// followed by a tap on the developer toggle.
			d.panel.SetActive(false);
			d.addMoney = Child<UIButton>(d.panel, "AddMoney");
			// Add Money and Unlock Next World call MainMenuLogic's methods directly through
			// EventDelegate.
			d.addMoney.onClick.Add(new EventDelegate(logic.AddMoney));
			d.unlockWorld = Child<UIButton>(d.panel, "UnlockNextWorld");
			d.unlockWorld.onClick.Add(new EventDelegate(logic.UnlockNextWorld));
			d.engage = Child<EngageURLSwitchButton>(d.panel, "Engage");
			// The Engage button's label, which the first test reads as ENGAGE LIVE and then, after
			// a tap, as ENGAGE DEBUG.
			Child<UILabelExt>(d.engage.gameObject, "Label");
			d.forceWin = Child<ForceWinMission>(d.panel, "ForceWin");
			menu.SetActive(true);
			Engine.Step();
			return d;
		}

		/// <summary>
		/// Taps the credit buttons in the given order: GALNOVIA maps to the first button, DIVE to
		/// the second, and any other value to the third.
		/// </summary>
		static void Press(Dev d, params DeveloperOptions.CreditButtons[] combo)
		{
			foreach (DeveloperOptions.CreditButtons b in combo)
			{
				Tap(b == DeveloperOptions.CreditButtons.GALNOVIA ? d.options.galnoviaButton : b == DeveloperOptions.CreditButtons.DIVE ? d.options.diveButton : d.options.factoryButton);
			}
		}

		/// <summary>
		/// One-letter aliases of the three credit buttons, used to write combos compactly.
		/// </summary>
		const DeveloperOptions.CreditButtons G = DeveloperOptions.CreditButtons.GALNOVIA, D = DeveloperOptions.CreditButtons.DIVE, F = DeveloperOptions.CreditButtons.FACTORY;

		[Fact]
		public void TheCreditsComboOpensTheDeveloperMenuWhoseActionsAreKept()
		{
			Dev d = Scene();
			// The accepted combo: first, first, second, second, third, third, first.
			Press(d, G, G, D, D, F, F, G);
			Tap(d.toggle);
			Assert.True(d.panel.activeSelf);
			// A step is needed before the Engage label is read.
			Engine.Step();
			Assert.Equal("ENGAGE LIVE", d.engage.GetComponentInChildren<UILabelExt>().text);

			Tap(d.engage);
			Assert.Equal("ENGAGE DEBUG", d.engage.GetComponentInChildren<UILabelExt>().text);
			Tap(d.addMoney);
			// After Add Money the test expects 200000 soft currency and 1100 hard currency in the
			// running session.
			Assert.Equal(200000f, UserPreferences.SoftCurrency);
			Assert.Equal(1100f, UserPreferences.HardCurrency);
			Tap(d.unlockWorld);
			// Unlocking the next world requests a quit, so its effects are checked only after
			// Restart.
			Assert.True(Engine.QuitRequested);

			Restart();
			Assert.True(DeveloperOptions.DevelopersOptionsUnlocked);
			Assert.True(GameAnalytics.IsEngageURLDebug());
			Assert.True(TutorialManager.TutorialPassed());
			// Restart brings back the saved state: the expected hard currency is 1000000 here, not
			// the 1100 seen before the quit, together with a finished tutorial, every Harbor
			// mission unlocked and finished, and a saved ak-47 damage of 7.
			Assert.Equal(1000000f, UserPreferences.HardCurrency);
			ChallengeMissionSet harbor = Resources.Load<ChallengeMissionSet>("Worlds/Harbor/Harbor");
			Assert.All(harbor.missions, m => Assert.True(!m.Locked && m.HasAlreadyFinishedMission));
			Assert.False(harbor.boss[0].Locked);
			Assert.True(Resources.Load<ChallengeMissionSet>("Worlds/Metro/Metro").missions[0].Locked);
			Assert.Equal(7, ObscuredPrefs.GetInt("ak-47_damage"));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AWrongPressInTheComboKeepsDeveloperModeLocked()
		{
			Dev d = Scene();
			// The right combo with an extra press of the first button after the first press of the
			// second; the toggle, the force-win tap and every unlock flag are then expected to do
			// nothing.
			Press(d, G, G, D, G, D, F, F, G);
			Tap(d.toggle);
			Tap(d.forceWin);
			Assert.False(d.panel.activeSelf);
			Assert.False(DeveloperOptions.DevelopersOptionsUnlocked);
			Assert.False(TutorialManager.TutorialPassed());
			Assert.False(Engine.QuitRequested);
		}

		[Fact]
		public void ThePanelsSliderSetsTheEnemyBalanceMultiplierAndHideHidesIt()
		{
			// The unlock flag is set directly, so the panel shows without the credits combo.
			DeveloperOptions.DevelopersOptionsUnlocked = true;
			GameObject briefing = Inactive("InGameBriefing");
			// An in-game briefing with its OK button exists before the developer UI is made.
			briefing.AddComponent<InGameBriefing>().okButton = Child(briefing, "Ok");
			briefing.SetActive(true);
			DeveloperModeUi ui = Make("DeveloperModeUi", typeof(DeveloperModeUi)).GetComponent<DeveloperModeUi>();
			ui.mainCamera = Make("MainCamera", typeof(Camera)).GetComponent<Camera>();
			ui.mainOutlineCamera = Make("OutlineCamera", typeof(Camera)).GetComponent<Camera>();

			// At 1280x720 the start balance slider spans x 233-1167, y 281-341 from the top; the Hide button y 90-150.
			Input.mousePosition = new Vector3(700f, 720f - 300f);
			// y is measured from the bottom, so 720 - 300 puts the pointer 300 from the top,
			// inside the slider's 281 to 341 band; x 700 is halfway along 233 to 1167 (467 of
			// 934), and the test expects that point to give 1.05.
			Input.SetMouseButton(0, true);
			Engine.Step();
			Assert.Equal(1.05f, DeveloperModeUi.startBalanceMultiplier, 3);
			Assert.True(ui.show);

			// The button is released first, so the next press is a new one.
			Input.SetMouseButton(0, false);
			// x 300, y 120 from the top falls inside the Hide button's band of 90 to 150, and the
			// press hides the panel.
			Input.mousePosition = new Vector3(300f, 720f - 120f);
			Input.SetMouseButton(0, true);
			Engine.Step();
			Assert.False(ui.show);
			Assert.Empty(Engine.Exceptions);
		}
	}

	/// <summary>Menu guides and tutorial popups.</summary>
	public class SettingsGuideTests : SettingsTest
	{
		/// <summary>
		/// Each guide test starts with no default view and English localization loaded, so labels
		/// compare with English text.
		/// </summary>
		public SettingsGuideTests()
		{
			UIMap.defaultView = string.Empty;
			LocalizationExtension.LoadJSONLocalization();
			Localization.language = "English";
		}

		/// <summary>
		/// Builds a UIMap with one UINode per name, each with an inactive child view named after
		/// the node plus View; the tests show a node by passing its name to UIMap.Show.
		/// </summary>
		static UIMap Map(params string[] nodes)
		{
			GameObject root = Inactive("UI Root");
			UIMap map = root.AddComponent<UIMap>();
			foreach (string name in nodes)
			{
				UINode node = Child<UINode>(root, name);
				node.view = Child(node.gameObject, name + "View");
				node.view.SetActive(false);
			}
			root.SetActive(true);
			return map;
		}

		class Guide
		{
			public MenuGuideManager manager;
			public GameObject arsenal, upgrade, specOps;
			public UILabel label;
		}

		/// <summary>The weapon-upgrade guide in two steps (arsenal, then upgrade), and a menu item locked until the guide's second step.</summary>
		static Guide GuideScene()
		{
			Map("harborIn");
			Guide g = new Guide();
			g.arsenal = Make("ArsenalButton", typeof(BoxCollider));
			g.upgrade = Make("UpgradeButton", typeof(BoxCollider));
			g.specOps = Inactive("SpecOpsButton");
			// The menu item is tied to the weapon-upgrade guide's key 2: its lock icon and
			// disabled collider are expected until the guide's second step.
			LockWhenGuideNotFinish lockItem = g.specOps.AddComponent<LockWhenGuideNotFinish>();
			g.specOps.AddComponent<BoxCollider>();
			lockItem.lockIcon = Child(g.specOps, "Lock");
			lockItem.guideType = MenuGuideManager.GuideType_Mainmenu.GuideWeaponUpgrade;
			lockItem.guideKey = 2;
			g.specOps.SetActive(true);

			GameObject root = Inactive("MenuGuideManager");
			g.manager = root.AddComponent<MenuGuideManager>();
			g.manager.missionSet = Resources.Load<ChallengeMissionSet>("Worlds/Harbor/Harbor");
			g.manager.guideInstruction = Child(root, "Instruction");
			g.label = Child<UILabel>(g.manager.guideInstruction, "Label");
			g.label.gameObject.AddComponent<UIExtendedLocalize>();
			g.manager.arrow = Child(root, "Arrow");
			g.manager.blocker = Child(root, "Blocker");
			// Two steps, each with a 0.5 s delay, which the tests pass by stepping 0.6 s; only the
			// first step shows the arrow.
			g.manager.weaponUpgradeDatas.Add(new GuideData { highLightTargetObj = g.arsenal, delayTime = 0.5f, localizeKey = "Hint1", highLightTargetSkip = true, showArrow = true });
			g.manager.weaponUpgradeDatas.Add(new GuideData { highLightTargetObj = g.upgrade, delayTime = 0.5f, localizeKey = "Hint2", highLightTargetSkip = true });
			root.SetActive(true);
			Engine.Step();
			return g;
		}

		[Fact]
		public void TheUpgradeGuideLeadsStepByStepAndUnlocksTheMenuOnce()
		{
			// The test sets this mission lock flag to false; the next test leaves it unset and
			// expects no guide.
			ObscuredPrefs.SetBool(ChallengeMission.MISSION_LOCK_KEY + "Start_666", false);
			Guide g = GuideScene();
			Assert.False(g.specOps.GetComponent<BoxCollider>().enabled);

			UIMap.Show("harborIn");
			Engine.StepSeconds(0.6f);
			Assert.True(g.manager.blocker.activeSelf);
			Assert.True(g.manager.arrow.activeSelf);
			Assert.Equal("Upgrade your weapons in the armory.", g.label.text);
			// A tap on the blocker does not advance the guide; only the tap on the highlighted
			// arsenal button does.
			Tap(g.manager.blocker);
			Assert.Equal("Upgrade your weapons in the armory.", g.label.text);

			Tap(g.arsenal);
			Engine.StepSeconds(0.6f);
			Assert.Equal("Boosts help when a mission gets hard.", g.label.text);
			// Reaching the second step hides the menu item's lock icon.
			Assert.False(g.specOps.transform.Find("Lock").gameObject.activeSelf);
			// The tap on the second target ends the guide, hides the blocker and the instruction,
			// and enables the item's collider.
			Tap(g.upgrade);
			Assert.False(g.manager.blocker.activeSelf);
			Assert.False(g.manager.guideInstruction.activeSelf);
			Assert.True(g.specOps.GetComponent<BoxCollider>().enabled);

			Restart();
			// Localization is loaded again after Restart, as in the constructor; the guide,
			// finished once, is expected not to show again.
			LocalizationExtension.LoadJSONLocalization();
			g = GuideScene();
			UIMap.Show("harborIn");
			Engine.StepSeconds(0.6f);
			Assert.False(g.manager.blocker.activeSelf);
			Assert.True(g.specOps.GetComponent<BoxCollider>().enabled);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void NoGuideBeforeTheSecondMissionOpens()
		{
			Guide g = GuideScene();
			UIMap.Show("harborIn");
			Engine.StepSeconds(0.6f);
			Assert.False(g.manager.blocker.activeSelf);
			// Without the flag the guide key stays 0, so the item stays locked.
			Assert.Equal(0, MenuGuideManager.GetGuidekey(MenuGuideManager.GuideType_Mainmenu.GuideWeaponUpgrade));
			Assert.True(g.specOps.transform.Find("Lock").gameObject.activeSelf);
		}

		[Fact]
		public void UpgradeScreenTooltipsPointAtTheUpgradeThenTheDelivery()
		{
			// The tutorial is marked completed before the tooltip step is built.
			ObscuredPrefs.SetInt(TutorialManager.TUTORIAL_STEP, (int)TutorialManager.TutorialState.stateTutorialCompleted);
			GameObject stepGo = Inactive("MenuTutorialStep");
			MenuTutorialStep step = stepGo.AddComponent<MenuTutorialStep>();
			step.positioningCamera = Make("UICamera", typeof(Camera)).GetComponent<Camera>();
			step.fade = Child<FadeWithRectHole>(stepGo, "Fade");
			step.blocker = Child(stepGo, "Blocker");
			step.clicker = Child<BoxCollider>(stepGo, "Clicker");
			step.clickerWidget = step.clicker.gameObject.AddComponent<UISprite>();
			step.downArrow = Child<UISprite>(stepGo, "Arrow").gameObject;
			step.rightArrow = Child(stepGo, "RightArrow");
			step.whiteGlow = Child(stepGo, "WhiteGlow");
			step.darkGlow = Child(stepGo, "DarkGlow");
			step.stepLabelObject = Child(stepGo, "Label");
			UILabelExt label = Child<UILabelExt>(step.stepLabelObject, "Text");
			Child<UISprite>(step.stepLabelObject, "Background");
			stepGo.SetActive(true);

			UIMap map = Map("upgradeBackToMap");
			GameObject view = map.GetComponentInChildren<UINode>().view;
			UpgradesTooltipsManager tips = view.AddComponent<UpgradesTooltipsManager>();
			tips.buttons_bottom = Make("BottomButtons");
			tips.backButtons = new[] { Child<BoxCollider>(view, "Back").gameObject };
			tips.buyUpgradeButtons = new[] { Child<BoxCollider>(view, "Upgrade").gameObject };
			GameObject deliver = Child<BoxCollider>(view, "InstantDelivery").gameObject;
			// The delivery button starts off; switching it on moves the tooltip from the upgrade
			// button to the delivery button.
			deliver.SetActive(false);
			tips.instantDeliveryButtons = new[] { deliver };
			Engine.Step();

			UIMap.Show("upgradeBackToMap");
			// Showing the upgrade node hides the bottom buttons and starts the tooltip step on the
			// upgrade button.
			Assert.False(tips.buttons_bottom.activeSelf);
			Assert.True(stepGo.activeSelf);
			Assert.Equal("Upgrade", label.text);
			deliver.SetActive(true);
			Assert.Equal("Finish the upgrade now", label.text);
			Assert.Empty(Engine.Exceptions);
		}

		/// <summary>
		/// Adds a UIText to a new UILabel child, as the popup's title, description and button
		/// labels need.
		/// </summary>
		static UIText Text(GameObject parent, string name)
		{
			UILabel label = Child<UILabel>(parent, name);
			return label.gameObject.AddComponent<UIText>();
		}

		[Fact]
		public void TutorialPopupsShowOneAtATime()
		{
			GameObject go = Inactive("MenuTutorialPopup");
			MenuTutorialPopup popup = go.AddComponent<MenuTutorialPopup>();
			popup.title = Text(go, "Title");
			popup.description = Text(go, "Description");
			GameObject buttons = Child(go, "Buttons");
			popup.okButton = Child<UISprite>(buttons, "Ok").gameObject;
			popup.okButtonLabel = Text(popup.okButton, "Label");
			popup.cancelButton = Child<UISprite>(buttons, "Cancel").gameObject;
			popup.cancelButtonLabel = Text(popup.cancelButton, "Label");
			go.SetActive(true);
			Engine.Step();
			// The popup queue is reset so that nothing queued earlier affects the order.
			PopupsHelper.MenuTutorialPopupsQueue.reset();

			// Two popups are queued, but only the first shows; the second replaces it after its OK
			// tap, and a second tap closes the popup.
			PopupsHelper.MenuTutorialPopupsQueue.showPopup(MenuTutorialPopup.MenuTutorialPopupType.firstSpecOps);
			PopupsHelper.MenuTutorialPopupsQueue.showPopup(MenuTutorialPopup.MenuTutorialPopupType.firstBoss);
			Assert.True(go.activeSelf);
			Assert.EndsWith("Special ops", popup.title.text);
			Assert.False(popup.cancelButton.activeSelf);

			Tap(popup.okButton);
			Engine.StepSeconds(0.5f);
			Assert.True(go.activeSelf);
			Assert.EndsWith("Boss fight", popup.title.text);
			Tap(popup.okButton);
			Engine.StepSeconds(0.5f);
			Assert.False(go.activeSelf);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void RemindersFollowTheirEvents()
		{
			GameObject boostGo = Inactive("BoostReminder");
			Animator boost = boostGo.AddComponent<Animator>();
			BoostReminder reminder = boostGo.AddComponent<BoostReminder>();
			reminder.showEventName = "PlayerTookDamage";
			reminder.hideEventName = "BoostButtonClicked";
			reminder.showAndHideEventName = "EndWaveEvent";
			boostGo.SetActive(true);
			Animator zoom = Make("ZoomReminder", typeof(Animator), typeof(ZoomReminder)).GetComponent<Animator>();
			Engine.Step();

			// Each reminder is shown by its own event; the boost reminder keeps showing after its
			// animation ends, while the zoom reminder, shown by a show-and-hide event, clears
			// then.
			Evt.Dispatch("PlayerTookDamage");
			Evt.Dispatch("ShowAndHideZoomReminder");
			Assert.True(boost.GetBool("ShowReminder"));
			Assert.True(zoom.GetBool("ShowReminder"));
			boostGo.SendMessage("OnAnimationFinished");
			zoom.SendMessage("OnAnimationFinished");
			Assert.True(boost.GetBool("ShowReminder"));
			Assert.False(zoom.GetBool("ShowReminder"));
			// Only the boost reminder's hide event clears it.
			Evt.Dispatch("BoostButtonClicked");
			Assert.False(boost.GetBool("ShowReminder"));
		}
	}
}
