using System;
using System.IO;
using System.Reflection;
using AssetBundles;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// A streamed world (Desert, src/Resources/Download; its bundles beside the start's on the
	/// bundle server stand-in) is downloaded from the briefing's play button or the world slot's
	/// BundleDownloader, with the progress bar shown meanwhile.
	/// </summary>
	public class StartWorldDownloadTests : StartTest
	{
		readonly ChallengeMissionSet desert;
		BundleDownloadManager manager;

		public StartWorldDownloadTests()
		{
			// Static flag the confirm of an earlier test's popup left set; a new process starts without it.
			DownloadProgressBar.showDownloader = false;
			ObscuredPrefs.SetInt(TutorialManager.TUTORIAL_STEP, (int)TutorialManager.TutorialState.stateTutorialCompleted);
			desert = Resources.Load<ChallengeMissionSet>("Worlds/Desert/Desert");
			desert.Locked = false;
		}

		/// <summary>The start's download manager, initialized as MiniSplashSceneController does it.</summary>
		void Manager()
		{
			manager = Make("BundleDownloadManager", typeof(BundleDownloadManager)).GetComponent<BundleDownloadManager>();
			manager.StartCoroutine(manager.Initialize());
			Assert.True(Engine.StepUntil(() => Get<bool>(manager, "initialized"), 600));
		}

		/// <summary>The briefing's mission slot showing Desert1, its download question and the menu's download bar.</summary>
		(ChallengeMissionSlot, ConfirmRejectMonit, DownloadProgressBar) BriefingScene()
		{
			Manager();
			Make("AndroidInfo", typeof(AndroidInfo));
			PersistentAssets assets = Inactive<PersistentAssets>("PersistentAssets");
			assets.allWorldsMissions = Resources.Load<AllChallengeMissions>("Worlds/AllWorlds");
			assets.weaponsToBuy = Resources.Load<GearItemCollection>("Weapons/AllWeapons");
			assets.gameObject.AddComponent<PersistentObject>();
			assets.gameObject.SetActive(true);
			EquipmentManager equipment = Inactive<EquipmentManager>("EquipmentManager");
			equipment.allAvailableInGameWeapons = assets.weaponsToBuy;
			equipment.allAvailableInGamePowerups = Resources.Load<GearItemCollection>("Gear/Powerups");
			equipment.weaponSlotName = "weapon";
			equipment.handsSlotName = "hands";
			equipment.armorSlotName = "armor";
			equipment.gameObject.SetActive(true);
			PersistentDataAccessors.EquipItemToSlot("weapon", "glock");

			ConfirmRejectMonit confirm = Inactive<ConfirmRejectMonit>("confirmBundleDownload");
			DownloadProgressBar bar = Inactive<DownloadProgressBar>("DownloadProgressBar");
			bar.internetConnectionPopup = Inactive<ConfirmMonit>("internetConnectionPopup");
			bar.gameObject.SetActive(true);
			ChallengeMissionSlot slot = Inactive<ChallengeMissionSlot>("MissionSlot");
			slot.confirmBundleDownload = confirm;
			slot.gameObject.SetActive(true);
			slot.CreateMissionView(desert.missions[0], desert, desert.missions, 0);
			return (slot, confirm, bar);
		}

		// The entry through the briefing: play asks first, the confirm downloads the whole world with
		// the bar filling, and play then loads the mission from its bundle. An old version of a
		// bundle left in the cache is removed when the manager starts.
		// The one-time purge of old cached bundles, with such a file left straight in the save folder
		// by an older install: the save folder itself is kept.
		[Fact]
		public void TheOldBundlePurgeKeepsTheSave()
		{
			PlayerPrefs.Save();
			File.WriteAllText(Path.Combine(dataPath, "harborMission328475"), "old");
			Manager();
			Assert.True(File.Exists(PlayerPrefs.FilePath));
			PlayerPrefs.Reload();
			Assert.Equal((int)TutorialManager.TutorialState.stateTutorialCompleted, ObscuredPrefs.GetInt(TutorialManager.TUTORIAL_STEP));
		}

		[Fact]
		public void PlayOnAStreamedMissionDownloadsItsWorldThenLoadsItFromTheBundle()
		{
			string old = Path.Combine(dataPath, "UnityCache", "Shared", AssetBundlesRemover.GetHashString("desert_01old"));
			Directory.CreateDirectory(old);
			File.WriteAllText(Path.Combine(old, "desert_01"), "Desert_01");
			var (slot, confirm, bar) = BriefingScene();
			Assert.False(Directory.Exists(old));
			SceneLoader loader = Inactive<SceneLoader>("SceneLoader");
			loader.gameObject.AddComponent<UIPanel>();
			loader.advisor = Inactive<Advisor>("Advisor");
			loader.advisor.hintsList = new[] { "Hint1" };
			loader.advisor.gameObject.SetActive(true);
			loader.gameObject.SetActive(true);

			slot.playOnlyButton.SendMessage("OnClick");
			Assert.True(confirm.gameObject.activeSelf);
			Assert.Equal("POPUPDOWNLOADMISSIONHEADER", confirm.title.text);
			confirm.confirmButton.SendMessage("OnClick");
			Assert.False(confirm.gameObject.activeSelf);
			Assert.True(Engine.StepUntil(() => manager.preloadingWorldCountDownloaded == 1, 600));
			Engine.Step();
			Assert.True(bar.downloadProgressBar.activeSelf);
			Assert.InRange(bar.progressBar.value, 0.5f, 0.99f);

			Assert.True(Engine.StepUntil(() => !manager.preloadingWorld && AssetBundleManager.CheckProgress() == -1, 600));
			Engine.Step();
			Assert.False(bar.downloadProgressBar.activeSelf);
			Assert.Equal(1f, bar.progressBar.value);
			Assert.True(AssetBundleManager.IsBundleCached("desert_01") && AssetBundleManager.IsBundleCached("desert_02"));
			Assert.Empty(Engine.LoadedScenes);

			slot.playOnlyButton.SendMessage("OnClick");
			Assert.False(confirm.gameObject.activeSelf);
			Assert.True(Engine.StepUntil(() => Engine.LoadedScenes.Contains("SharedScene"), 600));
			Assert.Equal(new[] { "Desert_01", "SharedScene" }, Engine.LoadedScenes);
			Assert.Equal(6, DailyChallengeController.GetCurrentEnergy());
			Assert.Empty(Engine.Exceptions);
		}

		// The world slot's downloader starts when shown; a tap cancels (retry shown), the next tap
		// downloads to DONE and refreshes the slot.
		[Fact]
		public void BundleDownloaderTapCancelsThenRetriesToDone()
		{
			Manager();
			ChallengeMissionSetSlot setSlot = Inactive<ChallengeMissionSetSlot>("DesertSlot");
			setSlot.missionSet = desert;
			foreach (GameObject button in new[] { setSlot.playMissionButton, setSlot.playSpecOpsButton, setSlot.playSurvivalButton, setSlot.playBossButton })
			{
				Child(button, "button_label", typeof(UISprite));
				Child(button, "name", typeof(UILabelExt));
				Child(button, "down_arrow", typeof(UISprite));
				Child(button, "glow", typeof(UISprite));
			}
			BundleDownloader downloader = Inactive<BundleDownloader>("BundleDownloader");
			Set(downloader, "bundleName", "desert_02");
			Set(downloader, "setSlot", setSlot);
			setSlot.gameObject.SetActive(true);
			downloader.gameObject.SetActive(true);
			Func<string, bool> shown = name => Get<UILabel>(downloader, name).gameObject.activeSelf;

			Assert.True(Engine.StepUntil(() => downloader.currentDownloadState == BundleDownloader.DownloadState.IN_PROGRESS, 60));
			Assert.True(shown("cancelText") && Get<GameObject>(downloader, "bundleLockscreen").activeSelf);
			downloader.SendMessage("OnClick");
			Engine.StepSeconds(0.5f);
			Assert.Equal(BundleDownloader.DownloadState.ABORTED, downloader.currentDownloadState);
			Assert.True(shown("retryText") && !shown("cancelText") && !Get<GameObject>(downloader, "bundleLockscreen").activeSelf);
			Assert.False(AssetBundleManager.IsBundleCached("desert_02"));

			downloader.SendMessage("OnClick");
			Assert.True(Engine.StepUntil(() => downloader.currentDownloadState == BundleDownloader.DownloadState.DONE, 600));
			Assert.True(shown("downloadText") && !shown("retryText") && !shown("cancelText"));
			Assert.Equal("DONE", Get<UILabel>(downloader, "downloadText").text);
			Assert.True(AssetBundleManager.IsBundleCached("desert_02"));
			Assert.True(setSlot.lockScreen.activeSelf);
			Assert.Empty(Engine.Exceptions);
		}

		// No connection: the bundle server does not answer; the confirmed download stops with the
		// connection popup and nothing is cached, so play asks again.
		[Fact]
		public void WithoutConnectionTheDownloadStopsWithTheConnectionPopup()
		{
			var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			listener.Start();
			string address = AssetBundleManager.serverAddress;
			AssetBundleManager.serverAddress = "http://127.0.0.1:" + ((System.Net.IPEndPoint)listener.LocalEndpoint).Port + "/";
			listener.Stop();
			ChallengeMissionSlot slot;
			ConfirmRejectMonit confirm;
			DownloadProgressBar bar;
			try
			{
				(slot, confirm, bar) = BriefingScene();
			}
			finally
			{
				AssetBundleManager.serverAddress = address;
			}

			slot.playOnlyButton.SendMessage("OnClick");
			confirm.confirmButton.SendMessage("OnClick");
			Assert.True(Engine.StepUntil(() => bar.internetConnectionPopup.gameObject.activeSelf, 600));
			Assert.Equal("DOWNLOAD ERROR", bar.internetConnectionPopup.title.text);
			Assert.EndsWith("PLEASE CHECK YOUR INTERNET CONNECTION", bar.internetConnectionPopup.message.text);
			Engine.Step(10);
			Assert.False(manager.preloadingWorld);
			Assert.False(bar.downloadProgressBar.activeSelf);
			Assert.False(AssetBundleManager.IsBundleCached("desert_01"));

			bar.internetConnectionPopup.confirmButton.SendMessage("OnClick");
			slot.playOnlyButton.SendMessage("OnClick");
			Assert.True(confirm.gameObject.activeSelf);
			Assert.Empty(Engine.LoadedScenes);
		}

		/// <summary>An inactive root object with T, its empty object and widget fields pointing at
		/// children named after them, as its prefab holds them; activated by the caller once set.</summary>
		static T Inactive<T>(string name) where T : Component
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			T c = go.AddComponent<T>();
			if (c is SimpleMonit monit)
			{
				monit.title = Child(go, "title", typeof(UILabel)).GetComponent<UILabel>();
				monit.message = Child(go, "message", typeof(UILabel)).GetComponent<UILabel>();
			}
			for (Type t = typeof(T); t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(c) as UnityEngine.Object)
						continue;
					if (f.FieldType == typeof(GameObject))
						f.SetValue(c, Child(go, f.Name));
					else if (f.FieldType == typeof(UIText))
						f.SetValue(c, Child(go, f.Name, typeof(UILabel), typeof(UIText)).GetComponent<UIText>());
					else if (Array.IndexOf(new[] { typeof(UILabel), typeof(UISprite), typeof(UIWidget), typeof(UIProgressBar), typeof(UIButtonDelegate) }, f.FieldType) >= 0)
						f.SetValue(c, Child(go, f.Name, f.FieldType).GetComponent(f.FieldType));
				}
			}
			return c;
		}
	}
}
