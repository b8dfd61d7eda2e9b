using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Mission definition asset. Per-player progress and tuned values live in ObscuredPrefs under each
/// key constant plus UniqueKey, and the serialized fields act only as defaults.
/// </summary>
[System.Serializable]
public class ChallengeMission : ScriptableObject {
	public const string MISSION_LOCK_KEY = "challenge_mission_locked_";
	public const string MISSION_FIRST_UNLOCK_KEY = "chalenge_mission_first_unlock";
	public const string MISSION_STARS_KEY = "challenge_mission_stars_";
	public const string MISSION_FINISHED_KEY = "challenge_mission_finished_complete";
	public const string MISSION_RECOMMENDED_TOTAL_POWER_KEY = "challenge_mission_recommended_total_power";
	public const string MISSION_XP_KEY = "challenge_mission_xp_reward";
	public const string MISSION_MAIN_REWARD_KEY = "challenge_mission_main_reward";
	public const string MISSION_AIMING_TIME_FACTOR_KEY = "challenge_mission_aiming_time_factor";
	public const string MISSION_ANIMATED_ON_COMPLETE_KEY = "challenge_mission_animated_on_complete";

	private const float _REWARD_FACTOR_ON_WIN_AGAIN = 0.1f;

	/// <summary>
	/// 每个关卡都应该有一个唯一标识
	/// </summary>
	[SerializeField]
	private string uniqueKey = null;			// unique key

	[SerializeField]
	public string missionName = null;			// name of mission (called by global balance)

	[SerializeField]
	public string localizedNameKey = null;		// localized name of mission. Same as LevelName key in language package

    [SerializeField]
    public string sceneName = null;          // scene name of mission, This field is required to avoid unity changeing title inconsistently.

	[SerializeField]
	public string checkpointName = null;		// name of checkpoint scene

	[SerializeField]
	public int chapterId = 0;					// as for what chapter

	[SerializeField]
	public int unlockPrimaryIndex = 0;			// as for unlock what primary mission

	[SerializeField]
	public BalanceGlobal globalBalance = null;	// each mission owns its own global balance object

	[SerializeField]
	private BalanceEnemy enemiesBalance = null;	// each mission owns its own enemies balance object

	[SerializeField]
	private BalanceEnemy throwersBalance = null;

	[SerializeField]
    public Task mainTask = null;				// mission attched to the end triger in level

	[SerializeField]
    public Task bonusTask = null;				// mission attched to every kill in level

	[SerializeField]
	public string description = null;			// description displayed into influence DialogPopup

	[SerializeField]
	public string descriptionInMission = null;	// description displayed into DialogPopup in levels

	[SerializeField]
	private int recommendedWeaponPower = 0;		// recommended weapon power displayed into influence DialogPopup

	[SerializeField]
	public UnityEngine.Texture missionScreenshot = null;

	[SerializeField]
    public ChallengeMissionSet missionSet = null;

	[SerializeField]
	public WeaponItem gunReward = null;			// reward the gun for completing the mission

	[SerializeField]
	public WeaponItem[] unlockGunReward = null;			// reward the gun for unlocking the mission

	[SerializeField]
	public bool BoostSampleReward = false;			// set to true to offer reward boosting (watching video for example)

	[SerializeField]
	private int xpReward = 1;					// reward xp for completing this mission successfully

	[SerializeField]
	private int mainReward = 0;				// final reward excluding consumables

    [SerializeField]
    public	string[] sendEventsOnMissionLoaded = null;	// designers might need to send some context-ignorent events in the level

	[System.NonSerialized]
    public Type missionType = Type.survival;	// as for which mission set

	[System.NonSerialized]
	public int missionIndex = 0;				// as for which position in mission set

    [SerializeField]
    public int energyRequired = 2;              // energy required for mission

    [SerializeField]
    public MenuTutorialPopup.MenuTutorialPopupType popupOnFirstUnlock = MenuTutorialPopup.MenuTutorialPopupType.NO_POPUP;

	[System.NonSerialized]
    public bool enemiesBalancesDirty = true;				// as for whether need to set enemiesBalance and throwersBalance

	[System.NonSerialized]
	public bool enemiesBalancesFirstChange = true;			// as for whether this is the first time to set enemiesBalance and throwersBalance

	[System.NonSerialized]
	private float _appliedAimingTimeFactor = 1.0f;			// factor currently applied to enemiesBalance and throwersBalance

	/// <summary>
	/// Caches HasKey after the first read, so a finished flag written to prefs elsewhere is not
	/// seen until this asset reloads.
	/// </summary>
	[System.NonSerialized]
    private bool? _hasAlreadyWonThisMission = null;		// as for whether need to give reward again because of winning itself twice. We do NOT serialize due to tight coupling between missions with name.

