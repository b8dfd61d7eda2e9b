/*
 * Plays the tutorial mission and the in-mission guides, starting from the program's first run
 * rather than from a mission that is already loaded. The helpers are configure steps that reshape
 * the built mission. Hints adds the hint animators and keeps the guide tip; TutorialLevel rewrites
 * the player path's events and swaps in marked enemies and a barrel; TipStartsFirst reorders the
 * guide manager. The tests then close tips, shoot enemies and read animator flags, prefs and
 * currency to follow each guide.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityHelpers;
using Xunit;

namespace Tests
{
	/// <summary>The tutorial mission and the in-mission guides.</summary>
	public class MissionFlowTutorialTests : StartTest
	{
		/// <summary>
		/// Set when the mission is built, either by the scene-load handler of the first test or
		/// directly by the others; Hint reads its HUD.
		/// </summary>
		private MissionScene scene;
		/// <summary>
		/// Filled by Hints or right after Build; CloseTip and the asserts use it.
		/// </summary>
		private GuideTip tip;

		/// <summary>The first scene's Initializer hands the tutorial data to TutorialManager.</summary>
		private static void Initializer()
		{
			GameObject go = MissionFlowScene.Inactive("Initializer");
			Initializer init = go.AddComponent<Initializer>();
			init.tutorialSet = Resources.Load<ChallengeMissionSet>("Worlds/Harbor/Harbor");
			init.tutorialMission = init.tutorialSet.missions[0];
			// The object was made inactive, so the Initializer's components wake only now, with
			// both tutorial fields already set.
			go.SetActive(true);
		}

		/// <summary>The tutorial's hint animations, the controls choice and the shared tutorial references.</summary>
		private void Hints(MissionScene m)
		{
			tip = m.guides.m_guideParentNode.GetComponent<GuideTip>();
			foreach (TutorialUiEventListener.EventsToRegister events in new[] { TutorialUiEventListener.EventsToRegister.firstMissionTapToShoot, TutorialUiEventListener.EventsToRegister.firstMissionChooseControls, TutorialUiEventListener.EventsToRegister.firstMissionAimingTutorialSwipe })
			{
				// Each hint object is named after its event so that Hint can find it under the HUD
				// by that name.
				MissionScene.Obj(events.ToString(), m.hud, typeof(Animator), typeof(TutorialUiEventListener)).GetComponent<TutorialUiEventListener>().eventsToRegister = events;
			}
			MissionScene.Obj("SwipeChoice", m.hud, typeof(TutorialControlsSelection)).GetComponent<TutorialControlsSelection>().isSwipe = true;
			MissionScene.Obj("TutorialReferences", m.sharedRoot, typeof(SharedObjectsTutorialReferences));
		}

		/// <summary>The tutorial level: its path tells the tutorial what happens, the enemies carry arrows, a barrel waits.</summary>
		private void TutorialLevel(MissionScene m)
		{
			Hints(m);
			PlayerPath path = m.levels.transform.GetChild(0).GetComponent<PlayerPath>();
			path.PlayerPoints[0].checkpointName = "StartTutorial;ShowChooseControlsEvent";
			// Inserting at index 1 shifts the level's later stops up by one, so the old second and
			// third points are edited next as indexes 2 and 3.
			path.PlayerPoints.Insert(1, Point(path, 5f, "TutorialEnemyOnScene@2"));
			path.PlayerPoints[2].checkpointName = "TutorialEnemyOnScene@3;TutorialEnemyOnScene@3";
			path.PlayerPoints[3].checkpointName = "explosion";
			// A last point at z 30 carries the finish event.
			path.PlayerPoints.Add(Point(path, 30f, "finish"));

			// The level's enemy prefab is the template for all three tutorial variants; the second
			// wave gets two marked enemies.
			GameObject enemy = m.waves[0].spawns[0].prefab;
			m.waves[0].spawns[0].prefab = TutorialEnemy(enemy, "TutorialEnemy", null);
			m.waves[1].spawns[0].prefab = TutorialEnemy(enemy, "TutorialEnemy1", "ArrowToggle1stEnemy");
			Spawn second = Spawn.InstantiateNew();
			second.prefab = TutorialEnemy(enemy, "TutorialEnemy2", "ArrowToggle2ndEnemy");
			second.spawnType = SpawnType.Enemy;
			// The second enemy walks the same way three metres to the left.
			EnemyPath first = m.waves[1].spawns[0].path.GetComponent<EnemyPath>();
			GameObject secondPath = MissionScene.Obj("EnemyPath_1b", first.transform.parent.gameObject);
			secondPath.transform.position = first.transform.position + new Vector3(-3f, 0f, 0f);
			EnemyPath copy = MissionScene.Add<EnemyPath>(secondPath);
			foreach (WayPoint point in first.Points)
			{
				// Each copied waypoint is given the new path as its container and takes the
				// original's position.
				WayPoint moved = point.Copy();
				moved.container = copy;
				moved.position = point.position;
				copy.Points.Add(moved);
			}
			second.path = secondPath;
			m.waves[1].spawns.Add(second);

			// The barrel sits under a group of its own outside the level, with its explosive part
			// as a child.
			GameObject barrel = MissionScene.Obj("Barrel", MissionScene.Obj("BarrelGroup", null));
			barrel.transform.position = new Vector3(20f, 0f, 40f);
			MissionScene.Obj("Explosive", barrel, typeof(AudioSource), typeof(ObjectExplosion));
		}

		/// <summary>
		/// The tip hides itself in its Start and a mission's first guide is shown from GuideManager's
		/// Start, so the scene has the tip start first; here the manager is made again after the tip.
		/// </summary>
		private static void TipStartsFirst(MissionScene m)
		{
			GuideManager first = m.guides;
			m.guides = MissionScene.Add<GuideManager>(first.gameObject);
			// Only public instance fields are carried over to the new manager; the old one is then
			// destroyed at once, so only the later-added manager remains.
			foreach (System.Reflection.FieldInfo field in typeof(GuideManager).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
			{
				field.SetValue(m.guides, field.GetValue(first));
			}
			Object.DestroyImmediate(first);
		}

		private static PlayerPoint Point(PlayerPath path, float z, string events)
		{
			// A new player point at (0, 0, z) with velocityToNext 5, whose checkpoint name carries
			// the events.
			PlayerPoint point = ScriptableObject.CreateInstance<PlayerPoint>();
			point.container = path;
			point.SetValues(new Vector3(0f, 0f, z), 0f);
			point.velocityToNext = 5f;
			point.checkpointName = events;
			return point;
		}

		private static GameObject TutorialEnemy(GameObject prefab, string name, string arrowEvent)
		{
			// A variant of the level's enemy prefab, kept asleep as a prefab is.
			GameObject enemy = Object.Instantiate(prefab, MissionFlowScene.Inactive("Prefabs").transform);
			enemy.name = name;
			// The unmarked first enemy gets its head renamed; the others get an arrow child that
			// waits for the given event.
			if (arrowEvent == null)
			{
				enemy.transform.Find("Head").name = "TutorialEnemyHead";
			}
			else
			{
				GameObject arrow = MissionScene.Obj("Arrow", MissionScene.Obj("TutorialArrow", enemy), typeof(MeshRenderer), typeof(Animator));
				arrow.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
				MissionScene.Add<TutorialArrow>(arrow).activationEvent = arrowEvent;
			}
			return enemy;
		}

		private Animator Hint(TutorialUiEventListener.EventsToRegister events)
		{
			return scene.hud.transform.Find(events.ToString()).GetComponent<Animator>();
		}

		private void CloseTip()
		{
			tip.closeTipBtn.gameObject.SendMessage("OnClick");
			// Stepping 0.3 seconds lets the tip finish closing before the next assert.
			Engine.StepSeconds(0.3f);
		}

		private void Shoot(Enemy enemy)
		{
			MissionFlowScene.Shoot(scene, enemy);
		}

		/// <summary>The program's first run, from its start as the example plays it, through the tutorial mission to its end.</summary>
		[Fact]
		public void FirstRunPlaysTheTutorialMissionFromTheStartToItsEnd()
		{
			// The tutorial mission's and SharedScene's objects, as their scene files hold them, made when SharedScene loads.
			UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode> loaded = (loadedScene, mode) =>
			{
				if (loadedScene.name == "SharedScene")
				{
					// Built from ChallengeBalance's current mission and set, with the tutorial not
					// yet passed, enemies that do not shoot, and TutorialLevel as the configure
					// step.
					scene = new MissionScene { mission = ChallengeBalance.instance.currentMission, set = ChallengeBalance.instance.currentSet, tutorialPassed = false, enemyShoots = false, configure = TutorialLevel }.Build();
				}
			};
			UnityEngine.SceneManagement.SceneManager.sceneLoaded += loaded;
			// Steps the start until the handler above has built the mission.
			StartGame(() => scene != null);
			// Unsubscribed at once, so no later SharedScene load builds another mission.
			UnityEngine.SceneManagement.SceneManager.sceneLoaded -= loaded;
			// A fresh run starts with 4000 coins, 100 eagles and the glock.
			Assert.Equal(4000f, UserPreferences.SoftCurrency);
			Assert.Equal(100f, UserPreferences.HardCurrency);
			Assert.Equal("glock", PersistentDataAccessors.GetEquippedItemInSlot("weapon"));
			Engine.Step(5);
			scene.Go();
			Engine.StepSeconds(0.5f);
			scene.hud.transform.Find("SwipeChoice").SendMessage("OnClick");
			Assert.True(Hint(TutorialUiEventListener.EventsToRegister.firstMissionChooseControls).GetBool("HideChooseControls"));

			Assert.True(Engine.StepUntil(() => tip.gameObject.activeSelf, 300));
			Assert.Equal("Tap to shoot!", tip.m_textLabel.text);
			CloseTip();
			Assert.False(tip.gameObject.activeSelf);
			Assert.True(Hint(TutorialUiEventListener.EventsToRegister.firstMissionTapToShoot).GetBool("ShowTapToShoot"));
			Shoot(scene.Enemies()[0]);

			Assert.True(Engine.StepUntil(() => tip.gameObject.activeSelf, 300));
			Assert.Equal("Swipe to aim at the enemy.", tip.m_textLabel.text);
			CloseTip();
			foreach (string arrow in new[] { "ArrowToggle1stEnemy", "ArrowToggle2ndEnemy" })
			{
				// Enemies are found by their arrow's event rather than by their order in the list.
				Enemy marked = scene.Enemies().Find(e => e.transform.Find("TutorialArrow/Arrow").GetComponent<TutorialArrow>().activationEvent == arrow);
				Assert.True(marked.transform.Find("TutorialArrow/Arrow").GetComponent<Animator>().GetBool("ToggleArrow"));
				Shoot(marked);
				Engine.StepSeconds(0.5f);
			}

			Assert.True(Engine.StepUntil(TutorialManager.TutorialPassed, 600));
			Assert.True(scene.finishedPanel.activeSelf);
			// Coins end at the starting 4000, plus 100, plus 10 per headshot kill; three headshots
			// give 4130.
			Assert.Equal(4000f + 100f + 10f * ScoreManager.lastResults["HeadshotKillCount"], UserPreferences.SoftCurrency);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void SwapWeaponGuideLeadsToTheSwapButton()
		{
			PersistentDataAccessors.EquipItemToSlot("weapon", "glock");
			// The weapon slot holds the glock and the pistol slot the AK-47, so the swap must
			// leave ak-47 in the weapon slot.
			PersistentDataAccessors.EquipItemToSlot("pistol", "ak-47");
			// As the briefing's Play does.
			UserPreferences.SelectedCheckpointName = null;
			scene = new MissionScene { missionPath = "Worlds/Harbor/TutorialMission2", tutorialPassed = false, configure = m =>
			{
				TipStartsFirst(m);
				// The mission opens at its first fight, where the tip waits for the player.
				PlayerPath path = m.levels.transform.GetChild(0).GetComponent<PlayerPath>();
				// Dropping point 0 leaves the old second point first, so that point is marked as
				// the starting point.
				path.PlayerPoints.RemoveAt(0);
				path.PlayerPoints[0].startingPoint = true;
				GuideSwapWeapon guide = MissionScene.Add<GuideSwapWeapon>(m.guides.m_swapWeaponGuide);
				guide.m_swapWeaponsContorl = m.swapButton.GetComponent<SwapWeapons>();
				guide.m_weaponIcon = MissionScene.Add<UISprite>(MissionScene.Obj("Icon", m.guides.m_swapWeaponGuide));
				guide.m_weaponAmmo = MissionScene.Add<UILabelExt>(MissionScene.Obj("Ammo", m.guides.m_swapWeaponGuide));
			} }.Build();
			Engine.Step(2);
			tip = scene.guides.m_guideParentNode.GetComponent<GuideTip>();
			Assert.True(tip.gameObject.activeSelf);
			Assert.Equal("GuideSwapWeapons", tip.m_textLabel.text);
			// Shooting is off while the guide is up; it comes back once the swap is clicked.
			Assert.False(scene.weapon.ShootingEnabled);

			tip.closeTipBtn.gameObject.SendMessage("OnClick");
			Assert.True(tip.m_tipSp.gameObject.activeSelf);
			Assert.Same(scene.guides.m_swapWeaponGuide.transform, tip.m_tipSp.transform.parent);
			Assert.Equal(21, scene.guides.m_swapWeaponGuide.GetComponent<GuideSwapWeapon>().m_weaponIcon.depth);

			scene.guides.m_swapWeaponGuide.SendMessage("OnClick");
			Assert.Equal("ak-47", ObscuredPrefs.GetString("weapon"));
			Assert.False(tip.gameObject.activeSelf);
			Assert.False(scene.guides.m_swapWeaponGuide.activeSelf);
			// The guide's pref is read with a default of true, so false shows that it was written.
			Assert.False(ObscuredPrefs.GetBool("guide_GuideSwapWeapons", true));
			Assert.True(scene.weapon.ShootingEnabled);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void PlayerWhoGotPastTheFirstMissionKeepsHisCoins()
		{
			UserPreferences.SoftCurrency = 1234;
			// With the second tutorial mission unlocked, TutorialPassed must be true after one
			// step, the coins must stay at 1234, and the TutorialManager must no longer exist.
			Resources.Load<ChallengeMission>("Worlds/Harbor/TutorialMission2").Locked = false;
			Initializer();
			MonoSingleton<TutorialManager>.instance.InitMachine();
			Engine.Step();

			Assert.True(TutorialManager.TutorialPassed());
			Assert.Equal(1234f, UserPreferences.SoftCurrency);
			Assert.False(MonoSingleton<TutorialManager>.exists);
		}
	}
}
