using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Boosts in a mission, from the HUD's boost buttons to their effect.</summary>
	public class MissionPlayBoostTests : GameTest
	{
		static MissionScene StartMission(params string[] owned)
		{
			foreach (string key in owned)
			{
				ObscuredPrefs.SetInt(key, 1);
			}
			// a player who has reached Harbor's third mission, from which the boost buttons show
			Resources.Load<ChallengeMissionSet>("Worlds/Harbor/Harbor").missions.ForEach(mission => mission.Locked = false);
			MissionScene m = new MissionScene().Build();
			Engine.Step();
			m.Go();
			return m;
		}

		static void Tap(MissionScene m, string button)
		{
			m.boostItems.transform.Find(button).gameObject.SendMessage("OnClick");
		}

		static string Count(MissionScene m, string button)
		{
			return m.boostItems.transform.Find(button + "/Count").GetComponent<UILabel>().text;
		}

		[Fact]
		public void MissionPlayBoost_MedkitGrenadeAndAdrenalineButtons()
		{
			MissionScene m = StartMission("new_medkit_item", "grenade", "adrenaline");
			Enemy enemy = m.NextEnemy();
			Assert.Equal("1", Count(m, "medkitButton"));

			// at full health the medkit is kept
			Tap(m, "medkitButton");
			Assert.Equal("1", Count(m, "medkitButton"));
			Engine.StepUntil(() => m.health._health < 20f, 300);
			float hurt = m.health._health;
			Tap(m, "medkitButton");
			Assert.Equal(Mathf.Min(hurt + 5f, 20f), m.health._health);
			Assert.Equal("0", Count(m, "medkitButton"));
			Assert.Equal(0, ObscuredPrefs.GetInt("new_medkit_item"));

			// the grenade is thrown and its blast kills the enemy at the stop
			Tap(m, "grenadeButton");
			Assert.Equal("0", Count(m, "grenadeButton"));
			Engine.StepSeconds(1.2f);
			Assert.False(enemy.alive);
			Assert.Equal(1, ScoreManager.Instance.KillCount);

			// adrenaline: the syringe, then slow motion
			m.NextEnemy();
			Tap(m, "adrenalineButton");
			Assert.Equal("0", Count(m, "adrenalineButton"));
			Engine.StepSeconds(2f);
			Assert.Equal(0.25f, Time.timeScale);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void MissionPlayBoost_PowerupsFromThePopupAndBuyingAGrenadeWhenOut()
		{
			MissionScene m = StartMission("die_hard", "mega_clip");
			UserPreferences.HardCurrency = 10;
			m.NextEnemy();

			m.powerupButton.gameObject.SendMessage("OnClick");
			Assert.True(m.powerupButton.powerupPopup.activeSelf);
			m.powerupButton.powerupPopup.transform.Find("DieHard").gameObject.SendMessage("OnClick");
			Assert.Equal(0, ObscuredPrefs.GetInt("die_hard"));
			Assert.True(m.powerupButton.immortalityIcon.gameObject.activeSelf);
			float health = m.health._health;
			Engine.StepSeconds(2.5f);
			// shots do not hurt while it lasts, and no other powerup can be chosen meanwhile
			Assert.Equal(health, m.health._health);
			m.powerupButton.gameObject.SendMessage("OnClick");
			Assert.False(m.powerupButton.powerupPopup.activeSelf);
			m.KillNextEnemy();

			// after it ends and the cooldown has run, the mega clip
			Engine.StepSeconds(11f);
			Assert.False(m.health.HasImmortal);
			Assert.True(m.health._health <= 20f);
			m.powerupButton.gameObject.SendMessage("OnClick");
			m.powerupButton.powerupPopup.transform.Find("MegaClip").gameObject.SendMessage("OnClick");
			Assert.Equal(0, ObscuredPrefs.GetInt("mega_clip"));
			m.Swipe(new Vector2(-100f, 0f));
			Assert.True(m.weapon.ShootStart());
			Engine.StepSeconds(1f);
			m.weapon.ShootStop();
			Assert.True(m.weapon.CurrentWeaponBulletsLeft > 1000);

			// out of grenades: the tap offers one for eagles and pauses the mission
			Tap(m, "grenadeButton");
			Assert.True(m.playerManager.paused);
			Assert.True(m.confirmation.confirmButton.activeSelf);
			Assert.Equal("3", m.confirmation.price.text);
			Engine.StepSeconds(1f);
			m.confirmation.confirmButton.SendMessage("OnClick");
			Engine.StepSeconds(1f);
			Assert.False(m.playerManager.paused);
			Assert.Equal(7, (int)UserPreferences.HardCurrency);
			Assert.Equal("1", Count(m, "grenadeButton"));
			Assert.Empty(Engine.Exceptions);
		}
	}
}
