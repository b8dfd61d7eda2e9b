/*
 * Holds one world's challenge missions as a Unity asset, in primary, survival, spec ops and boss
 * lists, and keeps the set's flags in ObscuredPrefs under keys made of a prefix plus UniqueKey.
 * When the asset is enabled it numbers and types the missions, opens the next set if the first
 * boss is finished, and unlocks the gun rewards of finished missions. The query methods find a
 * list's current mission from the missions' lock states, and UnlockNextMission changes those
 * states when a mission is completed. Survival missions come from a shuffled queue that spreads
 * consecutive draws across scenes.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class ChallengeMissionSet : ScriptableObject
{
		/// <summary>
		/// Key prefixes: each is joined with UniqueKey, so every mission set keeps its own pref
		/// entries.
		/// </summary>
		public const string WORLD_UNCOVERED_KEY = "world_uncovered_";
		public const string BUNDLE_DOWNLOADED = "bundle_downloaded_";
	    public const string MISSION_SET_LOCK_KEY = "challenge_mission_set_locked_";
	    private const string MISSION_SURVIVAL_FINISHED_KEY = "challenge_mission_survival_finished_";

	  	public const int amountOfEnemiesInSurvival = 60;

		/// <summary>
		/// Queue of survival list positions still to be handed out by GetSurvivalMission; not
		/// serialized, so it starts empty each time the asset is loaded.
		/// </summary>
		[System.NonSerialized]
		private List<int> survivalDrawnIndices;


	    [SerializeField]
		private string uniqueKey;

		[SerializeField]
		public string missionSetName;
		[SerializeField]
		public string missionNameLocalizationKey;
		[SerializeField]
		public string missionViewName;
		[SerializeField]
		public string bundleName;
		[SerializeField]
		public ChallengeMissionSet nextMissionSet;
		[SerializeField]
		public bool isBundled;
		[SerializeField]
		public int survivalRewardForKills;

	    [SerializeField]
		public World world;

		[SerializeField]
		public List<ChallengeMission> missions = new List<ChallengeMission>();
		[SerializeField]
		public List<ChallengeMission> survival = new List<ChallengeMission>();
		[SerializeField]
		public List<ChallengeMission> specOps = new List<ChallengeMission>();
		[SerializeField]
		public List<ChallengeMission> boss = new List<ChallengeMission>();

		[SerializeField]
		public MenuTutorialPopup.MenuTutorialPopupType popupOnFirstUnlock = MenuTutorialPopup.MenuTutorialPopupType.NO_POPUP;

		[SerializeField]
		public string loadingScreenTexture;
		[SerializeField]
		public string loadingScreenBundleName;

	    /// <summary>
	    /// Numbering and typing run first, so the missions are set up before anything below reads
	    /// them. If the first boss is finished, the next set's mission chosen by
	    /// GetCurrentMissionLocked is unlocked: its first mission when none there is unlocked yet.
	    /// </summary>
	    public void OnEnable()
	    {
	        AssignMissionIndices();
	        AssignMissionTypes();

	        if (boss != null && boss.Count > 0 && boss[0].HasAlreadyFinishedMission)
	        {
	            if (nextMissionSet != null)
	            {
	                nextMissionSet.GetCurrentMissionLocked(nextMissionSet.missions).Locked = false;
	            }
	        }

	        UnlockWeapons(missions);
	        UnlockWeapons(specOps);
	        UnlockWeapons(boss);
	        UnlockWeapons(survival);

			Evt<bool, bool>.Dispatch(TopControl.SHOW_BOTTOM, false, true);
	    }

	    /// <summary>
	    /// Clears the weapon lock for every non-null gun reward of each finished mission in the
	    /// given list.
	    /// </summary>
	    private void UnlockWeapons(List<ChallengeMission> missions)
	    {
	        foreach (var mission in missions)
	        {
	            if (mission.HasAlreadyFinishedMission && mission.unlockGunReward != null)
	            {
					foreach (var reward in mission.unlockGunReward)
					{
						if (reward != null)
						{
							PersistentDataAccessors.IsWeaponLocked(reward, false);
						}
					}
	            }
	        }

			PersistentDataAccessors.IsWeaponLocked("uzi",false);
			PersistentDataAccessors.IsWeaponLocked("dao12",false);
			PersistentDataAccessors.IsWeaponLocked("minigun",false);
			PersistentDataAccessors.IsWeaponLocked("spas-12",false);
			PersistentDataAccessors.IsWeaponLocked("m60",false);
			PersistentDataAccessors.IsWeaponLocked("fnFal",false);
	    }


		/// <summary>
		/// Survival missions get no missionIndex here; the other three lists are numbered from 1
		/// separately, so two lists can share an index.
		/// </summary>
		private void AssignMissionIndices()
		{
			SetIndicesForMissions(missions);
			SetIndicesForMissions(specOps);
			SetIndicesForMissions(boss);
		}

		/// <summary>
		/// The result is a new list ordered spec ops, survival, primary, boss; changing it leaves
		/// the set's own lists unchanged.
		/// </summary>
		public List<ChallengeMission> GetAllMissions()
		{
			List<ChallengeMission> _missions = new List<ChallengeMission>();
			_missions.AddRange(specOps);
			_missions.AddRange(survival);
			_missions.AddRange(missions);
			_missions.AddRange(boss);
			return _missions;
		}

		private void SetIndicesForMissions(List<ChallengeMission> missionList)
		{
			int count = missionList.Count;
			for (int i = 0; i < count; ++i)
			{
				// One-based, e.g. the third spec op gets missionIndex 3.
				missionList[i].missionIndex = i + 1; 
			}
		}

		private void AssignMissionTypes()
		{
			SetMissionType(missions, ChallengeMission.Type.primary);
			SetMissionType(survival, ChallengeMission.Type.survival);
			SetMissionType(specOps, ChallengeMission.Type.specOp);
			SetMissionType(boss, ChallengeMission.Type.boss);

			// Runs after the loop above, so the last primary mission ends with the boss type even
			// though it stays in the primary list. The missions list must not be empty here.
			missions[missions.Count - 1].missionType = ChallengeMission.Type.boss;
		}

		private void SetMissionType(List<ChallengeMission> missionList, ChallengeMission.Type type)
		{
			int count = missionList.Count;
			for (int i = 0; i < count; ++i)
			{
				missionList[i].missionType = type;
			}
		}

	    /// <summary>
	    /// Lazily falls back to the asset name and stores it in the field, so later reads return
	    /// the same key. The setter ignores null or empty values, so the key can never be cleared.
	    /// </summary>
	    public string UniqueKey
	    {
	        get
	        {
	            if (string.IsNullOrEmpty(uniqueKey))
	            {
	                uniqueKey = name;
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

		/// <summary>
		/// Both flags default to false when no pref exists, and each setter saves the prefs at
		/// once.
		/// </summary>
		public bool IsWorldUncovered
		{
			get
			{
				return ObscuredPrefs.GetBool(WORLD_UNCOVERED_KEY + UniqueKey, false);
			}
			set
			{
				ObscuredPrefs.SetBool(WORLD_UNCOVERED_KEY + UniqueKey, value);
				ObscuredPrefs.Save();
			}
		}
		public bool IsBundleDownloaded
		{
			get
			{
				return ObscuredPrefs.GetBool(BUNDLE_DOWNLOADED + UniqueKey, false);
			}
			set
			{
				ObscuredPrefs.SetBool(BUNDLE_DOWNLOADED + UniqueKey, value);
				ObscuredPrefs.Save();
			}
		}

	    public bool Locked
	    {
	        get
	        {
	            if (!missionSetName.Equals("HARBOR"))
	            {
	                Debug.Log("missionSetName name = " + missionSetName);
	                return true;
	            }
	            // The default compares against the same "HARBOR" name as the check above, so a
	            // missing pref reads as unlocked.
	            return ObscuredPrefs.GetBool(MISSION_SET_LOCK_KEY + UniqueKey, missionSetName.Equals("HARBOR") ? false : true);
	        }
	        set
	        {
	            ObscuredPrefs.SetBool(MISSION_SET_LOCK_KEY + UniqueKey, value);
	            // Unlocking a set also unlocks its first primary mission, so the set always has a
	            // current main mission once opened.
	            if (!value && missions.Count > 0)
	            {
	                missions[0].Locked = false;
	            }
	            ObscuredPrefs.Save();
	        }
	    }

	    public int SurvivalMissionFinishedCount
	    {
	        get
	        {
	            int count = ObscuredPrefs.GetInt(MISSION_SURVIVAL_FINISHED_KEY + UniqueKey, 0);
	            return count;
	        }
	    }

	    /// <summary>
	    /// Reads the stored count and writes it back plus one, e.g. 4 becomes 5.
	    /// </summary>
	    public void UpdateSurvivalMissionFinishedCounter()
	    {
	        int count = SurvivalMissionFinishedCount+1;
	        ObscuredPrefs.SetInt(MISSION_SURVIVAL_FINISHED_KEY + UniqueKey, count);
	    }

		public ChallengeMission GetCurrentMainMission ()
		{
			return GetCurrentMission(missions);
		}

		public ChallengeMission GetCurrentSpecOpsMission ()
		{	
			var mission = GetCurrentMission(specOps);
			if(mission == null)
				return GetCurrentMissionLocked(specOps);		
			return mission;
		}

		public ChallengeMission GetCurrentBossMission ()
		{	
			return GetCurrentMissionLocked(boss);
		}

		public ChallengeMission GetSpecOpsMission (int pIndex)
		{
			if(pIndex >= specOps.Count)
				return null;
			return specOps[pIndex];
		}

		/// <summary>
		/// Share of finished primary missions, e.g. 3 of 12 gives 0.25; an empty list gives NaN
		/// from the float division 0/0.
		/// </summary>
		public float GetMainMissionProgress ()
		{
			int finishedMissionsCount = 0;
			foreach (ChallengeMission mission in missions) 
			{
				if (mission.HasAlreadyFinishedMission)
				{
					finishedMissionsCount ++;
				}
			}
			return ((float)finishedMissionsCount / (float)missions.Count);
		}

		public float GetSpecOpsProgress ()
		{
			int finishedMissionsCount = 0;
			foreach (ChallengeMission mission in specOps) 
			{
				if (mission.HasAlreadyFinishedMission)
				{
					finishedMissionsCount ++;
				}
			}
			return ((float)finishedMissionsCount / (float)specOps.Count);
		}

		/// <summary>
		/// Plain average of the two shares, regardless of list sizes: spec ops 1 of 2 (0.5) and
		/// primary 3 of 12 (0.25) give 0.375.
		/// </summary>
		public float GetWorldProgress()
		{
			float spec = GetSpecOpsProgress();
			float primary = GetMainMissionProgress();
			return (spec + primary) / 2.0f;
		}

		public int GetCurrentMainMissionIndex()
		{
			ChallengeMission mission = GetCurrentMainMission();
			return GetCurrentMissionIndex(mission, missions);
		}

		public int GetCurrentSpecOpsMissionIndex()
		{
			ChallengeMission mission = GetCurrentSpecOpsMission();
			return GetCurrentMissionIndex(mission, specOps);
		}

		/// <summary>
		/// Keeps the last unlocked mission of the chapter and stops at the first mission of a
		/// different chapter met after one was found. If the chapter has no unlocked mission, the
		/// current main mission is returned.
		/// </summary>
		public ChallengeMission GetCurrChapterMission(int chapterId)
		{
			ChallengeMission mission = null;
			foreach (var m in missions)
			{
				if(m.chapterId == chapterId && !m.Locked)
					mission = m;
				if(mission != null && m.chapterId != chapterId)
					break;
			}
			if(mission == null)
				mission = GetCurrentMainMission();

			return mission;
		}	

		/// <summary>
		/// The result is the zero-based list position, unlike the one-based missionIndex;
		/// int.MaxValue means no scene name matched.
		/// </summary>
		public int GetMissionIndexFromName(string name)
		{
			int index = 0;
			foreach (var m in missions) 
			{
				if(m.sceneName == name)
					return index;
				++index;
			}
			return int.MaxValue;
		}

		public int GetCurrentBossMissionIndex()
		{
			ChallengeMission mission = GetCurrentBossMission();
			return GetCurrentMissionIndex(mission, boss);
		}

		/// <summary>
		/// Spec ops completions change nothing here.
		/// </summary>
		public void UnlockNextMission(ChallengeMission completed)
		{
			if(completed.missionType == ChallengeMission.Type.primary)
			{
				if(completed == ChallengeBalance.instance.currentMission)
				{
					int currentMissionIndex = GetCurrentMissionIndex(completed, missions);
					// The last mission in the list, the boss, is never unlocked here: it opens once
					// the spec ops are done. E.g. with 10 missions completing index 7 opens index 8
					// but completing index 8 opens nothing.
					if(missions.Count - 1 > currentMissionIndex + 1)
					{
						missions[currentMissionIndex + 1].Locked = false;
					}
				}
			}
			else if(completed.missionType == ChallengeMission.Type.specOp)
			{

			}
			else if (completed.missionType == ChallengeMission.Type.boss)
			{
				// A boss completion opens the next set via GetCurrentMissionLocked, then grants
				// the achievement matching the world of the completed mission's set; desert has
				// none.
				if (nextMissionSet != null)
				{
					nextMissionSet.GetCurrentMissionLocked(nextMissionSet.missions).Locked = false;
				}

				if(completed.missionSet.world == World.harbor)
				{
					AchievementsService.UnlockAchievement(AchievementsService.Achievements.harbourCompleted);
				}
				else if(completed.missionSet.world == World.metro)
				{
					AchievementsService.UnlockAchievement(AchievementsService.Achievements.metroCompleted);
				}

			}
		}


		/// <summary>
		/// Returns the last mission of the leading run of unlocked missions. E.g. [unlocked,
		/// unlocked, locked, unlocked] gives the second. A list that is empty or starts locked
		/// gives null.
		/// </summary>
		private ChallengeMission GetCurrentMission(List<ChallengeMission> missionsArray)
		{
			ChallengeMission currentMission = null;
			foreach (ChallengeMission mission in missionsArray) {
				if (!mission.Locked)
				{
					currentMission = mission;
				}
				else
				{
					break;
				}
			}
			return currentMission;
		}

		/// <summary>
		/// Finds the first unlocked mission and returns the one right after it, whatever its lock
		/// state. E.g. [locked, unlocked, locked] gives the third entry. If nothing is unlocked, or
		/// the first unlocked mission is the last entry, element 0 is returned, so the list must
		/// not be empty.
		/// </summary>
		private ChallengeMission GetCurrentMissionLocked(List<ChallengeMission> missionsArray)
		{
			ChallengeMission lastMission = null;
			ChallengeMission currentMission = null;
			foreach (ChallengeMission mission in missionsArray) {
				if (lastMission == null){
					if (!mission.Locked)
					{
						lastMission = mission;
					}
					else
					{
						continue;
					}
				}
				else{
					currentMission = mission;
					break;
				}
			}


			if (currentMission == null) {
				return missionsArray [0];
			} else {
				return currentMission; 
			}
		}

		/// <summary>
		/// A null mission maps to 0, and a mission not in the list maps to -1 from IndexOf.
		/// </summary>
		private int GetCurrentMissionIndex(ChallengeMission mission, List<ChallengeMission> missionsArray)
		{
			if(mission != null)
				return missionsArray.IndexOf(mission);
			return 0;
		}

		/// <summary>
		/// Each call takes the front of the queue and draws a new queue once it runs out, so every
		/// survival mission is returned once per cycle before any repeats.
		/// </summary>
		public ChallengeMission GetSurvivalMission()
		{
			if (survival.Count > 0)
			{
				if (this.survivalDrawnIndices == null || this.survivalDrawnIndices.Count == 0)
				{
					this.survivalDrawnIndices = DrawIndicesForMissions(this.survival);
				}
				int index = this.survivalDrawnIndices[0];
				this.survivalDrawnIndices.RemoveAt(0);
				return this.survival[index];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Groups list positions by scene, then makes passes over the scenes in a shuffled order,
		/// taking one random remaining position from each non-empty scene per pass. E.g. scenes A
		/// {0,2} and B {1} with order [B, A] could give [1, 2, 0]. The loop ends once every scene
		/// group has been emptied; with no missions there are no groups and it ends at once.
		/// </summary>
		private List<int> DrawIndicesForMissions(List<ChallengeMission> missions)
		{
			List<int> finalDrawnIndices = new List<int>();

			List<List<int>> allIndicesSortedByScene = GetMissionsIndicesSortedByScene(missions);
			int sceneCount = allIndicesSortedByScene.Count;
			int finishedContainerCount = 0;
			List<int> randomSceneIter = GetShuffledIndices(sceneCount);
			while (finishedContainerCount != sceneCount)
			{
				//foreach indices container for scene
				for (int sceneIter = 0; sceneIter < sceneCount; sceneIter++)
				{
					var indicesForScene = allIndicesSortedByScene[randomSceneIter[sceneIter]];
					if(indicesForScene.Count > 0)
					{
						int index = UnityEngine.Random.Range(0, indicesForScene.Count);//pop random index from this container;
						finalDrawnIndices.Add(indicesForScene[index]);
						indicesForScene.RemoveAt(index);
						if(indicesForScene.Count <= 0)
						{
							//this scene indices container is finished
							finishedContainerCount++;
						}
					}
				}
			}
			return finalDrawnIndices;
		}

		/// <summary>
		/// Each mission lands in the group of the first mission with the same scene name, and
		/// groups appear in the order their scenes first occur.
		/// </summary>
		private List<List<int>> GetMissionsIndicesSortedByScene(List<ChallengeMission> missions)
		{
			List<List<int>> sceneIndicesList = new List<List<int>>();
			int missionsCount = missions.Count;
			List<string> existingSceneNames = new List<string>();
			for (int missionIndex = 0; missionIndex < missionsCount; missionIndex++)
			{
				ChallengeMission mission = missions[missionIndex];
				string sceneName = mission.sceneName;

				int containerIndex = existingSceneNames.IndexOf(sceneName);
				if(containerIndex == -1)
				{
					existingSceneNames.Add(sceneName);
					List<int> indicesForScene = new List<int>();
					indicesForScene.Add(missionIndex);
					sceneIndicesList.Add(indicesForScene);
				}
				else
				{
					sceneIndicesList[containerIndex].Add(missionIndex);
				}
			}
			return sceneIndicesList;
		}

		/// <summary>
		/// Builds 0..count-1, then swaps each position with a random position from the whole range.
		/// </summary>
		private List<int> GetShuffledIndices(int count)
		{
			List<int> mixedArrayIndices = new List<int>();
			for (int i = 0; i < count; i++)
			{
				mixedArrayIndices.Add(i);
			}

			//shuffle the indices
			for (int i = 0; i < count; i++)
			{
				int temp = mixedArrayIndices[i];
				int randomIndex = UnityEngine.Random.Range(0, count);
				mixedArrayIndices[i] = mixedArrayIndices[randomIndex];
				mixedArrayIndices[randomIndex] = temp;
			}
			return mixedArrayIndices;
		}

	    /// <summary>
	    /// Checks primary, spec ops, survival and boss in that order and returns true on the first
	    /// match.
	    /// </summary>
	    public bool ContainsMission(ChallengeMission pMission)
	    {
	        if (missions.Contains(pMission))
	        {
	            return true;
	        }
			if (specOps.Contains(pMission))
			{
				return true;
			}
			if (survival.Contains(pMission))
			{
				return true;
			}
			if (boss.Contains(pMission))
			{
				return true;
			}
	        return false;
	    } 


	    public enum World
		{
			harbor = 0,
			metro = 1,
			desert = 2
		}
}
