/*
 * Drives one world's menu slot. On Awake it caches the background, label, arrow and glow widgets
 * of four mode buttons and wires their clicks; the survival and boss clicks store the chosen
 * mission, set and mission list in static fields and open a briefing panel. OnEnable and Update
 * keep the buttons and the lock screen in step with the set's Locked flag, and OnEnable builds the
 * view only when the lock screen is hidden or absent. CreateMissionSetView fills the progress bars
 * and the world percentage, then picks which list (main, specOps or boss) the static
 * currentMission and missionsArray point at. ChallengeMissionSlot also writes currentMission and
 * currentSet when a mission starts.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityHelpers;

public class ChallengeMissionSetSlot : MonoBehaviour
{
	// We need to tell the player that by finishing the 8th mission (index=7) they're going to unlock MwGame.SpecOps.
    // So lets use this 8th mission as "primary" mission, but the final mission of all campaigns.
    public const int unlockPrimaryToEnterSpecops = 7;

    public ChallengeMissionSet missionSet;
    public ChallengeMissionsScreen challengeMissionsScreen;
    public GameObject playMissionButton;
    public UIProgressBar missionsProgress;
    public GameObject playSurvivalButton;
    public GameObject playSpecOpsButton;
    public UIProgressBar specOpsProgress;
    public GameObject playBossButton;
    public GameObject nextWorldButton;
    public GameObject lockScreen;
    public TriggerAnimations worldUnlockedTrigger;
    public GameObject specOpsNewIcon;
    public GameObject bossLockedIcon;

    public UISprite WorldProgressRadial;
    public UILabel WorldProgressPercentage;

    /// <summary>
    /// Selects which button SetButtonActive highlights; inactive leaves all four in their inactive
    /// colors.
    /// </summary>
    private enum Buttons
    {
        primary,
        specOps,
        survival,
        boss,
        inactive
    }
    /// <summary>
    /// Active and inactive color sets applied by SetButtonActive: the button color goes to both
    /// background and arrow, the text color to the label, and the glow color to the glow sprite.
    /// </summary>
    private UnityEngine.Color activeButtonColor = PredefinedColor.GetColor(PredefinedColor.COLOR.ORANGE);
    private UnityEngine.Color activeButtonTextColor = PredefinedColor.GetColor(PredefinedColor.COLOR.MISSION_BAR_FRGD);
    private UnityEngine.Color activeGlowColor = PredefinedColor.GetColor(PredefinedColor.COLOR.WHITE_GLOW_COLOR);
    private UnityEngine.Color inactiveButtonColor = PredefinedColor.GetColor(PredefinedColor.COLOR.MISSION_BUTTON_LABEL);
    private UnityEngine.Color inactiveButtonTextColor = PredefinedColor.GetColor(PredefinedColor.COLOR.MISSION_BUTTON_TEXT);
    private UnityEngine.Color inactiveGlowColor = Color.black;

    /// <summary>
    /// Cached in Awake from each button's children named button_label, name, down_arrow and glow,
    /// then recolored by SetButtonActive.
    /// </summary>
    UISprite primaryBackground;
    UISprite specOpsBackground;
    UISprite survivalBackground;
    UISprite bossBackground;

    UILabelExt primaryBackgroundText;
    UILabelExt specOpsBackgroundText;
    UILabelExt survivalBackgroundText;
    UILabelExt bossBackgroundText;

    UISprite primaryBackgroundArrow;
    UISprite specOpsBackgroundArrow;
    UISprite survivalBackgroundArrow;
    UISprite bossBackgroundArrow;

    UISprite primaryBackgroundGlow;
    UISprite specOpsBackgroundGlow;
    UISprite survivalBackgroundGlow;
    UISprite bossBackgroundGlow;

    public BriefingPanel briefingBoss;
    public BriefingPanel briefingSurvival;
    /// <summary>
    /// Static selection shared by all slots and by ChallengeMissionSlot.PlayMission; whichever slot
    /// last handled a click or built its view sets these values.
    /// </summary>
    public static ChallengeMissionSet currentSet;
    public static ChallengeMission currentMission = null;
    public static List<ChallengeMission> missionsArray;
    public int missionXOffset;
    /// <summary>
    /// Set in Awake, so with several slots in a scene this holds the one that woke last.
    /// </summary>
    public static ChallengeMissionSetSlot instance;
    [SerializeField]
    private BundleDownloader bundleDownloader;
    [NonSerialized]
    public static bool animateCompletedMission = false;
    [NonSerialized]
    public static bool animateSpecOpsUnlocked = false;

    void Awake()
    {
        instance = this;
        // These lookups dereference the four button fields before the null checks below, so every
        // button and its four named children must exist when Awake runs.
        primaryBackground = playMissionButton.FindGameObjectWithNameInChilds("button_label").GetComponent<UISprite>();
        specOpsBackground = playSpecOpsButton.FindGameObjectWithNameInChilds("button_label").GetComponent<UISprite>();
        survivalBackground = playSurvivalButton.FindGameObjectWithNameInChilds("button_label").GetComponent<UISprite>();
        bossBackground = playBossButton.FindGameObjectWithNameInChilds("button_label").GetComponent<UISprite>();
        primaryBackgroundText = playMissionButton.FindGameObjectWithNameInChilds("name").GetComponent<UILabelExt>();
        specOpsBackgroundText = playSpecOpsButton.FindGameObjectWithNameInChilds("name").GetComponent<UILabelExt>();
        survivalBackgroundText = playSurvivalButton.FindGameObjectWithNameInChilds("name").GetComponent<UILabelExt>();
        bossBackgroundText = playBossButton.FindGameObjectWithNameInChilds("name").GetComponent<UILabelExt>();
        primaryBackgroundArrow = playMissionButton.FindGameObjectWithNameInChilds("down_arrow").GetComponent<UISprite>();
        specOpsBackgroundArrow = playSpecOpsButton.FindGameObjectWithNameInChilds("down_arrow").GetComponent<UISprite>();
        survivalBackgroundArrow = playSurvivalButton.FindGameObjectWithNameInChilds("down_arrow").GetComponent<UISprite>();
        bossBackgroundArrow = playBossButton.FindGameObjectWithNameInChilds("down_arrow").GetComponent<UISprite>();
        primaryBackgroundGlow = playMissionButton.FindGameObjectWithNameInChilds("glow").GetComponent<UISprite>();
        specOpsBackgroundGlow = playSpecOpsButton.FindGameObjectWithNameInChilds("glow").GetComponent<UISprite>();
        survivalBackgroundGlow = playSurvivalButton.FindGameObjectWithNameInChilds("glow").GetComponent<UISprite>();
        bossBackgroundGlow = playBossButton.FindGameObjectWithNameInChilds("glow").GetComponent<UISprite>();

        if (playMissionButton)
        {
            playMissionButton.SafeComponent<UIButtonDelegate>().onClickHandler = delegate
            {
                // Primary button
                // No-op. Primary mission cannot be played anymore.
            };
        }
        // Survival clicks are wired only when the tutorial manager reports survival enabled.
        if (playSurvivalButton  && MonoSingleton<TutorialManager>.instance.survivalEnabled)
        {
            playSurvivalButton.SafeComponent<UIButtonDelegate>().onClickHandler = delegate
            {
                // Survival button
                currentSet = missionSet;
                // The survival briefing gets a null mission list, while the boss briefing below
                // gets missionSet.boss.
                currentMission = missionSet.GetSurvivalMission();
                if (briefingSurvival != null)
                {
                    briefingSurvival.gameObject.SetActive(true);
                    briefingBoss.gameObject.SetActive(false);
                    briefingSurvival.Show(currentMission, currentSet, null, true, false, true, false, false);
                }
            };
        }
        if (playSpecOpsButton)
        {
            playSpecOpsButton.SafeComponent<UIButtonDelegate>().onClickHandler = delegate
            {
                // SpecOps is not used anymore
            };
        }
        if (playBossButton)
        {
            playBossButton.SafeComponent<UIButtonDelegate>().onClickHandler = delegate
            {
                // Boss button 
                ChallengeMission bossMission = missionSet.GetCurrentBossMission();
                // When no boss mission is current, the click does nothing and the static selection
                // is left unchanged.
                if (bossMission != null)
                {
                    currentSet = missionSet;
                    currentMission = bossMission;
                    missionsArray = missionSet.boss;
                    if (briefingBoss != null)
                    {
                        briefingSurvival.gameObject.SetActive(false);
                        briefingBoss.gameObject.SetActive(true);
                        // Passes the boss mission's Locked flag as the fifth argument, where the
                        // survival call passes false.
                        briefingBoss.Show(currentMission, currentSet, missionsArray, false, currentMission.Locked, true, false, false);
                    }
                }
            };
        }
    }

    /// <summary>
    /// Walks specOps in order and unlocks each locked entry that is first in the list or whose
    /// previous entry is finished; it checks the previous entry's finished flag, not its lock. For
    /// example, if specOps[0] is finished and [1] is not, [0] and [1] end unlocked and [2] stays
    /// locked. Nothing changes until main mission 7 is unlocked.
    /// </summary>
    private void CheckSpecOpsUnlockedMissions()
    {
        ChallengeMission lastMission = null;
        if (!missionSet.missions[unlockPrimaryToEnterSpecops].Locked)
        {
            foreach (ChallengeMission mission in missionSet.specOps)
            {
                if (mission.Locked && ((lastMission != null && lastMission.HasAlreadyFinishedMission) || lastMission == null))
                {
                    mission.Locked = false;
                }

                lastMission = mission;
            }
        }
    }

    /// <summary>
    /// Resets all four buttons to the inactive colors first, so after the call at most one button
    /// shows the active colors; inactive leaves none highlighted.
    /// </summary>
    void SetButtonActive(Buttons button)
    {
        primaryBackground.color = inactiveButtonColor;
        primaryBackgroundText.color = inactiveButtonTextColor;
        primaryBackgroundArrow.color = inactiveButtonColor;
        primaryBackgroundGlow.color = inactiveGlowColor;
        specOpsBackground.color = inactiveButtonColor;
        specOpsBackgroundText.color = inactiveButtonTextColor;
        specOpsBackgroundArrow.color = inactiveButtonColor;
        specOpsBackgroundGlow.color = inactiveGlowColor;
        survivalBackground.color = inactiveButtonColor;
        survivalBackgroundText.color = inactiveButtonTextColor;
        survivalBackgroundArrow.color = inactiveButtonColor;
        survivalBackgroundGlow.color = inactiveGlowColor;
        bossBackground.color = inactiveButtonColor;
        bossBackgroundText.color = inactiveButtonTextColor;
        bossBackgroundArrow.color = inactiveButtonColor;
        bossBackgroundGlow.color = inactiveGlowColor;
        switch (button)
        {
            case Buttons.primary:
                primaryBackground.color = activeButtonColor;
                primaryBackgroundText.color = activeButtonTextColor;
                primaryBackgroundArrow.color = activeButtonColor;
                primaryBackgroundGlow.color = activeGlowColor;
                break;
            case Buttons.specOps:
                specOpsBackground.color = activeButtonColor;
                specOpsBackgroundText.color = activeButtonTextColor;
                specOpsBackgroundArrow.color = activeButtonColor;
                specOpsBackgroundGlow.color = activeGlowColor;
                break;
            case Buttons.survival:
                survivalBackground.color = activeButtonColor;
                survivalBackgroundText.color = activeButtonTextColor;
                survivalBackgroundArrow.color = activeButtonColor;
                survivalBackgroundGlow.color = activeGlowColor;
                break;
            case Buttons.boss:
                bossBackground.color = activeButtonColor;
                bossBackgroundText.color = activeButtonTextColor;
                bossBackgroundArrow.color = activeButtonColor;
                bossBackgroundGlow.color = activeGlowColor;
                break;
            case Buttons.inactive:
                break;
        }
    }

    /// <summary>
    /// CheckLockscreen runs first so lockScreen.activeSelf reflects the current Locked flag. A
    /// locked set with a lock screen therefore skips CreateMissionSetView.
    /// </summary>
    public void OnEnable()
    {
        UnityEngine.Debug.Log("set mission missionSetName = " + missionSet.missionSetName);
        CheckLockscreen();
        if (lockScreen)
        {
            if (lockScreen.activeSelf == false)
            {
                UnityEngine.Debug.Log("set mission length = " + missionSet.missions.Count);
                CreateMissionSetView(missionSet);
            }
        }
        else
        {
            CreateMissionSetView(missionSet);
        }
    }
    /// <summary>
    /// When the set is locked, hides all four mode buttons and shows the optional lock screen; when
    /// unlocked, does the reverse.
    /// </summary>
    void CheckLockscreen()
    {
        if (missionSet.Locked)
        {
            playBossButton.SetActive(false);
            playSurvivalButton.SetActive(false);
            playSpecOpsButton.SetActive(false);
            playMissionButton.SetActive(false);
            if (lockScreen != null)
            {
                lockScreen.SetActive(true);
            }
        }
        else
        {
            playBossButton.SetActive(true);
            playSurvivalButton.SetActive(true);
            playSpecOpsButton.SetActive(true);
            playMissionButton.SetActive(true);
            if (lockScreen != null)
            {
                lockScreen.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Starts true, so a set that is already unlocked re-runs CheckLockscreen on its first Update,
    /// and a locked set does nothing extra that frame.
    /// </summary>
    bool lastMissionSetLocked = true;
    void Update()
    {
        // Only the button and lock-screen state is refreshed on a change; the mission view built
        // in OnEnable is not rebuilt here.
        if (missionSet.Locked != lastMissionSetLocked)
        {
            CheckLockscreen();
        }
        lastMissionSetLocked = missionSet.Locked;
    }

    /// <summary>
    /// The parameter set is read only for GetWorldProgress, GetMainMissionProgress and
    /// GetSpecOpsProgress; every other read uses the missionSet field.
    /// </summary>
    public void CreateMissionSetView(ChallengeMissionSet set)
    {
        ChallengeMission worldOneBoss = MonoSingleton<PersistentAssets>.instance.allWorldsMissions.missionSets[0].missions[8];
        SetButtonActive(Buttons.inactive);
        briefingBoss.Hide();
        briefingSurvival.Hide();
        currentSet = missionSet;
        currentMission = missionSet.GetCurrentMainMission();
        if (missionsProgress != null)
        {
            if (currentMission != null)
            {
                // Counts the missions before the current one, plus one if the current one is
                // finished. For example, with 10 missions and index 4 unfinished this gives 4/10 =
                // 0.4, and with index 9 finished it gives 10/10 = 1.
                missionsProgress.value = (missionSet.GetCurrentMainMissionIndex() + (currentMission.HasAlreadyFinishedMission ? 1 : 0)) / (float)missionSet.missions.Count;
            }
            else
            {
                missionsProgress.value = 0;
            }
        }
        if (WorldProgressRadial && WorldProgressPercentage)
        {
            float fillAmount = set.GetWorldProgress();
            // P0 formats a 0..1 fraction as a whole-number percentage, so 0.456 shows as 46
            // percent; spacing and sign placement follow the current culture.
            string percentage = string.Format("{0:P0}", fillAmount);
            WorldProgressPercentage.text = percentage;
            WorldProgressRadial.fillAmount = fillAmount;
        }
        missionsArray = missionSet.missions;

        ChallengeMission currentSpecOpsMission = missionSet.GetCurrentSpecOpsMission();
        int currentSpecOpsMissionIndex = missionSet.GetCurrentSpecOpsMissionIndex();

        // Show specops progress and finished mission count.     
        if (specOpsProgress != null && currentSpecOpsMission != null)
        {
            // Same formula as the main bar, applied over the specOps list. The bar is left
            // untouched when there is no current specOps mission.
            specOpsProgress.value = (missionSet.GetCurrentSpecOpsMissionIndex() + (currentSpecOpsMission.HasAlreadyFinishedMission ? 1 : 0)) / ((float)missionSet.specOps.Count);
        }

        bool missionIsSpecOps_or_Boss = false;

        // Runs after currentSet has been set to missionSet above, which CheckWorldUnlocked relies
        // on.
        CheckWorldUnlocked();



        int minimunWeaponPowerToPlay = EquipmentManager.Instance.GetSecondaryWeaponPower();

        // Starts from the specOps selection. The branches below keep it, switch to boss, or fall
        // back to the main list.
        currentMission = currentSpecOpsMission;
        missionsArray = missionSet.specOps;
         
        // SpecOps is kept only when every main mission is done, specOps is incomplete and the
        // current specOps mission has already played its completion animation. AnimatedOnComplete
        // is read only after both progress checks pass, so the specOps mission must be non-null in
        // that case.
        if (set.GetMainMissionProgress() >= 1f && set.GetSpecOpsProgress() < 1f && currentMission.AnimatedOnComplete)
        {
            currentMission = currentSpecOpsMission;
            missionsArray = missionSet.specOps;
            missionIsSpecOps_or_Boss = true;
        }
        else if (set.GetMainMissionProgress() >= 1f && set.GetSpecOpsProgress() >= 1f)
        {
            // With both main and specOps complete, the boss list is selected.
            currentMission = missionSet.GetCurrentBossMission();
            missionsArray = missionSet.boss;
            missionIsSpecOps_or_Boss = true;
        }

        // Otherwise the main list is selected. Before the tutorial is passed, the previous main
        // mission is flagged AnimatedOnComplete; for example, current index 3 flags missions[2],
        // while index 0 has no previous entry and nothing is flagged.
        if (!missionIsSpecOps_or_Boss)
        {
            currentMission = currentSet.GetCurrentMainMission();
            missionsArray = missionSet.missions;
            int currentOrder = missionSet.GetCurrentMainMissionIndex();
            ChallengeMission lastMission = null;
            if (currentOrder > 0)
            {
                lastMission = missionsArray[currentOrder - 1];
            }

            if (!TutorialManager.TutorialPassed() && lastMission != null)
            {
                lastMission.AnimatedOnComplete = true;
            }
        }
    }

    /// <summary>
    /// The cheat flag force-unlocks the set and refreshes the buttons first. The first time the
    /// set's first main mission is unlocked while the world is still covered, it fires the unlock
    /// trigger and queues the set's first-unlock popup, then sets IsWorldUncovered so later calls
    /// skip this. It reads currentSet, which must already be this slot's set.
    /// </summary>
    public void CheckWorldUnlocked(bool cheat = false)
    {
        if (cheat)
        {
            missionSet.Locked = false;
            CheckLockscreen();
        }
        if (!currentSet.IsWorldUncovered && !missionSet.missions[0].Locked)
        {
            if(worldUnlockedTrigger)
            {
                worldUnlockedTrigger.Trigger();
            }
            // NO_POPUP skips the queue, so only sets with a configured popup show one.
            if (currentSet.popupOnFirstUnlock != MenuTutorialPopup.MenuTutorialPopupType.NO_POPUP)
            {
                PopupsHelper.MenuTutorialPopupsQueue.showPopup(currentSet.popupOnFirstUnlock);
            }

            currentSet.IsWorldUncovered = true;
        }
    }

    /// <summary>
    /// Resets the shared menu tutorial popup queue whenever the slot is disabled, including through
    /// Hide.
    /// </summary>
    void OnDisable()
    {
        PopupsHelper.MenuTutorialPopupsQueue.reset();
    }

    /// <summary>
    /// Clears the highlights before deactivating, and the deactivation then runs OnDisable.
    /// </summary>
    public void Hide()
    {
        SetButtonActive(Buttons.inactive);
        gameObject.SetActive(false);
    }
}
