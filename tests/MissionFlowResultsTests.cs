/*
 * Wins the Harbor mission with the results screen built in, then checks the rewards it pays and
 * the screens that follow. WinMission plays the mission, keeps the summary panel and the rewards
 * popup in fields, and shoots both enemies until the finished panel opens. The tests read those
 * fields afterwards and send OnClick or other messages to move the screens on.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityHelpers;
using Xunit;

namespace Tests
{
	/// <summary>The results screen after a won mission.</summary>
	public class MissionFlowResultsTests : MissionFlowTest
	{
		private PanelLevelSummary summary;
		private RewardsController rewards;

		/// <summary>Plays a mission that pays XP, coins and a box of boosts, and kills both enemies.</summary>
		private void WinMission()
		{
			Play(MissionFlowScene.ResultsScreen, "Worlds/Harbor/Harbor1");
			summary = scene.finishedPanel.GetComponent<PanelLevelSummary>();
			rewards = scene.ui.GetComponentInChildren<RewardsController>(true);
			MissionFlowScene.Shoot(scene, scene.NextEnemy());
			MissionFlowScene.Shoot(scene, scene.NextEnemy());
			Assert.True(Engine.StepUntil(() => scene.finishedPanel.activeSelf, 300));
		}

		[Fact]
		public void WinRanksUpOpensTheBoxesAndGoesBackToTheMap()
		{
			// Starting at 680 XP, the mission's pay brings the count to 700, and the asserts then
			// read the rank label and, later, the rank-up popup.
			UserPreferences.XpCount = 680;
			float eagles = UserPreferences.HardCurrency;
			float coins = UserPreferences.SoftCurrency;
			WinMission();

			Assert.Equal(700, UserPreferences.XpCount);
			Assert.Equal("statRank 4", summary.currentLevel.text);
			// Coins grow by 250 plus 10 per headshot kill; with two headshots that is 270.
			Assert.Equal(coins + 250 + 10 * ScoreManager.lastResults["HeadshotKillCount"], UserPreferences.SoftCurrency);
			Assert.Equal(eagles + 10, UserPreferences.HardCurrency);
			Assert.Equal(2, ObscuredPrefs.GetInt("grenade", 0));
			Assert.Equal(1, ObscuredPrefs.GetInt("new_medkit_item", 0));
			Assert.False(summary.nextButton.activeSelf);

			// The summary's animation calls this when its XP bar has filled.
			summary.gameObject.SendMessage("CheckRankUpPopup");
			Engine.StepSeconds(0.6f);
			Assert.True(rewards.gameObject.activeSelf);
			Assert.Equal("missionRewardsRank 5", rewards.RankUpMessage.text);
			Assert.Equal("10 eagles", rewards.MiddleRewardLabel.text);

			// Each Collect moves the popup on to its next box: eagles first, then a medkit, then a
			// weapon unlock. The next button shows only after the last of these.
			rewards.CollectButton.gameObject.SendMessage("OnClick");
			Engine.StepSeconds(0.6f);
			Assert.Equal("1 itemMedkit", rewards.MiddleRewardLabel.text);
			rewards.CollectButton.gameObject.SendMessage("OnClick");
			Engine.StepSeconds(0.6f);
			Assert.Equal("AK-47 missionRewardsUnlock", rewards.MiddleRewardLabel.text);
			rewards.CollectButton.gameObject.SendMessage("OnClick");
			Assert.True(summary.nextButton.activeSelf);
			// the last box unlocked a gun: collecting it goes to the menu's armory on the gun's tab
			rewards.CollectButton.gameObject.SendMessage("OnClick");
			Assert.True(Engine.StepUntil(() => Engine.LoadedScenes.Contains("MainMenu"), 300));
			Assert.Equal("assaultRifleTab", UIMap.defaultView);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void RetryWithoutEnoughEnergyShowsTheEnergyPopup()
		{
			WinMission();
			// Leaves one unit of energy, as the check below confirms; retry then opens the
			// not-enough-energy popup, and the mission scene is not loaded a second time.
			DailyChallengeController.UseEnergy(7);

			summary.gameObject.FindGameObjectWithNameInChilds("RetryButton").SendMessage("OnClick");
			Engine.StepSeconds(1.5f);

			Assert.True(scene.ui.FindGameObjectWithNameInChilds("NotEnoughTitle").activeInHierarchy);
			Assert.Equal(1, DailyChallengeController.GetCurrentEnergy());
			Assert.Single(Engine.LoadedScenes, "Harbor_01");
			Assert.Empty(Engine.Exceptions);
		}
	}
}