	public string LocalizedName
	{
		get
		{
			if (localizedNameKey == "LevelNamePrimary")
			{
				return Localization.Get(localizedNameKey, true) + " " + missionIndex;
			}
			else
			{
				return Localization.Get(localizedNameKey, true);
			}
		}
	}

	/// <summary>
	/// Falls back to the asset name and writes it into the field. Null or empty assignments are
	/// ignored, so the key can never become empty through this setter.
	/// </summary>
	public string UniqueKey
	{
		get
		{
			if (string.IsNullOrEmpty(uniqueKey))
			{
				uniqueKey = this.name;
			}

			return uniqueKey;
		}
		set
		{
			if (!string.IsNullOrEmpty(value))
			{
				uniqueKey = value;
			}
		}
	}

	public BalanceEnemy EnemiesBalance
	{
		get
		{
			if (enemiesBalancesDirty)
			{
				ChangeEnemiesHitBalances();
			}

			return this.enemiesBalance;
		}
	}

	public BalanceEnemy ThrowersBalance
	{
		get
		{
			if (enemiesBalancesDirty)
			{
				ChangeEnemiesHitBalances();
			}

			return this.throwersBalance;
		}
	}

	private void ChangeEnemiesHitBalances()
	{
		// Read before the dirty flag is cleared so the stored factor is current.
		float enemiesTimeFactor = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetFloat(MISSION_AIMING_TIME_FACTOR_KEY + this.UniqueKey, 1.0f);

		enemiesBalancesDirty = false;

		// The first application skips a factor of 1 because multiplying by 1 would change nothing.
		// Later calls always multiply.
		if (enemiesBalancesFirstChange)
		{
			enemiesBalancesFirstChange = false;
			if (enemiesTimeFactor == 1.0f)
			{
				return;
			}
		}

		// Each call scales by the ratio of the stored factor to the one already applied. Factors
		// of 2 then 1.5 leave the times at 1.5x the asset values, and the shared asset data
		// changes at runtime.
		float appliedFactor = _appliedAimingTimeFactor;
		_appliedAimingTimeFactor = enemiesTimeFactor;
		enemiesTimeFactor /= appliedFactor;
		enemiesBalance.prop_startHitMin[0]._value *= enemiesTimeFactor;
		enemiesBalance.prop_startHitMax[0]._value *= enemiesTimeFactor;
		enemiesBalance.prop_continueHitMin[0]._value *= enemiesTimeFactor;
		enemiesBalance.prop_continueHitMax[0]._value *= enemiesTimeFactor;

		throwersBalance.prop_startHitMin[0]._value *= enemiesTimeFactor;
		throwersBalance.prop_startHitMax[0]._value *= enemiesTimeFactor;
		throwersBalance.prop_continueHitMin[0]._value *= enemiesTimeFactor;
		throwersBalance.prop_continueHitMax[0]._value *= enemiesTimeFactor;
	}

	/// <summary>
	/// Only marks the balances dirty. The scaling runs on the next EnemiesBalance or
	/// ThrowersBalance read.
	/// </summary>
	public void SetAimingTimeFactor(float factor)
	{
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetFloat(MISSION_AIMING_TIME_FACTOR_KEY + this.UniqueKey, factor);

		enemiesBalancesDirty = true;
	}

	public int XPReward
	{
		get
		{
			return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(MISSION_XP_KEY + this.UniqueKey, this.xpReward);
		}

		set
		{
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(MISSION_XP_KEY + this.UniqueKey, value);
		}
	}

	public int RecommendedWeaponPower
	{
		get
		{
			return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(MISSION_RECOMMENDED_TOTAL_POWER_KEY + this.UniqueKey, this.recommendedWeaponPower);
		}

		set
		{
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(MISSION_RECOMMENDED_TOTAL_POWER_KEY + this.UniqueKey, value);

			// Unlike the XP and main reward setters, this one saves immediately.
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
		}
	}

	public int MainReward
	{
		get
		{
			return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(MISSION_MAIN_REWARD_KEY + this.UniqueKey, this.mainReward);
		}

		set
		{
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(MISSION_MAIN_REWARD_KEY + this.UniqueKey, value);
		}
	}

