using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityHelpers;
using Xunit;
using static Tests.GameTest;

namespace Tests
{
	/// <summary>
	/// Builds the objects that the pause, results, revive and tutorial tests need around a mission, as the first scene and the mission
	/// scene hold them; the data comes from src/Resources/MissionFlow.
	/// </summary>
	public static class MissionFlowScene
	{
		/// <summary>An inactive object whose components wake when it is switched on.</summary>
		public static GameObject Inactive(string name, GameObject parent = null)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			if (parent != null)
			{
				go.transform.parent = parent.transform;
			}
			return go;
		}

		/// <summary>The kept objects of the first scene that take the player in and out of missions:
		/// the scene loader with its advisor, the trial weapon and the store with its products.</summary>
		public static void Loader()
		{
			new GameObject("ChallengeTrialWeapon").AddComponent<ChallengeTrialWeapon>();
			Store();

			GameObject advisorGo = Inactive("Advisor");
			Advisor advisor = advisorGo.AddComponent<Advisor>();
			advisor.hintsList = new[] { "hint1" };
			advisor.tutorialHintsList = new[] { "tutorialHint1" };
			advisor.firstMissionHint = "firstHint";
			advisor.textField = Child<UILabel>(advisorGo, "Hint");
			GameObject loaderGo = Inactive("SceneLoader");
			loaderGo.AddComponent<UIPanel>();
			SceneLoader loader = loaderGo.AddComponent<SceneLoader>();
			loader.advisor = advisor;
			loader.particle = new GameObject("Particle");
			advisorGo.transform.parent = loaderGo.transform;
			loaderGo.SetActive(true);
			advisorGo.SetActive(true);
		}

		/// <summary>The results screen in the mission's UI: the summary panel that UIManager opens
		/// when the mission is won, the popups of reward boxes and of the minigun gift, and the
		/// mission's energy popup.</summary>
		public static void ResultsScreen(MissionScene m)
		{
			GameObject go = m.finishedPanel;
			go.AddComponent<Animator>();
			PanelLevelSummary summary = go.AddComponent<PanelLevelSummary>();
			summary.currentLevel = Child<UILabel>(go, "Rank");
			summary.xpProgressBar = Child<UIProgressBar>(go, "XpBar");
			summary.xpProgressBar.foregroundWidget = Child<UISprite>(summary.xpProgressBar.gameObject, "Foreground");
			summary.expByNextRankExp = Child<UILabel>(go, "Xp");
			summary.nextLevelText = Child<UIExtendedLocalize>(go, "NextText");
			summary.nextLevelText.gameObject.AddComponent<UILabel>();
			summary.nextButton = Child<SwitchSceneMapButton>(go, "NextButton").gameObject;
			Child<RetryButton>(go, "RetryButton");

			GameObject box = Child<Animator>(m.ui, "Popup - Rewards").gameObject;
			box.AddComponent<AudioSource>();
			RewardsController rewards = box.AddComponent<RewardsController>();
			rewards.RewardsButton = Child<UIButtonDelegate>(box, "Box");
			rewards.CollectButton = Child<UIButtonDelegate>(box, "Collect");
			Child<UIExtendedLocalize>(rewards.CollectButton.gameObject, "CollectText").gameObject.AddComponent<UILabel>();
			rewards.RankIcon = Child<UISprite>(box, "RankIcon");
			rewards.RankUpMessage = Child<UILabelExt>(box, "RankUpMessage");
			rewards.RankUpDescription = Child<UILabelExt>(box, "RankUpDescription");
			foreach (string slot in new[] { "Left", "Middle", "Right" })
			{
				UISprite icon = Child<UISprite>(box, slot + "RewardIcon");
				icon.gameObject.AddComponent<AutoAtlas>().atlases = new UIAtlas[0];
				Set(rewards, slot + "RewardIcon", icon);
				Set(rewards, slot + "RewardLabel", Child<UILabelExt>(box, slot + "RewardLabel"));
			}
			foreach (string reward in new[] { "Eagles", "Energy", "Medkit", "Grenade", "Adrenaline", "Uzi" })
			{
				UISprite sprite = Child<UISprite>(box, reward + "RewardSprite");
				sprite.spriteName = reward.ToLower();
				Set(rewards, reward + "RewardSprite", sprite);
			}

			MinigunGiftPopup minigun = Child<MinigunGiftPopup>(m.ui, "Popup - Minigun gift");
			minigun.buyButton = Child<UIButtonDelegate>(minigun.gameObject, "Buy");
			minigun.closeButton = Child<UIButtonDelegate>(minigun.gameObject, "Close");

			GameObject energy = Inactive("Popup - Not enough energy", m.ui);
			energy.AddComponent<UIPanel>();
			MissionNotEnoughEnergyPopup popup = energy.AddComponent<MissionNotEnoughEnergyPopup>();
			popup.RefillObj = Inactive("Refill", energy);
			popup.AdObj = Inactive("Ad", energy);
			popup.refillForEaglesButton = Inactive("RefillButton", popup.RefillObj);
			popup.watchAdButton = Inactive("AdButton", popup.AdObj);
			popup.backButton = Child<UIButtonDelegate>(energy, "Back");
			popup.notEnoughTitle = Inactive("NotEnoughTitle", energy);
			popup.buyEnergyTitle = Inactive("BuyTitle", energy);
			popup.timerAndDescription = Child<UILabel>(energy, "Timer");
			popup.requiredEagles = Child<UILabel>(energy, "Price");
			energy.SetActive(true);
		}

