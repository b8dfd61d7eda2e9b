/*
 * Shows one mission's details in a briefing slot and starts it. CreateMissionView fills the name,
 * description, power, reward and XP text, colors the recommended power by its gap to the player's
 * secondary weapon power, and wires the play button to start directly or to a download prompt when
 * the scene bundle is not local. PlayMission spends energy, writes the shared selection into
 * ChallengeMissionSetSlot's statics and, usually after a blocked one-second delay, loads the
 * challenge and its scene. The static missionLoading flag prevents overlapping starts, and
 * CurrentMission works out which mission the menu should point at from the last one played.
 */
using System.IO;
using AssetBundles;
using System.Collections.Generic;
using UnityEngine;
using UnityHelpers;

public class ChallengeMissionSlot : MonoBehaviour
{
    /// <summary>
    /// A recommended power more than this far above the player's secondary weapon power turns the
    /// indicator red. For example, with a recommendation of 12, power 9 gives red (12 &gt; 11) and
    /// power 10 gives yellow (12 &gt; 10 but not &gt; 12).
    /// </summary>
    public const int redIconThreshold = 2;
    /// <summary>
    /// Copied from the CreateMissionView arguments; the instance PlayMission starts this mission
    /// and set.
    /// </summary>
    public ChallengeMissionSet set;
    public ChallengeMission mission;
    public List<ChallengeMission> missionsArray;
    public MissionWarningPopup weaponPowerPopup;
    public ConfirmRejectMonit confirmBundleDownload;

    public UIText missionName;
    public UIText missionDescription;
    public UIText weaponDescription;
    public UIButtonDelegate recommenderPowerButton;
    public UIText weaponRecommendedPower;
    public UISprite weaponRecommendedPowerBg;
    public UIText weaponTier;

    public UISprite weaponTierBg;
    public UIText rewardCounter;
    public UIText bonusCounter;
    public UIText energyRequired;
    public UILabel xpCounterLabel;
    /// <summary>
    /// Written into a mission's main or bonus task whenever that task is null.
    /// </summary>
    public Task defaultStarTask;

    public GameObject playOnlyButton;
    public GameObject playButton;
    public UIWidget completedIndicator;
    public GameObject rewardGroup;
    public BriefingPanel briefing;
    public BriefingPanel briefingBoss;
    public TriggerAnimations newSpecOpsTrigger;
    public TriggerAnimations completedTrigger;
    public TriggerAnimations bossUnlockedTrigger;
    /// <summary>
    /// Built with the alternate separator '/', so the path reads Prefabs/GUI/items/.
    /// </summary>
    public static char sep = Path.AltDirectorySeparatorChar;
    public static string pathToNametags = "Prefabs" + sep + "GUI" + sep + "items" + sep;
    /// <summary>
    /// True while a start is pending; further PlayMission calls then return at once. It is cleared
    /// when the delayed load runs, when energy is too low, in OnEnable and in CreateMissionView.
    /// </summary>
    static bool missionLoading = false;

    // We need to store the current mission somewhere. For now it does it statically so we are sure that only one menu mission exist at the same time.
    static ChallengeMission lastMissionPlayed;
    /// <summary>
    /// Order of resolution: an unfinished non-primary last-played mission is returned as is, and a
    /// finished boss jumps to the first main mission of the next set, or returns itself if there is
    /// none. Otherwise it searches the last-played mission's set, or, with nothing played, the set
    /// whose missionViewName equals UserPreferences.WorldName. It returns that set's first
    /// unfinished main mission, then its first unfinished specOps mission, then boss[0].
    /// </summary>
    public static ChallengeMission CurrentMission
    {
        get
        {
            // Primary missions and finished specOps missions fall through to the set search below.
            if (lastMissionPlayed != null && lastMissionPlayed.missionType != ChallengeMission.Type.primary)
            {
                if (lastMissionPlayed.HasAlreadyFinishedMission == false)
                {
                    return lastMissionPlayed;
                }
                else if (lastMissionPlayed.missionType == ChallengeMission.Type.boss)
                {
                    if (lastMissionPlayed.missionSet.nextMissionSet != null)
                    {
                        return lastMissionPlayed.missionSet.nextMissionSet.missions[0];
                    }
                    else
                    {
                        return lastMissionPlayed;
                    }
                }
            }
            ChallengeMissionSet set = null;
            if (lastMissionPlayed != null)
            {
                set = lastMissionPlayed.missionSet;
            }
            else
            {
                for (int i = 0; i < MonoSingleton<PersistentAssets>.instance.allWorldsMissions.missionSets.Count; ++i)
                {
                    if (MonoSingleton<PersistentAssets>.instance.allWorldsMissions.missionSets[i].missionViewName == UserPreferences.WorldName)
                    {
                        set = MonoSingleton<PersistentAssets>.instance.allWorldsMissions.missionSets[i];
                        break;
                    }
                }
            }
            foreach (var mission in set.missions)
            {
                if (mission.HasAlreadyFinishedMission == false)
                {
                    return mission;
                }
            }
            foreach (var specOps in set.specOps)
            {
                if (specOps.HasAlreadyFinishedMission == false)
                {
                    return specOps;
                }
            }
            return set.boss[0];
        }
    }

