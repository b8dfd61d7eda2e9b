using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityHelpers;
using Xunit;

namespace Tests
{
	/// <summary>Job 38: the tutorial mission and the in-mission guides.</summary>
	public class MissionFlowTutorialTests : GameTest
	{
		private MissionScene scene;
		private GuideTip tip;

		/// <summary>The first scene's Initializer hands the tutorial data to TutorialManager.</summary>
		private static void Initializer()
		{
			GameObject go = MissionFlowScene.Inactive("Initializer");
			Initializer init = go.AddComponent<Initializer>();
			init.tutorialSet = Resources.Load<ChallengeMissionSet>("MissionFlow/TutorialSet");
			init.tutorialMission = init.tutorialSet.missions[0];
			go.SetActive(true);
		}

		/// <summary>The HUD's guides: the tip panel, the guide pointers named by their keys, and the tutorial hint animations.</summary>
		private void Guides(MissionScene m)
		{
			GameObject guides = MissionScene.Obj("Guides", m.hud);
			GameObject tipGo = MissionScene.Obj("GuideTip", guides);
			tip = MissionScene.Add<GuideTip>(tipGo);
			tip.m_textLabel = MissionScene.Add<UILabel>(MissionScene.Obj("Text", tipGo));
			tip.m_tipSp = MissionScene.Add<UISprite>(MissionScene.Obj("Pointer", tipGo));
			tip.closeTipBtn = MissionScene.Add<UIButtonDelegate>(MissionScene.Obj("Close", tipGo));
			GuideManager manager = MissionScene.Add<GuideManager>(guides);
			manager.m_guideParentNode = tipGo;
			foreach (string field in new[] { "m_zoomGuide", "m_changeBulletGuide", "m_swapWeaponGuide", "m_grenadeGuide", "m_addHpGuide", "m_analepticGuide", "m_knifeGuide" })
			{
				MissionScene.SetField(manager, field, MissionScene.Obj(field, guides));
			}
			manager.m_zoomGuide.name = "ZoomGuide";
			manager.m_changeBulletGuide.name = "ChangeBullet";
			manager.m_swapWeaponGuide.name = "GuideSwapWeapons";
			manager.m_grenadeGuide.name = "GuideGrenade";
			manager.m_addHpGuide.name = "GuideHpAdd";
			manager.m_analepticGuide.name = "GuideAnaleptic";
			manager.m_knifeGuide.name = "GuideKnife";
			manager.m_fireButton = MissionScene.Obj("FireButton", m.hud, typeof(UISprite));
			manager.m_aimButton = MissionScene.Obj("AimButton", m.hud, typeof(UISprite));
			manager.m_zoom = MissionScene.Obj("ZoomButton", m.hud);
			manager.m_changeBullet = MissionScene.Obj("ChangeBulletButton", m.hud);
			foreach (TutorialUiEventListener.EventsToRegister events in new[] { TutorialUiEventListener.EventsToRegister.firstMissionTapToShoot, TutorialUiEventListener.EventsToRegister.firstMissionChooseControls, TutorialUiEventListener.EventsToRegister.firstMissionAimingTutorialSwipe })
			{
				MissionScene.Obj(events.ToString(), m.hud, typeof(Animator), typeof(TutorialUiEventListener)).GetComponent<TutorialUiEventListener>().eventsToRegister = events;
			}
			MissionScene.Obj("SwipeChoice", m.hud, typeof(TutorialControlsSelection)).GetComponent<TutorialControlsSelection>().isSwipe = true;
			MissionScene.Obj("TutorialReferences", m.sharedRoot, typeof(SharedObjectsTutorialReferences));
		}

		/// <summary>The tutorial level: its path tells the tutorial what happens, the enemies carry arrows, a barrel waits.</summary>
		private void TutorialLevel(MissionScene m)
		{
			Guides(m);
			PlayerPath path = m.levels.transform.GetChild(0).GetComponent<PlayerPath>();
			path.PlayerPoints[0].checkpointName = "StartTutorial;ShowChooseControlsEvent;TutorialEnemyOnScene@3";
			path.PlayerPoints[1].checkpointName = "TutorialEnemyOnScene@3;TutorialEnemyOnScene@3";
			path.PlayerPoints[2].checkpointName = "explosion";
			PlayerPoint finish = ScriptableObject.CreateInstance<PlayerPoint>();
			finish.container = path;
			finish.SetValues(new Vector3(0f, 0f, 30f), 0f);
			finish.velocityToNext = 5f;
			finish.checkpointName = "finish";
			path.PlayerPoints.Add(finish);

			m.waves[0].spawns[0].prefab = TutorialEnemy(m, "TutorialEnemy", null);
			m.waves[1].spawns[0].prefab = TutorialEnemy(m, "TutorialEnemy1", "ArrowToggle1stEnemy");
			Spawn second = Spawn.InstantiateNew();
			second.prefab = TutorialEnemy(m, "TutorialEnemy2", "ArrowToggle2ndEnemy");
			second.spawnType = SpawnType.Enemy;
			second.path = m.waves[1].spawns[0].path;
			m.waves[1].spawns.Add(second);

			GameObject barrel = MissionScene.Obj("Barrel", MissionScene.Obj("BarrelGroup", null));
			barrel.transform.position = new Vector3(20f, 0f, 40f);
			MissionScene.Obj("Explosive", barrel, typeof(AudioSource), typeof(ObjectExplosion));
		}

