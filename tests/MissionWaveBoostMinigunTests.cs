using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>A stop that waits for the previous wave starts its own wave once that one is cleared.</summary>
	public class WaitingWaveTests : GameTest
	{
		[Fact]
		public void StopWaitingForThePreviousWaveStartsItsOwnWaveWhenThatOneIsCleared()
		{
			MissionScene m = new MissionScene();
			m.configure = s => s.levels.transform.Find("Level_01").GetComponent<PlayerPath>().PlayerPoints[2].waitForPreviousWave = true;
			m.Build();
			Engine.Step();
			m.Go();
			m.KillNextEnemy();
			// The second stop's enemy comes once the player stands there; killing it wins.
			Assert.NotNull(m.NextEnemy());
			m.KillNextEnemy();
			Engine.StepSeconds(1f);
			Assert.True(m.finishedPanel.activeSelf);
			Assert.Empty(Engine.Exceptions);
		}
	}

	/// <summary>After a powerup from the popup, a boost is still bought with just its price in eagles.</summary>
	public class BoostBuyAfterPowerupTests : GameTest
	{
		[Fact]
		public void BoostIsBoughtWithExactlyItsPriceAfterAPowerupWasUsed()
		{
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("die_hard", 1);
			// a player who has reached Harbor's third mission, from which the boost buttons show
			Resources.Load<ChallengeMissionSet>("Worlds/Harbor/Harbor").missions.ForEach(mission => mission.Locked = false);
			MissionScene m = new MissionScene().Build();
			Engine.Step();
			m.Go();
			UserPreferences.HardCurrency = 3;
			m.NextEnemy();
			m.powerupButton.gameObject.SendMessage("OnClick");
			m.powerupButton.powerupPopup.transform.Find("DieHard").gameObject.SendMessage("OnClick");

			// out of grenades: the offer shows 3 eagles, the player has 3 and confirms
			m.boostItems.transform.Find("grenadeButton").gameObject.SendMessage("OnClick");
			Assert.Equal("3", m.confirmation.price.text);
			Engine.StepSeconds(1f);
			m.confirmation.confirmButton.SendMessage("OnClick");
			Engine.StepSeconds(1f);
			Assert.Equal(0, (int)UserPreferences.HardCurrency);
			Assert.Equal("1", m.boostItems.transform.Find("grenadeButton/Count").GetComponent<UILabel>().text);
			Assert.Empty(Engine.Exceptions);
		}
	}

	/// <summary>A weapon that spins up (as the minigun) plays its warm-up clip so that it ends at full speed.</summary>
	public class MinigunWarmUpTests : GameTest
	{
		/// <summary>The ak-47 in hand with the minigun's controller on its model, its item tuned
		/// first, the player at the first stop with its enemy in place.</summary>
		static (MissionScene, MinigunController) MinigunAtFirstEnemy(System.Action<WeaponItem> tune)
		{
			PersistentDataAccessors.EquipItemToSlot("weapon", "ak-47");
			PersistentDataAccessors.EquipItemToSlot("pistol", "glock");
			MissionScene m = new MissionScene();
			MinigunController minigun = null;
			m.configure = s =>
			{
				GameObject gun = s.playerBody.transform.Find("ak-47").gameObject;
				minigun = MissionScene.Add<MinigunController>(gun);
				minigun.minigunCanon = MissionScene.Obj("barrels", gun).transform;
				tune((WeaponItem)s.equipment.GetAllAvailableWeapons().GetByName("ak-47"));
			};
			m.Build();
			Engine.Step();
			m.Go();
			m.NextEnemy();
			return (m, minigun);
		}

		[Fact]
		public void WarmUpClipEndsWhenTheBarrelReachesFullSpeed()
		{
			(MissionScene m, MinigunController minigun) = MinigunAtFirstEnemy(item =>
			{
				item.firstShootDelay = 2f;
				item.startShootingSounds = new[] { new AudioClip("spin up", 3f) };
				item.stopShootingSounds = new[] { new AudioClip("spin down", 1f) };
			});
			Assert.True(m.weapon.ShootStart());
			// 2 s to full speed: the 3 s clip plays from 1 s in, so it ends as full speed is reached.
			Assert.Equal(1f, minigun.GetComponent<AudioSource>().time, 2);
			Assert.Empty(Engine.Exceptions);
		}

		// A weapon that spins up at once (no first-shot delay) puts its warm-up clip at its end,
		// and a reload with no cool-down clip stops the sound.
		[Fact]
		public void InstantSpinUpPlaysItsWarmUpAndReloadsWithoutACoolDownClip()
		{
			(MissionScene m, MinigunController minigun) = MinigunAtFirstEnemy(item => item.startShootingSounds = new[] { new AudioClip("spin up", 3f) });
			Assert.True(m.weapon.ShootStart());
			// Already at full speed: the 3 s clip is put at its end.
			AudioSource sound = minigun.GetComponent<AudioSource>();
			Assert.Equal(3f, sound.time, 2);
			Engine.StepSeconds(0.3f);
			m.weapon.ShootStop();
			Tap(m.reloadButton);
			Assert.False(sound.isPlaying);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
