/*
 * Runs the player through a level: Start gathers the level objects under "Levels", sorts them,
 * picks the starting level and point from a saved checkpoint name or from starting flags on the
 * paths, and drops the earlier levels. Each Update then moves along the current PlayerPath's
 * points through NextPlayerPoint and ProcessCurrentPlayerPoint. It asks the camera controller to
 * move to each point, starts the EnemyWave attached there and waits for waves to finish before
 * going on, then finishes the challenge once the paths run out. A counted Pause/Resume pair
 * freezes enemies, bullets, sounds and time, and the death, failure and win handlers all go
 * through it. Event subscriptions made in Awake and removed in OnDestroy toggle navigation, drop
 * waiting, extra waves and walking sound.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityHelpers;

using UnityEngine;
using UnityEngine.SceneManagement;

using CodeStage.AntiCheat.ObscuredTypes;


/// <summary>
/// Scene singleton that holds the whole run state; other code reaches it through
/// PlayerManager.instance, as GoButtonClicked does itself.
/// </summary>
public class PlayerManager : MonoSingleton<PlayerManager>
{
	public	GameObject	m_dogGuideObj;
	/// <summary>
	/// Added to every point position before navigating, and its negation is written to the local
	/// position of each child of CameraControllerOwner in Start, so with the default (0,1,0) the
	/// owner travels one unit above each point while its children sit one unit below the owner.
	/// </summary>
	public Vector3 CameraControllerCenterOffset = new Vector3(0, 1, 0);

	/// <summary>
	/// Fallback for SpawnTimeModifier and MajorSpeedMultiplier, read only when ChallengeBalance has
	/// no balanceGlobal.
	/// </summary>
	public BalanceGlobal balance ;

	/// <summary>
	/// Parallel to _waves and levels: index i of each comes from the same level object.
	/// PopPreviusLevel removes the same index from all three so they stay aligned.
	/// </summary>
	public	List<PlayerPath> _paths;
	List<PathContainer> _waves;

	public GameObject CameraControllerOwner; // It is actually parent of camera controller
	public CameraController cameraController;
	public PlayerHealth playerHealth;
	public PlayerWeapon playerWeapon;

	public PlayerPoint currentlyClickedPlayerPoint;

	public UIText moduleLabel;
	public UIText prevModuleLabel;
	public UIText prevPrevModuleLabel;
	public UIText nextModuleLabel;
	
	/// <summary>
	/// Null until the first NextPlayerPoint call; Update uses null as the signal to pick the first
	/// point.
	/// </summary>
	PlayerPoint currentPlayerPoint;

	// PATH related
	public PlayerPath currentPath;

	/// <summary>
	/// Index into currentPath.PlayerPoints. It is -1 before a path starts, so the first increment
	/// lands on 0.
	/// </summary>
	int currentPointNumber = -1;
	/// <summary>
	/// Stays -1 until GetNextPath increments it to 0 for the first path.
	/// </summary>
	int currentPathNumber = -1;
	/// <summary>
	/// Index in the full sorted level list where this run begins; Start cuts levels down so that
	/// this level becomes index 0.
	/// </summary>
	int basePathNumber = 0;

	/// <summary>
	/// Set by GetNextPath when the new path has a flagged starting point; the next navigation
	/// consumes it to decide between an instant jump and a walk.
	/// </summary>
	bool starting = false;
	/// <summary>
	/// Set once the current point's wave is done. Update then counts nextPlayerPointTimer up to one
	/// second before advancing.
	/// </summary>
	bool waitingForNextWave = false;
	/// <summary>
	/// Set on arrival when the point must wait for the previous wave and that wave is still
	/// running. While it is set, ProcessCurrentPlayerPoint only polls that wave.
	/// </summary>
	bool waitingForPreviousWave = false;
	bool playerIsDead = false;
	bool hostageKilled = false;
	/// <summary>
	/// Makes the "ChallengeFinished" dispatch happen once, and makes ShowPause ignore pause
	/// requests after the mission has ended.
	/// </summary>
	bool missionFinishTrigerred = false;
	/// <summary>
	/// Passed to the point wave's IsWaveDone check; toggled by the EnableWaitForDrops and
	/// DisableWaitForDrops events.
	/// </summary>
	bool waitForDrops = false;

	/// <summary>
	/// Wave of the last point left behind; arrival at points flagged waitForPreviousWave waits for
	/// it, and CheckNextPointStop consults it.
	/// </summary>
	EnemyWave previousWave;
	/// <summary>
	/// Waves started by name through SpawnWaveEvent. While any remain, the current point's own wave
	/// is not checked for completion; Update drops finished ones.
	/// </summary>
	List<EnemyWave> additionalWaves;

	/// <summary>
	/// CancelRevive acts only when this still holds "player_died".
	/// </summary>
	string m_failedReason = "player_died";
	private bool allowWalkingSound = true;
    int m_curEnemyWave = 0;
    /// <summary>
    /// Cap on turn rate during a move, in degrees per second, since Quaternion.Angle returns
    /// degrees.
    /// </summary>
    public float ANGLE_SPEED_CUT = 60f;

	void EnableWaitForDrops(){	waitForDrops = true;}
	void DisableWaitForDrops(){ waitForDrops = false;}
	
	/// <summary>
	/// Name of the scene object whose children are the level objects.
	/// </summary>
	public static readonly string _levels = "Levels";
	
	/// <summary>
	/// Cleared by OnHitStart and set again by EnableNavigation; while false, Update skips point
	/// handling but still prunes finished additional waves.
	/// </summary>
	bool navigationEnabled = true;
	
	void DisableNavigation(){
		navigationEnabled = false;
	}
	
	void EnableNavigation(){
		navigationEnabled = true;
	}

	/// <summary>
	/// Each Register here has a matching Unregister in UnregisterEvents with the same method group,
	/// so removal finds the same handler. The mission-finish animation handler also removes itself,
	/// so it runs at most once.
	/// </summary>
	private void RegisterEvents() 
	{
		EvtBase<EvtDelegate>.Register("OnHitStart",					DisableNavigation) ;
		EvtBase<EvtDelegate>.Register("EnableNavigation",			EnableNavigation);
		EvtBase<EvtDelegate>.Register("EnableWaitForDrops",			EnableWaitForDrops);
		EvtBase<EvtDelegate>.Register("DisableWaitForDrops",		DisableWaitForDrops);
		EvtBase<EvtDelegate<string>>.Register("SpawnWaveEvent", HandleSpawnWaveEvent);

		// Walking sound events
		EvtBase<EvtDelegate>.Register("PlayWalkingSound",		EnableWalkSound);
		EvtBase<EvtDelegate>.Register("PauseWalkingSound",		DisableWalkSound);

		EvtBase<EvtDelegate>.Register("MissionFailedScreen.MISSION_FINISHED_ANIM_END", OnMissionFinishEnd) ;
	}

	private void UnregisterEvents() 
	{
		EvtBase<EvtDelegate>.Unregister("OnHitStart",					DisableNavigation) ;
		EvtBase<EvtDelegate>.Unregister("EnableNavigation",			EnableNavigation);
		EvtBase<EvtDelegate>.Unregister("EnableWaitForDrops",			EnableWaitForDrops);
		EvtBase<EvtDelegate>.Unregister("DisableWaitForDrops",		DisableWaitForDrops);
		EvtBase<EvtDelegate<string>>.Unregister("SpawnWaveEvent", HandleSpawnWaveEvent);

		// Walking sound events
		EvtBase<EvtDelegate>.Unregister("PlayWalkingSound",		EnableWalkSound);
		EvtBase<EvtDelegate>.Unregister("PauseWalkingSound",		DisableWalkSound);

		EvtBase<EvtDelegate>.Unregister("MissionFailedScreen.MISSION_FINISHED_ANIM_END", OnMissionFinishEnd) ;
	}

	/// <summary>
	/// Restarts the walk clip only if PlayWalkSound was requested and not yet ended by
	/// WalkingFinished.
	/// </summary>
	private void EnableWalkSound()
	{
		allowWalkingSound = true;
		if (shouldPlayWalkingSound)
			PlayWalkSound();
	}

	/// <summary>
	/// WalkingFinished also clears shouldPlayWalkingSound, so a later EnableWalkSound stays silent
	/// until PlayWalkSound is called again.
	/// </summary>
	private void DisableWalkSound()
	{
		allowWalkingSound = false;
		WalkingFinished();
	}

	#region UNITY EVENTS
	/// <summary>
	/// Events are registered here rather than in Start because Awake runs before Start.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		GameObject goLevel = GameObject.Find(_levels);

		m_dogGuideObj = GameObject.Find("Dog_guide");

		TimeScaleController.ResetTimeScale();

		RegisterEvents();
	}
	
	public GameObject getDogObj()
	{
		return m_dogGuideObj;
	}

    public List<GameObject> gyroSpecificObjects = new List<GameObject>();
    public List<GameObject> swipeSpecificObjects = new List<GameObject>();

    /// <summary>
    /// The order matters: the level list must be built and trimmed before _paths and _waves are
    /// filled from it, and the camera is placed before the direct Update call picks the first
    /// point.
    /// </summary>
    void Start()
	{
		m_curEnemyWave = 0;
        audioSource = gameObject.SafeComponent<AudioSource>();
		audioSource.loop = true;
		ambientSoundManager = gameObject.GetComponent<AmbientSoundManager>();
		// Start tells the ambient sound manager that the menu is left; Pause calls MenuEntered and
		// Resume calls MenuLeft again.
		ambientSoundManager.MenuLeft();

		ChallengeBalance.instance.currentMission.SendEvents();

		Vector3 offset = -CameraControllerCenterOffset;
		foreach (Transform child in  CameraControllerOwner.transform) 
		{
			child.localPosition = offset;
		}

		cameraController 	= CameraControllerOwner.GetComponent<CameraController>();
		playerHealth 		= CameraControllerOwner.GetComponent<PlayerHealth>();
		playerWeapon 		= CameraControllerOwner.GetComponent<PlayerWeapon>();

		GameObject goLevels = GameObject.Find(_levels);
		
		// Initialize lists
		_paths = new List<PlayerPath>();
		_waves = new List<PathContainer>();
		additionalWaves = new List<EnemyWave>();

		levels = new List<GameObject>();
		
		
		// Children are sorted with the shared levelComparer. Every later index in this method
		// (checkpoint search, basePathNumber, GetRange) refers to this sorted order.
		foreach (Transform pathTransform in goLevels.transform)
		{
			Debug.Log ("pathTransform.gameObject.name = " + pathTransform.gameObject.name);
			levels.Add(pathTransform.gameObject);
		}
		
		levels.Sort(levelComparer);

		// Saved checkpoint branch: scans the levels in order for the first point whose
		// checkpointName matches. If no point matches, the loop ends with levelIndex at the last
		// level and selectedCheckpoint at -1, which is then set to 0, so the run starts at point 0
		// of the last level.
		if (UserPreferences.SelectedCheckpointName != null)
		{
			int levelIndex = -1;
			int selectedCheckpoint = -1;
			
			string selectedCheckpointName = UserPreferences.SelectedCheckpointName;
			
			foreach (GameObject level in levels)
			{
				levelIndex++;
				
				List<PlayerPoint> playerPoints = level.GetComponent<PlayerPath>().PlayerPoints;
				int playerPointIndex = 0;
				foreach (PlayerPoint playerPoint in playerPoints)
				{
					if (playerPoint.checkpointName == selectedCheckpointName)
					{
						selectedCheckpoint = playerPointIndex;
						break;
					}
					playerPointIndex++;
				}
				
				if (selectedCheckpoint != -1)
				{
					if (selectedCheckpoint >= playerPoints.Count)
					{
						selectedCheckpoint = 0;
						levelIndex++;
					}

					break;
				}
				else
				{
					selectedCheckpoint = -1;
				}
			}
			
			if (levelIndex == -1)
			{
				levelIndex = 0;
				selectedCheckpoint = 0;
			}
			else
			{
				if (selectedCheckpoint == -1) selectedCheckpoint = 0;
				if (levelIndex >= levels.Count) levelIndex = levels.Count - 1;
			}

			basePathNumber = levelIndex;

			// Only the chosen point keeps startingPoint set in its level; GetNextPath later finds
			// it through that flag.
			List<PlayerPoint> currentPlayerPoints = levels[levelIndex].GetComponent<PlayerPath>().PlayerPoints;
			foreach (PlayerPoint playerPoint in currentPlayerPoints)
			{
				playerPoint.startingPoint = false;
			}

			currentPlayerPoints[selectedCheckpoint].startingPoint = true;

			// Receives the full list and indexes into it, so this call has to come before the
			// GetRange trim below.
			EnemiesPool.instance.PrespawnEnemies(levels, levelIndex, selectedCheckpoint);
			
			// This value only places the camera further down; GetNextPath resets
			// currentPointNumber to -1 and recounts from the startingPoint flag when the first
			// path is taken.
			currentPointNumber = selectedCheckpoint;
			
			if (basePathNumber >= levels.Count)
			{
				Debug.LogError("Selected level index is invalid. On scene is defined less levels than required.");
				basePathNumber = levels.Count - 1;
			}
			
			// After this, index 0 of levels, and so of _paths and _waves, is the starting level.
			levels = levels.GetRange(basePathNumber, levels.Count - basePathNumber);
		}
		else
		{
			// No saved checkpoint: looks for a path flagged startingPath. If none exists, nothing
			// is trimmed, currentPointNumber stays -1 and play begins from the first sorted level.
			Debug.Log("UserPreferences.SelectedCheckpoint < 0");
			
			bool startingLevelExists = false;
			
			int levelindex = -1;
			foreach (GameObject level in levels)
			{
				levelindex++;
				if (level.GetComponent<PlayerPath>().startingPath == true)
				{
					startingLevelExists = true;
					break;
				}
			}
			
			if (startingLevelExists)
			{
				List<PlayerPoint> startingLevelPoints = levels[levelindex].GetComponent<PlayerPath>().PlayerPoints;
				
				// Takes the first point in the starting level that is flagged startingPoint.
				for (int i = 0; i < startingLevelPoints.Count; i++)
				{
					PlayerPoint point = startingLevelPoints[i];
					
					if (point.startingPoint == true)
					{
						currentPointNumber = i;
						break;
					}
				}
				
				basePathNumber = levelindex;
				EnemiesPool.instance.PrespawnEnemies(levels, levelindex, currentPointNumber);
				
				levels = levels.GetRange(levelindex, levels.Count - levelindex);
				
				// When the starting point is not the mission's own checkpoint, the weapon is
				// enabled at once; otherwise it stays off until GoButtonClicked enables it.
				if (ChallengeBalance.instance.currentMission.checkpointName != startingLevelPoints[currentPointNumber].checkpointName)
				{
					playerWeapon.enabled 			= true;
				}
			}
		}
		
		// Setup our paths and waves
		foreach (GameObject path in levels)
		{
			_paths.Add(path.GetComponent<PlayerPath>());
			_waves.Add(path.GetComponent<PathContainer>());
		}
		
		// DESTROY ANY GAMEOBJECTS CONTAING CAMERAS *******
		foreach(Transform child in transform)
		{
			// Removes child objects of this manager that carry a Camera component.
			if(child.gameObject.GetComponent<Camera>())
			{
				UnityEngine.MonoBehaviour.Destroy(child.gameObject);
			}
		}
		
		// INIT PLAYER CAMERA
		if (cameraController != null && _paths.Count > 0 && _paths[0].PlayerPoints.Count > 0)
		{
			// Places the camera at the chosen point, or at point 0, before anything moves, with
			// player rotation off until ShowPrepareToPlay turns it on.
			int pointNumber = currentPointNumber >= 0 ? currentPointNumber : 0;


			PlayerPoint point = _paths[0].PlayerPoints[pointNumber];

			cameraController.NavigateToPointInstantly(point.Position + CameraControllerCenterOffset, point.rotation, true, false, false);
			cameraController.playerRotationEnabled = false;
		}

		// Called directly so the first NextPlayerPoint runs in this frame, before the vertical
		// offset and HUD changes below.
		Update();

		cameraController.SetVerticalOffset(25f);

		EnemyCommandShowHideHUD.ShowHideHUD(false);
		EnemyCommandShowHideMovieStrips.ShowHideMovieStrips(true, 0.5f);
	}

	#endregion

    #region PAUSES
    /// <summary>
    /// Pausing is counted, so nested pauses need as many Resume calls. For example,
    /// PlayerDiePreCommon raises the count to 1 and opening the pause menu raises it to 2; one
    /// Resume leaves it at 1 and the game stays frozen.
    /// </summary>
    public bool paused
    {
        get
        {
            return pause > 0;
        }
    }
    int pause;

	/// <summary>
	/// All side effects, down to the challengePaused dispatch, sit inside the pause == 1 block and
	/// so run only on the first pause, whatever the indentation suggests.
	/// </summary>
	public void Pause(bool dontPauseSounds = false) 
	{
		pause++;

		if (pause == 1) {

			// Manage time scale
			TimeScaleController.GamePaused 	= true;

            // Pause stuff
            if (currentPlayerPoint != null) {currentPlayerPoint.Pause();}
			if (previousWave != null) {previousWave.Pause();}
			if (CameraControllerOwner != null) {
				CameraControllerOwner.FindGameObjectWithNameInChilds("Player_model").GetComponent<AnimationStateController>().Pause();	
			}

		ActionManager.PauseTypes<Enemy, Bullet, DroppedItem, ShootNotificationSetter>();
		ActionManager.PauseTypes<ComponentToPause, CameraController>();
		
		ScoreManager.Instance.Pause();
		
		if (ambientSoundManager != null)
			ambientSoundManager.MenuEntered();
		
		// With dontPauseSounds set, the player's audio source and the camera's sounds keep
		// playing.
		if (!dontPauseSounds && audioSource.clip != null)
		{
			audioSource.volume = 0.0f;
			audioSource.Pause();
		}
		
		if (!dontPauseSounds)
		{
			CameraControllerOwner.GetComponent<CameraController>().PauseSounds();
		}

		Evt.Dispatch(TaskMissionTime.challengePaused);
		}
	}

	/// <summary>
	/// Mirrors Pause and undoes its effects only when the count returns to 0. A Resume with nothing
	/// paused drops the count to -1, skips the block and is then reset to 0, so it has no effect.
	/// </summary>
	public void Resume(bool dontPauseSounds = false) 
	{
		pause--;

		if (pause == 0) 
		{
			TimeScaleController.GamePaused 	= false;

			// Resume stuff
			if (currentPlayerPoint != null) {currentPlayerPoint.Resume();}
			if (previousWave != null) {previousWave.Resume();}
			if (CameraControllerOwner != null) {
				CameraControllerOwner.FindGameObjectWithNameInChilds("Player_model").GetComponent<AnimationStateController>().Resume();	
			}
			
		ActionManager.ResumeTypes<Enemy, Bullet, DroppedItem, ShootNotificationSetter>();
		ActionManager.ResumeTypes<ComponentToPause, CameraController>();
		
		ScoreManager.Instance.Resume();
		
		ambientSoundManager.MenuLeft();
		
		if (!dontPauseSounds && audioSource.clip != null)
		{
			audioSource.volume = 1.0f;

			audioSource.Play();
		}
		
		if (!dontPauseSounds)
		{
			CameraControllerOwner.GetComponent<CameraController>().ResumeSounds();
		}

		Evt.Dispatch(TaskMissionTime.challengeResumed);
		}
		if(pause<0)
		{
			pause = 0;
		}
	}

    /// <summary>
    /// Ignored once the mission end has been triggered, so the pause menu cannot open over the
    /// finish or failure flow.
    /// </summary>
    public void ShowPause()
    {
        if(!missionFinishTrigerred) // Check for mission ready state
        {
            UIManager.Instance.ShowPauseMenu();
            Pause();
        }
    }

	public void HidePause()
	{
        UIManager.Instance.HidePauseMenu();
        Resume();
    }

    /// <summary>
    /// When the app goes to the background, the pause menu opens unless the game is already paused;
    /// nothing resumes on return, so the player must close the menu.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if(pauseStatus)
        {
            if(!paused) ShowPause();
        }
    }
    #endregion

	/// <summary>
	/// Ends the briefing: GoButtonClickAction marks the intro as passed and jumps past the briefing
	/// loop, and the weapon is enabled here.
	/// </summary>
	public void GoButtonClicked() 
	{ 
        UIManager.Instance.HideInGameBriefing();
		GoButtonClickAction(); 
		playerWeapon.enabled = true; 

		Evt.Dispatch(TaskMissionTime.challengeStarted);


        if (UserPreferences.currentControlsType == ControlsType.GYRO)
            PlayerManager.instance.cameraController.ResetGyroAndCenter();
    }

	/// <summary>
	/// goButtonPressed makes the NextPlayerPoint call at the end take the skip branch, which moves
	/// instantly to the next named checkpoint.
	/// </summary>
	void GoButtonClickAction() {
		goButtonPressed = true; 

		introPassed = true;
		cameraController.CancelNavigation();
		
		EnemyCommandShowHideHUD.ShowHideHUD(true); // Need for correct actions one hud load and "get go"

        // Runs once per install: whichever of this method and ShowPrepareToPlay runs first stores
        // STARTING_CONTROLS_SET, and the other then skips its block. Here swipe controls are
        // forced regardless of the detected gyroscope.
        if (!ObscuredPrefs.GetBool("STARTING_CONTROLS_SET", false))
        {
            if (CameraController._cameraBehavior == CameraBehavior.Detect)
            {
                CameraController.DetectBehavior();
            }

            UserPreferences.currentControlsType = ControlsType.SWIPE;
            for (int i = 0; i < gyroSpecificObjects.Count; i++)
            {
                var go = gyroSpecificObjects[i];
                if (go != null)
                {
                    // Objects that have a UIPanel are toggled through the panel component; all
                    // others are activated or deactivated as a whole.
                    var panel = go.GetComponent<UIPanel>();
                    if (panel != null)
                    {
                        panel.enabled = false;
                    }
                    else
                    {
                        go.SetActive(false);
                    }
                }
            }
            for (int i = 0; i < swipeSpecificObjects.Count; i++)
            {
                var go = swipeSpecificObjects[i];
                if (go != null)
                {
                    var panel = go.GetComponent<UIPanel>();
                    if (panel != null)
                    {
                        panel.enabled = true;
                    }
                    else
                    {
                        go.SetActive(true);
                    }
                }
            }

            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("STARTING_CONTROLS_SET", true);
        }

		NextPlayerPoint();
	}

    public void ShowPrepareToPlay()
    {
        if (!ObscuredPrefs.GetBool("STARTING_CONTROLS_SET", false))
        {
            if (CameraController._cameraBehavior == CameraBehavior.Detect)
            {
                CameraController.DetectBehavior();
            }

            // Only the iOS and Android gyro behaviours count as a real gyroscope; anything else
            // switches the controls to swipe.
            bool isRealGyroscope = CameraController._cameraBehavior == CameraBehavior.IOSGyro || CameraController._cameraBehavior == CameraBehavior.AndroidGyro;
            if (!isRealGyroscope)
            {
                UserPreferences.currentControlsType = ControlsType.SWIPE;
                for (int i = 0; i < gyroSpecificObjects.Count; i++)
                {
                    var go = gyroSpecificObjects[i];
                    if (go != null)
                    {
                        var panel = go.GetComponent<UIPanel>();
                        if (panel != null)
                        {
                            panel.enabled = false;
                        }
                        else
                        {
                            go.SetActive(false);
                        }
                    }
                }
                for (int i = 0; i < swipeSpecificObjects.Count; i++)
                {
                    var go = swipeSpecificObjects[i];
                    if (go != null)
                    {
                        var panel = go.GetComponent<UIPanel>();
                        if (panel != null)
                        {
                            panel.enabled = true;
                        }
                        else
                        {
                            go.SetActive(true);
                        }
                    }
                }
            }

            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("STARTING_CONTROLS_SET", true);
        }
        // Turns on the player rotation that Start disabled and clears any pending walk-sound
        // request.
        cameraController.playerRotationEnabled = true;
		cameraController.ResetGyroAndCenter();
		allowWalkingSound = true; 
		shouldPlayWalkingSound = false; 
	}

	/// <summary>
	/// backToMenu is stored as the inverse of resignGame.
	/// </summary>
	public void ExitToMainMenu(bool resignGame = false)
	{
		UserPreferences.backToMenu = !resignGame;
        SceneLoader.Instance.LoadMainMenu(UIMapScreens.harborIn.ToString());
    }
	
	/// <summary>
	/// Reloads the active scene; the score is reset only when the player had died.
	/// </summary>
	public void RestartCurrentLevel()
	{
		if (playerIsDead)
		{
			playerIsDead = false;
			
			ScoreManager.Instance.Reset(false);
		}
		
		SceneLoader.Instance.LoadScene(SceneManager.GetActiveScene().name);
	}

	/// <summary>
	/// Uses the same end sequence as a normal win, but sets ForceReward first and skips the delay
	/// and the once-only guard in PlayerFinishedChallenge.
	/// </summary>
	public void ForceImmediateWin() 
	{
		PlayerDiePreCommon(); // Simple stop the game

		ChallengeBalance.instance.ForceReward = true;
		ChallengeBalance.instance.MissionFinished();

		UIManager.Instance.ShowRevivePanelChallengeFinished();

		UnityHelpers.MonoSingleton<AmbientSoundManager>.instance.MissionCompleted();
	}

	/// <summary>
	/// Reached from a "finish" checkpoint or when GetNextPath runs out of paths. In trial-weapon
	/// mode it locks controls and raises TRIAL_WEAPON_FINISH after 1.5 s. Otherwise, on the first
	/// call only, it either hands over to PlayerMissionFailed or, 0.5 s later, runs the win
	/// sequence, unless a death or hostage kill happened during the delay.
	/// </summary>
	public void PlayerFinishedChallenge()
	{
        if(ChallengeTrialWeapon.Instance.trialWeaponFlag)
        {
            playerWeapon.ShootStop();
            UIManager.Instance.HideHUD();
            cameraController.LockUserControlls();
            missionFinishTrigerred = true;
            Delayed.Call(1.5f, delegate()
            {
                Evt.Dispatch(ChallengeTrialWeapon.TRIAL_WEAPON_FINISH);
            });
        }
        else
        {
            string challengeKey = ChallengeBalance.instance.currentMission.UniqueKey;
            // выполнили обучальный бой
            if(challengeKey == "StartTutorialAllInOne")
            {
                Evt<string>.Dispatch(GuideManager.DIS_SHOW_GUIDE, GuideManager.instance.GUIDE_KEY3);
            }
            // выполнили 666
            else if(challengeKey == "Start_666")
            {
                Evt<string>.Dispatch(GuideManager.DIS_SHOW_GUIDE, GuideManager.instance.GUIDE_KEY6);
            }

            if (!missionFinishTrigerred)
            {
                Evt.Dispatch("ChallengeFinished");
                missionFinishTrigerred = true;

                if (ChallengeBalance.instance.HasMissionFailed())
                {
                    PlayerMissionFailed();
                }
                else
                {
                    Delayed.Call(0.5f, delegate ()
                    {
                        if (!playerIsDead)
                        {
                            if (!hostageKilled)
                            {
                                Time.timeScale = 1f;

                                PlayerDiePreCommon(); // Simple stop the game

                                ChallengeBalance.instance.MissionFinished();

                                UIManager.Instance.ShowRevivePanelChallengeFinished();

                                UnityHelpers.MonoSingleton<AmbientSoundManager>.instance.MissionCompleted();
                            }
                        }
                    });
                }
            }
        }
	}
	
	/// <summary>
	/// In trial-weapon mode the death ends the trial. In other missions except DEFENSE, it logs the
	/// failure and offers a revive with the game paused. In DEFENSE missions, death goes through
	/// the finished-mission sequence instead of the failure one.
	/// </summary>
	public void PlayerDie()
	{
        if(ChallengeTrialWeapon.Instance.trialWeaponFlag)
        {
            playerWeapon.ShootStop();
            playerIsDead = true;
            UIManager.Instance.ShowRevivePanelKilled();
            Pause(false);
            UIManager.Instance.HideHUD();
            cameraController.playerDies();
            cameraController.LockUserControlls();
            Delayed.Call(1.0f, delegate ()
            {
                Evt.Dispatch(ChallengeTrialWeapon.TRIAL_WEAPON_FINISH);
            });
        }
        else
        {
            if (ChallengeBalance.instance.currentMission.missionType != MissionType.DEFENSE)
            {
                const string reasonOfDeath = "player_died";
                m_failedReason = reasonOfDeath;


                FPSCounter.FPSPerformance fpsData = FPSCounter.GetLastLifetimePerformanceData();
                Evt<ChallengeMission, string, float, float, float>.Dispatch("GameAnalytics.MissionFailed",
                    ChallengeBalance.instance.currentMission,
                    reasonOfDeath,
                    fpsData.fps,
                    fpsData.frameTime.min,
                    fpsData.frameTime.max
                    );
                ShowRevive();
                return;
            }
            PlayerDiePreCommon();
            cameraController.playerDies();

            ChallengeBalance.instance.MissionFinished();

            UIManager.Instance.ShowRevivePanelChallengeFinished();

            UnityHelpers.MonoSingleton<AmbientSoundManager>.instance.MissionCompleted();
        }
	}

    /// <summary>
    /// Adds one pause. ReviveSuccess's Resume takes it back off, while CancelRevive pauses again
    /// through PlayerDiePreCommon.
    /// </summary>
    public void ShowRevive()
    {
        playerWeapon.ShootStop();
        Pause(false);
        UIManager.Instance.ShowHUD();
        UIManager.Instance.ShowRevive();
    }

	/// <summary>
	/// missionFinishTrigerred and hostageKilled are set at once, so a pending win callback from
	/// PlayerFinishedChallenge does nothing and the pause menu is blocked. The failure panel
	/// follows after one second unless the player already died.
	/// </summary>
	public void PlayerDieByHostages()
	{
		const string reasonOfDeath = "hostage_killed";
		m_failedReason = reasonOfDeath;

		// Analytics part needs to know the mission has failed
		FPSCounter.FPSPerformance fpsData = FPSCounter.GetLastLifetimePerformanceData();
		Evt<ChallengeMission, string, float, float, float>.Dispatch("GameAnalytics.MissionFailed",
			ChallengeBalance.instance.currentMission,
			reasonOfDeath,
			fpsData.fps,
			fpsData.frameTime.min,
			fpsData.frameTime.max
			);

		missionFinishTrigerred = true;
		hostageKilled = true;
		
		Delayed.Call(1, delegate ()
		{
			if (!playerIsDead)
			{
				playerIsDead = true;
				PlayerDiePreCommon();				
				UIManager.Instance.ShowRevivePanelKilledHostages();

				PlayerDieCommon(reasonOfDeath);
			}
		});
	}

	/// <summary>
	/// Does not pause the game or set playerIsDead itself; the panel and the failure sound follow
	/// one second after the call.
	/// </summary>
	public void PlayerMissionFailed()
	{
		Delayed.Call(1f, delegate()
		{
			const string reasonOfDeath = "task_failed";
			m_failedReason = reasonOfDeath;

			// Analytics part needs to know the mission has failed
			FPSCounter.FPSPerformance fpsData = FPSCounter.GetLastLifetimePerformanceData();
			Evt<ChallengeMission, string, float, float, float>.Dispatch("GameAnalytics.MissionFailed",
				ChallengeBalance.instance.currentMission,
				reasonOfDeath,
				fpsData.fps,
				fpsData.frameTime.min,
				fpsData.frameTime.max
				);

			UIManager.Instance.ShowRevivePanelMissionFailed();

			PlayerDieCommon(reasonOfDeath);
		});
	}
	
    /// <summary>
    /// Only a plain player death declined at the revive prompt ends the run here; other failure
    /// reasons are left to their own handlers.
    /// </summary>
    public void CancelRevive()
    {
        if (m_failedReason.Equals("player_died"))
        {
            missionFinishTrigerred = true;
            PlayerDiePreCommon();
            UIManager.Instance.ShowRevivePanelKilled();
            PlayerDieCommon(m_failedReason);
        }
    }

	/// <summary>
	/// Balances the Pause made by ShowRevive, restores health and brings the HUD back.
	/// </summary>
	public void ReviveSuccess()
	{
		playerIsDead = false; 

		playerHealth.resetHeath();
		Resume();

		UIManager.Instance.ShowHUD();
		Debug.Log("PlayerManager ReviveSuccess() ");
	}

	/// <summary>
	/// Shared stop sequence: it adds one pause, so anything that later restarts play must Resume.
	/// </summary>
	private void PlayerDiePreCommon()
	{
		playerWeapon.ShootStop();

		playerIsDead = true;

		Pause();

		UIManager.Instance.HideHUD();
		ScoreManager.Instance.PlayerDie();
	}
	
	/// <summary>
	/// The death camera runs only when health reached zero, so hostage or task failures with health
	/// left keep the normal view.
	/// </summary>
	private void PlayerDieCommon(string reasonOfDeath = "unknown")
	{
		if (playerHealth.Health <= 0)
		{
			cameraController.playerDies();
		}
		
		UnityHelpers.MonoSingleton<AmbientSoundManager>.instance.MissionFailed();

		Evt.Dispatch("LockGameHUD");
	}

	/// <summary>
	/// Removes itself from the event so it runs once, and processes any engage response already
	/// received.
	/// </summary>
	void OnMissionFinishEnd()
	{
		EvtBase<EvtDelegate>.Unregister("MissionFailedScreen.MISSION_FINISHED_ANIM_END", OnMissionFinishEnd);
		
		_missionFinishAnimEnded = true;
		
		if (_engageParameters != null)
		{			
			ProcessEngageResponse();
		}
	}

    DeltaEngageParams _engageParameters;
    bool _missionFinishAnimEnded = false;
	
	/// <summary>
	/// Acts only for an active campaign, and most actions are skipped when the parameters are
	/// cached. It always clears the parameters and unregisters the animation handler, then shows an
	/// interstitial ad unless an action took charge of showing it.
	/// </summary>
	void ProcessEngageResponse()
	{
		if (_engageParameters == null)
		{
			return;
		}

		bool tryInterstitial = true;
		
		if (_engageParameters != null && _engageParameters.IsCampaignActive)
		{
			switch (_engageParameters.engageAction)
			{
				case "SPECIAL_OFFER":
				{
					if (!_engageParameters.areCached)
					{
						int promoPercentage = _engageParameters.promoPercentage;
						// An out-of-range percentage such as -5 or 150 becomes 100.
						if (promoPercentage < 0 || promoPercentage > 100)
						{
							promoPercentage = 100;
						}

						WeaponItem item;
						if (!string.IsNullOrEmpty(_engageParameters.gearName))
						{
							item = GameAnalytics.GetWeaponForSpecialOffer(_engageParameters.gearName);
						}
						else
						{
							item = GameAnalytics.GetWeaponForSpecialOffer(promoPercentage, _engageParameters.currencyName, _engageParameters.mode);
						}

						if (item != null)
						{
							AbstractSingletonPopup<SpecialOfferPopup>.instance.Show(item, promoPercentage, _engageParameters.messageHead);
						}
						else
						{
							Evt<GameAnalytics.ActionResult>.Dispatch("GameAnalytics.SpecialPromoResult", GameAnalytics.ActionResult.failed);
						}
					}
				}
				break;
				
				case "CURRENCY_BONUS":
				{
					if (!_engageParameters.areCached)
					{
						if (!string.IsNullOrEmpty(_engageParameters.currencyName) && _engageParameters.currencyAmount > 0)
						{
							AbstractSingletonPopup<CurrencyBonusPopup>.instance.Show(_engageParameters.currencyAmount, GameAnalytics.IsCurrencyTypeSoft(_engageParameters.currencyName), _engageParameters.messageHead, _engageParameters.messageBody);
						}
					}
				}
				break;

				case "MESSAGE_POPUP" :
				{
					if (!_engageParameters.areCached)
					{
						GameAnalytics.instance.DisplayMessagePopup(_engageParameters.messageHead, _engageParameters.messageBody,
							_engageParameters.confirmBtnLabel, _engageParameters.messagePopupOnConfirmView, _engageParameters.cancelBtnLabel, _engageParameters.messagePopupOnConfirmHideDelay);
					}
				}
				break;
				
				case "INFO_POPUP":
				{
					// A fresh INFO_POPUP with an engageShowPopup key suppresses the closing ad,
					// because the delayed callback below shows the popup and then the ad itself.
					if(!_engageParameters.areCached && _engageParameters.value.ContainsKey("engageShowPopup"))
					{
						tryInterstitial = false;
					}

					MenuTutorialPopup.MenuTutorialPopupType popupType = _engageParameters.engageShowPopup;
					// Any earlier pending popup call is aborted first, so only the latest one
					// fires after 1.5 s, and only if the active scene name still equals
					// currentSceneName.
					KillDelayedCall();
					_delayedCall = Delayed.Call(1.5f, delegate()
					{
						if(currentSceneName == SceneManager.GetActiveScene().name)
						{
							AbstractSingletonPopup<MenuTutorialPopup>.instance.Show(popupType);
							TryToShowInterstitialAd();
						}
					}, gameObject);
				}
				break;

				case "SPECIAL_OFFER_IAP":
				{
					if (!_engageParameters.areCached)
					{
						if (!string.IsNullOrEmpty(_engageParameters.productID))
						{
							tryInterstitial = false;
							// The ad callback is passed along, so the ad follows the promo rather
							// than firing at the end of this method.
							GameAnalytics.instance.SetIAPPromo(_engageParameters, gameObject, currentSceneName, TryToShowInterstitialAd, 2f);
						}
					}
				}
				break;
				
				case "GAME_CONFIG":
				{
					if (!_engageParameters.areCached)
					{						
						GameAnalytics.instance.SetGameConfig(_engageParameters);
					}
				}
				break;
			}
		}
		
		_engageParameters = null;
		
		EvtBase<EvtDelegate>.Unregister("MissionFailedScreen.MISSION_FINISHED_ANIM_END", OnMissionFinishEnd);
		
		if(tryInterstitial) TryToShowInterstitialAd();
	}
	
	void TryToShowInterstitialAd()
	{
		if (AbstractSingletonPopup<AdvertPopup>.instance != null)
		{
			AbstractSingletonPopup<AdvertPopup>.instance.Show(Adverts.Type.interstitial, "missionFailedAdDP");
		}
	}
	
	public void HostageKilled()
	{
		playerHealth.HostageKilled();
	}
	
	#region CLEANUP
	/// <summary>
	/// Unregisters first so no handler runs on this destroyed instance.
	/// </summary>
	public override void OnDestroy()
	{
		UnregisterEvents();
		
		base.OnDestroy();
	}
	#endregion

	#region TIMING
	
	Sequence _delayedCall;
		
	void KillDelayedCall()
	{
		if (_delayedCall != null)
		{
			_delayedCall.Abort();
		}
		
		_delayedCall = null;
	}
	
	#endregion

	/// <summary>
	/// Does nothing while the pause count is above zero, slow motion included. Finished additional
	/// waves are gathered in a second list and removed afterwards, because removing inside the
	/// foreach would throw.
	/// </summary>
	void Update()
	{
	    if(paused) return;

        UpdateSlowMotion();

        if (navigationEnabled)
		{
			if (currentPlayerPoint == null)
			{
				NextPlayerPoint();
			}
			else
			{
				ProcessCurrentPlayerPoint();
			}
		}
		
		List<EnemyWave> doneAdditionalWaves = null;
		foreach (EnemyWave wave in additionalWaves)
		{
			if (wave.IsWaveDone(false))
			{
				if (doneAdditionalWaves == null)
				{
					doneAdditionalWaves = new List<EnemyWave>(1);
				}
				
				doneAdditionalWaves.Add(wave);
			}
		}
		
		if (doneAdditionalWaves != null)
		{
			foreach (EnemyWave wave in doneAdditionalWaves)
			{
				additionalWaves.Remove(wave);
			}

			doneAdditionalWaves.Clear();
		}
	}
	
	/// <summary>
	/// Looks only at the current path's PathContainer, starts the first wave with that name that
	/// can be triggered, and tracks it so normal progress waits for it. Ignored before the first
	/// path is chosen.
	/// </summary>
	void HandleSpawnWaveEvent(string waveName)
	{
		if (currentPathNumber >= 0 && currentPathNumber < _waves.Count)
		{
			foreach (EnemyWave wave in _waves[currentPathNumber]._waves)
			{
				if (wave.canBeTriggered && wave.name.Equals(waveName))
				{
					wave.Start();
					additionalWaves.Add(wave);
					break;
				}
			}
		}
	}

	float nextPlayerPointTimer;
	
	/// <summary>
	/// While the point is not yet reached, it waits for the camera to stop, then starts the point's
	/// wave or waits for the previous one. Once reached, a finished point wave raises EndWaveEvent
	/// and starts a one-second timer, and a point without a wave advances at once. Time.deltaTime
	/// is scaled, so slow motion stretches that second.
	/// </summary>
	void ProcessCurrentPlayerPoint()
	{
		if (currentPlayerPoint.positionAchieved)
		{
			if (waitingForPreviousWave)
			{
				// A null previousWave, for example one removed by RemovePreviousWave, counts as
				// done.
				if (previousWave == null || (previousWave != null && previousWave.IsWaveDone(false)))
				{
					waitingForPreviousWave = false;
					StartCurrentWave();
				}
			}
			else
			if (additionalWaves.Count == 0 && waitingForNextWave == false)
			{
				if (currentPlayerPoint.enemyWave != null)
				{
					if (currentPlayerPoint.enemyWave.IsWaveDone(waitForDrops))
					{
						Evt.Dispatch("EndWaveEvent");
					
						previousWave = null;

                        waitingForNextWave = true;
                        nextPlayerPointTimer = 0f;
                    }
				}
				else
				{
					previousWave = null;
					NextPlayerPoint();
				}
			}
			else if (waitingForNextWave)
			{
				nextPlayerPointTimer += Time.deltaTime;
				if (nextPlayerPointTimer >= 1.0f)
				{
					NextPlayerPoint();
				}
			}
		}
		else
		{
			// Has player got to his point?
			if (!cameraController.currentlyNavigating)
			{
				currentPlayerPoint.positionAchieved = true;

                // Leftover enemies are cleared before the wait check, so such a point never waits
                // on the previous wave.
                if (currentPlayerPoint.removePreviousWave)
                {
                    RemovePreviousWave();
                }
				// The Unity object test is also false for a destroyed wave.
				if (previousWave && currentPlayerPoint.waitForPreviousWave)
				{
					// Check if previous wave has spawned all members and all of furry minions are dead!
					if (previousWave.IsWaveDone(false))
					{
						previousWave = null;
						StartCurrentWave();
					}
					else
					{
						waitingForPreviousWave = true;

						Evt.Dispatch("WaitingForPreviousWave");

						WalkingFinished();
					}
				}
				else
				{
					StartCurrentWave();
				}
			}
		}
	}

	/// <summary>
	/// Removes the previous wave when we are clearing path behind us
	/// </summary>
    void RemovePreviousWave()
    {
        if (previousWave)
        {
			previousWave.RemoveAllLivingSpawns();
			
			previousWave = null;
		}
    }
	
	/// <summary>
	/// A wave flagged moveToNextPoint lets the player walk on while it runs. NextPlayerPoint then
	/// stores it as previousWave, and later points can wait for it. Each wave started while
	/// GuideManager exists advances the guide counter.
	/// </summary>
	void StartCurrentWave()
	{
		if (currentPlayerPoint.enemyWave)
		{
			currentPlayerPoint.enemyWave.Start();
			
			Evt.Dispatch("SpawningNormalWave");

			if (currentPlayerPoint.moveToNextPoint) 
			{
				Evt.Dispatch("MoveToNextPoint");
				
				NextPlayerPoint();
			}

			if (GuideManager.instance != null)
            {
				m_curEnemyWave++;
				GuideManager.instance.guideComplute(m_curEnemyWave);
			}
		}
		else
		{
			NextPlayerPoint();
		}
	}

	bool _boostsArePaused = false;

    public bool SlowMotionTmpDisabled { get { return slowMotionTemporalyDisabled; } }
    public bool slowMotionIsApplied
    {
        get
        {
            return (slowMotion != null);
        }
    }
    /// <summary>
    /// The global balance wins when present; the defaults are 0 for the spawn modifier and 1 for
    /// the speed multiplier.
    /// </summary>
    public float SpawnTimeModifier
    {
        get
        {
            if (ChallengeBalance.instance.balanceGlobal != null)
            {
                return ChallengeBalance.instance.balanceGlobal.Get("spawnTimeModifier", 0f);
            }
            else
            {
                return balance == null ? 0f : balance.Get("spawnTimeModifier", 0f);
            }
        }
    }
    public float MajorSpeedMultiplier
    {
        get
        {
            if (ChallengeBalance.instance.balanceGlobal != null)
            {
                return ChallengeBalance.instance.balanceGlobal.Get("majorSpeedMultiplier", 1f);
            }
            else
            {
                return balance == null ? 1f : balance.Get("majorSpeedMultiplier", 1f);
            }
        }
    }

	public bool boostsArePaused
	{
		get
		{
			return _boostsArePaused;
		}
		set
		{
			_boostsArePaused = value;
		}
	}

	public bool weaponFireTest = false;

	private delegate void Delegate();

	/// <summary>
	/// Records the wave being left, picks the next index from the current point's checkpointName,
	/// and either navigates there or moves to the next path. With force set, a "finish" point does
	/// not end the challenge.
	/// </summary>
	void NextPlayerPoint(bool force = false)
	{
        Evt<string>.Dispatch(GuideManager.DIS_SHOW_GUIDE, "disAllGuide");

		waitingForNextWave = false;

		if (currentPlayerPoint != null)
		{
			if(currentPlayerPoint.enemyWave != null)
			{
				previousWave = currentPlayerPoint.enemyWave;
			}
		}

		if (currentPath == null)
		{
			GetNextPath(force);
		}
		else
		{

			if (!force && currentPlayerPoint != null && !String.IsNullOrEmpty(currentPlayerPoint.checkpointName) && currentPlayerPoint.checkpointName =="finish")
			{
				PlayerFinishedChallenge();
				return;
			}
			
			bool forceMoveToCheckpoint = false;
			
			if (currentPlayerPoint != null)
			{
				// After Go, the search starts at the loop end, or at the current point if no
				// LoopEnd was reached, and stops at the first "Skip" point or any named point
				// other than LoopStart and LoopEnd. For example, with LoopEnd at 5 and "Skip" at 6
				// the player jumps instantly to point 6.
				if (goButtonPressed)
				{
					int startPos = (loopEndPointNumber == 0 ? currentPointNumber : loopEndPointNumber);

					for (int i = startPos; i < currentPath.PlayerPoints.Count; i++)
					{
						PlayerPoint point = currentPath.PlayerPoints[i];
						if (point.checkpointName == "Skip" || (!String.IsNullOrEmpty(point.checkpointName) && point.checkpointName != "LoopStart" && point.checkpointName != "LoopEnd"))
						{
							skipPointNumber = i;
							break;
						}
					}
					
					currentPointNumber = skipPointNumber;

					forceMoveToCheckpoint = true;
							
					goButtonPressed = false;
				}
				else if (currentPlayerPoint.checkpointName == "HideStrips")
				{
				    currentPointNumber++;

			        if (!briefingIsVisible) {
			            Delayed.Call(2f, delegate () {
			                UIManager.Instance.ShowInGameBriefing();
			            });
			            briefingIsVisible = true;
			        }
				}
				else if (currentPlayerPoint.checkpointName == "LoopStart")
				{
					loopStartPointNumber = currentPointNumber;
					 currentPointNumber++;
				}
				else if (currentPlayerPoint.checkpointName == "LoopEnd")
				{
					loopEndPointNumber = currentPointNumber;
					if (!goButtonPressed)
					{
						currentPointNumber = loopStartPointNumber;
					}
				}
				else if (!String.IsNullOrEmpty(currentPlayerPoint.checkpointName))
				{
					string[] events = currentPlayerPoint.checkpointName.Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
					foreach(string eventStr in events) 
					{
						string[] split = eventStr.Split(new Char[] { '@' }, StringSplitOptions.RemoveEmptyEntries);
						string timerStr = null;
						if(split.Length > 1) { timerStr = split[1]; }
						string[] split2 = split[0].Split(new Char[] { '$' }, StringSplitOptions.RemoveEmptyEntries);
						string arg = null;
						if(split2.Length > 1) { arg = split2[1]; }
						string eventName = split2[0];
						if(timerStr == null) {
							if (arg == null) { Evt.Dispatch(eventName); }
							else { Evt<string>.Dispatch(eventName, arg); }
						} else {
							float delay = Single.Parse(timerStr, System.Globalization.CultureInfo.InvariantCulture);
							if(arg == null) { Delayed.Call(delay, delegate() { Evt.Dispatch(eventName); }, playerWeapon.gameObject); }
							else { Delayed.Call(delay, delegate() { Evt<string>.Dispatch(eventName, arg); }, playerWeapon.gameObject); }
						}
					}
					currentPointNumber++;
				}
				else
				{
					currentPointNumber++;
				}
			}
			else
			{
				currentPointNumber++;
			}

			// Past the last point, control moves to the next path instead.
			if (currentPointNumber < currentPath.PlayerPoints.Count)
			{
                PlayerPoint previousPlayerPoint = currentPlayerPoint;
                if(previousPlayerPoint != null)
                {
                    // The flag on the point being left is cleared so that reaching it again, as in
                    // a loop, counts as a new arrival.
                    previousPlayerPoint.positionAchieved = false;
                }
				currentPlayerPoint = currentPath.PlayerPoints[currentPointNumber];
				
				Vector3 pointPosition = currentPlayerPoint.Position + CameraControllerCenterOffset;

                bool nextPointStop = CheckNextPointStop(currentPointNumber);

                Vector3 previousPosition = previousPlayerPoint != null ? previousPlayerPoint.Position : pointPosition;
				float distance =  (pointPosition - previousPosition).magnitude;

                // These assignments change the point's own fields, so they also hold on later
                // visits to it.
                if (previousWave && !previousWave.IsWaveDone(false) && !currentPlayerPoint.cutScene)
                {
                    currentPlayerPoint.rotationEnabled 	= true;
                    currentPlayerPoint.shootingEnabled 	= true;
                }
                else if (currentPlayerPoint.cutScene || currentPlayerPoint.noBump)
                {
                    currentPlayerPoint.rotationEnabled  = false;
                    currentPlayerPoint.shootingEnabled  = false;
                }
                
                // Travel time is distance over speed, and turning is capped. For example, with
                // distance 10, velocityToNext 5 and multiplier 1, time is 2 s; a 180° turn gives
                // 90°/s, above the 60 cap, so time becomes 3 s and velocityToNext is rewritten to
                // 5*2/3 ≈ 3.33. With zero distance and zero angle, 0/0 is NaN, the comparison
                // fails and time stays 0.
                var time = distance/(currentPlayerPoint.velocityToNext * (currentPlayerPoint.nativeSpeed ? 1f : MajorSpeedMultiplier));
                var angle = Quaternion.Angle(previousPlayerPoint != null ? previousPlayerPoint.rotation : currentPlayerPoint.rotation, currentPlayerPoint.rotation);
                if (!currentPlayerPoint.dontLimitRotationSpeed && (angle / time > ANGLE_SPEED_CUT))
                {
                    var veloc = time;
                    time = angle / ANGLE_SPEED_CUT;
                    currentPlayerPoint.velocityToNext = currentPlayerPoint.velocityToNext * veloc / time;
                }

                // Moves shorter than 1/30 s jump instantly instead of easing.
                var course = time < 0.03333333f;
				Delegate skipEase = delegate ()
				{
					cameraController.NavigateToPointInstantly(
						pointPosition, 
						currentPlayerPoint.rotation, 
						currentPlayerPoint.rotationEnabled, 
						currentPlayerPoint.shootingEnabled, 
						currentPlayerPoint.reloadingEnabled,
						nextPointStop
						);
				};

				// Before Go, the walk keeps rotation and shooting off whatever the point allows.
				Delegate walkEase = delegate () 
				{
					cameraController.NavigateToPoint(
						pointPosition, 
						currentPlayerPoint.rotation, 
						time,
						introPassed ? currentPlayerPoint.rotationEnabled : false,
						introPassed ? currentPlayerPoint.shootingEnabled : false,
						currentPlayerPoint.reloadingEnabled,
						nextPointStop, 
						(currentPlayerPoint.cutScene && !currentPlayerPoint.noBump),
						currentPlayerPoint.ease,
						currentPlayerPoint.rotationEase
						);
				};

				if (currentPlayerPoint.waveStartSound) {
					WaveStartSound();
				}

				if (starting) {
					starting = false;
					if (currentPathNumber == 0 || course) // if we at start -> we finished a few moments ago
                    {
						skipEase();
					} else {
						walkEase ();
					}
				}
				else if(course || forceMoveToCheckpoint)
				{
					skipEase();
				}
				else
				{
					walkEase();
				}
			}
			else
			{
				GetNextPath(force);
			}
		}
	}

	/// <summary>
	/// Counts against _paths, which PopPreviusLevel shrinks while currentPathNumber drops with it,
	/// so the comparison stays valid.
	/// </summary>
	public bool IsNextLevelAvailable()
	{
		return currentPathNumber + 1 < _paths.Count;
	}
	
	/// <summary>
	/// Moves to the next path and sets currentPointNumber to one before its starting point. For
	/// example, a point flagged at index 3 leaves the count at 2, and NextPlayerPoint then
	/// increments it to 3. With no flagged point, the count ends at Count - 1.
	/// </summary>
	private void GetNextPath(bool force = false) 
	{
		currentPointNumber = -1;
		currentPathNumber++;

		if (currentPathNumber < _paths.Count) 
		{

			currentPath = _paths[currentPathNumber];
			// Runs after currentPath is set, so shifting the lists does not lose the current path.
			PopPreviusLevel();

			if (currentPath != null) 
			{
				// For every player point
				foreach (PlayerPoint point in currentPath.PlayerPoints) 
				{
					if (point.startingPoint) 
					{
						starting = true;
						break;
					}
					currentPointNumber++;
				}
			}

			NextPlayerPoint(force);
		}
		else
		{
			PlayerFinishedChallenge();
			return;
		}
	}

    /// <summary>
    /// Once the third path is reached, the level two places back is destroyed and removed from all
    /// three lists, and both counters drop by one. From then on currentPathNumber settles at 1 for
    /// each new level, with only the previous and the current level kept.
    /// </summary>
    private void PopPreviusLevel()
    {
		if (currentPathNumber > 1 && currentPathNumber < _paths.Count)
        {
			int index = currentPathNumber - 2;
            _paths.RemoveAt(index);
            _waves.RemoveAt(index);
            GameObject path = levels[index];
            levels.RemoveAt(index);
            currentPathNumber--;
            basePathNumber--;
			Destroy(path);
        }
    }

    /// <summary>
    /// Returns the stop flag passed to the camera: true when the point starts a wave that does not
    /// move on, when a moving wave starts while the previous wave is still running, and at the last
    /// point of the level unless that point waits for an already finished previous wave. The
    /// parameter and the local variable shadow the fields of the same names.
    /// </summary>
    bool CheckNextPointStop(int currentPointNumber)
    {
        PlayerPoint currentPlayerPoint = currentPath.PlayerPoints[currentPointNumber];

        // Next point is start of wave
        if (currentPlayerPoint.enemyWave)
        {
            // Check if wave should be triggered or not
            if (currentPlayerPoint.moveToNextPoint)
            {
                // Check if previous wave still spawning and
                // don't stop yet
                if (previousWave && !previousWave.IsWaveDone(false))
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }
        // If current point enforces stop on previous wave completion
        else if (currentPlayerPoint.waitForPreviousWave)
        {
            if (previousWave && !previousWave.IsWaveDone(false))
            {
                // If it is last point in this level
                // move forward
                if (currentPointNumber + 1 < currentPath.PlayerPoints.Count)
                {
                    return false;
                }

                return true;
            }
            else
            {
                return false;
            }
        }
        // If next is not a wave
        else
        {
            // If it is last point in this level
            // move forward
            if (currentPointNumber + 1 < currentPath.PlayerPoints.Count)
            {
                return false;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// True only when every wave in the current container that some point of the current path
    /// references passes IsWaveDone(true); false when there is no current path.
    /// </summary>
    bool AllWavesDoneInCurrentLevel()
    {
        bool done = false;
        if (currentPathNumber >= 0 && currentPathNumber < _waves.Count)
        {
            done = true;

            PathContainer containers = _waves[currentPathNumber];
            PlayerPath path = _paths[currentPathNumber];

            // Check path and container compliance to set
            // the members in EnemyWaves
            foreach (EnemyWave wave in containers._waves)
            {
                bool has = false;
                foreach (PlayerPoint point in path.PlayerPoints)
                {
                    if (point.enemyWave == wave)
                    {
                        has = true;
                        break;
                    }
                }

                if (has && !wave.IsWaveDone(true))
                {
                    done = false;
                    break;
                }
            }
        }

        return done;
    }

	public PlayerSoundSet playerSoundSet;
	AmbientSoundManager ambientSoundManager;
	public AudioSource audioSource;

	void WaveStartSound()
	{
		SoundAsset asset = playerSoundSet.getWaveStartSound();
		if (asset)
		{
			audioSource.PlayOneShot(asset.clip, asset.volume);
		}
	}

	bool shouldPlayWalkingSound = false;
    int skipPointNumber;

    /// <summary>
    /// If the source already holds one of the walk clips it is left playing; otherwise a random
    /// walk clip is started. Random.Range with ints excludes the maximum, so any index from 0 to
    /// Length - 1 can be picked.
    /// </summary>
    public void PlayWalkSound()
	{
		shouldPlayWalkingSound = true;
		if (allowWalkingSound)
		{
			// Check if we need to find new walk sound
			bool needNextSound = false;
			if (audioSource.clip != null)
			{
				foreach (AudioClip clip in playerSoundSet.walkSounds)
				{
					if (audioSource.clip == clip)
					{
						needNextSound = true;
						break;
					}
				}
			}
			
			if (!needNextSound)
			{
				audioSource.clip = playerSoundSet.walkSounds[UnityEngine.Random.Range(0, playerSoundSet.walkSounds.Length)];
				audioSource.Play();
			}
		}
	}
	
	public void LockCameraOnTarget(Transform target, float maxSpeed = 0.75f)
	{
		cameraController.LockCameraOnTarget(target, maxSpeed);
	}
	
	/// <summary>
	/// Chooses its clip the same way as PlayWalkSound but ignores allowWalkingSound and sets no
	/// walking flag.
	/// </summary>
	public void PlayClimbSound()
	{
		bool needNextSound = false;
		if (audioSource.clip != null)
		{
			foreach (AudioClip clip in playerSoundSet.climbSounds)
			{
				if (audioSource.clip == clip)
				{
					needNextSound = true;
					break;
				}
			}
		}
		
		if (!needNextSound)
		{
			audioSource.clip = playerSoundSet.climbSounds[UnityEngine.Random.Range(0, playerSoundSet.climbSounds.Length)];
			audioSource.Play();
		}
	}
	
	/// <summary>
	/// Clearing the clip makes Pause and Resume skip this audio source.
	/// </summary>
	public void WalkingFinished()
	{
		shouldPlayWalkingSound = false;
		audioSource.clip = null;
		audioSource.Stop();
	}

    /// <summary>
    /// Starts slow motion, or restarts the timer of the running one, keeping its original item; it
    /// returns true in both cases.
    /// </summary>
    public bool ApplyBulletTime(BulletTimeItem bulletTime)
    {
        if (slowMotion == null)
        {
            slowMotion = bulletTime;
            TimeScaleController.SlowMotionBoost = true;
            slowMotionTimer = 0;
            return true;
        }
        else
        {
            slowMotionTimer = 0f;
            return true;
        }
    }
    BulletTimeItem slowMotion = null;
    float slowMotionTimer;
    bool slowMotionTemporalyDisabled = false;

    /// <summary>
    /// Progress only advances while shooting is enabled, and slow motion is suspended otherwise.
    /// Dividing by 0.25 adds four units per second of scaled time, so a Duration of 8 ends after 2
    /// such seconds; the progress fraction is sent as itemKey + "_timeUpdate".
    /// </summary>
    void UpdateSlowMotion()
    {
        if (slowMotion != null)
        {
            if (playerWeapon.ShootingEnabled)
            {
                if (slowMotionTemporalyDisabled)
                {
                    ResumeSlowMotion();
                }
                else
                {
                    slowMotionTimer += Time.deltaTime / 0.25f;
                    Evt<float>.Dispatch(slowMotion.itemKey + "_timeUpdate", slowMotionTimer / slowMotion.Duration);
                    if (slowMotionTimer >= slowMotion.Duration)
                    {
                        CancelSlowMotion();
                    }
                }
            }
            else
            {
                if (!slowMotionTemporalyDisabled)
                {
                    PauseSlowMotion();
                }
            }
        }
    }

    void PauseSlowMotion()
    {
        TimeScaleController.SlowMotionBoost = false;
        slowMotionTemporalyDisabled = true;
    }

    void ResumeSlowMotion()
    {
        TimeScaleController.SlowMotionBoost = true;
        slowMotionTemporalyDisabled = false;
    }

	/// <summary>
	/// Sends itemKey + "_end" and clears the item, so a later ApplyBulletTime starts fresh.
	/// </summary>
	public void CancelSlowMotion()
	{
		if (slowMotion != null)
		{
			TimeScaleController.SlowMotionBoost = false;

            Evt.Dispatch(slowMotion.itemKey + "_end");
			slowMotion = null;
        }
	}
	
	private List<GameObject> levels;
	
	static private GameObjectComparer _levelComparer;
	/// <summary>
	/// Created on first use and shared by all instances.
	/// </summary>
	static public GameObjectComparer  levelComparer 
	{
		get 
		{
			if (_levelComparer == null)
			{
				_levelComparer = new GameObjectComparer();
			}
			return _levelComparer;
		}
	}

	/// <summary>
	/// Loop boundaries recorded by NextPlayerPoint; a loopEndPointNumber of 0 means no LoopEnd has
	/// been reached, so the Go search starts at the current point.
	/// </summary>
	int loopStartPointNumber = 0;
	int loopEndPointNumber = 0;
	bool goButtonPressed = false;

	bool introPassed = false;

    bool briefingIsVisible;
    string	currentSceneName;
}
