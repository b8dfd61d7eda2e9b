using UnityEngine;
using UnityHelpers;

/// <summary>
/// The mission scene's screens: HUD, pause menu, briefing, revive offer and the mission results.
/// Each screen is an object of the scene that is switched on and off.
/// </summary>
public class UIManager : MonoBehaviour
{
	public static UIManager Instance { get; private set; }

	public GameObject hud;
	public GameObject swipeHUDControls;
	public GameObject pauseMenu;
	public GameObject inGameBriefing;

	/// <summary>
	/// The revive offer. Unless its timer is stopped, it closes as declined after reviveTime
	/// seconds of real time.
	/// </summary>
	public GameObject revivePanel;
	public float reviveTime = 10f;
	public UILabel reviveTimerLabel;

	/// <summary>
	/// Results: the mission summary, and the failure screens for a killed player, killed hostages
	/// and failed tasks (they may be one object).
	/// </summary>
	public GameObject challengeFinishedPanel;
	public GameObject killedPanel;
	public GameObject killedHostagesPanel;
	public GameObject missionFailedPanel;

	/// <summary>
	/// The shared busy popup.
	/// </summary>
	public SimpleMonit operationInProgress;

	private float reviveTimeLeft;
	private bool reviveTimerRunning;

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void ShowHUD()
	{
		hud.SetActive(true);
	}

	public void HideHUD()
	{
		hud.SetActive(false);
	}

	public bool IsHUDEnabled()
	{
		return hud.activeSelf;
	}

	public void ShowSwipeHUDControls()
	{
		swipeHUDControls.SetActive(true);
	}

	public void ShowPauseMenu()
	{
		pauseMenu.SetActive(true);
	}

	public void HidePauseMenu()
	{
		pauseMenu.SetActive(false);
	}

	public void ShowInGameBriefing()
	{
		inGameBriefing.SetActive(true);
	}

	public void HideInGameBriefing()
	{
		inGameBriefing.SetActive(false);
	}

	public void ShowRevive()
	{
		revivePanel.SetActive(true);
		reviveTimeLeft = reviveTime;
		reviveTimerRunning = true;
		UpdateReviveTimerLabel();
	}

	/// <summary>
	/// Stops the revive countdown while a purchase or an ad decides the revive.
	/// </summary>
	public void stopTimer()
	{
		reviveTimerRunning = false;
	}

	/// <summary>
	/// Closes the revive offer: 1 revives the player, 0 declines and ends the mission.
	/// </summary>
	public void HideRevive(int revived)
	{
		reviveTimerRunning = false;
		revivePanel.SetActive(false);
		if (revived == 1)
		{
			MonoSingleton<PlayerManager>.instance.ReviveSuccess();
		}
		else
		{
			MonoSingleton<PlayerManager>.instance.CancelRevive();
		}
	}

	public void ShowRevivePanelChallengeFinished()
	{
		challengeFinishedPanel.SetActive(true);
	}

	public void ShowRevivePanelKilled()
	{
		killedPanel.SetActive(true);
	}

	public void ShowRevivePanelKilledHostages()
	{
		killedHostagesPanel.SetActive(true);
	}

	public void ShowRevivePanelMissionFailed()
	{
		missionFailedPanel.SetActive(true);
	}

	private void Update()
	{
		if (!reviveTimerRunning)
		{
			return;
		}

		reviveTimeLeft -= Time.unscaledDeltaTime;
		UpdateReviveTimerLabel();
		if (reviveTimeLeft <= 0f)
		{
			HideRevive(0);
		}
	}

	private void UpdateReviveTimerLabel()
	{
		if (reviveTimerLabel != null)
		{
			reviveTimerLabel.text = Mathf.CeilToInt(Mathf.Max(reviveTimeLeft, 0f)).ToString();
		}
	}
}