    /// <summary>
    /// Reading also unlocks. Survival and specOp missions unlock once the primary mission at
    /// unlockPrimaryIndex (1-based) is finished. Boss unlocks once every specOp is finished,
    /// including when the set has none. A mission is locked by default.
    /// </summary>
    public bool Locked
    {
		get
		{
			if (missionType == ChallengeMission.Type.survival || missionType == ChallengeMission.Type.specOp)
			{
				// unlockPrimaryIndex of 0 indexes -1 and throws.
				if (this.missionSet.missions[unlockPrimaryIndex - 1].HasAlreadyFinishedMission)
				{
					CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool(MISSION_LOCK_KEY + this.UniqueKey, false);
				}
			}

			if (missionType == ChallengeMission.Type.boss)
			{
				bool NoLocked = true;
				foreach (ChallengeMission spec in this.missionSet.specOps)
				{
					if (!spec.HasAlreadyFinishedMission)
					{
						NoLocked = false;
					}
				}

				if (NoLocked)
				{
					CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool(MISSION_LOCK_KEY + this.UniqueKey, false);
				}
			}

			return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool(MISSION_LOCK_KEY + this.UniqueKey, true);
		}
		set
		{
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool(MISSION_LOCK_KEY + this.UniqueKey, value);
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
		}
    }

    public bool IsItFirstUnlock
    {
        get
        {
            // Stays true until set to false, but only reports once the mission is unlocked.
            return !this.Locked && CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool(MISSION_FIRST_UNLOCK_KEY + this.UniqueKey, true);
        }
        set
        {
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool(MISSION_FIRST_UNLOCK_KEY + this.UniqueKey, value);
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
        }
    }

	public bool AnimatedOnComplete
	{
		get
		{
			return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool(MISSION_ANIMATED_ON_COMPLETE_KEY + this.UniqueKey, false);
		}
		
		set
		{
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool(MISSION_ANIMATED_ON_COMPLETE_KEY + this.UniqueKey, value);
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
		}
	}

    public void SendEvents()
    {
        if (sendEventsOnMissionLoaded != null)
        {
            foreach (string eventName in sendEventsOnMissionLoaded)
            {
                // An entry of the form "name$arg" dispatches a string event carrying arg. Empty
                // parts are dropped and only the first two pieces are used.
                string[] eventNameAndArg = eventName.Split(new char[] { '$' }, System.StringSplitOptions.RemoveEmptyEntries);
                if (eventNameAndArg.Length > 1)
                {
                    Evt<string>.Dispatch(eventNameAndArg[0], eventNameAndArg[1]);
                }
                else
                {
                    // An entry that is empty or only "$" splits to nothing, and indexing it
                    // throws.
                    Evt.Dispatch(eventNameAndArg[0]);
                }
            }
        }
    }
	
    public bool HasAlreadyFinishedMission
    {
        get
        {
            if (_hasAlreadyWonThisMission == null)
            {
                // Only the key's existence counts, so a stored false still reads as finished.
                _hasAlreadyWonThisMission = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey(MISSION_FINISHED_KEY + this.UniqueKey);
            }
            return _hasAlreadyWonThisMission.Value;
        }
        
        private set
        {
			_hasAlreadyWonThisMission = value;
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool(MISSION_FINISHED_KEY + this.UniqueKey, value);
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
        }
	}

	public int GetExpectedReward()
	{
		if (missionType == ChallengeMission.Type.survival)
		{
			// The payout depends on the active scene. In a scene whose name contains "Menu" it
			// previews 60 kills, for example 5 per kill gives 300, and elsewhere it uses the live
			// kill count.
			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Contains("Menu"))
			{
				// in menu, suppose survive 60 seconds
				return missionSet.survivalRewardForKills * 60;
			}
			else
			{
				return missionSet.survivalRewardForKills * ScoreManager.Instance.KillCount;
			}
		}
		else
		{
			if (this.HasAlreadyFinishedMission)
			{
				// Replays pay 10% rounded, so a main reward of 250 gives 25 (25.0), and a reward
				// of 4 gives 0.
				return Mathf.RoundToInt(MainReward * _REWARD_FACTOR_ON_WIN_AGAIN);
			}
			else
			{
				return this.MainReward;
			}
		}
	}

	public int GetExpectedXP()
	{
		// Survival grants XP on every run, while other types grant it only on the first win.
		if (this.HasAlreadyFinishedMission && (missionType != ChallengeMission.Type.survival))
		{
			return 0;
		}
		else
		{
			return this.XPReward;
		}
	}

    /// <summary>
    /// The reward result is discarded. Callers must read GetExpectedReward before this call, since
    /// marking the mission finished switches later reads to the replay rate.
    /// </summary>
    public void UpdateFinalReward()
    {
        this.GetExpectedReward();
        this.HasAlreadyFinishedMission = true;
    }

    public enum Type
    {
        survival,
        primary,
        specOp,
        boss,
    }
}
