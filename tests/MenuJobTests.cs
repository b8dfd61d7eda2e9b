using System;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Shared scene building for the menu jobs (6-14): the data comes from src/Resources/Menu, the
	/// objects are built as the menu scene holds them and activated at once, as a scene loads.
	/// </summary>
	public abstract class MenuTest : GameTest
	{
		protected MenuTest()
		{
			// Static values a previous scene load may have left.
			UIMap.defaultView = string.Empty;
		}

		protected static GearItemCollection Weapons
		{
			get { return Asset<GearItemCollection>("Weapons/AllWeapons"); }
		}

		protected static ChallengeMissionSet Harbor
		{
			get { return Asset<ChallengeMissionSet>("Worlds/Harbor/Harbor"); }
		}

		/// <summary>A saved game past the tutorial.</summary>
		protected static void TutorialPassed()
		{
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(TutorialManager.TUTORIAL_STEP, (int)TutorialManager.TutorialState.stateTutorialCompleted);
			// What the tutorial's end gives (EquipmentManager.SetStartingItems).
			UserPreferences.SoftCurrency = 4000;
			UserPreferences.HardCurrency = 100;
			PersistentDataAccessors.EquipItemToSlot("weapon", "glock");
		}

		/// <summary>The Android side, registered by MenuServices.</summary>
		protected static AndroidHost.MUtils host;

		/// <summary>The menu's persistent objects: the Android side, the asset holder, the equipment
		/// manager and the guide manager.</summary>
		protected static EquipmentManager MenuServices()
		{
			host = AndroidHost.MUtils.Register();
			Activate(Ui<AndroidInfo>("AndroidInfo"));
			PersistentAssets assets = Ui<PersistentAssets>("PersistentAssets");
			assets.ranks = Asset<RanksDefinition>("Ranks");
			assets.allWorldsMissions = Asset<AllChallengeMissions>("Worlds/AllWorlds");
			assets.weaponsToBuy = Weapons;
			Activate(assets);
			EquipmentManager equipment = Ui<EquipmentManager>("EquipmentManager");
			equipment.allAvailableInGameWeapons = Weapons;
			equipment.allAvailableInGamePowerups = Asset<GearItemCollection>("Gear/Powerups");
			equipment.weaponSlotName = "weapon";
			equipment.handsSlotName = "hands";
			equipment.armorSlotName = "armor";
			Activate(equipment);
			MenuGuideManager guides = Ui<MenuGuideManager>("MenuGuideManager");
			guides.missionSet = Harbor;
			Activate(guides);
			return equipment;
		}

		/// <summary>The menu's persistent objects as the start makes them: the game started from its first
		/// scene (example/StartScenes) up to MainMenu, with the menu scene's guide manager.</summary>
		protected static void StartToMainMenu()
		{
			host = AndroidHost.MUtils.Register();
			StartGame(() => Engine.LoadedScenes.Contains("MainMenu"));
			MenuGuideManager guides = Ui<MenuGuideManager>("MenuGuideManager");
			guides.missionSet = Harbor;
			Activate(guides);
		}

		/// <summary>The persistent loading screen with its advisor.</summary>
		protected static SceneLoader Loader()
		{
			SceneLoader loader = Ui<SceneLoader>("SceneLoader");
			loader.gameObject.AddComponent<UIPanel>();
			loader.advisor = Ui<Advisor>("Advisor", loader);
			loader.advisor.hintsList = new[] { "hint1" };
			return Activate(loader);
		}

		/// <summary>A briefing panel with its mission slot, as the map screen holds it.</summary>
		protected static BriefingPanel Briefing(string name, Component parent)
		{
			BriefingPanel briefing = Ui<BriefingPanel>(name, parent, "newLabel");
			briefing.missionSlot = Ui<ChallengeMissionSlot>("MissionSlot", briefing, "briefing", "briefingBoss");
			return briefing;
		}

		protected static T Asset<T>(string path) where T : UnityEngine.Object
		{
			T asset = Resources.Load<T>(path);
			Assert.True(asset != null, "missing asset Menu/" + path);
			return asset;
		}

		// Leaf widgets that a prefab always holds under the fields that name them.
		static readonly Type[] leaves = { typeof(UIText), typeof(UILabel), typeof(UISprite), typeof(UITexture), typeof(UIProgressBar), typeof(UIWidget), typeof(UIButtonDelegate), typeof(CurrencyIcon), typeof(UIPanel) };

		/// <summary>An object with the component T whose empty GameObject and widget fields point at
		/// children named after the fields, as its prefab holds them. A root object stays inactive until
		/// Activate, so that every field is set before Awake.</summary>
		protected static T Ui<T>(string name, Component parent = null, params string[] skip) where T : Component
		{
			GameObject go = new GameObject(name);
			if (parent != null)
				go.transform.parent = parent.transform;
			else
				go.SetActive(false);
			T c = go.AddComponent<T>();
			Fill(c, skip);
			return c;
		}

		protected static T Ui<T>(string name, GameObject parent, params string[] skip) where T : Component
		{
			return Ui<T>(name, parent.transform, skip);
		}

		protected static void Fill(Component c, params string[] skip)
		{
			for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized;
					if (!serialized || Array.IndexOf(skip, f.Name) >= 0 || f.GetValue(c) as UnityEngine.Object)
						continue;
					Type ft = f.FieldType;
					if (ft == typeof(GameObject))
					{
						f.SetValue(c, Child(c, f.Name));
					}
					else if (Array.Exists(leaves, l => l.IsAssignableFrom(ft)) && !ft.IsAbstract)
					{
						GameObject child = Child(c, f.Name);
						if (ft == typeof(UIText))
							child.AddComponent<UILabel>();
						Component added = child.AddComponent(ft);
						if (ft == typeof(CurrencyIcon))
							Fill(added);
						f.SetValue(c, added);
					}
				}
			}
		}

		/// <summary>The menu's objects are put under their parent first, as Under does (not made first as GameTest.Child).</summary>
		protected static GameObject Child(Component parent, string name, params Type[] components)
		{
			return Under(parent.gameObject, name, components);
		}

		protected static GameObject Child(GameObject parent, string name, params Type[] components)
		{
			return Under(parent, name, components);
		}

		protected static T Activate<T>(T c) where T : Component
		{
			c.gameObject.SetActive(true);
			return c;
		}

		protected static string Text(UIText t)
		{
			return t.mainLabel.text;
		}
	}

	public class MenuNavigationTests : MenuTest
	{
		UINode Node(Component parent, string name, bool trackHistory = true, bool hideParent = false)
		{
			GameObject go = Child(parent, name, typeof(UINode));
			UINode node = go.GetComponent<UINode>();
			node.view = Child(node, name + "View");
			node.view.SetActive(false);
			node.trackHistory = trackHistory;
			node.hideParent = hideParent;
			return node;
		}

		// The map shows the start view, a map button opens a screen, a tab inside a screen
		// hides its parent, the back button (tap or Escape) walks the history, and the world button
		// opens the saved world.
		[Fact]
		public void MapButtonsOpenScreensAndBackWalksTheHistory()
		{
			UIMap map = Ui<UIMap>("UI Root");
			map.defaultDefaultView = "mainScreen";
			UINode main = Node(map, "mainScreen");
			main.view.AddComponent<MainScreen>();
			UINode harbor = Node(map, "harborIn");
			UINode metro = Node(map, "metroIn");
			UINode overview = Node(map, "overview");
			overview.view.AddComponent<WeaponsOverview>();
			UINode rifles = Node(overview, "assaultRifleTab", false, true);
			UIMapButton mapButton = Ui<UIMapButton>("Button - Map", map);
			mapButton.viewName = "harborIn";
			mapButton.selectable = Child(mapButton, "select", typeof(UISelectSprite)).GetComponent<UISelectSprite>();
			((UISelectSprite)mapButton.selectable).highlight = Child(mapButton, "highlight", typeof(UISprite)).GetComponent<UISprite>();
			UIMapButton armoryButton = Ui<UIMapButton>("Button - Armory", map);
			armoryButton.viewName = "overview";
			armoryButton.detailedViewName = "assaultRifleTab";
			GameObject back = Child(map, "Button - Back", typeof(UIMapBackButton), typeof(OnClickOnBackButton));
			UICurrentWorldMapButton worldButton = Ui<UICurrentWorldMapButton>("Button - World", map);
			Ui<TopControl>("TopControl", map);
			Activate(map);
			Engine.Step();
			Assert.True(main.view.activeSelf);
			Assert.Equal("mainScreen", map.CurrentView);

			Tap(mapButton);
			Engine.Step();
			Assert.True(harbor.view.activeSelf);
			Assert.False(main.view.activeSelf);
			Assert.True(mapButton.selected);

			Tap(armoryButton);
			Engine.Step();
			Assert.True(rifles.view.activeSelf);
			Assert.False(overview.view.activeSelf);
			Assert.False(harbor.view.activeSelf);
			Assert.False(mapButton.selected);

			Tap(back);
			Engine.Step();
			Assert.Equal("harborIn", map.CurrentView);
			Assert.True(harbor.view.activeSelf);
			Assert.False(rifles.view.activeSelf);

			Input.SetKey(KeyCode.Escape, true);
			Engine.Step();
			Input.SetKey(KeyCode.Escape, false);
			Engine.Step();
			Assert.Equal("mainScreen", map.CurrentView);
			Assert.True(main.view.activeSelf);

			// Back with nothing left in the history falls back to the harbor map.
			Tap(back);
			Engine.Step();
			Assert.True(harbor.view.activeSelf);
			Assert.False(main.view.activeSelf);

			UserPreferences.WorldName = "metroIn";
			Tap(worldButton);
			Engine.Step();
			Assert.True(metro.view.activeSelf);
			Assert.False(harbor.view.activeSelf);
			Assert.Empty(Engine.Exceptions);
		}

		// MainMenuLogic's panel stack: going back hides the top panel and hands back the one
		// under it.
		[Fact]
		public void PanelStackHandsBackThePreviousPanel()
		{
			MainMenuLogic logic = Activate(Ui<MainMenuLogic>("MainMenuLogic"));
			GameObject briefing = new GameObject("briefing"), warning = new GameObject("warning");
			logic.SetCurrentPanel(briefing);
			logic.SetCurrentPanel(warning);
			Assert.Same(briefing, logic.PopPreviousPanel());
			Assert.False(warning.activeSelf);
			Assert.Null(logic.PopPreviousPanel());
		}
	}

	public class MenuMissionTests : MenuTest
	{
		ChallengeMissionSetControler map;
		ChallengeMissionButton[] buttons = new ChallengeMissionButton[10];
		MenuTutorialPopup tutorialPopup;
		ChallengeMissionButton spec;

		ChallengeMissionButton MissionButton(Component root, string name)
		{
			GameObject holder = Child(root, name);
			return Ui<ChallengeMissionButton>("button", holder.transform);
		}

		/// <summary>The world screen and Harbor's chapter map with its mission buttons and briefings,
		/// past the tutorial, with the first mission finished.</summary>
		void MapScene()
		{
			TutorialPassed();
			// A player who has played Harbor's three tutorial missions and Harbor1, each unlocking the next.
			foreach (string mission in new[] { "StartTutorialAllInOne", "Start_666", "Start_m1wh", "Harbor1", "Harbor2" })
			{
				if (mission != "Harbor2")
					CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool(ChallengeMission.MISSION_FINISHED_KEY + mission, true);
				CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool(ChallengeMission.MISSION_LOCK_KEY + mission, false);
			}
			MenuServices();
			tutorialPopup = Ui<MenuTutorialPopup>("MenuTutorialPopup");
			tutorialPopup.okButton.AddComponent<UISprite>();
			Activate(tutorialPopup);
			ChallengeMissionsScreen worlds = Ui<ChallengeMissionsScreen>("missionsSetSelection");
			worlds.allMissions = Asset<AllChallengeMissions>("Worlds/AllWorlds");
			Activate(worlds);
			map = Ui<ChallengeMissionSetControler>("harborIn");
			map.missionSet = Harbor;
			map.mapRoot_primary = new[] { Child(map, "chapter0"), Child(map, "chapter1") };
			for (int i = 0; i < 10; i++)
				buttons[i] = MissionButton(map.mapRoot_primary[i / 5].transform, (i % 5 + 1).ToString());
			spec = MissionButton(map.mapRoot_spec.transform, "0");
			MissionButton(map.mapRoot_survival.transform, "0");
			map.briefing = Briefing("Briefing", map);
			map.bossbriefing = Briefing("BossBriefing", map);
			Activate(map);
			Engine.Step();
		}

		/// <summary>The loading screen, the menu blocker and the popups the play button may open.</summary>
		(MissionWarningPopup, NotEnoughEnergyPopup) PlayScene()
		{
			MapScene();
			Loader();
			MenuScreenBlocker blocker = Ui<MenuScreenBlocker>("MenuScreenBlocker");
			Child(blocker, "Blocker").SetActive(false);
			Activate(blocker);
			MissionWarningPopup warning = Ui<MissionWarningPopup>("MissionWarningPopup");
			warning.weaponIconPlaceholder.gameObject.AddComponent<AutoAtlas>().atlases = new UIAtlas[0];
			warning.gunImages = ScriptableObject.CreateInstance<GunImagesCollection>();
			GameObject gun = Child(warning, "glockImage", typeof(UISprite));
			warning.gunImages.items = new[] { new GameObjectDictionary { key = "glock", gameObject = gun } };
			map.briefing.missionSlot.weaponPowerPopup = warning;
			NotEnoughEnergyPopup energy = Ui<NotEnoughEnergyPopup>("Popup - Not enough energy", (Component)null, "infoPopup");
			energy.gameObject.AddComponent<UIPanel>();
			Activate(energy);
			return (warning, energy);
		}

		// The chapter map marks finished, open and locked missions; the selected mission's
		// briefing shows its reward, energy and position, and tapping another mission re-briefs.
		[Fact]
		public void ChapterMapBriefsTheSelectedMission()
		{
			MapScene();
			Assert.True(buttons[3].FinishedIcon.activeSelf);
			Assert.True(buttons[4].UnlockIcon.activeSelf);
			Assert.False(map.mapRoot_primary[1].activeSelf);
			BriefingPanel briefing = map.briefing;
			Assert.True(briefing.gameObject.activeSelf);
			Assert.Same(Asset<ChallengeMission>("Worlds/Harbor/Harbor2"), briefing.missionSlot.mission);
			Assert.True(briefing.missionStartButton.activeSelf);
			Assert.False(briefing.missionLockedButton.activeSelf);
			Assert.Equal("300", Text(briefing.missionSlot.rewardCounter));
			Assert.Equal("2", Text(briefing.missionSlot.energyRequired));
			Assert.EndsWith("5 OF 6", Text(briefing.missionCounter));
			Assert.Equal(PredefinedColor.GetColor(PredefinedColor.COLOR.RED), briefing.missionSlot.weaponRecommendedPowerBg.color);

			// A finished mission pays a tenth on replay and no XP.
			Tap(buttons[3].clickButton);
			Assert.True(buttons[3].SelectIcon.activeSelf);
			Assert.False(buttons[4].SelectIcon.activeSelf);
			Assert.Same(Asset<ChallengeMission>("Worlds/Harbor/Harbor1"), briefing.missionSlot.mission);
			Assert.Equal("25", Text(briefing.missionSlot.rewardCounter));
			Assert.Equal("0 XP", briefing.missionSlot.xpCounterLabel.text);
			Tap(briefing.nextButton);
			Assert.Same(Asset<ChallengeMission>("Worlds/Harbor/Harbor2"), briefing.missionSlot.mission);
			Assert.True(briefing.previousButton.activeSelf);

			// The last mission of the world, on the next page of the map, is its boss: locked until the spec ops are done.
			Tap(map.nextButton);
			Assert.True(buttons[5].LockIcon.activeSelf);
			Tap(buttons[5].clickButton);
			Assert.False(briefing.gameObject.activeSelf);
			Assert.True(map.bossbriefing.missionLockedButton.activeSelf);
			Assert.False(map.bossbriefing.missionStartButton.activeSelf);

			Tap(map.previousButton);
			Tap(spec.clickButton);
			Assert.Same(Asset<ChallengeMission>("Worlds/Harbor/HarborSpec1"), briefing.missionSlot.mission);
			Assert.True(briefing.missionStartButton.activeSelf);
			Assert.Empty(Engine.Exceptions);
		}

		// With Harbor's sixth main mission current: the map opens on the second page, where its
		// slot is numbered 6 and selected.
		[Fact]
		public void TheCurrentMissionOpensThePageThatHoldsIt()
		{
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool(ChallengeMission.MISSION_FINISHED_KEY + "Harbor2", true);
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool(ChallengeMission.MISSION_LOCK_KEY + "Harbor3", false);
			MapScene();
			Assert.False(map.mapRoot_primary[0].activeSelf);
			Assert.True(map.mapRoot_primary[1].activeSelf);
			Assert.Equal("6", Text(buttons[5].missionIndexLabel));
			Assert.True(buttons[5].SelectIcon.activeSelf);
			Assert.Same(Asset<ChallengeMission>("Worlds/Harbor/Harbor3"), map.bossbriefing.missionSlot.mission);
			Assert.Empty(Engine.Exceptions);
		}

		// A mission shown unlocked on the map for the first time brings up its popup, once.
		[Fact]
		public void AMissionFirstShownUnlockedBringsUpItsPopupOnce()
		{
			// The spec op opened by Harbor1 brings up its first-unlock popup.
			MapScene();
			Assert.True(tutorialPopup.gameObject.activeSelf);
			Tap(tutorialPopup.okButton);
			Engine.StepSeconds(0.5f);
			Assert.False(tutorialPopup.gameObject.activeSelf);
			map.gameObject.SetActive(false);
			map.gameObject.SetActive(true);
			Assert.False(tutorialPopup.gameObject.activeSelf);
			Assert.Empty(Engine.Exceptions);
		}

		// The briefing's play button spends the mission's energy, loads its balance and, after
		// the loading screen, the mission scene with the shared scene on top.
		[Fact]
		public void PlayLoadsTheMissionWithTheSharedScene()
		{
			PlayScene();
			Tap(map.briefing.missionSlot.playOnlyButton);
			Assert.Equal(6, DailyChallengeController.GetCurrentEnergy());
			Assert.True(MenuScreenBlocker.IsBlocked);
			Engine.StepSeconds(4);
			Assert.Equal(new[] { "Harbor_02", "SharedScene" }, Engine.LoadedScenes);
			Assert.Same(Asset<ChallengeMission>("Worlds/Harbor/Harbor2"), ChallengeBalance.instance.currentMission);
			Assert.Equal("Harbor_02", UserPreferences.ChallengeMissionLevelName);
			Assert.Empty(Engine.Exceptions);
		}

		// A mission asking for much more power than the equipped weapon has warns first; its
		// play button still starts the mission.
		[Fact]
		public void LowPowerWarnsBeforeTheMissionStarts()
		{
			var (warning, _) = PlayScene();
			Tap(spec.clickButton);
			Tap(map.briefing.missionSlot.playOnlyButton);
			Assert.True(warning.gameObject.activeSelf);
			Assert.Equal("25", Text(warning.recommendedPowerLabel));
			Assert.EndsWith("]10", Text(warning.currentPowerLabel));
			Assert.Empty(Engine.LoadedScenes);
			Tap(warning.playButton);
			Engine.StepSeconds(4);
			Assert.Equal(new[] { "Harbor_01", "SharedScene" }, Engine.LoadedScenes);
			Assert.Equal(6, DailyChallengeController.GetCurrentEnergy());
			Assert.Same(Asset<ChallengeMission>("Worlds/Harbor/HarborSpec1"), ChallengeBalance.instance.currentMission);
			Assert.Empty(Engine.Exceptions);
		}

		// A first play of mission 3 puts the best and second-best weapons in the slots; with
		// only the starting glock owned the mission still starts.
		[Fact]
		public void FirstPlayOfMissionThreeStartsWithOnlyTheGlock()
		{
			var (warning, _) = PlayScene();
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool(ChallengeMission.MISSION_FINISHED_KEY + "HarborSpec1", true);
			map.bossbriefing.missionSlot.weaponPowerPopup = warning;
			Tap(map.nextButton);
			Tap(buttons[5].clickButton);
			Tap(map.bossbriefing.missionSlot.playOnlyButton);
			Tap(warning.playButton);
			Engine.StepSeconds(4);
			Assert.Equal(new[] { "Harbor_03", "SharedScene" }, Engine.LoadedScenes);
			Assert.Empty(Engine.Exceptions);
		}

		// In a menu opened without the start scene's loading screen: the delayed start throws
		// once, and its energy is spent once.
		[Fact]
		public void AStartThatThrowsRunsOnce()
		{
			var (warning, _) = PlayScene();
			SceneLoader.Instance = null;
			Tap(spec.clickButton);
			Tap(map.briefing.missionSlot.playOnlyButton);
			Tap(warning.playButton);
			Engine.StepSeconds(4);
			Assert.Equal(6, DailyChallengeController.GetCurrentEnergy());
			Assert.Single(Engine.Exceptions);
		}

		// With too little energy: the energy popup opens and nothing is spent or loaded.
		[Fact]
		public void TooLittleEnergyOpensTheEnergyPopup()
		{
			var (_, energy) = PlayScene();
			DailyChallengeController.UseEnergy(7);
			Tap(map.briefing.missionSlot.playOnlyButton);
			Engine.StepSeconds(2);
			Assert.True(energy.gameObject.activeSelf);
			Assert.True(energy.notEnoughTitle.activeSelf);
			Assert.Equal(1, DailyChallengeController.GetCurrentEnergy());
			Assert.Empty(Engine.LoadedScenes);
		}
	}
}
