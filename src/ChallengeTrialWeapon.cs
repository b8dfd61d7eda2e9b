/*
 * Persists across scene loads as a single instance that puts a trial weapon into the "weapon"
 * slot, plays the configured challenge mission, and restores the earlier weapon when
 * TRIAL_WEAPON_FINISH fires. missionSet and mission must be assigned before InitTrialData, because
 * PlayMission only logs an error if either is null. The earlier weapon key is also kept in
 * ObscuredPrefs, so a restart in the middle of a trial re-equips it in Awake.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityHelpers;

public class ChallengeTrialWeapon : MonoBehaviour {
    public static string TRIAL_WEAPON_FINISH = "TRIAL_WEAPON_FINISH";

    public ChallengeMissionSet missionSet;
    public ChallengeMission mission;

    public string oldWeaponKey = string.Empty;
    public bool trialWeaponFlag = false;
    private static ChallengeTrialWeapon instance = null;

    public static ChallengeTrialWeapon Instance {
        get {
            if (instance == null) {
                DDebug.LogError("Instance was not created", LogTags.MONETIZATION);
            }
            return instance;
        }
    }

    private WeaponItem trialWeapon;

    void Awake() {
        // A second copy destroys itself, so the first instance and its stored key stay the only
        // ones across scenes.
        if (instance != null) {
            Destroy(gameObject);
        } else {
            DontDestroyOnLoad(gameObject);
            instance = this;
            // A stored old weapon key means the app closed during a trial, so the old weapon is
            // re-equipped on start, once.
            oldWeaponKey = ObscuredPrefs.GetString("trialweapon_oldweapon", string.Empty);
            if (oldWeaponKey != string.Empty) {
                PersistentDataAccessors.EquipItemToSlot("weapon", oldWeaponKey);
                ObscuredPrefs.SetString("trialweapon_oldweapon", string.Empty);
                ObscuredPrefs.Save();
            }
        }
    }

    /// <summary>
    /// Restores the saved weapon and clears the stored key so Awake won't restore it again. It
    /// unregisters from the finish event so it runs once per registration, then returns to the main
    /// menu.
    /// </summary>
    public void ReSet() {
        PersistentDataAccessors.EquipItemToSlot("weapon", oldWeaponKey);
        trialWeaponFlag = false;
        oldWeaponKey = string.Empty;
        ObscuredPrefs.SetString("trialweapon_oldweapon", string.Empty);
        ObscuredPrefs.Save();

        EvtBase<EvtDelegate>.Unregister(TRIAL_WEAPON_FINISH, ReSet);

        SceneLoader.Instance.LoadMainMenu("harborIn");
    }

    public void InitTrialData(WeaponItem trial) {
        // ReSet is registered before the weapon swap, so the finish event can restore the slot.
        EvtBase<EvtDelegate>.Register(TRIAL_WEAPON_FINISH, ReSet);

        trialWeapon = trial;
        trialWeaponFlag = true;
        // The current weapon is read before the trial weapon replaces it, and it is saved at once
        // for recovery after an unexpected exit.
        oldWeaponKey = PersistentDataAccessors.GetEquippedItemInSlot("weapon");
        PersistentDataAccessors.EquipItemToSlot("weapon", trialWeapon.itemKey);
        ObscuredPrefs.SetString("trialweapon_oldweapon", oldWeaponKey);
        ObscuredPrefs.Save();

        PlayMission();
    }

    public void PlayMission() {
        // The challenge is loaded and checkpoint and scene names are stored in UserPreferences
        // before the scene load starts.
        if (missionSet != null && mission != null) {
            ChallengeBalance.instance.LoadChallenge(mission, missionSet);

            if (ScoreManager.Instance != null) {
                ScoreManager.Instance.Reset(false);
            }

            UserPreferences.SelectedCheckpointName = mission.checkpointName;
            UserPreferences.ChallengeMissionLevelName = mission.sceneName;

            SceneLoader.Instance.LoadScene(mission.sceneName);
        } else {
            DDebug.LogError("Set (" + missionSet + ") or Mission(" + mission + ") is null!", LogTags.MONETIZATION);
        }
    }
}