		private static GameObject TutorialEnemy(MissionScene m, string name, string arrowEvent)
		{
			GameObject enemy = m.MakeEnemyPrefab(name);
			enemy.tag = "Enemy";
			if (arrowEvent == null)
			{
				enemy.transform.Find("Head").name = "TutorialEnemyHead";
			}
			else
			{
				GameObject arrow = MissionScene.Obj("Arrow", MissionScene.Obj("TutorialArrow", enemy), typeof(MeshRenderer), typeof(Animator));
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
			Engine.StepSeconds(0.3f);
		}

		/// <summary>Aims at the enemy's head and holds the fire button until it falls.</summary>
		private void Shoot(Enemy enemy)
		{
			scene.AimAt(enemy, true);
			scene.weapon.ShootStart();
			Engine.StepUntil(() => !enemy.alive, 300);
			scene.weapon.ShootStop();
			Assert.False(enemy.alive);
		}

		[Fact]
		public void TutorialMissionRunsToItsEndAndKeepsTheStartingItems()
		{
			scene = new MissionScene { missionPath = "MissionFlow/Tutorial", configure = TutorialLevel };
			scene.BuildPersistent();
			Initializer();
			// As the loading screen does when it takes a new player into the tutorial mission.
			MonoSingleton<TutorialManager>.instance.InitMachine();
			Assert.Equal(4000f, UserPreferences.SoftCurrency);
			Assert.Equal(100f, UserPreferences.HardCurrency);
			Assert.Equal("glock", PersistentDataAccessors.GetEquippedItemInSlot("weapon"));

			scene.Build();
			Engine.Step(5);
			scene.Go();
			Engine.StepSeconds(0.5f);
			Assert.True(Hint(TutorialUiEventListener.EventsToRegister.firstMissionChooseControls).GetBool("ShowChooseControls"));
			scene.hud.transform.Find("SwipeChoice").SendMessage("OnClick");
			Assert.True(Hint(TutorialUiEventListener.EventsToRegister.firstMissionChooseControls).GetBool("HideChooseControls"));

			bool tipShown = Engine.StepUntil(() => tip.gameObject.activeSelf, 300);
			System.Console.WriteLine("DEBUG during=" + typeof(EvtBase<EvtDelegate>).GetField("_duringEnumerate", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null) + " exc=" + string.Join("\n", Engine.Exceptions) + " pos=" + scene.player.transform.position);
			Assert.True(tipShown);
			Assert.Equal("tutorialtaptoshoot", tip.m_textLabel.text);
			CloseTip();
			Assert.False(tip.gameObject.activeSelf);
			Assert.True(Hint(TutorialUiEventListener.EventsToRegister.firstMissionTapToShoot).GetBool("ShowTapToShoot"));
			Shoot(scene.Enemies()[0]);

			bool shown = Engine.StepUntil(() => tip.gameObject.activeSelf, 300);
			System.Console.WriteLine("DEBUG during=" + typeof(EvtBase<EvtDelegate>).GetField("_duringEnumerate", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null) + " exc=" + string.Join("\n", Engine.Exceptions) + " pos=" + scene.player.transform.position);
			Assert.True(shown);
			Assert.Equal("tutorialaim", tip.m_textLabel.text);
			CloseTip();
			foreach (string arrow in new[] { "ArrowToggle1stEnemy", "ArrowToggle2ndEnemy" })
			{
				Enemy marked = scene.Enemies().Find(e => e.transform.Find("TutorialArrow/Arrow").GetComponent<TutorialArrow>().activationEvent == arrow);
				Assert.True(marked.transform.Find("TutorialArrow/Arrow").GetComponent<Animator>().GetBool("ToggleArrow"));
				Shoot(marked);
				Engine.StepSeconds(0.5f);
			}

			Assert.True(Engine.StepUntil(TutorialManager.TutorialPassed, 600));
			Assert.True(scene.finishedPanel.activeSelf);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
