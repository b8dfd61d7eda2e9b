/*
 * Counts one run's shots, hits, kills, rescues, power-ups and coins on a single instance kept
 * across scene loads. Gameplay code reports each event through a matching method, which bumps
 * counters and, for kills, feeds achievements and the event system. Reset clears the counters for
 * a new run. RefreshLastResults copies the headline values into static dictionaries that stay
 * readable after the run ends.
 */
using System.Collections;
using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityHelpers;

public class ScoreManager : MonoBehaviour
{
	public delegate void Delegate();

	private int shootCount;
	private int hitCount;
	private int missCount;
	private int hostageHitCount;
	private int headshotCount;
	public int headshotKillCount;
	private int killCount;
	private int rescueCount;
	private int hostageKillCount;
	private int disappearingEnemiesKillCount;
	private int flyingObjectHitCount;
	private int reloadCount;
	private int reviveCount;
	private int usedPowerupsCount;
	private int usedMedikitCount;
	private int usedDieHardCount;
	private int usedKevlarCount;
	private int usedMegaClipCount;
	private int usedSlowMotionCount;
	private int coinsCollected;
	private int coinsCollectedEnemies;
	private int coinsCollectedHostages;
	/// <summary>
	/// Kills per enemy statsGroupName, stored as boxed ints.
	/// </summary>
	private Hashtable enemiesKillsGroups = new Hashtable();
	private string weaponUsed = string.Empty;

	private static ScoreManager instance;

	public int KillCount
	{
		get { return killCount; }
	}

	public int RescueCount
	{
		get { return rescueCount; }
	}

	public int CoinsCollected
	{
		get
		{
			return coinsCollected;
		}
	}

	public int CoinsCollectedEnemies
	{
		get
		{
			return coinsCollectedEnemies;
		}
	}

	public int CoinsCollectedHostages
	{
		get
		{
			return coinsCollectedHostages;
		}
	}

	/// <summary>
	/// Snapshot of the last run's results under the keys RefreshLastResults writes; null until the
	/// first refresh.
	/// </summary>
	public static Dictionary<string, float> lastResults = null;
	public static Dictionary<string, string> lastWeapons;

	/// <summary>
	/// Builds new dictionaries on each call, so a reference taken earlier keeps the older snapshot;
	/// counts are stored as floats.
	/// </summary>
	public void RefreshLastResults()
	{
		lastResults = new Dictionary<string, float>();
		lastWeapons = new Dictionary<string, string>();


		lastResults.Add("CoinsCollectedEnemies", CoinsCollectedEnemies);
		lastResults.Add("CoinsCollectedHostages", CoinsCollectedHostages);
		lastResults.Add("CoinsCollected", CoinsCollected);
		lastResults.Add("KillCount", KillCount);
		lastResults.Add("HeadshotKillCount", headshotKillCount);
		lastResults.Add("RescueCount", RescueCount);

		lastWeapons.Add("PrimaryWeapon", weaponUsed);
	}

	/// <summary>
	/// Adds to UserPreferences.HardCurrency rather than a run counter, so Reset leaves it.
	/// </summary>
	public void CollectMedal()
	{
		UserPreferences.HardCurrency += 1;
	}

	/// <summary>
	/// Keeps the first instance, marked with DontDestroyOnLoad. A later copy moves that instance
	/// under its own parent and destroys itself.
	/// </summary>
	void Awake()
	{
		if (instance != null)
		{
			instance.gameObject.transform.parent = gameObject.transform.parent;
			Destroy(gameObject);
		}
		else
		{
			DontDestroyOnLoad(gameObject);
			instance = this;
		}
	}

	void OnDestroy()
	{
		// Clears the static only when the live instance goes, so destroying a duplicate leaves it
		// in place.
		if (instance == this)
		{
			instance = null;
		}
	}

	public static ScoreManager Instance
	{
		get { return instance; }
	}

	/// <summary>
	/// reviveCount is kept unless cleanReviveCounter is true, so revives survive a plain reset.
	/// </summary>
	public void Reset(bool cleanReviveCounter = false)
	{
		enemiesKillsGroups = new Hashtable();

		if (cleanReviveCounter)
		{
			reviveCount = 0;
		}

		shootCount = 0;
		hitCount = 0;
		missCount = 0;
		hostageHitCount = 0;
		headshotCount = 0;
		headshotKillCount = 0;
		killCount = 0;
		hostageKillCount = 0;
		disappearingEnemiesKillCount = 0;
		flyingObjectHitCount = 0;
		reloadCount = 0;
		usedPowerupsCount = 0;
		usedMedikitCount = 0;
		usedDieHardCount = 0;
		usedMegaClipCount = 0;
		usedSlowMotionCount = 0;
		coinsCollected = 0;
		coinsCollectedEnemies = 0;
		coinsCollectedHostages = 0;
		rescueCount = 0;
		weaponUsed = string.Empty;
	}

	public void ResetForLevelEnd()
	{
	}

	public void PlayerDie()
	{
		if (lastResults == null)
		{
			lastResults = new Dictionary<string, float>();
		}

		RefreshLastResults();
	}

	private int pause;

	public bool paused
	{
		get
		{
			return pause > 0;
		}
	}

	/// <summary>
	/// A flag rather than a counter: one Resume undoes any number of Pause calls.
	/// </summary>
	public void Pause()
	{
		pause = 1;
	}

