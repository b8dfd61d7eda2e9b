/*
 * Backs main-menu buttons. It keeps a stack of opened panels and reports once, through an event,
 * the result of the anti-cheat integrity check. It also offers actions that wipe or reset saved
 * prefs, currency and boosts, or write unlock and completion flags for missions and weapons into
 * ObscuredPrefs. The mission actions find worlds in PersistentAssets and write through
 * UnlockMission, then save ObscuredPrefs and quit the application.
 */
using System;
using System.Collections.Generic;
using Parse;
using UnityEngine;
using UnityHelpers;

public class MainMenuLogic : MonoBehaviour
{
    /// <summary>
    /// Flag that keeps the failed-check event from being sent more than once.
    /// </summary>
    const string GENUINE_KEY = "MainMenuLogic.GENUINE_KEY";
    /// <summary>
    /// Combined with the bundle version code, so the "can't tell" event is sent once per version;
    /// e.g. code 42 gives the key "MainMenuLogic.GENUINE_CHECK_KEY42".
    /// </summary>
    const string GENUINE_CHECK_KEY = "MainMenuLogic.GENUINE_CHECK_KEY";
    
    /// <summary>
    /// Panels in the order they were opened; the last entry counts as the current panel.
    /// </summary>
    List <GameObject> panels = new List <GameObject>();
    
    public GearItemCollection Weapons;

    public void Awake()
    {
        // Keeps the device screen from dimming while this runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // When the check can run, only a failed result is reported; when it can't, the unknown
        // state is reported instead.
        if (CodeStage.AntiCheat.Signing.IntegrityChecker.IntegrityCheckAvailable())
        {
            if (!CodeStage.AntiCheat.Signing.IntegrityChecker.Valid())
            {
                if (!CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool(GENUINE_KEY, false))
                {
                    CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool(GENUINE_KEY, true);
                    Evt<string>.Dispatch("GameAnalytics.Genuine", "not");
                }
            }
        }
        else
        {
            if (!CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool(GENUINE_CHECK_KEY + CurrentBundleVersion.bundleVersionCode, false))
            {
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool(GENUINE_CHECK_KEY + CurrentBundleVersion.bundleVersionCode, true);
                Evt<string>.Dispatch("GameAnalytics.Genuine", "can't tell for version: " + CurrentBundleVersion.bundleVersionCode);
            }
        }
    }    

    public void SetCurrentPanel(GameObject panel)
    {
        // Unity's object truth test keeps missing or destroyed panels out of the list.
        if(panel)
            panels.Add(panel);
    }

    public GameObject DeactivateCurrentPanel()
    {
        // Hides the top panel but keeps it in the list. The method always returns null.
        GameObject currPanel = panels.Count > 0 ? panels[panels.Count - 1] : null;

        if (currPanel)
            currPanel.SetActive(false);

        return null;
    }

    /// <summary>
    /// Needs at least two entries. It hides the top panel, removes the top two entries and returns
    /// the one below the top, which is no longer in the list. With [A, B, C] it hides C, leaves [A]
    /// and returns B. With one entry it returns null and changes nothing.
    /// </summary>
    public GameObject PopPreviousPanel()
    {
        GameObject currPanel = panels.Count > 0 ? panels[panels.Count - 1] : null;
        GameObject succPanel = panels.Count > 1 ? panels[panels.Count - 2] : null;
        
        if (succPanel)
        {
            if (currPanel)
                currPanel.SetActive(false);

            // The first removal takes off the current panel and the second takes off the returned
            // one.
            panels.RemoveAt(panels.Count - 1);
            panels.RemoveAt(panels.Count - 1);
            return succPanel;
        }
        else
        {
            return null;
        }
    }

    public GameObject ForgetCurrentPanel()
    {
        // Removes and hides the top panel. On an empty list it does nothing, and it always returns
        // null.
        GameObject currPanel = panels.Count > 0 ? panels[panels.Count - 1] : null;

        if (currPanel)
        {
            panels.RemoveAt(panels.Count - 1);
            currPanel.SetActive(false);
        }

        return null;
    }

    public void ResetAll()
    {
        // Wipes every PlayerPrefs key and writes the deletion to disk before the session and
        // currency are reset.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        
        ParseUser.LogOut();

        // Currency is set explicitly to the defaults after the wipe.
        UserPreferences.SoftCurrency = UserPreferences.defaultSoftCurrency;
        UserPreferences.HardCurrency = UserPreferences.defaultHardCurrency;
        
        Delayed.Call(0.3f, delegate { Application.Quit(); }); // So command above, which is asynchroneous in terms of Parse, has a chance to finish.
    }

    public void ResetAllWithoutExit()
    {
        // Same wipe as ResetAll, but the Parse session is kept and the app keeps running.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        
        UserPreferences.SoftCurrency = UserPreferences.defaultSoftCurrency;
        UserPreferences.HardCurrency = UserPreferences.defaultHardCurrency;
    }