		/// <summary>Aims at the enemy's head once it stands, and holds the HUD's fire button
		/// (PlayerWeapon.ShootStart) until it falls; a reload in progress ends first.</summary>
		public static void Shoot(MissionScene m, Enemy enemy)
		{
			Engine.StepUntil(() => !m.cameraController.currentlyNavigating && enemy.currentCommand != null && enemy.currentCommand.name != "Walk", 300);
			m.AimAt(enemy, true);
			Engine.StepUntil(m.weapon.ShootStart, 300);
			Engine.StepUntil(() => !enemy.alive, 300);
			m.weapon.ShootStop();
			Assert.False(enemy.alive);
		}
	}

	/// <summary>
	/// A test that plays the mission of tests/MissionScene as the game loads it: SceneLoader loads
	/// the mission scene, then SharedScene, whose objects (with what configure adds) are built when
	/// the engine loads it.
	/// </summary>
	public abstract class MissionFlowTest : GameTest
	{
		protected MissionScene scene;
		private Action<MissionScene> configure;

		protected MissionScene Play(Action<MissionScene> configure = null, string missionPath = "Worlds/Harbor/Harbor1")
		{
			this.configure = configure;
			MissionFlowScene.Loader();
			scene = new MissionScene();
			scene.missionPath = missionPath;
			scene.BuildPersistent();
			UserPreferences.SelectedCheckpointName = scene.mission.checkpointName;
			// The built-in world's set, as SceneLoader knows it by name.
			scene.set.name = "Harbor";
			scene.set.loadingScreenTexture = "HarbourLoading";
			SceneManager.sceneLoaded += OnSceneLoaded;
			SceneLoader.Instance.LoadScene(scene.mission.sceneName);
			Assert.True(Engine.StepUntil(() => scene.playerManager != null && Engine.LoadedScenes.Contains("SharedScene"), 300));
			Engine.Step(5);
			scene.Go();
			Engine.StepSeconds(1f);
			return scene;
		}

		private void OnSceneLoaded(Scene loaded, LoadSceneMode mode)
		{
			if (loaded.name != "SharedScene")
			{
				return;
			}
			new GameObject("PersistentAssets").AddComponent<PersistentAssets>().ranks = Resources.Load<RanksDefinition>("Ranks");
			MissionScene next = new MissionScene();
			next.mission = scene.mission;
			next.set = scene.set;
			next.configure = configure;
			next.Build();
			scene = next;
		}

		/// <summary>A button of the mission's UI, found by name.</summary>
		protected GameObject Button(string name)
		{
			return scene.ui.FindGameObjectWithNameInChilds(name);
		}

		public override void Dispose()
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
			base.Dispose();
		}
	}
}
