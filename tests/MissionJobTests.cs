using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Play a mission, from the briefing's Go to the mission won or lost.</summary>
	public class MissionPlayTests : GameTest
	{
		[Fact]
		public void MissionPlay_KillingEveryWaveWinsPaysAndUnlocksTheNextMission()
		{
			MissionScene m = new MissionScene().Build();
			Engine.Step();
			m.Go();
			Assert.False(m.briefing.activeSelf);

			Enemy first = m.KillNextEnemy();
			Assert.False(first.alive);
			Assert.Equal(1, ScoreManager.Instance.KillCount);
			Assert.False(m.finishedPanel.activeSelf);
			m.KillNextEnemy(head: true);
			Engine.StepSeconds(1f);

			Assert.Equal(2, ScoreManager.Instance.KillCount);
			Assert.True(m.finishedPanel.activeSelf);
			Assert.False(m.hud.activeSelf);
			// main reward 250 and the headshot bonus for the one headshot kill
			Assert.Equal(250 + DailyChallengeController.headshotBonus, (int)UserPreferences.SoftCurrency);
			Assert.False(Resources.Load<ChallengeMission>("Worlds/Harbor/Harbor2").Locked);
			Assert.True(Resources.Load<ChallengeMission>("Worlds/Harbor/HarborBoss").Locked);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void MissionPlay_ShotDownByEnemiesTheMissionIsLost()
		{
			MissionScene m = new MissionScene().Build();
			Engine.Step();
			m.Go();
			m.NextEnemy();
			Engine.StepUntil(() => m.health._health <= 0f, 900);

			// the revive offer comes first; left alone it closes and the mission is lost
			Assert.True(m.revivePanel.activeSelf);
			Assert.True(m.playerManager.paused);
			Engine.StepSeconds(m.uiManager.reviveTime + 1f);
			Assert.False(m.revivePanel.activeSelf);
			Assert.True(m.killedPanel.activeSelf);
			Assert.False(m.finishedPanel.activeSelf);
			Assert.Equal(0, (int)UserPreferences.SoftCurrency);
			Assert.True(Resources.Load<ChallengeMission>("Worlds/Harbor/Harbor2").Locked);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void MissionPlay_ReloadZoomSwitchAndKnifeFromTheHud()
		{
			PersistentDataAccessors.EquipItemToSlot("weapon", "glock");
			PersistentDataAccessors.EquipItemToSlot("pistol", "ak-47");
			MissionScene m = new MissionScene().Build();
			Engine.Step();
			m.Go();
			Enemy enemy = m.NextEnemy();
			m.AimAt(enemy);

			// a full clip is not reloaded: the fire button still fires at once
			m.reloadButton.SendMessage("OnClick");
			Assert.True(m.weapon.ShootStart());
			Engine.StepUntil(() => m.weapon.CurrentWeaponBulletsLeft == 0, 300);
			m.weapon.ShootStop();
			// the empty clip reloads by itself; pressing fire meanwhile shoots nothing
			Assert.False(m.weapon.ShootStart());
			Assert.Equal(0, m.weapon.CurrentWeaponBulletsLeft);
			Engine.StepSeconds(2.2f);
			Assert.Equal(30, m.weapon.CurrentWeaponBulletsLeft);

			m.zoomButton.SendMessage("OnClick");
			Assert.True(m.weapon.IsInZoomMode);
			Assert.True(m.playerCamera.GetComponent<CameraZoomController>().ZoomEnabled);
			Engine.StepSeconds(1.1f);
			m.zoomButton.SendMessage("OnClick");
			Assert.False(m.weapon.IsInZoomMode);

			m.swapButton.SendMessage("OnClick");
			Engine.StepSeconds(1f);
			Assert.Equal("ak-47", m.weapon.CurrentWeapon.itemKey);
			Assert.Equal("ak-47", ObscuredPrefs.GetString("weapon"));
			Assert.Equal("glock", ObscuredPrefs.GetString("pistol"));

			m.knifeButton.SendMessage("OnClick");
			Engine.StepSeconds(0.4f);
			Assert.True(m.weapon.knifeRenderer.activeSelf);
			Engine.StepSeconds(0.8f);
			Assert.False(m.weapon.knifeRenderer.activeSelf);
			Assert.Empty(Engine.Exceptions);
		}

		// While a switch runs, a second tap on the swap button and a pick-up of a weapon that is not
		// equipped are refused: the switch ends on the other weapon, which shoots, and the saved
		// slots and the HUD's slot follow it.
		[Fact]
		public void MissionPlay_ASwitchInProgressRefusesAnotherSwitch()
		{
			PersistentDataAccessors.EquipItemToSlot("weapon", "glock");
			PersistentDataAccessors.EquipItemToSlot("pistol", "ak-47");
			MissionScene m = new MissionScene().Build();
			Engine.Step();
			m.Go();

			m.swapButton.SendMessage("OnClick");
			m.swapButton.SendMessage("OnClick");
			m.weapon.SwitchTo("m16");
			Engine.StepSeconds(2f);
			Assert.Equal("ak-47", m.weapon.CurrentWeapon.itemKey);
			Assert.True(m.weapon.ShootStart());
			Assert.Equal("ak-47", ObscuredPrefs.GetString("weapon"));
			Assert.Equal("glock", ObscuredPrefs.GetString("pistol"));
			Assert.False(Get<bool>(m.swapButton.GetComponent<SwapWeapons>(), "currentSlotIsTop"));
			Assert.Empty(Engine.Exceptions);
		}

		// A gate whose object was switched off at load, before its first frame, still opens on its
		// event: once on again it rises by its distance with its collider on.
		[Fact]
		public void MissionPlay_AGateOffSinceLoadOpensOnItsEvent()
		{
			GameObject gate = Make("Gate", typeof(BoxCollider), typeof(AudioSource), typeof(OpenTheGate));
			gate.SetActive(false);
			Evt.Dispatch("open");
			gate.SetActive(true);
			Engine.StepSeconds(3f);
			Assert.True(gate.GetComponent<Collider>().enabled);
			Assert.Equal(2f, gate.transform.position.y, 1);
			Assert.Empty(Engine.Exceptions);
		}

		// A hit from the player's right shows its marker at the right edge of the HUD.
		[Fact]
		public void MissionPlay_AHitMarkerShowsOnTheSideOfTheHit()
		{
			GameObject hud = Make("HUD");
			hud.SetActive(false);
			AttackNotifications notifications = Under(hud, "AttackNotifications").AddComponent<AttackNotifications>();
			notifications.PlayerCamera = Make("Camera", typeof(Camera)).GetComponent<Camera>();
			notifications.NotificationPrefabForShoot = Under(hud, "EnemyMarker", typeof(UIFloatAnchor), typeof(AttackNotificationWidget));
			notifications.NotificationPrefabForGrenade = Under(hud, "GrenadeMarker", typeof(UIFloatAnchor), typeof(AttackNotificationWidget));
			GameObject bolt = Under(hud, "HitBolt", typeof(UIWidget), typeof(HitNotificationWidget));
			bolt.GetComponent<HitNotificationWidget>().alphaTarget = bolt.GetComponent<UIWidget>();
			notifications.HitNotificationPrefabs = new[] { bolt };
			// The markers are templates that the scene keeps switched off.
			foreach (GameObject template in new[] { notifications.NotificationPrefabForShoot, notifications.NotificationPrefabForGrenade, bolt })
				template.SetActive(false);
			hud.SetActive(true);
			Engine.Step();

			AttackNotifications.NotifiHitFromPosition(new Vector3(1000f, 0f, 0f));
			Engine.Step();
			HitNotificationWidget shown = System.Array.Find(UnityEngine.Object.FindObjectsOfType<HitNotificationWidget>(), w => w.gameObject.activeSelf);
			Assert.InRange(shown.transform.localPosition.x, Screen.width * 0.49f, Screen.width * 0.5f);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