    public void ConsumeEnergy()
    {
        // Spends one energy only when some is left.
        if (DailyChallengeController.GetCurrentEnergy() > 0)
        {
            DailyChallengeController.UseEnergy(1);
        }
    }
    
    public void ConsumeIaps()
    {
        // i spaces the scheduled calls 0.75 s apart, e.g. the third product logs at 1.5 s.
        int i = 0;
	    foreach (var p in PMPurchaseController.Instance.GetAllDefinedProducts())
	    {
            // Each delayed delegate captures its own copy of the product ID.
            var identifier = p.productID;
            // The delayed call only logs the identifier.
            Delayed.Call(i * 0.75f, delegate
            {
                DDebug.Log("Consume: " + identifier);
            });
            i++;
	    }
    }
    
    
    public void UnlockAllGuns()
    {
        var allWeapons = Weapons.items;
        foreach (var gearItem in allWeapons)
        {
           // Passes false for every item key in the Weapons collection.
           PersistentDataAccessors.IsWeaponLocked(gearItem.itemKey, false);
        }
    }

    public void ConsumeBoosts()
    {
        // Zeroes the stored counts for the three boosts.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("mega_clip", 0);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("die_hard", 0);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("slowMotion", 0);
    }

    public void ResetMoney()
    {
        UserPreferences.SoftCurrency = 0f;
        UserPreferences.HardCurrency = 0f;
    }

    public void AddMoney()
    {
        // Adds to the current balances rather than replacing them.
        UserPreferences.SoftCurrency += 200000f;
        UserPreferences.HardCurrency += 1000f;
    }

    public void ClearCache()
    {
        Caching.CleanCache();
    }

    private static Call.Delegate rq;

    public void DisplayDDNAInfo()
    {
    }

    /// <summary>
    /// Inserts a newline every 40 characters and returns null or empty input unchanged.
    /// </summary>
    private string BreakLongString(string str)
    {
        if (string.IsNullOrEmpty(str))
            return str;

        int i = 0;
        // foreach walks the original string while Insert builds a longer copy, so the n-th break
        // lands at index 40·n of the grown string. For 100 characters, the breaks fall after
        // original characters 40 and 79.
        foreach (char c in str)
        {
            if ((++i)%40 == 0)
            {
                str = str.Insert(i, "\n");
            }
        }
        return str;
    }

    public void UnlockPrimaryMissions()
    {
        // Finds the world whose missionViewName equals the saved world name; the first match wins.
        var worlds = MonoSingleton<PersistentAssets>.instance.allWorldsMissions.missionSets;
        var currentWorldKey = UserPreferences.WorldName;
        ChallengeMissionSet currentWorld = null;
        
        for (int i = 0; i < worlds.Count; i++)
        {
            if (worlds[i].missionViewName == currentWorldKey)
            {
                currentWorld = worlds[i];
                break;
            }
        }

        // Each primary mission gets the full unlock: finished, animated and unlocked.
        for (int i = 0; i < currentWorld.missions.Count; i++)
        {
            UnlockMission(currentWorld.missions[i]);
        }

        // Prefs are saved before quitting so the new flags are on disk.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
        Application.Quit();
    }

    /// <summary>
    /// Same world lookup as UnlockPrimaryMissions, but it fully unlocks only the current world's
    /// spec ops.
    /// </summary>
    public void UnlockSpecopsMissions()
    {
        var worlds = MonoSingleton<PersistentAssets>.instance.allWorldsMissions.missionSets;
        var currentWorldKey = UserPreferences.WorldName;
        ChallengeMissionSet currentWorld = null;

        for (int i = 0; i < worlds.Count; i++)
        {
            if (worlds[i].missionViewName == currentWorldKey)
            {
                currentWorld = worlds[i];
                break;
            }
        }

        for (int i = 0; i < currentWorld.specOps.Count; i++)
        {
            UnlockMission(currentWorld.specOps[i]);
        }

        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
        Application.Quit();
    }