    void OnEnable()
    {
        missionLoading = false;
    }

    public void CreateMissionView(ChallengeMission mission, ChallengeMissionSet set, List<ChallengeMission> missionsArray, int previousMissionStars, bool animateCompletion = false)
    {
        this.mission = mission;
        this.set = set;
        this.missionsArray = missionsArray;
        Evt<bool, bool>.Dispatch(TopControl.SHOW_BOTTOM, false, true);
        missionLoading = false;
        // Primary missions build their localization keys from the index, and METRO keys add an
        // underscore. For example, index 3 gives levelprimaryname_3 in METRO and levelprimaryname3
        // elsewhere, and the description key is formed the same way from descriptionInMission.
        if (mission.missionType == ChallengeMission.Type.primary)
        {
            string missionIndexInString = mission.missionIndex.ToString();
            string missionSetName = set.missionSetName;
            string missionName = string.Empty;
            string missionDescription = string.Empty;
            if (missionSetName == "METRO")
            {
                missionName = "levelprimaryname_" + missionIndexInString;
                missionDescription = mission.descriptionInMission + "_" + missionIndexInString;
            }
            else
            {
                missionName = "levelprimaryname" + missionIndexInString;
                missionDescription = mission.descriptionInMission + missionIndexInString;
            }
            this.missionName.text = Localization.Get(missionName, true);
            this.missionDescription.text = Localization.Get(missionDescription, true);
        }
        else
        {
            this.missionName.text = mission.LocalizedName;
            this.missionDescription.text = Localization.Get(mission.descriptionInMission, true);
        }
        int weaponPower = EquipmentManager.GetBestWeaponPower();
        // AnimatedOnComplete is set whether or not AnimateCompleted actually fired, for example
        // while the menu is blocked.
        if (animateCompletion)
        {
            AnimateCompleted();
            mission.AnimatedOnComplete = true;
        }
        int currWeaponPower = EquipmentManager.Instance.GetSecondaryWeaponPower();
        energyRequired.text = mission.energyRequired.ToString();
        int weaponPowerDif = mission.RecommendedWeaponPower - currWeaponPower;
        weaponTier.gameObject.SetActive(false);
        weaponTierBg.gameObject.SetActive(false);
        int currentWeaponPower = EquipmentManager.Instance.GetSecondaryWeaponPower();
        // A locked boss or a gap above redIconThreshold shows red, any other positive gap shows
        // yellow, and the rest show green. The color uses the stored recommendation before the
        // primary override below.
        if ((mission.missionType == ChallengeMission.Type.boss && mission.Locked == true) || mission.RecommendedWeaponPower > currentWeaponPower + redIconThreshold)
        {
            weaponRecommendedPowerBg.color = PredefinedColor.GetColor(PredefinedColor.COLOR.RED);
        }
        else
        {
            if (mission.RecommendedWeaponPower > currentWeaponPower)
            {
                weaponRecommendedPowerBg.color = PredefinedColor.GetColor(PredefinedColor.COLOR.YELLOW);
            }
            else
            {
                weaponRecommendedPowerBg.color = PredefinedColor.GetColor(PredefinedColor.COLOR.GREEN);
            }
        }
        if (mission.missionType == ChallengeMission.Type.primary)
        {
            // Primary missions overwrite their stored recommendation with the lower of the best
            // equipped weapon power and the set's current main mission recommendation. The number
            // shown can therefore differ from the one used for the color above.
            mission.RecommendedWeaponPower = Mathf.Min(EquipmentManager.Instance.GetBestEquippedWeaponPower(), set.GetCurrentMainMission().RecommendedWeaponPower);
        }
        weaponRecommendedPower.text = mission.RecommendedWeaponPower.ToString();
        if (rewardGroup)
        {
            rewardGroup.SetActive(true);
        }
        // Primary missions hide the reward group but still fill in reward and XP; finished
        // non-primary missions show the reward without XP.
        if (mission.missionType == ChallengeMission.Type.primary)
        {
            if (rewardGroup)
            {
                rewardGroup.SetActive(false);
            }
            rewardCounter.text = mission.GetExpectedReward().ToString();
            xpCounterLabel.gameObject.SetActive(true);
            xpCounterLabel.text = mission.GetExpectedXP().ToString() + " XP";
        }
        else if (mission.HasAlreadyFinishedMission)
        {
            rewardCounter.text = mission.GetExpectedReward().ToString();
            xpCounterLabel.gameObject.SetActive(false);
        }
        else
        {
            rewardCounter.text = mission.GetExpectedReward().ToString();
            xpCounterLabel.gameObject.SetActive(true);
            xpCounterLabel.text = mission.GetExpectedXP().ToString() + " XP";
        }
        if (mission.mainTask == null)
        {
            mission.mainTask = defaultStarTask;
        }
        if (mission.bonusTask == null)
        {
            mission.bonusTask = defaultStarTask;
        }
        string bundleName = mission.sceneName.ToLower();
        Debug.Log("bundleName 1111111111111111111 " + gameObject.name + " 000000000000");
        // Missions in the sets named Harbor or Metro, or whose lower-cased scene name is a
        // streaming-assets bundle or already cached, start directly; every other mission goes
        // through the download branch.
        if (mission.missionSet.name == "Harbor" || mission.missionSet.name =="Metro" || BundleDownloadManager.StreamingAssetsBundleNames.Contains(bundleName) || AssetBundles.AssetBundleManager.IsBundleCached(bundleName))
        {
            Debug.Log(gameObject.name + " has   in streaming or is cached  0000000000000000000");
            // The click handler is assigned, not added, so the latest CreateMissionView call
            // decides what the button does.
            playOnlyButton.SafeComponent<UIButtonDelegate>().onClickHandler = delegate
            {
                // Mission Start.... At least if it is not downloadable.
                lastMissionPlayed = mission;
                Debug.Log(gameObject.name + " has   in streaming or is cached  dianjidianjidianjidianjidianji");
                // With a briefing panel, the click only reopens it. Without one, a gap above the
                // threshold shows the upgrade warning instead of starting. currentWeaponPower is
                // the value captured when the view was built.
                if (briefing != null)
                {
                    briefing.Show(mission, set, missionsArray, false, false, false, false, false);
                }
                else if (mission.RecommendedWeaponPower > currentWeaponPower + redIconThreshold)
                {
                    weaponPowerPopup.Show(MissionWarningPopup.PopupType.canPlay_upgrade, mission, set);
                }
                else
                {
                    PlayMission();
                }
            };
        }
        else
        {
            Debug.Log(bundleName + "need to download from url 111111111111111111");
            playOnlyButton.SafeComponent<UIButtonDelegate>().onClickHandler = delegate
            {
                lastMissionPlayed = mission;
                // The cache is checked again at click time, so a bundle downloaded since the view
                // was built starts directly.
                if (!AssetBundles.AssetBundleManager.IsBundleCached(bundleName))
                {
                    Debug.Log(bundleName + "has not in streaming or is cached  2222222222222222");
                    confirmBundleDownload.SetTitle(Localization.Get("popupDownloadMissionHeader", true));
                    confirmBundleDownload.SetMessage(Localization.Get("popupDownloadMissionDsc", true));
                    // Confirming preloads this mission's bundle and the whole world set and shows
                    // the download bar; this path does not start the mission.
                    confirmBundleDownload.onConfirmClick = delegate (GameObject go)
                    {
                        AssetBundleManager.PreLoadAssetBundle(bundleName);
                        BundleDownloadManager.instance.PreloadWorld(set);
                        DownloadProgressBar.showDownloader = true;
                    };
                    confirmBundleDownload.Show();
                }
                else
                {
                    PlayMission();
                }
            };
        }
        // Only unlocked missions the player is underpowered for open the armory warning, and power
        // is read fresh at click time.
        recommenderPowerButton.onClickHandler = delegate
        {
            if (EquipmentManager.Instance.GetSecondaryWeaponPower() < mission.RecommendedWeaponPower && mission.Locked == false)
            {
                weaponPowerPopup.Show(MissionWarningPopup.PopupType.canPlayUpgradeArmory, mission, set);
            }
        };
        if (briefing != null)
        {
            briefing.Show(mission, set, missionsArray, false, false, false, false, false);
        }
        completedIndicator.gameObject.SetActive(false);
    }

