/*
 * Kills the player in a mission whose UI holds a revive offer and a failure screen, then follows
 * the two ways out of the offer. ReviveOffer builds the results screen plus the revive button, its
 * ad buttons and timer, and the failure screen's three buttons. Die plays the mission, registers a
 * host that records platform calls, and deals enough damage to open the offer.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The revive offer after the player dies.</summary>
	public class MissionFlowReviveTests : MissionFlowTest
	{
		/// <summary>
		/// Set by Die; its calls list shows whether a payment was asked for.
		/// </summary>
		private AndroidHost.MUtils host;

		private static void ReviveOffer(MissionScene m)
		{
			MissionFlowScene.ResultsScreen(m);
			GameObject button = MissionScene.Obj("ReviveButton", m.revivePanel);
			ReviveOpatio revive = MissionScene.Add<ReviveOpatio>(button);
			revive.advertReviveBtn = MissionScene.Obj("AdReviveButton", m.revivePanel);
			revive.advertGetItemBtn = MissionScene.Obj("AdItemButton", m.revivePanel);
			m.uiManager.reviveTimerLabel = MissionScene.Add<UILabel>(MissionScene.Obj("Timer", m.revivePanel));

			MissionFailedScreen failed = MissionScene.Add<MissionFailedScreen>(m.killedPanel);
			foreach (string field in new[] { "_quitBtn", "_upgradeBtn", "_retryBtn" })
			{
				// Each object is named after the private field it fills, and its collider starts
				// off so the test can see the end of the failure animation switch it on.
				GameObject go = MissionScene.Obj(field, m.killedPanel, typeof(BoxCollider));
				go.GetComponent<BoxCollider>().enabled = false;
				Set(failed, field, go);
			}
			MissionScene.Add<SwitchSceneMapButton>(m.killedPanel.transform.Find("_upgradeBtn").gameObject);
		}

		/// <summary>The enemies' shots take the player's last health.</summary>
		private void Die()
		{
			Play(ReviveOffer);
			host = AndroidHost.MUtils.Register();
			// The host is registered first, so every call made from here on is recorded.
			scene.health.TakeDamage(1000f, scene.player.transform.position);
			Engine.Step();
			Assert.True(scene.revivePanel.activeSelf);
			Assert.False(Button("AdReviveButton").activeSelf);
			Assert.Equal("10", scene.uiManager.reviveTimerLabel.text);
		}

		[Fact]
		public void PayingForReviveEndsUnpaidAndTheMissionIsLost()
		{
			Die();
			float eagles = UserPreferences.HardCurrency;
			Button("ReviveButton").SendMessage("OnClick");
			Engine.Step(3);

			// The payment request goes out but no callback answers it, so the offer closes to the
			// failure screen and the eagles stay untouched.
			Assert.Contains("pay(AndroidInfo, PayCallBack, revive)", host.calls);
			Assert.False(scene.revivePanel.activeSelf);
			Assert.True(scene.killedPanel.activeSelf);
			Assert.True(scene.playerManager.paused);
			Assert.Equal(eagles, UserPreferences.HardCurrency);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void LettingTheOfferRunOutEndsTheMissionAndLeadsToTheArmory()
		{
			// With a pistol equipped, the failure screen's upgrade button leads to that weapon's
			// tab, as the last assert checks.
			PersistentDataAccessors.EquipItemToSlot("pistol", "glock");
			Die();
			Engine.StepSeconds(5f);
			Assert.Equal("5", scene.uiManager.reviveTimerLabel.text);
			// Five seconds in, the timer reads 5 of its 10; another 5.1 seconds runs it out.
			Engine.StepSeconds(5.1f);

			Assert.False(scene.revivePanel.activeSelf);
			Assert.True(scene.killedPanel.activeSelf);
			Assert.DoesNotContain(host.calls, c => c.StartsWith("pay("));

			// The failure screen's animation ends: its buttons wake, upgrade leads to the weapon's armory tab.
			scene.killedPanel.SendMessage("MissionFailedAnimFinish");
			GameObject upgrade = Button("_upgradeBtn");
			Assert.True(upgrade.GetComponent<BoxCollider>().enabled);
			upgrade.SendMessage("OnClick");
			Assert.True(Engine.StepUntil(() => Engine.LoadedScenes.Contains("MainMenu"), 300));
			Assert.Equal("pistolTab_get", UIMap.defaultView);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
