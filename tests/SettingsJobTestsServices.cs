/*
 * Tests for analytics, remote balance tuning, ambient sound and quality settings. Start builds the
 * GameAnalytics singleton with the host and mission data. Response wraps parameters the same way
 * an engage answer carries them. The balance tests apply a GAME_CONFIG and then call Restart, so
 * the values are checked as a later launch reads them from the prefs. The sound and quality tests
 * build their objects by hand and step the engine to check volumes, active objects and saved
 * levels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityHelpers;
using Xunit;
using static Tests.SettingsScene;

namespace Tests
{
	/// <summary>Analytics and remote tuning.</summary>
	public class SettingsAnalyticsTests : SettingsTest
	{
		static GameAnalytics Start(out AndroidHost.MUtils host)
		{
			host = Host();
			// The mission list is assigned before the analytics singleton is first read, because
			// the balance keys are applied to these missions.
			MonoSingleton<PersistentAssets>.instance.allWorldsMissions = Resources.Load<AllChallengeMissions>("Worlds/AllWorlds");
			GameAnalytics analytics = MonoSingleton<GameAnalytics>.instance;
			Engine.Step();
			return analytics;
		}

		static DeltaEngageParams Response(Dictionary<string, object> parameters)
		{
			Dictionary<string, object> response = new Dictionary<string, object> { { "parameters", parameters } };
			// The response has the shape an engage answer takes, with its values under
			// "parameters". The true argument is passed through to GetEngageParams unchanged.
			return GameAnalytics.GetEngageParams(response, true);
		}

		static ChallengeMission Mission(string name)
		{
			return Resources.Load<ChallengeMission>("Worlds/" + name);
		}

		[Fact]
		public void EngageConfigRewritesTheBalanceKeysAndEventsReachTheHost()
		{
			AndroidHost.MUtils host;
			GameAnalytics analytics = Start(out host);
			// A node event followed by a screen event makes the node the previous screen and
			// MainMenu the current one.
			Evt<string>.Dispatch(UIMap.UIMAP_SHOW_NODE_EVENT, "harborIn");
			Evt<string>.Dispatch(GameAnalytics.EVT_NEW_SCREEN, "MainMenu");
			Assert.Equal("MainMenu", analytics.GetCurrScreen());
			Assert.Equal("harborIn", analytics.GetPrevScreen());

			analytics.SetGameConfig(Response(new Dictionary<string, object>
			{
				{ "engageAction", "GAME_CONFIG" }, { "harborRegular2Reward", 400 }, { "regularXP", 30 }, { "harborSpecAimingTime", 80 },
				{ "energyTime", 20 }, { "energyRefillPrice", 25 }, { "numEaglesForUpgradeDeliveryMinute", 150 }, { "weaponUpgradeTimeForLevel2", 90 },
			}));
			GameEventCollection.LevelEvent(0, "2", 1);
			GameEventCollection.EventSend_weapon(Sys_WeaponUpgrade.UpgradeBtn, "ak-47");
			Assert.Contains("setLevelState(level2, 1)", host.calls);
			Assert.Contains("sendEvent(" + Sys_WeaponUpgrade.UpgradeBtn + ", weaponName, ak-47)", host.calls);

			Restart();
			Assert.Equal(400, Mission("Harbor/TutorialMission2").MainReward);
			// Only harborRegular2Reward was sent, so Harbor1 keeps its reward of 250, while
			// regularXP 30 reaches both Harbor1 and Metro2.
			Assert.Equal(250, Mission("Harbor/Harbor1").MainReward);
			Assert.Equal(30, Mission("Harbor/Harbor1").XPReward);
			Assert.Equal(30, Mission("Metro/Metro2").XPReward);
			// A value of 80 for harborSpecAimingTime is stored as a factor of 0.8 under the
			// HarborSpec1 aiming key.
			Assert.Equal(0.8f, PlayerPrefs.GetFloat(ChallengeMission.MISSION_AIMING_TIME_FACTOR_KEY + "HarborSpec1", 1f));
			Assert.Equal(20, DailyChallengeController.oneEnergyRefillTimeInMinutes);
			Assert.Equal(25, DailyChallengeController.refillPrice);
			// In the same way, 150 for numEaglesForUpgradeDeliveryMinute comes back as 1.5.
			Assert.Equal(1.5f, DailyChallengeController.NumEaglesForUpgradeDeliveryMinute);
			Assert.Equal(90, DailyChallengeController.GetUpgradeDeliveryTimeForWeapon(2));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void ZeroOrMissingEngageValuesLeaveTheBalanceAlone()
		{
			// A zero value counts as missing, so Harbor1 keeps 250 and 20 XP, and energy keeps 15
			// minutes and a price of 40.
			Start(out _).SetGameConfig(Response(new Dictionary<string, object>
			{
				{ "engageAction", "GAME_CONFIG" }, { "harborRegular1Reward", 0 }, { "energyTime", 0 },
			}));

			Restart();
			Assert.Equal(250, Mission("Harbor/Harbor1").MainReward);
			Assert.Equal(20, Mission("Harbor/Harbor1").XPReward);
			Assert.Equal(15, DailyChallengeController.oneEnergyRefillTimeInMinutes);
			Assert.Equal(40, DailyChallengeController.refillPrice);
		}
	}

	/// <summary>Music and sound, quality helpers.</summary>
	public class SettingsSoundAndQualityTests : SettingsTest
	{
		static AudioClip Clip(string name, float seconds)
		{
			// The clip has 1000 samples per second in one channel, so its length in seconds equals
			// the given value.
			return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
		}

		[Fact]
		public void MissionSoundsFollowTheMenuTheGameAndTheResult()
		{
			MonoSingleton<ChallengeBalance>.instance.currentSet = Resources.Load<ChallengeMissionSet>("Worlds/Harbor/Harbor");
			GameObject player = Inactive("Player");
			AmbientSoundManager sound = player.AddComponent<AmbientSoundManager>();
			sound.additionsSource = player.AddComponent<AudioSource>();
			sound.musicSource = Child<AudioSource>(player, "2D - UI");
			sound.gameMusicSource = Child<AudioSource>(player, "GameMusic");
			sound.gameSource = Child<AudioSource>(player, "AmbientLoopSource");
			sound.menuMusic.Add(Clip("menu", 60f));
			sound.gameMusic.Add(Clip("game", 60f));
			sound.gameAmbient.Add(Clip("harbor", 30f));
			sound.gameAmbientAdditions.Add(Clip("seagull", 2f));
			sound.missionComplete.Add(Clip("win", 3f));
			sound.missionFailed.Add(Clip("lose", 3f));
			player.SetActive(true);
			AudioSource ambient = Child<AudioSource>(player, "Ambient");
			ambient.gameObject.AddComponent<IgnoreGlobalVolume>();

			// After 1.2 seconds the sources have settled: menu music is silent, the ambient loop
			// is at full volume and game music is at 0.7.
			Engine.StepSeconds(1.2f);
			Assert.Equal("menu", sound.musicSource.clip.name);
			Assert.True(sound.gameSource.isPlaying && sound.gameSource.loop);
			Assert.Equal(0f, sound.musicSource.volume);
			Assert.Equal(1f, sound.gameSource.volume);
			Assert.Equal(0.7f, sound.gameMusicSource.volume, 3);
			Assert.True(ambient.ignoreListenerVolume);
			// IgnoreGlobalVolume sets ignoreListenerVolume on its source and then removes itself.
			Assert.Null(ambient.GetComponent<IgnoreGlobalVolume>());

			Engine.StepSeconds(10f);
			// After ten more seconds exactly one two-second seagull addition has played as a
			// one-shot.
			Assert.Equal("seagull", Assert.Single(sound.additionsSource.oneShots).name);

			sound.MenuEntered();
			Engine.StepSeconds(1.2f);
			Assert.Equal(1f, sound.musicSource.volume);
			Assert.Equal(0f, sound.gameSource.volume);

			sound.MenuLeft();
			sound.MissionCompleted();
			Engine.StepSeconds(1.2f);
			Assert.Equal(0f, sound.gameSource.volume);
			// The result sound is played through NGUITools, not through the ambient sources.
			Assert.Equal("win", NGUITools.playedSounds[NGUITools.playedSounds.Count - 1].name);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AQualityChangeReachesTheSwitchersAndTheCountersRun()
		{
			// With three names defined, LOW is saved as index 2 in QUALITY_SETTING.
			QualitySettings.names = new[] { "AndroidFull", "AndroidHalf", "AndroidLow" };
			GameObject decals = new GameObject("FloorShadowDecals");
			GameObject lowOnly = new GameObject("LowQualityLights");
			GameObject highOnly = new GameObject("Reflections");
			GameObject env = Inactive("Environment");
			env.AddComponent<QualityDecalsSwitcher>();
			QualityFeaturesSwitcher features = env.AddComponent<QualityFeaturesSwitcher>();
			features.enableOnLowQuality = new Object[] { lowOnly };
			features.disableOnLowQuality = new Object[] { highOnly };
			features.enableOnHighQuality = new Object[] { highOnly };
			features.disableOnHighQuality = new Object[] { lowOnly };
			env.SetActive(true);
			// GCCleaner runs a collection every cleanFrameInterval frames, so stepping two frames
			// past that must raise the gen-0 collection count.
			GCCleaner cleaner = Make("GC", typeof(GCCleaner), typeof(FPSCounter)).GetComponent<GCCleaner>();
			int collections = System.GC.CollectionCount(0);
			Assert.True(decals.activeSelf && highOnly.activeSelf && !lowOnly.activeSelf);

			QualityController.SetQuality(QualityController.QualityLevel.LOW);
			Engine.Step(cleaner.cleanFrameInterval + 2);
			Assert.False(decals.activeSelf);
			Assert.False(highOnly.activeSelf);
			Assert.True(lowOnly.activeSelf);
			Assert.Equal(2, PlayerPrefs.GetInt("QUALITY_SETTING", -1));
			Assert.True(System.GC.CollectionCount(0) > collections);
			Assert.Equal(30f, FPSCounter.GetLastLifetimePerformanceData().fps, 1);
		}

		[Fact]
		public void AQualityTheProjectDoesNotDefineIsNotSaved()
		{
			// No quality names are defined here, so setting LOW saves nothing and the level reads
			// 3.
			QualityController.SetQuality(QualityController.QualityLevel.LOW);
			Assert.True(QualityController.QualityWasNeverSet());
			Assert.Equal(3, QualitySettings.GetQualityLevel());
		}
	}
}