	public void Resume()
	{
		pause = 0;
	}

	public void Reload()
	{
		reloadCount++;
	}

	public void Revive()
	{
		reviveCount++;
	}

	public void Shoot()
	{
		shootCount++;
	}

	public void Miss()
	{
		missCount ++;
	}
	
	public void EnemyNormalHit()
	{
		hitCount ++;
	}
	
	/// <summary>
	/// A headshot also counts as a hit, so hitCount includes headshotCount; a helmet shot counts
	/// only as a hit.
	/// </summary>
	public void HeadshotHit()
	{
		hitCount ++;
		headshotCount ++;
	}

	public void UsedPowerupMedikit()
	{
		usedPowerupsCount ++;
		usedMedikitCount ++;
	}
	
	public void UsedPowerupDieHard()
	{
		usedPowerupsCount ++;
		usedDieHardCount ++;
	}
	
	public void UsedPowerupKevlar()
	{
		usedPowerupsCount ++;
		usedKevlarCount ++;
	}

	public void UsedPowerupAswsomeAmmo()
	{
		usedPowerupsCount++;
		usedMedikitCount++;
	}
	
	public void UsedPowerupMegaClip()
	{
		usedPowerupsCount ++;
		usedMegaClipCount ++;
	}
	
	public void UsedPowerupSlowMotion()
	{
		usedPowerupsCount ++;
		usedSlowMotionCount ++;
	}
	
	public void UsedPowerupScoreBooster()
	{
		usedPowerupsCount ++;
	}
	
	public void HelmetshotHit()
	{
		hitCount ++;
	}

	public void FlyingObjectHit()
	{
		flyingObjectHitCount ++;
	}
	
	/// <summary>
	/// Each kill advances three kill achievements and sends a progress message with the enemy name
	/// and running count, such as killed enemy "Grunt" nr 3.
	/// </summary>
	public void EnemyNormalKill(Enemy e)
	{
		AchievementsService.IncrementAchievement(AchievementsService.Achievements.kill50, 1);
		AchievementsService.IncrementAchievement(AchievementsService.Achievements.kill100, 1);
		AchievementsService.IncrementAchievement(AchievementsService.Achievements.kill500, 1);
		killCount ++;

		Evt<string>.Dispatch("GameAnalytics.MissionProgress", "killed enemy \"" + e.name + "\" nr " + killCount);

		if (e.scheduledForDisappear)
		{
			disappearingEnemiesKillCount ++;
		}
		
		// enemies kills stats groups
		if (enemiesKillsGroups.ContainsKey(e.statsGroupName))
		{
			// The stored value is boxed, so it is cast to int before adding; a group's first kill
			// stores 1, and a second leaves 2.
			enemiesKillsGroups[e.statsGroupName] = (int)enemiesKillsGroups[e.statsGroupName] + 1;
		}
		else
		{
			enemiesKillsGroups[e.statsGroupName] = 1;
		}
	}
	
	/// <summary>
	/// Goes through EnemyNormalKill, so a headshot kill also raises killCount and the normal kill
	/// achievements. headshotKillCount rises only after that call.
	/// </summary>
	public void EnemyHeadshotKill(Enemy e)
	{
		AchievementsService.IncrementAchievement(AchievementsService.Achievements.headshot50, 1);
		AchievementsService.IncrementAchievement(AchievementsService.Achievements.headshot100, 1);
		AchievementsService.IncrementAchievement(AchievementsService.Achievements.headshot500, 1);
		EnemyNormalKill(e);
		headshotKillCount++;
		Evt.Dispatch("EnemyHeadshotKill");
	}
	
	public void BossKill(Enemy e)
	{
	}
	
	public void HostageHit(Enemy e)
	{
		DDebug.Log("HostageHit", LogTags.HOSTAGE);
		hostageHitCount ++;
	}
	
	/// <summary>
	/// Only a kill dispatches HostageKill; HostageHit just counts.
	/// </summary>
	public void HostageKill(Enemy e)
	{
		DDebug.Log("HostageKill", LogTags.HOSTAGE);
		hostageKillCount ++;
		Evt.Dispatch("HostageKill");
	}

	public void HostageRescue(Enemy e)
	{
		rescueCount ++;
	}

	public void WeaponUsed(string weaponName)
	{
		weaponUsed = weaponName;
	}

	#region Unused

	/// <summary>
	/// Returns 0 when nothing was shot instead of dividing by zero; otherwise 3 hits from 4 shots
	/// give 0.75. The two ratios below follow the same pattern.
	/// </summary>
	private float GetHitRatio()
	{
		float ratio;

		if (shootCount == 0)
		{
			ratio = 0;
		}
		else
		{
			ratio = (float)hitCount / shootCount;
		}
		
		return ratio;
	}
	
	private float GetHeadshotRatio()
	{
		float headshotRatio;
		
		if (shootCount == 0)
		{
			headshotRatio = 0;
		}
		else
		{
			headshotRatio = (float)headshotCount / shootCount;
		}
		
		return headshotRatio;
	}
	
	private float GetHeadshotKillRatio()
	{
		float headshotKillRatio;
		
		if (killCount == 0)
		{
			headshotKillRatio = 0;
		}
		else
		{
			headshotKillRatio = (float)headshotKillCount / killCount;
		}
		
		return headshotKillRatio;
	}

	#endregion
}
