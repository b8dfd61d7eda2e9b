using System.Collections.Generic;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The event forms reaching the game's listeners. Evt&lt;EvtDelegate&gt;.Register is taken
	/// here; Evt.Register&lt;…&gt; is taken by TaskKill (MissionPlayTests) and WeaponStatsPanel
	/// (MenuUpgradeTests), Evt.Register(name, EvtDelegate&lt;…&gt;) by FoundationTutorialTests.
	/// </summary>
	public class FoundationEventFormTests : StartTest
	{
		public FoundationEventFormTests()
		{
			StartScenes.Attach();
		}

		public override void Dispose()
		{
			StartScenes.Detach();
			base.Dispose();
		}

		[Fact]
		public void TheIntroAnimationsEnd_StartsTheLoadingWithoutWaitingForTheTimeout()
		{
			StartScenes.PassTutorial();
			SceneManager.LoadScene(StartScenes.FirstScene);
			Engine.Step();
			List<string> loading = Heard<string>("GameAnalytics.ApplicationLoading");
			// The intro animation's last frame calls its AnimationNotifier.
			new GameObject("Intro", typeof(AnimationNotifier)).GetComponent<AnimationNotifier>().NotifyAnimFinished();

			Assert.True(Engine.StepUntil(() => Get<bool>(BundleDownloadManager.instance, "initialized"), 3000));
			float initialized = Time.time;
			Assert.True(Engine.StepUntil(() => Engine.LoadedScenes.Contains("SplashScene"), 3000));
			Assert.InRange(Time.time - initialized, 0f, 0.5f);
			Assert.Equal(new[] { "startLevelLoadingFirstHalf", "leavingMiniSplashScene", "startLevelLoadingSecondHalf" }, loading.GetRange(0, 3));
			Assert.Empty(Engine.Exceptions);
		}

		static List<T> Heard<T>(string eventName)
		{
			List<T> heard = new List<T>();
			Evt<T>.Register(eventName, (EvtDelegate<T>)heard.Add);
			return heard;
		}
	}
}
