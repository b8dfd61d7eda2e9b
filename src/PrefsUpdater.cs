/*
 * Migrates stored preferences once per install from an older stored layout to the current one.
 * Awake runs UpdatePrefs. It reads the stored version number and hands off to CascadeUpdate, which
 * runs each version step in order. A step writes its new version number and then rewrites the
 * affected mission and world keys. The version number is kept in plain PlayerPrefs under
 * "AppPrefsVersion", while the mission data it changes lives in ObscuredPrefs.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Class is responsible for updating player preferences from one version to another
/// For ex. we updated missions order - and we need to surprise existing users with this surprise
/// </summary>
public class PrefsUpdater : MonoBehaviour 
{
    /// <summary>
    /// Holds the current layout version until UpdatePrefs replaces it with the stored value. Fresh
    /// installs are stamped with this initial value.
    /// </summary>
    private static int appPrefsVersion = 1;
    // Updating player prefs from older version to newer one.
    // Updates cascade from one version to another to be sure none of them are missed
    private void Awake()
    {
        UpdatePrefs();
    }

    public static void UpdatePrefs()
    {
        // Only installs that already hold "buildDateInSeconds" are migrated; a first launch
        // without it writes the current version, so its progress is never migrated later.
        if (PlayerPrefs.HasKey("buildDateInSeconds"))
        {
            // An existing install that already has a version reuses it. After the 0-to-1 step has
            // run once, the stored 1 makes CascadeUpdate do nothing, so calling UpdatePrefs again
            // is harmless.
            if (PlayerPrefs.HasKey("AppPrefsVersion"))
            {
                appPrefsVersion = PlayerPrefs.GetInt("AppPrefsVersion");
            }
            else
            {
                // An existing install with no version key is treated as version 0, so every step
                // from the first one runs.
                SetPrefsVersion(0);
            }
            
            // Runs only after appPrefsVersion holds the stored or assumed version, because
            // CascadeUpdate decides which steps to run from that field.
            CascadeUpdate();
        }
        else
        {
            // Stamps the current version so that a later launch, once "buildDateInSeconds" exists,
            // skips the migrations.
            SetPrefsVersion(appPrefsVersion);
        }
    }

    private static void CascadeUpdate()
    {
        // Only version 0 has a step. A stored value of 1 or any other number leaves every
        // preference untouched. Later steps would follow this check so that an old install passes
        // through each one in turn.
        if (appPrefsVersion == 0)
        {
            UpdateFrom0To1();
        }
    }

    // Updating prefs - lock all classic missions and 
    // the Metro world
    private static void UpdateFrom0To1()
    {
        // The version is written before the missions are rewritten, so a second call to
        // CascadeUpdate finds 1 and does not repeat this step.
        SetPrefsVersion(1);
        LockMission("TutorialMission2", true);
        LockMission("TutorialMission3", true);
        LockMission("Mission2", true);
        LockMission("Mission3", true);
        LockMission("Mission11", true);
        LockMission("Mission12", true);
        LockMission("Mission25", true);
        LockMission("Mission10", true);
        LockMission("Mission13", true);
        LockMission("Mission4", true);
        LockMission("Mission19", true);
        LockMission("Mission20", true);
        LockMission("Mission14", true);
        LockMission("Mission17", true);
        LockMission("Mission18", true);
        LockMission("Mission6", true);
        LockMission("Mission9", true);
        LockMission("Mission5", true);
        LockMission("Mission8", true);
        LockMission("Mission15", true);
        LockMission("Mission21", true);
        LockMission("Mission16", true);
        LockMission("Mission7", true);
        LockMission("Mission22", true);
        LockMission("Mission24", true);
        LockMission("SpecMission1", true);
        LockMission("SpecMission2", true);
        LockMission("SpecMission3", true);
        LockMission("SpecMission4", true);
        LockMission("SpecMission5", true);
        LockMission("BossMission1", true);
        LockMission("Mission33METRO", true);
        LockMission("MissionMetro1", true);
        LockMission("MissionMetro12", true);
        LockMission("Mission39METRO", true);
        LockMission("MissionMetro4", true);
        LockMission("MissionMetro16", true);
        LockMission("MissionMetro6", true);
        LockMission("MissionMetro9", true);
        LockMission("MissionMetro20", true);
        LockMission("MissionMetro10", true);
        LockMission("MissionMetro5", true);
        LockMission("Mission36METRO", true);
        LockMission("MissionMetro18", true);
        LockMission("Mission38METRO", true);
        LockMission("Mission37METRO", true);
        LockMission("MissionMetro17", true);
        LockMission("MissionMetro11", true);
        LockMission("MissionMetro14", true);
        LockMission("MissionMetro15", true);
        LockMission("MissionMetro19", true);
        LockMission("MissionMetro8", true);
        LockMission("Mission34METRO", true);
        LockMission("MissionMetro21", true);
        LockMission("MissionMetro23", true);
        LockMission("MissionMetro24", true);
        LockMission("MissionMetro26", true);
        LockMission("Mission40METRO", true);
        LockMission("MissionMetro3", true);
        LockMission("MissionMetro2", true);
        LockMission("SpecMissionMetro3", true);
        LockMission("Mission35METRO", true);
        LockMission("MissionMetro13", true);
        LockMission("MissionMetro28", true);
        LockMission("StartMetro29", true);
        LockMission("StartMetro30", true);
        LockMission("SpecMissionMetro1", true);
        LockMission("SpecMissionMetro2", true);
        LockMission("MissionMetro7", true);
        LockMission("SpecMissionMetro6New", true);
        LockMission("SpecMissionMetro5", true);
        LockMission("BossMissionMetro", true);
        LockWorld("Metro", true);
        
        ObscuredPrefs.SetInt("Magnum044", 1);
    }

    private static void SetPrefsVersion(int prefsVersion)
    {
        appPrefsVersion = prefsVersion;
        // Updates the static field and the persisted key together, so CascadeUpdate and the next
        // launch see the same version.
        PlayerPrefs.SetInt("AppPrefsVersion", prefsVersion);
    }

    private static void LockMission(string missionUniqueKey, bool locked = true)
    {
        // Removes the mission's stored state under each key prefix, so whatever reads these keys
        // falls back to its own default values. Some prefixes join the key without an underscore,
        // and the name has to be built exactly that way to match the stored entry.
        ObscuredPrefs.DeleteKey("challenge_mission_locked_" + missionUniqueKey);
        ObscuredPrefs.DeleteKey("chalenge_mission_first_unlock" + missionUniqueKey);
        ObscuredPrefs.DeleteKey("challenge_mission_animated_on_complete" + missionUniqueKey);
        ObscuredPrefs.DeleteKey("challenge_mission_finished_complete" + missionUniqueKey);
        ObscuredPrefs.DeleteKey("challenge_mission_stars_" + missionUniqueKey);
        ObscuredPrefs.DeleteKey("challenge_mission_finished_complete" + missionUniqueKey);
        ObscuredPrefs.DeleteKey("challenge_mission_recommended_total_power" + missionUniqueKey);
        ObscuredPrefs.DeleteKey("challenge_mission_xp_reward" + missionUniqueKey);
        ObscuredPrefs.DeleteKey("challenge_mission_main_reward" + missionUniqueKey);
        ObscuredPrefs.DeleteKey("challenge_mission_finished_complete" + missionUniqueKey);
        ObscuredPrefs.DeleteKey("challenge_mission_aiming_time_factor" + missionUniqueKey);
    }

    private static void LockWorld(string worldUniqueKey, bool locked = true)
    {
        // Writes the same flag value to both the world-uncovered key and the mission-set-locked
        // key for the given world.
        ObscuredPrefs.SetBool("world_uncovered_" + worldUniqueKey, locked);
        ObscuredPrefs.SetBool("challenge_mission_set_locked_" + worldUniqueKey, locked);
    }
}
