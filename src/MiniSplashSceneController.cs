/*
 * Holds the splash scene until the intro ends, then starts scene loading. Start waits for the
 * bundle manager to initialize, then checks every frame until the intro-animation event or a 3.5 s
 * timeout sets _introFinished, and only then calls StartLoading. Loading start and completion are
 * sent as analytics events, and listeners are removed on completion and on destroy.
 */
using UnityEngine;
using System.Collections;

public class MiniSplashSceneController : MonoBehaviour
{
    [SerializeField]
    private SceneProgressBarPreloader sceneProgressBarPreloader;

    [SerializeField]
    private bool _introFinished;
    private Coroutine _introFinishedCor;

	private void Awake()
	{
        // Turned off so loading waits for Start instead of beginning on its own.
        sceneProgressBarPreloader.loadOnStart = false;
        Evt<EvtDelegate>.Register("SceneProgressBarPreloader.START_LOADING", onSceneLoadingStart);
        Evt<EvtDelegate>.Register("SceneProgressBarPreloader.LOADING_COMPLETE", onSceneLoadingComplete);
        Evt<EvtDelegate>.Register("EventsCaller.ANIM_FINISHED", onIntroAnimFinished);
	}

	private IEnumerator Start()
	{
        // The intro timeout does not start until bundle initialization has finished.
        yield return StartCoroutine(BundleDownloadManager.instance.Initialize());
        
	    _introFinishedCor = StartCoroutine(FinishIntroOnTimeout());

        while (!_introFinished)
        {
            yield return new WaitForEndOfFrame();
        }
	    // Stops the timeout if the animation event finished the intro first.
	    StopCoroutine(_introFinishedCor);
	    sceneProgressBarPreloader.StartLoading();
	}

    private IEnumerator FinishIntroOnTimeout()
    {
        yield return new WaitForSeconds(3.5f);
        _introFinished = true;
    }

    private void onSceneLoadingComplete()
    {
        Evt<string>.Dispatch("GameAnalytics.ApplicationLoading", "splashSceneActivated");
        RemoveListeners();
    }

    private void onSceneLoadingStart()
    {
        Evt<string>.Dispatch("GameAnalytics.ApplicationLoading", "startLevelLoadingFirstHalf");
    }

    public void onIntroAnimFinished()
    {
        _introFinished = true;
    }

    private void RemoveListeners()
    {
        Evt<EvtDelegate>.Unregister("SceneProgressBarPreloader.START_LOADING", onSceneLoadingStart);
        Evt<EvtDelegate>.Unregister("SceneProgressBarPreloader.LOADING_COMPLETE", onSceneLoadingComplete);
    }

    public void OnDestroy()
    {
        Evt<string>.Dispatch("GameAnalytics.ApplicationLoading", "leavingMiniSplashScene");
        RemoveListeners();
        // The handle is still null if the object is destroyed before bundle initialization
        // finishes.
        if (_introFinishedCor != null)
        {
            StopCoroutine(_introFinishedCor);
        }
    }
}
