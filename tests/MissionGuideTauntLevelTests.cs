using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The hostage tip leads to the knife tip; the game waits on the knife, and pause works after.</summary>
	public class HostageKnifeGuideTests : GameTest
	{
		[Fact]
		public void KnifeTipHoldsTheGameUntilTheKnifeAndPauseStillWorksAfter()
		{
			MissionScene m = new MissionScene().Build();
			Engine.Step();
			m.Go();
			Engine.Step(2);
			GuideTip tip = m.guides.m_guideParentNode.GetComponent<GuideTip>();
			// As a hostage's Spawn does in its tutorial mission.
			Evt<string>.Dispatch(GuideManager.SHOW_GUIDE, m.guides.GUIDE_KEY5);
			Assert.True(m.playerManager.paused);
			tip.closeTipBtn.gameObject.SendMessage("OnClick");
			Assert.Equal(m.guides.GUIDE_KEY10, m.guides.getCurGuideKey());
			// Closing the knife text points at the knife button; the game waits for it.
			tip.closeTipBtn.gameObject.SendMessage("OnClick");
			Assert.True(m.playerManager.paused);
			m.knifeButton.SendMessage("OnClick");
			Assert.False(m.playerManager.paused);

			m.playerManager.ShowPause();
			Assert.True(m.playerManager.paused);
			Assert.Empty(Engine.Exceptions);
		}
	}
	/// <summary>An enemy that taunts before it shoots; the hit warning over it keeps filling as the shots begin.</summary>
	public class EnemyTauntTests : GameTest
	{
		[Fact]
		public void HitWarningKeepsFillingWhenATauntingEnemyStartsShooting()
		{
			MissionScene m = new MissionScene { stops = 1 };
			m.configureEnemy = (i, prefab) => MissionScene.Add<ShootNotificationSetter>(prefab);
			// The enemy taunts where its walk ends, before its shooting point.
			m.configure = s => s.levels.transform.Find("Level_01/EnemyPath_0").GetComponent<EnemyPath>().Points[0].command._commands.Add(ScriptableObject.CreateInstance<EnemyCommandTaunt>());
			m.Build();
			Engine.Step();
			m.Go();
			Enemy enemy = null;
			float before = 0f;
			Assert.True(Engine.StepUntil(() =>
			{
				enemy = m.Enemies().FirstOrDefault();
				if (enemy == null || enemy.GetComponent<EnemyShooting>().Started)
				{
					return enemy != null;
				}
				before = enemy.GetComponent<ShootNotificationSetter>().progress;
				return false;
			}, 600));
			// The mark fills as the planned hit nears; it does not drop back when the shots begin.
			float after = enemy.GetComponent<ShootNotificationSetter>().progress;
			Assert.True(after > before - 0.05f);
			Assert.Empty(Engine.Exceptions);
		}
	}

	/// <summary>A mission of two levels; the second starts at a point of its own before its stop.</summary>
	public class TwoLevelMissionTests : GameTest
	{
		[Fact]
		public void PlayerWalksOnThroughTheSecondLevelAndNeverBack()
		{
			// The enemies leave after a second of shooting, so the path runs to its end.
			MissionScene m = new MissionScene { leaveAfter = 1f };
			m.configure = s =>
			{
				Transform first = s.levels.transform.Find("Level_01");
				GameObject second = MissionScene.Obj("Level_02", s.levels);
				PlayerPath path = MissionScene.Add<PlayerPath>(second);
				PathContainer waves = MissionScene.Add<PathContainer>(second);
				waves.Init();
				PlayerPoint entry = ScriptableObject.CreateInstance<PlayerPoint>();
				entry.container = path;
				entry.SetValues(new Vector3(0f, 0f, 15f), 0f);
				entry.velocityToNext = 5f;
				entry.startingPoint = true;
				path.PlayerPoints.Add(entry);
				// The second stop, its wave and its enemy path move over to the second level.
				PlayerPoint stop = first.GetComponent<PlayerPath>().PlayerPoints[2];
				first.GetComponent<PlayerPath>().PlayerPoints.Remove(stop);
				stop.container = path;
				path.PlayerPoints.Add(stop);
				first.GetComponent<PathContainer>()._waves.Remove(s.waves[1]);
				waves._waves.Add(s.waves[1]);
				first.Find("EnemyPath_1").SetParent(second.transform, true);
			};
			m.Build();
			Engine.Step();
			m.Go();
			float furthest = 0f;
			Assert.True(Engine.StepUntil(() =>
			{
				float z = m.player.transform.position.z;
				Assert.True(z > furthest - 0.1f);
				furthest = Mathf.Max(furthest, z);
				return m.failedPanel.activeSelf;
			}, 3000));
			Assert.Equal(20f, furthest, 1);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
