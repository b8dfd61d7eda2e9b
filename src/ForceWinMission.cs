/*
 * Developer shortcut on a clicked object that does nothing unless DeveloperOptions reports it
 * unlocked. Before the tutorial is passed, it force-passes the tutorial and writes a fixed
 * starting profile: currencies, an equipped ak-47 and m9, ak-47 upgrade levels, and finished,
 * animated and unlocked flags for a set of missions. It then saves ObscuredPrefs and quits the
 * application. Once the tutorial is passed, it instead asks PlayerManager for an immediate win.
 */
using UnityEngine;

public class ForceWinMission : MonoBehaviour 
{
	void OnClick()
	{
        // Every action is gated here, so with developer options locked the click has no effect.
        if(DeveloperOptions.DevelopersOptionsUnlocked)
        {
            if(TutorialManager.TutorialPassed() == false)
            {
                UnityHelpers.MonoSingleton<TutorialManager>.instance.ForcePassTutorial();

								// Currencies are assigned rather than added, so any earlier
								// balance is replaced by 4500 soft and 100 hard.
								UserPreferences.SoftCurrency = 4500;
                UserPreferences.HardCurrency = 100;
                // Stores 1 under the ak-47 key before equipping it in the weapon slot; the pistol
                // slot gets m9 with no matching key written here.
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("ak-47", 1);

                PersistentDataAccessors.EquipItemToSlot("weapon", "ak-47");
                PersistentDataAccessors.EquipItemToSlot("pistol", "m9");
                DailyChallengeController.EnableAutoEnergyRefill();
                // Per-stat upgrade keys for ak-47: accuracy is 1, while damage, clip capacity,
                // fire rate and cooldown are 0.
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("ak-47_accuracy", 1);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("ak-47_damage", 0);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("ak-47_clipCapacity", 0);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("ak-47_fireRate", 0);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("ak-47_cooldown", 0);
                // Each listed mission gets a finished flag and an animated_on flag set true, plus
                // a locked flag set false; Mission10 appears only in the locked group, so it is
                // unlocked without being marked finished.
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_finished_completeTutorialMission1", true);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_finished_completeTutorialMission2", true);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_finished_completeTutorialMission3", true);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_finished_completeTutorialMission1", true);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_finished_completeMission1", true);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_finished_completeMission2", true);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_finished_completeMission3", true);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_finished_completeMission11", true);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_finished_completeMission12", true);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_finished_completeMission25", true);
                
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_animated_on_completeTutorialMission1", true);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_animated_on_completeTutorialMission2", true);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_animated_on_completeTutorialMission3", true);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_animated_on_completeTutorialMission1", true);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_animated_on_completeMission1", true);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_animated_on_completeMission2", true);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_animated_on_completeMission3", true);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_animated_on_completeMission11", true);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_animated_on_completeMission12", true);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_animated_on_completeMission25", true);
                
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_locked_TutorialMission1", false);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_locked_TutorialMission2", false);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_locked_TutorialMission3", false);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_locked_TutorialMission1", false);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_locked_Mission1", false);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_locked_Mission2", false);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_locked_Mission3", false);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_locked_Mission11", false);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_locked_Mission12", false);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_locked_Mission25", false);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("challenge_mission_locked_Mission10", false);

                // Save writes the ObscuredPrefs changes out before Application.Quit closes the
                // app; Quit has no effect when running in the editor.
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
                Application.Quit();
            }
            else
            {
                // Past the tutorial, the click ends the current mission as a win through the
                // PlayerManager singleton.
                UnityHelpers.MonoSingleton<PlayerManager>.instance.ForceImmediateWin();
            }
        }
	}
}
