using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Survival missions with the weapon roulette, and the boss whose health stays between its visits.</summary>
	public class MissionPlaySurvivalTests : GameTest
	{
		[Fact]
		public void MissionPlaySurvival_DrawRouletteAndPayPerKill()
		{
			ObscuredPrefs.SetBool(ChallengeMission.MISSION_FINISHED_KEY + "Harbor1", true);
			PersistentDataAccessors.EquipItemToSlot("weapon", "glock");
			ChallengeMissionSet set = Resources.Load<ChallengeMissionSet>("Worlds/Harbor/Harbor");
			// each survival mission comes once a round, in any order, before one repeats
			ChallengeMission first = set.GetSurvivalMission();
			ChallengeMission second = set.GetSurvivalMission();
			Assert.NotEqual(first, second);
			Assert.Contains(set.GetSurvivalMission(), set.survival);
			Assert.False(first.Locked);

			UserPreferences.HardCurrency = 1;
			// a draw that ends on the ak-47, not the glock in hand
			Random.InitState(3);
			MissionScene m = new MissionScene { missionPath = "Worlds/Harbor/" + first.name, survivalBriefing = true };
			m.Build();
			Engine.Step();
			m.briefing.SetActive(true);
			string rolled = m.trialBriefing.weaponNameLabel.text;
			Assert.Contains(rolled, new[] { "Glock", "AK-47" });
			// a reroll costs an eagle; a second tap before the roll has ended costs nothing
			m.trialBriefing.changeWeaponButton.SendMessage("OnClick");
			m.trialBriefing.changeWeaponButton.SendMessage("OnClick");
			Assert.Equal(0, (int)UserPreferences.HardCurrency);
			// the roll animation's events
			m.briefing.SendMessage("SetRandomItem");
			m.briefing.SendMessage("UnlockChangeWeaponButton");
			Assert.NotEqual(rolled, m.trialBriefing.weaponNameLabel.text);
			Assert.Equal(rolled == "Glock" ? "ak-47_jungle_sprite" : "icon_glock", m.trialBriefing.weaponIcon.spriteName);

			m.Go();
			// the run starts with the rolled weapon in hand
			Assert.Equal(rolled == "Glock" ? "ak-47" : "glock", m.weapon.CurrentWeapon.itemKey);
			m.KillNextEnemy();
			Assert.False(m.finishedPanel.activeSelf);
			Engine.StepSeconds(8f);
			Assert.True(m.finishedPanel.activeSelf);
			// survival pays per kill
			Assert.Equal(set.survivalRewardForKills * 1, (int)UserPreferences.SoftCurrency);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void MissionPlaySurvival_TheBossKeepsItsWoundsWhenItComesBack()
		{
			// the boss tuned down to the glock's power, as the remote game config may set it
			Resources.Load<ChallengeMission>("Worlds/Harbor/HarborBoss").RecommendedWeaponPower = 10;
			MissionScene m = new MissionScene { missionPath = "Worlds/Harbor/HarborBoss", enemyBoss = true, leaveAfter = 3f };
			m.configureEnemy = (i, prefab) => prefab.GetComponent<Enemy>().customBalanceHPMultiplier = 3f;
			m.Build();
			Engine.Step();
			m.Go();

			Enemy boss = m.NextEnemy();
			Assert.Equal(60f, boss.currentHp);
			m.AimAt(boss);
			m.weapon.ShootStart();
			Engine.Step();
			m.weapon.ShootStop();
			Engine.StepSeconds(0.5f);
			float hurt = boss.currentHp;
			Assert.InRange(hurt, 1f, 59f);

			// it leaves, and at the next stop it comes back as hurt as it left
			Engine.StepUntil(() => !boss.alive, 300);
			Enemy again = m.NextEnemy();
			Assert.NotSame(boss, again);
			Assert.Equal(hurt, again.currentHp);
			Assert.Equal(0, ScoreManager.Instance.KillCount);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
