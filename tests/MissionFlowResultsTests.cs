using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityHelpers;
using Xunit;

namespace Tests
{
	/// <summary>Job 36: the results screen after a won mission.</summary>
	public class MissionFlowResultsTests : GameTest
	{
		private ChallengeMissionSet set;
		private PanelLevelSummary summary;
		private RewardsController rewards;

		private void WinFirstMission()
		{
			set = MissionFlowScene.Persistent();
			ChallengeBalance.instance.LoadChallenge(set.missions[0], set);
			rewards = MissionFlowScene.RewardsPopup();
			summary = MissionFlowScene.ResultsPanel();
			Evt.Dispatch(TaskMissionTime.challengeStarted);
			Engine.StepSeconds(1.1f);
			// PlayerManager's finish: the score is snapshot, the balance pays, the results panel opens.
			ScoreManager.Instance.PlayerDie();
			ChallengeBalance.instance.MissionFinished();
			summary.gameObject.SetActive(true);
		}

		[Fact]
		public void WinRanksUpOpensTheBoxesAndGoesBackToTheMap()
		{
			UserPreferences.XpCount = 500;
			float eagles = UserPreferences.HardCurrency;
			float coins = UserPreferences.SoftCurrency;
			Resources.Load<GameObject>("MissionFlow/RankIcon").AddComponent<UISprite>().spriteName = "rankIcon";
			WinFirstMission();

			Assert.Equal(800, UserPreferences.XpCount);
			Assert.Equal("statRank 4", summary.currentLevel.text);
			Assert.Equal(coins + 250, UserPreferences.SoftCurrency);
			Assert.Equal(eagles + 10, UserPreferences.HardCurrency);
			Assert.Equal(2, ObscuredPrefs.GetInt("grenade", 0));
			Assert.Equal(1, ObscuredPrefs.GetInt("new_medkit_item", 0));
			Assert.False(set.missions[1].Locked);
			Assert.False(summary.nextButton.activeSelf);

			summary.gameObject.SendMessage("CheckRankUpPopup");
			Engine.StepSeconds(0.6f);
			Assert.True(rewards.gameObject.activeSelf);
			Assert.Equal("missionRewardsRank 5", rewards.RankUpMessage.text);
			Assert.Equal("10 eagles", rewards.MiddleRewardLabel.text);

			rewards.CollectButton.gameObject.SendMessage("OnClick");
			Engine.StepSeconds(0.6f);
			Assert.Equal("1 itemMedkit", rewards.MiddleRewardLabel.text);
			rewards.CollectButton.gameObject.SendMessage("OnClick");
			Assert.True(summary.nextButton.activeSelf);
			rewards.CollectButton.gameObject.SendMessage("OnClick");
			Assert.False(rewards.gameObject.activeSelf);

			summary.nextButton.SendMessage("OnClick");
			Assert.True(Engine.StepUntil(() => Engine.LoadedScenes.Contains("MainMenu"), 300));
			Assert.Equal("harborIn", UIMap.defaultView);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void RetryWithoutEnoughEnergyShowsTheEnergyPopup()
		{
			MissionNotEnoughEnergyPopup popup = MissionFlowScene.EnergyPopup();
			WinFirstMission();
			DailyChallengeController.UseEnergy(7);

			summary.gameObject.FindGameObjectWithNameInChilds("RetryButton").SendMessage("OnClick");
			Engine.StepSeconds(1.5f);

			Assert.True(popup.notEnoughTitle.activeInHierarchy);
			Assert.Equal(1, DailyChallengeController.GetCurrentEnergy());
			Assert.DoesNotContain("Harbor", Engine.LoadedScenes);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
