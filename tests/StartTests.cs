using System;
using System.Collections.Generic;
using AssetBundles;
using CodeStage.AntiCheat.ObscuredTypes;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The stand-in servers and host the start needs, as the example starts them.</summary>
	public abstract class StartTest : GameTest
	{
		/// <summary>
		/// Each test instance registers its own host, whose call log and payment answer the tests
		/// read and set.
		/// </summary>
		protected readonly AndroidHost.MUtils host = AndroidHost.MUtils.Register();

		protected StartTest()
		{
			TimeServer.answering = true;
			// Only the read of BundleServer matters here; its value is discarded.
			_ = BundleServer;
		}

		protected static int BundleRequests
		{
			get { return BundleServer.requests; }
		}
	}

	/// <summary>The start, through the same scene objects as the example.</summary>
	public class StartGameTests : StartTest
	{
		private static void Boot(string lastScene)
		{
			// StartGame keeps stepping until the named scene is among the loaded scenes.
			StartGame(() => Engine.LoadedScenes.Contains(lastScene));
		}

		[Fact]
		public void FirstRunLoadsTheTutorialMissionWithSharedScene()
		{
			Boot("SharedScene");

			Assert.Equal(new[] { "MiniSplashScene", "SplashScene", "TutorialMission1", "SharedScene" }, Engine.LoadedScenes);
			Assert.Empty(Engine.Exceptions);
			Assert.Same(Resources.Load<ChallengeMission>("Worlds/Harbor/TutorialMission1"), ChallengeBalance.instance.currentMission);
			Assert.Equal("TutorialMission1", UserPreferences.ChallengeMissionLevelName);
			Assert.Equal(4000, (int)UserPreferences.SoftCurrency);
			Assert.Equal("glock", ObscuredPrefs.GetString("weapon"));
			Assert.Contains(Advisor.Instance.textField.text, new[] { "Swipe to aim, tap to shoot.", "Aim for the head to deal more damage." });
			Assert.True(DailyChallengeController.isSync);
			// The first scene's store holds its products; analytics listened from the first scene on.
			Assert.Contains(PMPurchaseController.Instance.curProducts, p => p.tabType == PMPurchaseController.TabType.revive);
			Assert.Equal("MiniSplashScene", GameAnalytics.instance.GetCurrScreen());
		}

		[Fact]
		public void WithTheTutorialPassedItLoadsMainMenu()
		{
			StartScenes.PassTutorial();

			Boot("MainMenu");

			Assert.Equal(new[] { "MiniSplashScene", "SplashScene", "MainMenu" }, Engine.LoadedScenes);
			Assert.Empty(Engine.Exceptions);
			Assert.Null(ChallengeBalance.instance.currentMission);
			Assert.Equal(0, (int)UserPreferences.SoftCurrency);
			Assert.Contains(Advisor.Instance.textField.text, new[] { "Upgrade your weapons in the armory.", "Boosts help when a mission gets hard." });
		}

		// A new install's first session, then a second launch with the build date that the first
		// session's manifest download saved: the prefs updater keeps the progress.
		[Fact]
		public void ANewInstallKeepsItsProgressAtTheSecondLaunch()
		{
			// The first boot plays a new install. Stars are then saved for Mission2, and the build
			// date is stored so the second launch looks like the same build.
			Boot("SharedScene");
			ObscuredPrefs.SetInt(ChallengeMission.MISSION_STARS_KEY + "Mission2", 3);
			PlayerPrefs.SetInt("buildDateInSeconds", DDebug.GetSecondsFrom1970ToBuildDate());
			PlayerPrefs.Save();
			// Engine.Reset plus PlayerPrefs.Reload stands in for a fresh launch that reads the
			// saved prefs.
			Engine.Reset();
			PlayerPrefs.Reload();
			Boot("SharedScene");
			Assert.Empty(Engine.Exceptions);
			Assert.Equal(3, ObscuredPrefs.GetInt(ChallengeMission.MISSION_STARS_KEY + "Mission2"));
		}

		[Fact]
		public void LowRamWaitsForThePopupThenLoadsInLowQuality()
		{
			StartScenes.PassTutorial();
			SystemInfo.systemMemorySize = 256;
			SystemInfo.graphicsMemorySize = 128;

			Boot("SplashScene");
			Engine.StepSeconds(2f);

			LowRamPopup popup = UnityEngine.Object.FindObjectOfType<LowRamPopup>();
			// The message shows system plus graphics memory: 256 + 128 = 384 MB.
			Assert.Equal(" NOT ENOUGH \n(384 MB) RAM MEMORY.", popup.message1.text);
			Assert.DoesNotContain("MainMenu", Engine.LoadedScenes);

			popup.okButton.SendMessage("OnClick");
			// The main menu loads only after OK is clicked, within 300 steps.
			Assert.True(Engine.StepUntil(() => Engine.LoadedScenes.Contains("MainMenu"), 300));
			Assert.False(popup.gameObject.activeSelf);
			Assert.Equal(QualityController.QualityLevel.LOW, QualityController.GetQuality());
		}
	}

	/// <summary>The server's time reaches DailyChallengeController; a server that does not answer is asked again.</summary>
	public class StartServerTimeTests : StartTest
	{
		[Fact]
		public void GetTimeStampSyncsTheServersTime()
		{
			TimeServer.offsetSeconds = 86400;
			try
			{
				SyncServerTime();
				Assert.True(DailyChallengeController.isSync);
				// The server runs 86400 seconds ahead, so the synced time must be a day ahead of
				// now, within 5 seconds.
				Assert.InRange(DailyChallengeController.serverTime - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), 86400 - 5, 86400 + 5);
			}
			finally
			{
				TimeServer.offsetSeconds = 0;
			}
		}

		[Fact]
		public void WithoutAnAnswerItRetriesUntilTheServerAnswers()
		{
			TimeServer.answering = false;
			int asked = TimeServer.requests;
			UnityHelpers.MonoSingleton<GetTimeStamp>.ProvideInstance();
			// The loop waits until at least two more requests have been made while the server is
			// silent, showing that a retry happened.
			Engine.StepUntil(() => TimeServer.requests > asked + 1, 600);

			Assert.False(GetTimeStamp.instance.IsSync);
			Assert.False(DailyChallengeController.isSync);
			Assert.True(TimeServer.requests >= asked + 2);

			TimeServer.answering = true;
			Assert.True(Engine.StepUntil(() => GetTimeStamp.instance.IsSync, 600));
			Assert.True(DailyChallengeController.isSync);
		}
	}

	/// <summary>A payment through the Android host: unpaid unless the test itself says paid.</summary>
	public class StartPaymentTests : StartTest
	{
		private readonly List<string> results = new List<string>();

		private void Purchase(string item)
		{
			Make("AndroidInfo", typeof(AndroidInfo));
			// The callbacks record which of paid or failed the purchase reached, and the steps
			// after this let the host answer.
			PurchaseAndroid.getInstance().purchase(item, s => results.Add("paid"), s => results.Add("failed"));
			Engine.Step(2);
		}

		[Fact]
		public void APaymentEndsUnpaid()
		{
			Purchase("gems_100");

			Assert.Equal(new[] { "failed" }, results);
			Assert.Contains("pay(AndroidInfo, PayCallBack, gems_100)", host.calls);
			Assert.False(ObscuredPrefs.HasKey("pay_flag"));
		}

		[Fact]
		public void APaymentTheHostAnswersPaidSetsThePayFlag()
		{
			// The host answers paid only when the test sets this flag.
			host.nextPaymentPaid = true;
			Purchase("gems_100");

			Assert.Equal(new[] { "paid" }, results);
			Assert.True(ObscuredPrefs.GetBool("pay_flag"));
		}
	}

	/// <summary>A world's download from the bundle server stand-in, as BundleDownloadManager preloads it.</summary>
	public class StartBundleDownloadTests : StartTest
	{
		[Fact]
		public void PreloadWorldDownloadsEachMissionOnce()
		{
			BundleDownloadManager manager = Make("BundleDownloadManager", typeof(BundleDownloadManager)).GetComponent<BundleDownloadManager>();
			manager.StartCoroutine(manager.Initialize());
			// Preloading is tried only after AssetBundleManager has finished initializing.
			Assert.True(Engine.StepUntil(() => AssetBundleManager.Initialized, 600));
			ChallengeMissionSet world = Resources.Load<ChallengeMissionSet>("Worlds/Desert/Desert");
			int asked = BundleRequests;

			manager.PreloadWorld(world);
			Assert.True(Engine.StepUntil(() => !manager.preloadingWorld && AssetBundleManager.CheckProgress() == -1, 600));

			// The Desert world has two missions, giving two downloads and two server requests, and
			// each mission's bundle is cached by lower-case scene name.
			Assert.Equal(2, manager.preloadingWorldCountDownloaded);
			Assert.Equal(2, BundleRequests - asked);
			foreach (ChallengeMission mission in world.GetAllMissions())
			{
				Assert.True(AssetBundleManager.IsBundleCached(mission.sceneName.ToLower()));
			}

			// A second preload of the same world finds the bundles cached and makes no new
			// request.
			manager.PreloadWorld(world);
			Assert.True(Engine.StepUntil(() => !manager.preloadingWorld, 600));
			Assert.Equal(2, manager.preloadingWorldCountDownloaded);
			Assert.Equal(2, BundleRequests - asked);
		}
	}
}