    public void PlayMission()
    {
        PlayMission(mission, set, false, true);
    }

    /// <summary>
    /// Energy is spent at once, before any delay, and missionLoading stays true until the delayed
    /// callback runs, which blocks repeat clicks in between. When energy is too low, the flag is
    /// cleared and nothing is spent.
    /// </summary>
    public static void PlayMission(ChallengeMission mission, ChallengeMissionSet set, bool pIsInMission = false, bool delay = true)
    {
        if (!missionLoading)
        {
            missionLoading = true;
            if (DailyChallengeController.GetCurrentEnergy() < mission.energyRequired)
            {
                if (pIsInMission)
                {
                    NotEnoughEnergyPopup.Instance.Show(mission.energyRequired);
                }
                else
                {
                    NotEnoughEnergyPopup.Instance.Show(mission.energyRequired);
                }
                missionLoading = false;
                return;
            }
            DailyChallengeController.UseEnergy(mission.energyRequired);
            // Writes the shared statics so ChallengeMissionSetSlot sees the mission being started.
            ChallengeMissionSetSlot.currentMission = mission;
            ChallengeMissionSetSlot.currentSet = set;
            UnityHelpers.Call.Delegate func = delegate ()
            {
                if (set != null && mission != null)
                {
                    MonoSingleton<ChallengeBalance>.instance.LoadChallenge(mission, set);
                    if (ScoreManager.Instance != null)
                    {
                        ScoreManager.Instance.Reset(false);
                    }
                    if (pIsInMission)
                    {
                        UserPreferences.SkipMovie = true;
                    }
                    UserPreferences.SelectedCheckpointName = mission.checkpointName;
                    UserPreferences.ChallengeMissionLevelName = mission.sceneName;
                    // For an unfinished mission at index 3, 4 or 5, the best weapon goes to the
                    // weapon slot and, if one exists, the second best goes to the pistol slot
                    // before loading.
                    if (!mission.HasAlreadyFinishedMission)
                    {
                        if (mission.missionIndex == 3 || mission.missionIndex == 4 || mission.missionIndex == 5)
                        {
                            PersistentDataAccessors.EquipItemToSlot("weapon", EquipmentManager.GetBestWeapon().itemKey);
                            if (EquipmentManager.GetSecondBestWeapon() != null)
                            {
                                PersistentDataAccessors.EquipItemToSlot("pistol", EquipmentManager.GetSecondBestWeapon().itemKey);
                            }
                        }
                    }
                    Evt<ChallengeMission>.Dispatch("GameAnalytics.MissionSelected", mission);
                    Evt.Dispatch("StartedLoadingMission");
                    SceneLoader.Instance.LoadScene(mission.sceneName);
                    missionLoading = false;
                    // Stage type sent to the level event: 1 for specOp, 2 for primary, and 0 for
                    // any other type, including boss.
                    int _stageType = 0;
                    if (mission.missionType == ChallengeMission.Type.specOp)
                    {
                        _stageType = 1;
                    }
                    else if (mission.missionType == ChallengeMission.Type.primary)
                    {
                        _stageType = 2;
                    }
                    GameEventCollection.LevelEvent(_stageType, mission.missionIndex.ToString(), 0);
                }
                else
                {
                    DDebug.LogError("Set (" + set + ") or Mission(" + mission + ") is null!");
                }
            };
            // With delay, the menu is blocked and the load runs after one second. While it is
            // blocked, the Animate methods return false.
            if (delay)
            {
                MenuScreenBlocker.Block();
                Delayed.Call(1f, func);
            }
            else
            {
                func();
            }
        }
    }

    /// <summary>
    /// Fires the completion trigger and returns true only when the menu is not blocked and the
    /// trigger is assigned; otherwise it returns false and does nothing.
    /// </summary>
    public bool AnimateCompleted()
    {
        if (!MenuScreenBlocker.IsBlocked)
        {
            if (completedTrigger)
            {
                completedTrigger.Trigger();
                return true;
            }
            else
            {
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Uses the same rule for the specOps trigger, so it returns false while a delayed PlayMission
    /// keeps the menu blocked.
    /// </summary>
    public bool AnimateSpecOpsUnlocked()
    {
        if (!MenuScreenBlocker.IsBlocked)
        {
            if (newSpecOpsTrigger)
            {
                newSpecOpsTrigger.Trigger();
                return true;
            }
            else
            {
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Uses the same rule for the boss trigger; a missing trigger returns false even when the menu
    /// is free.
    /// </summary>
    public bool AnimateBossUnlocked()
    {
        if (!MenuScreenBlocker.IsBlocked)
        {
            if (bossUnlockedTrigger)
            {
                bossUnlockedTrigger.Trigger();
                return true;
            }
            else
            {
                return false;
            }
        }
        return false;
    }
}
