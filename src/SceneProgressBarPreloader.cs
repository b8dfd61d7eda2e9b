/*
 * Loads a scene asynchronously while moving a progress bar from progressBarFromValue toward
 * progressBarToValue. StartLoading runs once, dispatches START_LOADING and starts
 * LoadLevelAsyncCoroutine, which dispatches LOADING_COMPLETE when its load path finishes. If the
 * tutorial is not passed and the target is MainMenu, the tutorial mission is set up and loaded
 * through SceneLoader after the bar fills. Otherwise SceneManager loads the scene, and
 * UpdateProgress maps its progress onto the bar.
 */
using UnityEngine;
using System.Collections;
using AssetBundles;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.SceneManagement;
using UnityHelpers;

public class SceneProgressBarPreloader : MonoBehaviour 
{
	public struct Event
	{
		public const string START_LOADING = "SceneProgressBarPreloader.START_LOADING";
		public const string LOADING_COMPLETE = "SceneProgressBarPreloader.LOADING_COMPLETE";
	}

	[SerializeField]
	private UILabel version;

	[SerializeField]
	private UIProgressBar progressBar;
	[SerializeField]
	private string sceneName;
	[SerializeField]
	private ChallengeMission mission;
	[SerializeField]
	private ChallengeMissionSet set;

	[SerializeField]
	[Tooltip("progress bar is going to start from this value")]
	private float progressBarFromValue;
	[SerializeField]
	[Tooltip("progress bar is going to stop at this value when scene is loaded")]
	private float progressBarToValue = 1;
	[Tooltip("should I start loading right on Start()?")]
	public bool loadOnStart;

	private float _progressPercent;
	private bool _loadingStarted;
	private AsyncOperation _loadLevelOperation;
	private AssetBundleLoadOperation _bundleLoadLevelOperation;
	private Coroutine _updateProgressCor;
	private Coroutine _loadLevelAsyncCor;
	private bool _useSceneLoader;

	void Start()
	{
		version.text = "V. " + CurrentBundleVersion.version;

		// StartLoading may already have been called before Start; in that case the bar is left as
		// it is.
		if (!this._loadingStarted)
		{
			this.progressBar.value = this.progressBarFromValue;
		}

		if (this.loadOnStart)
		{
			StartLoading();
		}
	}

	public void StartLoading()
	{
		if (_loadingStarted)
		{
			return;
		}

		// An empty or reversed range falls back to 0..1, so from 0.5 to 0.5 becomes 0 to 1.
		if(progressBarToValue <= progressBarFromValue)
		{
			progressBarFromValue = 0;
			progressBarToValue = 1;
		}

		// Width of the bar range; with 0.2 to 1 it is 0.8.
		this._progressPercent = this.progressBarToValue - this.progressBarFromValue;
		this._loadingStarted = true;

		Evt.Dispatch(Event.START_LOADING);
		this._loadLevelAsyncCor = StartCoroutine(LoadLevelAsyncCoroutine());
	}

	private IEnumerator LoadLevelAsyncCoroutine()
	{
		// Redirects the MainMenu load to the tutorial mission scene, and prepares challenge,
		// score, checkpoint and tutorial state before loading.
		if (TutorialManager.TutorialPassed() == false && this.sceneName == "MainMenu")
		{
			sceneName = mission.sceneName;

			MonoSingleton<ChallengeBalance>.instance.LoadChallenge(mission, set);

			if(ScoreManager.Instance != null)
			{
				ScoreManager.Instance.Reset(false);
			}

			UserPreferences.SelectedCheckpointName = mission.checkpointName;
			UserPreferences.ChallengeMissionLevelName = mission.sceneName;

			Evt<ChallengeMission>.Dispatch("GameAnalytics.MissionSelected", mission);

			MonoSingleton<TutorialManager>.instance.InitMachine();

			Evt.Dispatch("StartedLoadingMission");

			_useSceneLoader = true;

			Debug.Log("LoadLevelAsyncCoroutine sceneName = " + sceneName);
		}

		// In the SceneLoader path _loadLevelOperation stays null, so UpdateProgress only waits
		// until it is stopped below.
		if(_useSceneLoader == true)
		{
			_updateProgressCor = StartCoroutine(UpdateProgress());
			yield return StartCoroutine(this.InitializeLevelAsync(sceneName, false));
		}
		else
		{
			_updateProgressCor = StartCoroutine(UpdateProgress());

			Debug.Log("sceneName = " + sceneName);
			this._loadLevelOperation = SceneManager.LoadSceneAsync(this.sceneName);

			yield return this._loadLevelOperation;
		}

		StopCoroutine(_updateProgressCor);

		Evt.Dispatch(Event.LOADING_COMPLETE);
	}

	private IEnumerator UpdateProgress()
	{
		// Waits for the SceneManager operation to exist. AsyncOperation progress never exceeds 1,
		// so the second loop ends only when the coroutine is stopped.
		while(this._loadLevelOperation == null)
		{
			yield return null;
		}
		while (this._loadLevelOperation.progress <= 1.0f)
		{
			// Maps progress onto the range: from 0.2 with width 0.8, progress 0.5 gives 0.6.
			this.progressBar.value = this.progressBarFromValue + this._loadLevelOperation.progress * this._progressPercent;
			yield return null;
		}
	}

	public void OnDestroy()
	{
		if(this._loadLevelAsyncCor != null)
		{
			StopCoroutine(this._loadLevelAsyncCor);
		}
		if(this._updateProgressCor != null)
		{
			StopCoroutine(this._updateProgressCor);
		}
	}

	protected IEnumerator InitializeLevelAsync(string levelName, bool isAdditive)
	{
		if(_useSceneLoader == true)
		{
			// Fills the bar by 0.1 at each frame end until it reaches 1 (ten frames from 0), then
			// SceneLoader loads the scene.
			while(this.progressBar.value < 1)
			{
				this.progressBar.value += 0.1f;
				yield return new WaitForEndOfFrame();
			}

			Debug.Log("LoadScene sceneName = " + levelName);
			SceneLoader.Instance.LoadScene(levelName);
		}
		else
		{
			// In the other branch, the scene comes from an asset bundle named by the lower-cased
			// level name. A null operation ends the coroutine early, and the load time is logged.
			yield return StartCoroutine(BundleDownloadManager.instance.Initialize());

			var startTime = Time.realtimeSinceStartup;

			Evt<string>.Dispatch("GameAnalytics.Bundle", "Loading scene " + levelName + " from asset bundle: " + levelName);
			this._bundleLoadLevelOperation = AssetBundleManager.LoadLevelAsync(levelName.ToLower(), levelName, isAdditive, true);
			
			if (this._bundleLoadLevelOperation == null)
				yield break;
			
			yield return StartCoroutine(this._bundleLoadLevelOperation);

			float elapsedTime = Time.realtimeSinceStartup - startTime;
			Evt<string>.Dispatch("GameAnalytics.Bundle", "Finished loading scene " + levelName + " in " + elapsedTime + " seconds");
			DDebug.Log ("Finished loading scene " + levelName + " in " + elapsedTime + " seconds");
		}
	}
}
