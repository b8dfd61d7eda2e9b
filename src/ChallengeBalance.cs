/*
 * Holds the active challenge's balance data and tasks across scene loads, and decides when a
 * mission counts as won. A mission starts through one of the LoadChallenge overloads, which copy
 * balance settings, reset and enter the tasks, and register event handlers. The mission overload
 * also starts a polling loop that rechecks the main task every 0.1 s alongside the event-driven
 * CheckMainTask, and the mainTaskCheck flag keeps those two paths from reporting the same
 * completion twice. MissionFinished pays the reward, dispatches analytics and completion events,
 * unlocks the next mission and stops polling; ResetChallenge, run when the main menu loads, exits
 * the tasks and clears the state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityHelpers;

public class ChallengeBalance : MonoSingleton<ChallengeBalance>
{
	public const int redIconThreshold = 2;

	private const int _SHOW_SUGGESTION_POPUP_COUNT = 2;

	[HideInInspector]
	public BalanceEnemy balanceEnemy;

	[HideInInspector]
	public BalanceEnemy balanceThrower;

	[HideInInspector]
	public BalanceGlobal balanceGlobal;

	[HideInInspector]
	public TaskWithAmount currentTask;

	[HideInInspector]
	public bool forceGrenadeOrBazooka;

	[HideInInspector]
	public bool forceBazooka;

	[HideInInspector]
	public bool forceGrenade;

	public BalanceEnemy challengeBalance1;

	public BalanceEnemy challengeBalanceThrower1;

	public BalanceGlobal challengeBalanceGlobal1;

	public TaskWithAmount challengeTask1;

	public BalanceEnemy challengeBalance2;

	public BalanceEnemy challengeBalanceThrower2;

	public BalanceGlobal challengeBalanceGlobal2;

	public TaskWithAmount challengeTask2;

	public ChallengeMission currentMission;

	public ChallengeMissionSet currentSet;

	public Task mainTask;

	public Task bonusTask;

	public string[] materialsToReplace;

	public bool IsInChallengeMode;

	/// <summary>
	/// Set once the main task has been reported as finished, so later polls and events do nothing
	/// until the next mission load clears it.
	/// </summary>
	private bool mainTaskCheck;

	public bool ForceReward;

	public static bool minigunpopFlag = true;

	/// <summary>
	/// Always holds the most recently started polling coroutine, which is the one that has to be
	/// stopped to end the chain.
	/// </summary>
	private Coroutine mainTaskCheckCoroutine;

	private List<string> _missionsLostInThisSessionWithRequiredWeapon;

	private List<string> _missionsLostInThisSessionWithoutRequiredWeapon;

	private List<string> _missionsLostWithoutBoost;

	private ChallengeMission _curMission;

	private string currentSceneName;

	private bool _summaryPopupsDisplayed;

	public void OnDisable()
	{
		// Dropping the summary-popup listener here keeps a handler registered by MissionFinished
		// from outliving a disable and re-enable.
		ResetEngageSynchro();
	}

	public void OnEnable()
	{
		ResetEngageSynchro();
	}

	private void ResetEngageSynchro()
	{
		EvtBase<EvtDelegate>.Unregister("PanelLevelSummary.SUMMARY_POPUPS_DISPLAYED", OnSummaryPopupsDisplayed);
		_summaryPopupsDisplayed = false;
	}

	public override void Init()
	{
		// The object is kept across scene loads, so everything loaded for a challenge stays in
		// place until ResetChallenge clears it.
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		balanceEnemy = challengeBalance1;
		balanceThrower = challengeBalanceThrower1;
		balanceGlobal = challengeBalanceGlobal1;
		forceGrenadeOrBazooka = true;
	}

	/// <summary>
	/// Scales enemy damage by how far the recommended weapon power exceeds the secondary weapon's,
	/// and never returns less than 1. Example with secondary power 5: recommended 10 is more than
	/// 7, giving 2.0; recommended 6 is only 1 above, giving 0.6, which is raised to 1.
	/// </summary>
	public float ChangeEnemyDamage()
	{
		float num = 1f;
		int secondaryWeaponPower = EquipmentManager.Instance.GetSecondaryWeaponPower();
		if (_curMission.RecommendedWeaponPower > secondaryWeaponPower + 2)
		{
			num = _curMission.RecommendedWeaponPower * 0.2f;
		}
		else
		{
			num = ((_curMission.RecommendedWeaponPower <= secondaryWeaponPower) ? (_curMission.RecommendedWeaponPower * 0.05f) : (_curMission.RecommendedWeaponPower * 0.1f));
		}
		return num = ((!(num > 1f)) ? 1f : num);
	}

	/// <summary>
	/// Only 0 and 1 are handled, and any other value leaves the previous balance and task in place
	/// while still turning challenge mode on.
	/// </summary>
	public void LoadChallenge(int challengeNumber)
	{
		switch (challengeNumber)
		{
		case 0:
			balanceEnemy = challengeBalance1;
			balanceThrower = challengeBalanceThrower1;
			balanceGlobal = challengeBalanceGlobal1;
			currentTask = challengeTask1;
			break;
		case 1:
			balanceEnemy = challengeBalance2;
			balanceThrower = challengeBalanceThrower2;
			balanceGlobal = challengeBalanceGlobal2;
			currentTask = challengeTask2;
			forceGrenadeOrBazooka = true;
			break;
		}
		if (currentTask != null)
		{
			EvtBase<EvtDelegate>.Register("ChallengeTaskFinished", ChallengeTaskFinished);
			currentTask.OnEnter();
		}
		IsInChallengeMode = true;
	}

	public void LoadChallenge(ChallengeMission mission, ChallengeMissionSet set)
	{
		_curMission = mission;
		balanceEnemy = mission.EnemiesBalance;
		balanceThrower = mission.ThrowersBalance;
		balanceGlobal = mission.globalBalance;
		currentTask = null;
		forceGrenadeOrBazooka = false;
		Enemy.ResetBossHp();
		currentMission = mission;
		// A null set keeps the previously stored set, which is the one the next mission is
		// unlocked from.
		if (set != null)
		{
			currentSet = set;
		}
		IsInChallengeMode = true;
		mainTask = mission.mainTask;
		bonusTask = mission.bonusTask;
		if (mainTask != null)
		{
			mainTask.Reset();
			mainTask.OnEnter();
		}
		if (bonusTask != null)
		{
			bonusTask.Reset();
			bonusTask.OnEnter();
		}
		mainTaskCheck = false;
		EvtBase<EvtDelegate>.Register("ChallengeTaskFinished", CheckMainTask);
		EvtBase<EvtDelegate>.Register("endBulletAnimation", CheckMainTask);
		StartChecking();
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}

	private void StartChecking()
	{
		mainTaskCheckCoroutine = StartCoroutine(CheckTaskDelay());
	}

	/// <summary>
	/// Checks first and waits second, then starts a fresh coroutine rather than looping, which is
	/// why the stored handle is replaced every 0.1 s.
	/// </summary>
	private IEnumerator CheckTaskDelay()
	{
		if (!CameraAnimations.anyIsPlaying && !mainTaskCheck && mainTask != null && mainTask.IsDone() && mainTask.finishImmediately)
		{
			mainTaskCheck = true;
			MonoSingleton<PlayerManager>.instance.PlayerFinishedChallenge();
		}
		yield return new WaitForSeconds(0.1f);
		StartChecking();
	}

	public void CheckMainTask()
	{
		if (!CameraAnimations.anyIsPlaying && !mainTaskCheck && mainTask != null && mainTask.IsDone() && mainTask.finishImmediately)
		{
			mainTaskCheck = true;
			MonoSingleton<PlayerManager>.instance.PlayerFinishedChallenge();
		}
	}

	public void ForceMissionSuccess()
	{
		mainTaskCheck = true;
		MonoSingleton<PlayerManager>.instance.PlayerFinishedChallenge();
	}

	/// <summary>
	/// A mission with no main task is logged and treated as failed.
	/// </summary>
	public bool HasMissionFailed()
	{
		if (mainTask != null)
		{
			return !mainTask.IsDone();
		}
		DDebug.LogError("No main task specified!", LogTags.CHALLENGE);
		return true;
	}

	public void MissionFinished()
	{
		if ((bool)currentTask)
		{
			currentTask.OnExit();
		}
		// Read before any completion events are dispatched, so the unlock below depends on whether
		// the mission was finished before this run.
		bool hasAlreadyFinishedMission = currentMission.HasAlreadyFinishedMission;
		float amount = 0f;
		if (mainTask != null)
		{
			amount += currentMission.GetExpectedReward();
			ForceReward = false;
			mainTask.OnExit();
		}
		// Headshot bonus is truncated to an int before being added: 12 headshots at a bonus of 2.5
		// adds 30.
		amount += (int)((float)ScoreManager.lastResults["HeadshotKillCount"] * DailyChallengeController.headshotBonus);
		UserPreferences.SoftCurrency += amount;
		FPSCounter.FPSPerformance lastLifetimePerformanceData = FPSCounter.GetLastLifetimePerformanceData();
		Evt<ChallengeMission, float, float, float, float>.Dispatch("GameAnalytics.MissionCompleted", currentMission, amount, lastLifetimePerformanceData.fps, lastLifetimePerformanceData.frameTime.min, lastLifetimePerformanceData.frameTime.max);
		Evt.Dispatch("MissionCompleted");
		currentSceneName = SceneManager.GetActiveScene().name;
		// This listener removes itself on its first call; ResetEngageSynchro also removes it and
		// clears the flag.
		EvtBase<EvtDelegate>.Register("PanelLevelSummary.SUMMARY_POPUPS_DISPLAYED", OnSummaryPopupsDisplayed);
		if (currentMission.missionType == ChallengeMission.Type.specOp)
		{
			AchievementsService.UnlockAchievement(AchievementsService.Achievements.firstSpecialOpsCompleted);
		}
		if ((!hasAlreadyFinishedMission) && currentMission != null && currentSet != null)
		{
			currentSet.UnlockNextMission(currentMission);
		}
		EvtBase<EvtDelegate>.Unregister("ChallengeTaskFinished", CheckMainTask);
		if (mainTaskCheckCoroutine != null)
		{
			StopCoroutine(mainTaskCheckCoroutine);
			mainTaskCheckCoroutine = null;
		}
	}

	private void OnSummaryPopupsDisplayed()
	{
		EvtBase<EvtDelegate>.Unregister("PanelLevelSummary.SUMMARY_POPUPS_DISPLAYED", OnSummaryPopupsDisplayed);
		_summaryPopupsDisplayed = true;
	}

	private void ProcessEngageResponse()
	{
		ResetEngageSynchro();
	}

	private void TryToShowInterstitialAd()
	{
		AbstractSingletonPopup<AdvertPopup>.instance.Show(Adverts.Type.interstitial, "missionCompletedAdDP");
	}

	public void ChallengeTaskFinished()
	{
		if ((bool)currentTask)
		{
			currentTask.OnExit();
		}
		if (MonoSingleton<PlayerManager>.exists)
		{
			MonoSingleton<PlayerManager>.instance.PlayerFinishedChallenge();
		}
	}

	/// <summary>
	/// Loading the main menu ends the challenge, while any other scene only resets boost pricing,
	/// boost cooldown and tutorial progress; the enemy command queue is reset in both cases.
	/// </summary>
	public void OnLevelWasLoaded(int levelNumber)
	{
		if (SceneManager.GetActiveScene().name == "MainMenu")
		{
			ResetChallenge();
		}
		else
		{
			PowerupButton.boostUsePrice = PowerupButton.boostStaringPrice;
			PowerupButton.boostCooldownLeft = 0f;
			MonoSingleton<TutorialManager>.instance.ResetLevel();
			PowerupButton.boostUsePrice = PowerupButton.boostStaringPrice;
			PowerupButton.boostCooldownLeft = 0f;
			MonoSingleton<TutorialManager>.instance.ResetLevel();
		}
		EnemyCommandQueueUp.ResetQueue();
	}

	public void ResetChallenge()
	{
		balanceEnemy = null;
		balanceThrower = null;
		balanceGlobal = null;
		forceGrenadeOrBazooka = false;
		forceGrenade = false;
		forceBazooka = false;
		Enemy.ResetBossHp();
		if (currentTask != null)
		{
			currentTask.OnExit();
			currentTask = null;
		}
		if (mainTask != null)
		{
			mainTask.OnExit();
			mainTask = null;
		}
		if (bonusTask != null)
		{
			bonusTask.OnExit();
			bonusTask = null;
		}
		// The polling coroutine restarts itself, so it has to be stopped explicitly or it keeps
		// checking after challenge mode ends.
		if (mainTaskCheckCoroutine != null)
		{
			StopCoroutine(mainTaskCheckCoroutine);
			mainTaskCheckCoroutine = null;
		}
		IsInChallengeMode = false;
	}
}
