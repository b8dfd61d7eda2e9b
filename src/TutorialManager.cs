/*
 * Runs the first-mission tutorial as a state machine whose states and transitions InitMachine
 * builds and named Evt events advance. The player waits for the tutorial enemy, learns to tap to
 * shoot and waits for a second wave. The player then loops between selecting and killing enemies
 * while arrows move from enemy to enemy, until a barrel explodes and the mission completes.
 * Progress is stored as an integer under TUTORIAL_STEP in ObscuredPrefs, where 0 is start and 1000
 * is completed. Two coroutines, started by name, repeat an aiming hint every 8 seconds and restart
 * that timer when the camera turns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityHelpers;


public class TutorialManager : MonoSingleton<TutorialManager>
{
	public enum TutorialState
	{
		startTutorial = 0,
		stateTutorialCompleted = 1000
	}

	/// <summary>
	/// Key for the stored step; a missing key reads as 0, which is startTutorial.
	/// </summary>
	public static string TUTORIAL_STEP = "tutorialState";
	private string currentState = string.Empty;

	private const string pathToArrow = "TutorialArrow/Arrow";
	public bool skipDailyReward = false;
	public bool briefingTutorialMode = false;
	/// <summary>
	/// Number of TutorialEnemyOnScene events needed to leave stateWaitFor2ndWave.
	/// </summary>
	private const int secondWaveToKill = 2;
	private const int firstMissionEnemiesToKillAndShowTapToShoot = 1;
	public bool survivalEnabled = true;

	public PlayerWeapon playerWeapon;
	public ChallengeMission tutorialMission;
	public ChallengeMissionSet tutorialSet;
	public static MainMenuTutorialReferences MainMenuTutorialReferences { get; set; }
	public static SharedObjectsTutorialReferences SharedObjectsTutorialReferences { get; set; }

    private StateMachine machine;
	/// <summary>
	/// Counts entries into stateKillOneEnemy; the first selection shows the aim tip and first arrow
	/// only while it is 0, and swipe hints run only while it is at most 2.
	/// </summary>
	private int killCounter = 0;
	private GameObject enemyToKill;
	/// <summary>
	/// Records which of the three enemy arrows has had its enemy killed; the kill handler reads it
	/// to pick the next active arrow.
	/// </summary>
	private Dictionary<string, bool> firstMissionArrows = null;
	private string activeArrow = string.Empty;
	/// <summary>
	/// Keeps the targeting handler from starting a second ShowSwipeTutorial or stopping one that
	/// isn't running.
	/// </summary>
	private bool aimingTutorialCoroutineRunning = false;

	public override void Init()
	{
		// Keeps the manager and its machine alive across scene loads.
		DontDestroyOnLoad(gameObject);
	}

	private bool initialized = false;

	public static bool TutorialPassed()
	{
		// Needs an exact match with the completed value, while TutorialPassedStep accepts any
		// stored step at or above the one given.
		return ObscuredPrefs.GetInt(TUTORIAL_STEP, 0) == (int) TutorialState.stateTutorialCompleted;
	}

	public static bool TutorialPassedStep(TutorialState step)
	{
		return ObscuredPrefs.GetInt(TUTORIAL_STEP, 0) >= (int)step;
	}

	public static TutorialState GetCurrentState()
	{
		return (TutorialState) ObscuredPrefs.GetInt(TUTORIAL_STEP, 0);
	}

	public void ForcePassTutorial()
	{
		ObscuredPrefs.SetInt(TUTORIAL_STEP, (int)TutorialState.stateTutorialCompleted);
	}

	/// <summary>
	/// Clearing the count makes the next stateSelectEnemy show the first-enemy tip and arrow again.
	/// </summary>
	public void ResetLevel()
	{
		killCounter = 0;
	}

	public void InitMachine()
	{
		// Prevents a second machine from being built; exitTutorial clears the flag before
		// rebuilding.
		if (initialized) return;
		if ( TutorialPassed())
		{
			Destroy(gameObject);
			initialized = true;
			return;
		}
		// An unlocked second mission counts as finished: the completed step is stored and the
		// manager removes itself. tutorialSet.missions must hold at least two entries.
		if (tutorialSet != null && !tutorialSet.missions[1].Locked)
		{
			ObscuredPrefs.SetInt(TUTORIAL_STEP, (int) TutorialState.stateTutorialCompleted);
			Destroy(gameObject);
			initialized = true;
			return;
		}

		initialized = true;
		machine = new StateMachine();

		// Leaving to the main menu tears the machine down. InitMachine then builds it again,
		// because initialized is cleared first.
		EvtDelegate exitTutorial = delegate
		{
			machine.Exit();
			machine = null;
			initialized = false;
			InitMachine();
		};
		machine.onEnter += delegate
		{
			// The exit listener exists only while the machine is entered, so a torn-down machine
			// no longer reacts to ExitToMainMenuClicked.
			Evt.Register("ExitToMainMenuClicked",exitTutorial);
		};
		machine.onExit += delegate
		{
			Evt.Unregister("ExitToMainMenuClicked",exitTutorial);
		};
		State startTutorial = new State(machine);
		State stateWaitingForEnemy = new State(machine);
		State stateTapToShoot = new State(machine);
		State stateWaitFor2ndWave = new State(machine);
		State stateSelectEnemy = new State(machine);
		State stateKillOneEnemy = new State(machine);
		State waitForMissionEnd = new State(machine);
		State tutorialFinished = new State(machine);


		// Rebuilt on every InitMachine, so arrows from an earlier run don't count.
		firstMissionArrows = new Dictionary<string, bool>();
		firstMissionArrows.Add("ArrowToggle1stEnemy", false);
		firstMissionArrows.Add("ArrowToggle2ndEnemy", false);
		firstMissionArrows.Add("ArrowToggle3rdEnemy", false);

		activeArrow = string.Empty;
		#region State Rules

		//State 0 - Start Tutorial

		startTutorial.onEnter += delegate
		{
			currentState = "startTutorial";
			DDebug.Log(currentState, LogTags.Tutorial); 
		};


		//State StateWaitingForEnemy

		stateWaitingForEnemy.onEnter += delegate
		{
			currentState = "stateWaitingForEnemy";
			DDebug.Log(currentState, LogTags.Tutorial);
			Evt.Dispatch("DisableShooting");
			Evt.Dispatch("showHud");    
		};

		//State stateTapToShoot

		stateTapToShoot.onEnter += delegate
		{
			currentState = "stateTapToShoot";
			DDebug.Log(currentState, LogTags.Tutorial);
            Evt.Dispatch("DisableShooting");
			enemyToKill = GameObject.Find("TutorialEnemyHead");
			Debug.Log("stateTapToShoot is active-------------------");
			// Shooting stays off until the tap-to-shoot tip is closed; its close callback turns
			// shooting back on after 0.05 s and shows the tap-to-shoot hint.
			Evt<string, GameObject, bool, GuideTip.CloseTipDelegate>.Dispatch("GuideTipEvent", "tutorialtaptoshoot", null, false,
				delegate
				{
					Delayed.Call(0.05f, delegate
					{
						Evt.Dispatch("EnableShooting");
					});
					Evt.Dispatch("TutorialShowTapToShootEvent");
				});
			// The camera locks and zooms onto TutorialEnemyHead, and handleKillEvent releases both
			// when the kill arrives.
			PlayerManager.instance.LockCameraOnTarget(enemyToKill.transform, .75f);
			PlayerManager.instance.playerWeapon.ZoomCameraWithoutAiming(true, false);
		};


		//State stateWaitFor2ndWave

		EvtDelegate<System.Action> makeNoLimit = delegate(System.Action callback)
		{
			callback.Invoke();
		};
		stateWaitFor2ndWave.onEnter += delegate
		{
			currentState = "stateWaitFor2ndWave";
			DDebug.Log(currentState, LogTags.Tutorial);
			Evt.Register("EnemyWaveInit", makeNoLimit);
			GameEventCollection.EventSend_Count(0);
		};
		stateWaitFor2ndWave.onExit += delegate
		{
			Evt.Unregister("EnemyWaveInit", makeNoLimit);
		};
		
		//State stateSelectEnemy
		stateSelectEnemy.onEnter += delegate
		{
			currentState = "stateSelectEnemy";
			DDebug.Log(currentState, LogTags.Tutorial);
			Evt.Dispatch("TutorialHideTapToShootEvent");

            // Camera tracking starts only with swipe controls and only for the first two
            // selections, killCounter 0 and 1.
            if (UserPreferences.currentControlsType == ControlsType.SWIPE && killCounter < 2) StartCoroutine("TrackCameraRotation");

			if (killCounter == 0)
			{
                Evt.Dispatch("EnableShooting");
                activeArrow = "ArrowToggle1stEnemy";
				Evt.Dispatch(activeArrow);
                string aimingTip = UserPreferences.currentControlsType == ControlsType.SWIPE ? "tutorialaim" : "tutorialaim1";
                Evt<string, GameObject, bool, GuideTip.CloseTipDelegate>.Dispatch("GuideTipEvent", aimingTip, null, false, () => Evt.Dispatch("TutorialShowAimingTutorialEvent"));
			}
			else
			{
				Evt.Dispatch("TutorialHideAimingTutorialEvent");
			}
			// Picks the first living enemy whose futureHp is above zero, enables its shoot
			// notification and dispatches enemySelected 0.2 s later, which moves to
			// stateKillOneEnemy. If no such enemy exists nothing is dispatched, and BarrelExploded
			// is the only way out.
			GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
			foreach (GameObject enemy in enemies)
			{
				Enemy enemyComponent = enemy.GetComponent<Enemy>();
				if(enemyComponent != null && enemyComponent.alive  && enemyComponent.futureHp > 0)
				{
					ShootNotificationCustomValues sncv = enemy.GetComponentOnSelfOrInChilds<ShootNotificationCustomValues>();
					if(sncv != null)
					{
						sncv.enabled = true;
					}
                    Delayed.Call(0.2f, delegate { Evt.Dispatch("enemySelected"); },
                        SharedObjectsTutorialReferences.gameObject);
					break;
				}
			}
		};

		//State StateKillOneEnemy

		EvtDelegate <bool> targetingEnemy = delegate(bool targeting)
		{
			// While the weapon aims at an enemy, the repeating hint is stopped and hidden; when
			// aim is lost, it restarts.
			if (targeting)
			{
				if (aimingTutorialCoroutineRunning)
				{
					StopCoroutine("ShowSwipeTutorial");
					aimingTutorialCoroutineRunning = false;
				}
				Evt.Dispatch("TutorialHideAimingTutorialEvent");
			}
			else
			{
				if (!aimingTutorialCoroutineRunning)
				{
					StartCoroutine("ShowSwipeTutorial");
					aimingTutorialCoroutineRunning = true;
				}
			}
		};

		stateKillOneEnemy.onEnter += delegate
		{
			currentState = "stateKillOneEnemy";
			DDebug.Log(currentState, LogTags.Tutorial); 
			killCounter++;
			// Swipe hints and targeting feedback run only for the first two entries, killCounter 1
			// and 2.
			if (killCounter <= 2)
			{
				StartCoroutine("ShowSwipeTutorial");
				aimingTutorialCoroutineRunning = true;
				Evt.Register("PlayerWeapon.TargettingEnemy", targetingEnemy);
			}

		};

		stateKillOneEnemy.onExit += delegate
		{
			// Stopping by name works because each coroutine here was started by name.
			StopCoroutine("TrackCameraRotation");
			StopCoroutine("ShowSwipeTutorial");
			aimingTutorialCoroutineRunning = false;
			Evt.Unregister("PlayerWeapon.TargettingEnemy", targetingEnemy);
			GameEventCollection.EventSend_Count(1);
		};

		// Any stored step other than start or completed is treated as finished here.
		// FinishTutorial nulls machine before the later state and transition setup runs, which
		// then skips machine.Enter.
		if (GetCurrentState() == TutorialState.startTutorial)
		{
			skipDailyReward = true;
			briefingTutorialMode = true;
			DailyChallengeController.EnableAutoEnergyRefill();
			EquipmentManager.Instance.SetStartingItems();
            UserPreferences.currentControlsType = ControlsType.SWIPE;
		}
		else if(GetCurrentState() == TutorialState.stateTutorialCompleted)
		{
			FinishTutorial();
		}
		else
		{
		    DailyChallengeController.EnableAutoEnergyRefill();
 			EquipmentManager.Instance.SetStartingItems();
			FinishTutorial();
		}

        //State waitForMissionEnd

        waitForMissionEnd.onEnter += delegate
		{
			currentState= "waitForMissionEnd";
            DDebug.Log(currentState, LogTags.Tutorial); 
		};

		//State tutorialFinished

        tutorialFinished.onEnter += delegate
		{
			Evt<string>.Dispatch(GuideManager.DIS_SHOW_GUIDE, GuideManager.instance.GUIDE_KEY3);
			currentState = "tutorialFinished";
            DDebug.Log(currentState, LogTags.Tutorial);
            FinishTutorial();
		};
		#endregion

		#region Transition Rules

		//Transition startTutorial

		var startTutorialTransition = new Transition(startTutorial, stateWaitingForEnemy);
		// Each transition registers its trigger event on its onEnter and removes it on its onExit.
		startTutorialTransition.onEnter += delegate { Evt.Register("StartTutorial", startTutorialTransition.Perform); };
		startTutorialTransition.onExit += delegate { Evt.Unregister("StartTutorial", startTutorialTransition.Perform); };

		//Transition WaitingForEnemyToStateTapToShoot

		var waitingForEnemyToStateTapToShootTransition = new Transition(stateWaitingForEnemy, stateTapToShoot);
		waitingForEnemyToStateTapToShootTransition.onEnter +=
			delegate
			{
				Evt.Register("TutorialEnemyOnScene", waitingForEnemyToStateTapToShootTransition.Perform);
			};
		waitingForEnemyToStateTapToShootTransition.onExit +=
			delegate
			{
				Evt.Unregister("TutorialEnemyOnScene", waitingForEnemyToStateTapToShootTransition.Perform);
			};


		//Transition triggerStateWaitFor2ndWave

		var stateTapToShootToStateWaitFor2ndWave = new Transition(stateTapToShoot, stateWaitFor2ndWave);
		EvtDelegate<WeaponItem, Enemy, bool, bool> handleKillEvent =
									   delegate(WeaponItem data, Enemy enemy, bool headshot, bool barrel)
			{
				Evt.Dispatch("TutorialHideTapToShootEvent");
				PlayerManager.instance.LockCameraOnTarget(null, .75f);
				PlayerManager.instance.playerWeapon.ZoomCameraWithoutAiming(false, true);
				stateTapToShootToStateWaitFor2ndWave.Perform();
			};
		stateTapToShootToStateWaitFor2ndWave.onEnter +=
			delegate
			{
				Evt.Register("TaskKillEvent", handleKillEvent);
			};
		stateTapToShootToStateWaitFor2ndWave.onExit +=
			delegate
			{
				Evt.Unregister("TaskKillEvent", handleKillEvent);
			};

		//Transition StateWaitFor2ndWaveToStateSelectEnemy

		var stateWaitFor2ndWaveToStateSelectEnemy =
			new Transition(stateWaitFor2ndWave, stateSelectEnemy);
		// Captured counter, fresh for each InitMachine call: with secondWaveToKill 2, the second
		// TutorialEnemyOnScene event performs the transition.
		int amount = 0;
		EvtDelegate incrementEnemies =
			delegate
			{
				if (++amount >= secondWaveToKill)
				{
					stateWaitFor2ndWaveToStateSelectEnemy.Perform();
				}
			};
		stateWaitFor2ndWaveToStateSelectEnemy.onEnter += delegate
		{
			Evt.Register("TutorialEnemyOnScene", incrementEnemies);
		};
		stateWaitFor2ndWaveToStateSelectEnemy.onExit += delegate
		{
			Evt.Unregister("TutorialEnemyOnScene", incrementEnemies);
		};

		//Transition StateSelectEnemyToStateKillOneEnemy

		var stateSelectEnemyToStateKillOneEnemy = new Transition(stateSelectEnemy, stateKillOneEnemy);
		stateSelectEnemyToStateKillOneEnemy.onEnter += delegate
		{
			Evt.Register("enemySelected", stateSelectEnemyToStateKillOneEnemy.Perform);
		};
		stateSelectEnemyToStateKillOneEnemy.onExit += delegate
		{
			Evt.Unregister("enemySelected", stateSelectEnemyToStateKillOneEnemy.Perform);
		};

		//Transition StateKillOneEnemyToStateSelectEnemy

		var stateKillOneEnemyToStateSelectEnemy = new Transition(stateKillOneEnemy, stateSelectEnemy);
		EvtDelegate<WeaponItem, Enemy, bool, bool> handleKillEventNext =
			delegate(WeaponItem data, Enemy enemy, bool headShot, bool barrel)
			{
				// Expects an arrow at TutorialArrow/Arrow under the killed enemy.
				TutorialArrow arrow = enemy.transform.Find(pathToArrow).GetComponent<TutorialArrow>();
				if (arrow != null)
				{
					firstMissionArrows[arrow.activationEvent] = true;
					// Example: killing the enemy that carries the active ArrowToggle1stEnemy
					// detaches that arrow and dispatches its event. It then activates
					// ArrowToggle2ndEnemy unless that enemy is already dead, and otherwise
					// ArrowToggle3rdEnemy.
					if (arrow.activationEvent == activeArrow)
					{
						arrow.transform.parent = null;
						Evt.Dispatch(arrow.activationEvent);
						if (!firstMissionArrows["ArrowToggle2ndEnemy"])
						{
							activeArrow = "ArrowToggle2ndEnemy";
							Evt.Dispatch(activeArrow);
						}
						else if (!firstMissionArrows["ArrowToggle3rdEnemy"])
						{
							activeArrow = "ArrowToggle3rdEnemy";
							Evt.Dispatch(activeArrow);
						}
					}
				}
				// A hostage kill keeps the machine in stateKillOneEnemy; any other kill returns to
				// stateSelectEnemy for the next target.
				if (enemy!= null && !enemy.isHostage)
				{
					stateKillOneEnemyToStateSelectEnemy.Perform();
				}
			};
		stateKillOneEnemyToStateSelectEnemy.onEnter += delegate
		{
			Evt.Register("TaskKillEvent", handleKillEventNext);
		};

		stateKillOneEnemyToStateSelectEnemy.onExit += delegate
		{
			Evt.Unregister("TaskKillEvent", handleKillEventNext);
		};

		//Transition StateSelectEnemyToWaitForMissionEnd

		var stateKillOneEnemyToWaitForMissionEnd = new Transition(stateSelectEnemy, waitForMissionEnd);
		// This transition leaves stateSelectEnemy, so the barrel ends the loop only while an enemy
		// is being selected.
		EvtDelegate barrelDestroyedCallback =
			delegate
			{
				Evt.Dispatch("BarrelTutorialArrowToggle");
				stateKillOneEnemyToWaitForMissionEnd.Perform();
			};
		stateKillOneEnemyToWaitForMissionEnd.onEnter += delegate { Evt.Register("BarrelExploded", barrelDestroyedCallback); };
		stateKillOneEnemyToWaitForMissionEnd.onExit += delegate { Evt.Unregister("BarrelExploded", barrelDestroyedCallback); };

		//Transition WaitForMissionEndToTutorialFinish

		var waitMissionEndState = new Transition(waitForMissionEnd, tutorialFinished);
		waitMissionEndState.onEnter += delegate { Evt.Register("MissionCompleted", waitMissionEndState.Perform); };
		waitMissionEndState.onExit += delegate { Evt.Unregister("MissionCompleted", waitMissionEndState.Perform); };

		#endregion Transition Rules

		#region Machine Control
		if (machine != null) machine.Enter();
		#endregion

		
	}

	private void SaveTutorialStep(TutorialState step)
	{
		ObscuredPrefs.SetInt(TUTORIAL_STEP,(int)step);
		// Save writes the step to storage right away.
		ObscuredPrefs.Save();
	}

	private void FinishTutorial()
	{
		SaveTutorialStep(TutorialState.stateTutorialCompleted);
		machine.Exit();
		machine = null;
	}
	/// <summary>
	/// Shows the aiming hint every 8 seconds until stopped by name; each restart begins a fresh
	/// 8-second wait.
	/// </summary>
	IEnumerator ShowSwipeTutorial()
	{
		while (true)
		{
			yield return new WaitForSeconds(8f);
			 Evt.Dispatch("TutorialShowAimingTutorialEvent");
		}
	}
	/// <summary>
	/// Restarts the hint timer and hides the hint whenever the forward vector moves more than 0.1
	/// from its reference, about 5.7 degrees. The hint therefore reappears only after 8 seconds
	/// without such a turn.
	/// </summary>
	IEnumerator TrackCameraRotation()
	{
		CameraController camera = PlayerManager.instance.cameraController;
		Vector3 startingCameraRotation = camera.transform.forward;
		while (true)
		{
			if ((startingCameraRotation - camera.transform.forward).magnitude > 0.1f)
			{
				StopCoroutine("ShowSwipeTutorial");
				StartCoroutine("ShowSwipeTutorial");
				aimingTutorialCoroutineRunning = true;
				startingCameraRotation = camera.transform.forward;
				Evt.Dispatch("TutorialHideAimingTutorialEvent");
			}
			yield return null;
		}

	}

    public override void OnApplicationQuit()
    {
        base.OnApplicationQuit();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }
}
