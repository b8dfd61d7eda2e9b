/*
 * Two test classes drive game managers through hand-built scenes and dispatched events.
 * FoundationTutorialTests wires the menu services, the shared guide scene and a player. It then
 * dispatches the events that checkpoints, kills, the barrel and the mission end would send. It
 * checks TutorialManager's private state, the guide tip, the events sent back and a wave limit
 * lifted for one stage. FoundationRestoreTests taps the restore-purchases button with no paid
 * product and then with one, checking popups and coins.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The tutorial's state machine and the restore of purchases. (ChallengeBalance ending a
	/// mission once its TaskKill is done is MissionPlayTests' win; the whole tutorial mission is
	/// MissionFlowTutorialTests'.)
	/// </summary>
	public class FoundationTutorialTests : FoundationTest
	{
		static string StateOf(TutorialManager tutorial)
		{
			// Reads the private currentState field by reflection, since the tutorial exposes no
			// state name.
			return Get<string>(tutorial, "currentState");
		}

		[Fact]
		public void Tutorial_MovesFromStateToStateOnItsEvents_AndIsSavedAsPassedAtItsEnd()
		{
			// The menu's services and the tutorial mission's shared scene (guides and the tip panel).
			AndroidHost.MUtils.Register();
			Make("AndroidInfo", typeof(AndroidInfo));
			GameObject services = Scene("services");
			Under(services, "LocalizationManager", typeof(UILabel), typeof(LocalizationManager));
			EquipmentManager equipment = Under(services, "EquipmentManager", typeof(EquipmentManager)).GetComponent<EquipmentManager>();
			equipment.allAvailableInGameWeapons = Resources.Load<GearItemCollection>("Weapons/AllWeapons");
			equipment.allAvailableInGamePowerups = Resources.Load<GearItemCollection>("Gear/Powerups");
			equipment.weaponSlotName = "weapon";
			equipment.handsSlotName = "hands";
			equipment.armorSlotName = "armor";
			// Activated only after every field is set, so the components wake with them filled.
			services.SetActive(true);
			ChallengeBalance.instance.currentMission = Resources.Load<ChallengeMission>("Worlds/Harbor/TutorialMission1");
			GameObject shared = Scene("SharedScene");
			GuideManager guides = Under(shared, "GuideManager", typeof(GuideManager)).GetComponent<GuideManager>();
			GuideTip tip = Under(shared, "GuideTip", typeof(GuideTip)).GetComponent<GuideTip>();
			tip.m_textLabel = Under(tip.gameObject, "text", typeof(UILabel)).GetComponent<UILabel>();
			tip.m_tipSp = Under(tip.gameObject, "pointer", typeof(UISprite)).GetComponent<UISprite>();
			tip.closeTipBtn = Under(tip.gameObject, "close", typeof(UIButtonDelegate)).GetComponent<UIButtonDelegate>();
			guides.m_guideParentNode = tip.gameObject;
			guides.m_zoom = Under(shared, "zoom button");
			guides.m_changeBullet = Under(shared, "ammo button");
			shared.SetActive(true);
			Engine.Step();
			// The player as SharedScene holds it; PlayerManager is woken with the fields its Start would fill.
			GameObject player = Scene("Player");
			CameraController camera = player.AddComponent<CameraController>();
			PlayerWeapon weapon = player.AddComponent<PlayerWeapon>();
			// An empty array, so the weapon has no zoom controllers to work with.
			Set(weapon, "cameraZoomControllers", new CameraZoomController[0]);
			PlayerManager manager = Make("PlayerManager", typeof(PlayerManager)).GetComponent<PlayerManager>();
			manager.cameraController = camera;
			manager.playerWeapon = weapon;
			GameObject head = Make("TutorialEnemyHead");
			// One list in dispatch order for all these names, cleared before each stage so each
			// stage's output is checked alone.
			List<string> heard = Heard("DisableShooting", "showHud", "EnableShooting", "TutorialHideTapToShootEvent", "TutorialShowTapToShootEvent", "ArrowToggle1stEnemy", "BarrelTutorialArrowToggle");

			TutorialManager tutorial = TutorialManager.instance;
			tutorial.InitMachine();
			// InitMachine starts in startTutorial and switches the controls to SWIPE.
			Assert.Equal("startTutorial", StateOf(tutorial));
			Assert.Equal(ControlsType.SWIPE, UserPreferences.currentControlsType);

			// Player points' checkpoint events, a kill (EnemyHitHelpers), the barrel (ObjectExplosion)
			// and the mission's end (ChallengeBalance) drive it.
			Evt.Dispatch("TutorialEnemyOnScene");
			// An enemy arriving before StartTutorial is ignored.
			Assert.Equal("startTutorial", StateOf(tutorial));
			Evt.Dispatch("StartTutorial");
			Assert.Equal("stateWaitingForEnemy", StateOf(tutorial));
			Assert.Equal(new[] { "DisableShooting", "showHud" }, heard);

			heard.Clear();
			Evt.Dispatch("TutorialEnemyOnScene");
			// The second arrival moves on to tap-to-shoot and locks the camera onto the object
			// named TutorialEnemyHead. It also shows the tip, which its close button hides again
			// via OnClick.
			Assert.Equal("stateTapToShoot", StateOf(tutorial));
			Assert.Same(head.transform, Get<Transform>(camera, "lockOnTarget"));
			Assert.True(tip.gameObject.activeSelf);
			Assert.Equal("Tap to shoot!", tip.m_textLabel.text);
			tip.closeTipBtn.gameObject.SendMessage("OnClick");
			Assert.False(tip.gameObject.activeSelf);
			Assert.Equal(new[] { "DisableShooting", "DisableShooting", "EnableShooting", "TutorialShowTapToShootEvent" }, heard);

			heard.Clear();
			// A kill event with null weapon and enemy is enough to move on, and it clears the
			// camera lock.
			Evt<WeaponItem, Enemy, bool, bool>.Dispatch("TaskKillEvent", null, null, false, false);
			Assert.Equal("stateWaitFor2ndWave", StateOf(tutorial));
			Assert.Null(Get<Transform>(camera, "lockOnTarget"));
			Assert.Equal(new[] { "TutorialHideTapToShootEvent" }, heard);
			// The second wave comes without its limit of enemies at once (EnemyWave's "EnemyWaveInit").
			GameObject paths = Make("paths");
			EnemyPath first = Under(paths, "path 1", typeof(EnemyPath)).GetComponent<EnemyPath>();
			EnemyPath second = Under(paths, "path 2", typeof(EnemyPath)).GetComponent<EnemyPath>();
			EnemyWave wave = ScriptableObject.CreateInstance<EnemyWave>();
			wave.maxEnemiesAtOnce = 1;
			wave.Start();
			wave.SetEnemyForPath(first, null);
			// During stateWaitFor2ndWave a wave with one enemy at once still reports the second
			// path empty, so the limit is lifted.
			Assert.True(wave.IsPathEmpty(second));

			heard.Clear();
			Evt.Dispatch("TutorialEnemyOnScene");
			Assert.Equal("stateWaitFor2ndWave", StateOf(tutorial));
			Evt.Dispatch("TutorialEnemyOnScene");
			// Two more arrivals are needed here: the first keeps the state and the second moves to
			// enemy selection with the swipe tip.
			Assert.Equal("stateSelectEnemy", StateOf(tutorial));
			Assert.Equal(new[] { "TutorialHideTapToShootEvent", "EnableShooting", "ArrowToggle1stEnemy", "DisableShooting" }, heard);
			Assert.Equal("Swipe to aim at the enemy.", tip.m_textLabel.text);
			EnemyWave later = ScriptableObject.CreateInstance<EnemyWave>();
			later.maxEnemiesAtOnce = 1;
			later.Start();
			later.SetEnemyForPath(first, null);
			// After that stage a new wave keeps its limit again: with one path filled, the second
			// is not free.
			Assert.False(later.IsPathEmpty(second));

			Evt.Dispatch("MissionCompleted");
			// A mission end before the barrel is ignored.
			Assert.Equal("stateSelectEnemy", StateOf(tutorial));
			Evt.Dispatch("BarrelExploded");
			Assert.Equal("waitForMissionEnd", StateOf(tutorial));
			Assert.Contains("BarrelTutorialArrowToggle", heard);
			// Passed is not stored until the mission ends in waitForMissionEnd.
			Assert.False(TutorialManager.TutorialPassed());
			Evt.Dispatch("MissionCompleted");
			Assert.Equal("tutorialFinished", StateOf(tutorial));
			// Reloading reads the prefs file back, so passed must have been saved, not just held
			// in memory.
			PlayerPrefs.Reload();
			Assert.True(TutorialManager.TutorialPassed());
			Assert.Empty(Engine.Exceptions);
		}
	}
	public class FoundationRestoreTests : FoundationTest
	{
		/// <summary>
		/// Builds a popup under its own holder and deactivates it before adding T, so it starts
		/// hidden, with title and message labels assigned.
		/// </summary>
		static T Monit<T>(string holder, string name) where T : SimpleMonit
		{
			GameObject go = Under(Make(holder), name);
			go.SetActive(false);
			T monit = go.AddComponent<T>();
			monit.title = Under(go, "title", typeof(UILabel)).GetComponent<UILabel>();
			monit.message = Under(go, "message", typeof(UILabel)).GetComponent<UILabel>();
			return monit;
		}

		[Fact]
		public void RestoreTap_EndsInTheFailurePopupWhileTheStoreHoldsNothingPaid()
		{
			// The app's one store manager outlives a test's objects: start it without listeners of
			// earlier tests' controllers.
			IAPsManager iaps = IAPsManagerEditor.GetInstance();
			iaps.initializeSuccessEvent = null;
			iaps.initializeFailEvent = null;
			iaps.availableProductsReceivedEvent = null;
			iaps.availableProductsFailedEvent = null;
			iaps.purchasedProductsReceivedEvent = null;
			iaps.purchasedProductsFailedEvent = null;
			iaps.purchaseSuccessEvent = null;
			iaps.purchaseFailedEvent = null;
			// Runs the MainMenu load at the end of this step's frame.
			SceneManager.LoadScene("MainMenu");
			Engine.Step();
			Store();
			SimpleMonit progress = Monit<SimpleMonit>("OperationInProgressPopup", "Operation In Progress");
			ConfirmMonit info = Monit<ConfirmMonit>("InfoPanelPopup", "InfoPanel");
			info.confirmButton = Under(info.gameObject, "ok", typeof(UISprite));
			GameObject button = Make("Restore purchases", typeof(ButtonRestorePurchases));
			// Coins before the restore, to show that a failed restore credits nothing.
			float coins = UserPreferences.SoftCurrency;

			Tap(button);
			// With nothing paid, the tap ends at once in the problem popup, and the progress popup
			// is hidden again.
			Assert.True(info.gameObject.activeSelf);
			Assert.Equal("POPUPPROBLEMHEADER", info.title.text);
			Assert.Equal("POPUPRESTOREFAILEDDSC", info.message.text);
			Assert.False(progress.gameObject.activeSelf);
			Assert.Equal(coins, UserPreferences.SoftCurrency);
			Tap(info.confirmButton);
			Assert.False(info.gameObject.activeSelf);

			// Only a test's own call records a paid product; the restore then credits it once.
			iaps.AddPurchasedProduct("coin1");
			Tap(button);
			Assert.Equal("POPUPRESTOREHEADER", info.title.text);
			// One paid coin1 credits 1000 coins.
			Assert.Equal(coins + 1000, UserPreferences.SoftCurrency);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
