/*
 * Runs on the splash scene: keeps the screen awake, holds back scene preloading until a quality
 * level is chosen from the device's memory, and reports loading milestones to analytics.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreenController : MonoBehaviour {

    [SerializeField] private SceneProgressBarPreloader _sceneProgressBarPreloader;
    [SerializeField] private LowRamPopup _lowRamPopup;

	public void Awake () 
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Loading is started by hand, from Start or after the low-RAM popup closes, rather than by
        // the preloader itself.
        _sceneProgressBarPreloader.loadOnStart = false;
        EvtBase<EvtDelegate>.Register("SceneProgressBarPreloader.START_LOADING", onSceneLoadingStart);
        EvtBase<EvtDelegate>.Register("SceneProgressBarPreloader.LOADING_COMPLETE", onSceneLoadingComplete);
	}

	void Start()
    {
        // Sum of system and graphics memory in megabytes; for example 384 + 128 = 512 takes the
        // low path. An unreported total of zero or less is treated as 5120, which falls through to
        // the saved quality.
        int memoryAmount = SystemInfo.systemMemorySize + SystemInfo.graphicsMemorySize;

        if (memoryAmount <= 0)
        {
            memoryAmount = 5*1024;
        }
        
        // Both low-memory tiers apply only while no quality has been set; after that, any memory
        // size restores the saved quality.
        if (memoryAmount <= 512 && QualityController.QualityWasNeverSet())
        {
            // With the popup, loading waits for its close event, which then sets LOW and starts
            // loading.
            if (_lowRamPopup != null)
            {
                _lowRamPopup.Show(memoryAmount);
                EvtBase<EvtDelegate>.Register("LowRamPopup.POPUP_CLOSED", onLowRamPopupClosed);
                return;
            }
            else
            {
                QualityController.SetQuality(QualityController.QualityLevel.LOW);
                Evt<string, string>.Dispatch("GameAnalytics.GameSettingsChange", "gameQuality", "512_RAM_change");
            }
        }
        else if (memoryAmount <= 1024 && QualityController.QualityWasNeverSet())
        {
            QualityController.SetQuality(QualityController.QualityLevel.NORMAL);
            Evt<string, string>.Dispatch("GameAnalytics.GameSettingsChange", "gameQuality", "1024_RAM_change");
        }
        else
        {
            QualityController.RestoreSavedQuality();
        }

        _sceneProgressBarPreloader.StartLoading();
	}

    private void onLowRamPopupClosed()
    {
        EvtBase<EvtDelegate>.Unregister("LowRamPopup.POPUP_CLOSED", onLowRamPopupClosed);
        Evt<string, string>.Dispatch("GameAnalytics.GameSettingsChange", "gameQuality", "512_RAM_change");
        QualityController.SetQuality(QualityController.QualityLevel.LOW);
        _sceneProgressBarPreloader.StartLoading();
    }

    private void onSceneLoadingComplete()
    {
        RemoveListeners();
        Evt<string>.Dispatch("GameAnalytics.ApplicationLoading", "MainMenuActivated");
    }

    private void onSceneLoadingStart()
    {
        Evt<string>.Dispatch("GameAnalytics.ApplicationLoading", "startLevelLoadingSecondHalf");
    }

    private void RemoveListeners()
    {
        // Also drops the low-RAM listener; this runs on load completion and on destroy.
        EvtBase<EvtDelegate>.Unregister("SceneProgressBarPreloader.START_LOADING", onSceneLoadingStart);
        EvtBase<EvtDelegate>.Unregister("SceneProgressBarPreloader.LOADING_COMPLETE", onSceneLoadingComplete);
        EvtBase<EvtDelegate>.Unregister("LowRamPopup.POPUP_CLOSED", onLowRamPopupClosed);

    }

    public void OnDestroy()
    {
        Evt<string>.Dispatch("GameAnalytics.ApplicationLoading", "leavingSplashScene");
        RemoveListeners();
    }
}