    public void UnlockNextWorld()
    {
        // A player still in the tutorial has it force-passed, and currency is set to fixed amounts
        // rather than added.
        if (!TutorialManager.TutorialPassed())
        {
            var tutManager = MonoSingleton<TutorialManager>.instance;
            tutManager.ForcePassTutorial();

            UserPreferences.SoftCurrency = 4500000f;
            UserPreferences.HardCurrency = 1000000f;
        }
 
        var worlds = MonoSingleton<PersistentAssets>.instance.allWorldsMissions.missionSets;
        var currentWorldKey = UserPreferences.WorldName;
        ChallengeMissionSet currentWorld = null;

        for (int i = 0; i < worlds.Count; i++)
        {
            if (worlds[i].missionViewName == currentWorldKey)
            {
                currentWorld = worlds[i];
                break;
            }
        }

        // With no matching world, nothing below runs: no mission or weapon values are written,
        // nothing is saved and the app keeps running.
        if(currentWorld == null)
            return;

        for (int i = 0; i < currentWorld.missions.Count; i++)
        {
            UnlockMission(currentWorld.missions[i]);
        }

        for (int i = 0; i < currentWorld.specOps.Count; i++)
        {
            UnlockMission(currentWorld.specOps[i]);
        }

        // Bosses only have their locked flag cleared; they are not marked finished or animated.
        for (int i = 0; i < currentWorld.boss.Count; i++)
        {
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_locked_" + currentWorld.boss[i].UniqueKey, false);
        }

        // Sets each of the three weapon keys to 1 and each of their five stat keys to 7.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("ak-47", 1);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("ak-47_accuracy", 7);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("ak-47_damage", 7);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("ak-47_clipCapacity", 7);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("ak-47_fireRate", 7);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("ak-47_cooldown", 7);

        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("mk11", 1);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("mk11_accuracy", 7);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("mk11_damage", 7);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("mk11_clipCapacity", 7);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("mk11_fireRate", 7);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("mk11_cooldown", 7);

        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("f2000", 1);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("f2000_accuracy", 7);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("f2000_damage", 7);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("f2000_clipCapacity", 7);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("f2000_fireRate", 7);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("f2000_cooldown", 7);

        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
        Application.Quit();
    }

    public void UnlockAll()
    {
        if (!TutorialManager.TutorialPassed())
        {
            var tutManager = MonoSingleton<TutorialManager>.instance;
            tutManager.ForcePassTutorial();

            UserPreferences.SoftCurrency = 4500000f;
            UserPreferences.HardCurrency = 1000000f;
        }

        var worlds = MonoSingleton<PersistentAssets>.instance.allWorldsMissions.missionSets;

        // Every world is uncovered. Missions, spec ops and bosses are unlocked but not marked
        // finished, since fullUnlock is false.
        foreach (var world in worlds)
        {
            world.IsWorldUncovered = true;

            for (int i = 0; i < world.missions.Count; i++)
            {
                UnlockMission(world.missions[i], false);
            }

            for (int i = 0; i < world.specOps.Count; i++)
            {
                UnlockMission(world.specOps[i], false);
            }

            for (int i = 0; i < world.boss.Count; i++)
            {
                UnlockMission(world.boss[i], false);
                // Also clears each boss's first-unlock flag.
                world.boss[i].IsItFirstUnlock = false;
            }
        }

        // Disable guides
        MenuGuideManager.SetGuidekey(MenuGuideManager.GuideType_Mainmenu.GuideWeaponUpgrade, 10);
        MenuGuideManager.SetGuidekey(MenuGuideManager.GuideType_Mainmenu.GuideMissionSet, 10);
        MenuGuideManager.SetGuidekey(MenuGuideManager.GuideType_Mainmenu.GuideMissionSet_Survival, 10);


        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
        Application.Quit();
    }

    /// <summary>
    /// Same as UnlockAll, except that every mission, spec op and boss is also marked finished.
    /// </summary>
    public void FinishAll()
    {
        if (!TutorialManager.TutorialPassed())
        {
            var tutManager = MonoSingleton<TutorialManager>.instance;
            tutManager.ForcePassTutorial();

            UserPreferences.SoftCurrency = 4500000f;
            UserPreferences.HardCurrency = 1000000f;
        }

        var worlds = MonoSingleton<PersistentAssets>.instance.allWorldsMissions.missionSets;

        foreach (var world in worlds)
        {
            world.IsWorldUncovered = true;

            for (int i = 0; i < world.missions.Count; i++)
            {
                UnlockMission(world.missions[i], true);
            }

            for (int i = 0; i < world.specOps.Count; i++)
            {
                UnlockMission(world.specOps[i], true);
            }

            for (int i = 0; i < world.boss.Count; i++)
            {
                UnlockMission(world.boss[i], true);
                world.boss[i].IsItFirstUnlock = false;
            }
        }

        // Disable guides
        MenuGuideManager.SetGuidekey(MenuGuideManager.GuideType_Mainmenu.GuideWeaponUpgrade, 10);
        MenuGuideManager.SetGuidekey(MenuGuideManager.GuideType_Mainmenu.GuideMissionSet, 10);
        MenuGuideManager.SetGuidekey(MenuGuideManager.GuideType_Mainmenu.GuideMissionSet_Survival, 10);


        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
        Application.Quit();
    }

    /// <summary>
    /// Writes per-mission flags under keys made of a fixed prefix plus the mission's UniqueKey.
    /// Both modes clear the locked flag and set the animated flag; only fullUnlock also sets the
    /// finished flag. Nothing is saved here, so callers call ObscuredPrefs.Save themselves.
    /// </summary>
    void UnlockMission(ChallengeMission mission, bool fullUnlock = true)
    {
        if (fullUnlock)
        {
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_finished_complete" + mission.UniqueKey, true);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_animated_on_complete" + mission.UniqueKey, true);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_locked_" + mission.UniqueKey, false);
        }
        else
        {
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_animated_on_complete" + mission.UniqueKey, true);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_locked_" + mission.UniqueKey, false);
        }
    }
}
