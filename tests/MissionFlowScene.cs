using System;
using UnityEngine;
using UnityHelpers;

namespace Tests
{
	/// <summary>
	/// Builds the objects that jobs 35-38 need around a mission, as the first scene and the mission
	/// scene hold them; the data comes from src/Resources/MissionFlow.
	/// </summary>
	public static class MissionFlowScene
	{
		/// <summary>A child object with a component, as the scene holds it under parent.</summary>
		public static T Child<T>(GameObject parent, string name) where T : Component
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go.AddComponent<T>();
		}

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

		/// <summary>The kept objects of the first scene: ranks, score, challenge balance and the scene loader.</summary>
		public static ChallengeMissionSet Persistent()
		{
			PersistentAssets assets = new GameObject("PersistentAssets").AddComponent<PersistentAssets>();
			assets.ranks = Resources.Load<RanksDefinition>("MissionFlow/Ranks");
			new GameObject("ScoreManager").AddComponent<ScoreManager>();
			MonoSingleton<ChallengeBalance>.ProvideInstance();
			new GameObject("ChallengeTrialWeapon").AddComponent<ChallengeTrialWeapon>();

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
			return Resources.Load<ChallengeMissionSet>("MissionFlow/Harbor");
		}

		/// <summary>The popup of reward boxes of the results screen.</summary>
		public static RewardsController RewardsPopup()
		{
			GameObject go = new GameObject("Popup - Rewards", typeof(Animator), typeof(AudioSource));
			RewardsController rewards = go.AddComponent<RewardsController>();
			rewards.RewardsButton = Child<UIButtonDelegate>(go, "Box");
			rewards.CollectButton = Child<UIButtonDelegate>(go, "Collect");
			Child<UIExtendedLocalize>(rewards.CollectButton.gameObject, "CollectText").gameObject.AddComponent<UILabel>();
			rewards.RankIcon = Child<UISprite>(go, "RankIcon");
			rewards.RankUpMessage = Child<UILabelExt>(go, "RankUpMessage");
			rewards.RankUpDescription = Child<UILabelExt>(go, "RankUpDescription");
			foreach (string slot in new[] { "Left", "Middle", "Right" })
			{
				UISprite icon = Child<UISprite>(go, slot + "RewardIcon");
				icon.gameObject.AddComponent<AutoAtlas>().atlases = new UIAtlas[0];
				Set(rewards, slot + "RewardIcon", icon);
				Set(rewards, slot + "RewardLabel", Child<UILabelExt>(go, slot + "RewardLabel"));
			}
			foreach (string reward in new[] { "Eagles", "Energy", "Medkit", "Grenade", "Adrenaline", "Uzi" })
			{
				UISprite sprite = Child<UISprite>(go, reward + "RewardSprite");
				sprite.spriteName = reward.ToLower();
				Set(rewards, reward + "RewardSprite", sprite);
			}
			return rewards;
		}

		/// <summary>The mission results panel, off until the mission ends.</summary>
		public static PanelLevelSummary ResultsPanel()
		{
			GameObject go = Inactive("Panel - Level summary");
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
			return summary;
		}

		/// <summary>The mission scene's energy popup, found by its name.</summary>
		public static MissionNotEnoughEnergyPopup EnergyPopup()
		{
			GameObject go = Inactive("Popup - Not enough energy");
			go.AddComponent<UIPanel>();
			MissionNotEnoughEnergyPopup popup = go.AddComponent<MissionNotEnoughEnergyPopup>();
			popup.RefillObj = Inactive("Refill", go);
			popup.AdObj = Inactive("Ad", go);
			popup.refillForEaglesButton = Inactive("RefillButton", popup.RefillObj);
			popup.watchAdButton = Inactive("AdButton", popup.AdObj);
			popup.backButton = Child<UIButtonDelegate>(go, "Back");
			popup.notEnoughTitle = Inactive("NotEnoughTitle", go);
			popup.buyEnergyTitle = Inactive("BuyTitle", go);
			popup.timerAndDescription = Child<UILabel>(go, "Timer");
			popup.requiredEagles = Child<UILabel>(go, "Price");
			go.SetActive(true);
			return popup;
		}

		public static void Set(object target, string field, object value)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				var info = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
				if (info != null)
				{
					info.SetValue(target, value);
					return;
				}
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}
	}
}
