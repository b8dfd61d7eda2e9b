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

		/// <summary>The tutorial's hint animations, the controls choice and the shared tutorial references.</summary>
		private void Hints(MissionScene m)
		{
			tip = m.guides.m_guideParentNode.GetComponent<GuideTip>();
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
			Hints(m);
			PlayerPath path = m.levels.transform.GetChild(0).GetComponent<PlayerPath>();
			path.PlayerPoints[0].checkpointName = "StartTutorial;ShowChooseControlsEvent";
			path.PlayerPoints.Insert(1, Point(path, 5f, "TutorialEnemyOnScene@2"));
			path.PlayerPoints[2].checkpointName = "TutorialEnemyOnScene@3;TutorialEnemyOnScene@3";
			path.PlayerPoints[3].checkpointName = "explosion";
			path.PlayerPoints.Add(Point(path, 30f, "finish"));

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

		private static PlayerPoint Point(PlayerPath path, float z, string events)
		{
			PlayerPoint point = ScriptableObject.CreateInstance<PlayerPoint>();
			point.container = path;
			point.SetValues(new Vector3(0f, 0f, z), 0f);
			point.velocityToNext = 5f;
			point.checkpointName = events;
			return point;
		}

		private static GameObject TutorialEnemy(MissionScene m, string name, string arrowEvent)
		{
			// A variant of the level's enemy prefab, kept asleep as a prefab is.
			GameObject enemy = Object.Instantiate(m.MakeEnemyPrefab("Terrorist"), MissionFlowScene.Inactive("Prefabs").transform);
			enemy.name = name;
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
			Engine.StepSeconds(0.3f);
		}

		/// <summary>Aims at the enemy's head and holds the fire button until it falls.</summary>
		private void Shoot(Enemy enemy)
		{
			Engine.StepUntil(() => !scene.cameraController.currentlyNavigating && enemy.currentCommand != null && enemy.currentCommand.name != "Walk", 300);
			scene.AimAt(enemy, true);
			scene.weapon.ShootStart();
			Engine.StepUntil(() => !enemy.alive, 300);
			scene.weapon.ShootStop();
			System.Console.WriteLine("DEBUG shoot enabled=" + scene.weapon.ShootingEnabled + " hp=" + enemy.currentHp + " epos=" + enemy.transform.position + " cam=" + scene.playerCamera.transform.position + " fwd=" + scene.playerCamera.transform.forward + " nav=" + scene.cameraController.currentlyNavigating + " cmd=" + (enemy.currentCommand == null ? "null" : enemy.currentCommand.name));
			Assert.False(enemy.alive);
		}

		[Fact]
		public void TutorialMissionRunsToItsEndAndKeepsTheStartingItems()
		{
			scene = new MissionScene { missionPath = "MissionFlow/Tutorial", tutorialPassed = false, enemyShoots = false, configure = TutorialLevel };
			scene.BuildPersistent();
			Initializer();
			// As the loading screen does when it takes a new player into the tutorial mission.
			MonoSingleton<TutorialManager>.instance.InitMachine();
			Assert.Equal(4000f, UserPreferences.SoftCurrency);
			Assert.Equal(100f, UserPreferences.HardCurrency);
			Assert.Equal("glock", PersistentDataAccessors.GetEquippedItemInSlot("weapon"));

			scene.Build();
			Evt.Register("TutorialEnemyOnScene", () => System.Console.WriteLine("DEBUG onscene t=" + Time.time));
			Evt.Register("ShowChooseControlsEvent", () => System.Console.WriteLine("DEBUG choose t=" + Time.time));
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
