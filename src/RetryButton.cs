/*
 * Resets the challenge balance and replays it: a trial weapon run restarts through
 * ChallengeTrialWeapon, otherwise the current mission and set are replayed through
 * ChallengeMissionSlot.
 */
using UnityEngine;
using UnityHelpers;

public class RetryButton : MonoBehaviour {
	
	public MissionNotEnoughEnergyPopup notEnoughEnergyPopup;

	void OnClick()
	{
		MonoSingleton<ChallengeBalance>.instance.ResetChallenge();
		if (ChallengeTrialWeapon.Instance.trialWeaponFlag) {
			ChallengeTrialWeapon.Instance.PlayMission ();
		} else {
			ChallengeMissionSlot.PlayMission (MonoSingleton<ChallengeBalance>.instance.currentMission,
										  MonoSingleton<ChallengeBalance>.instance.currentSet,
										  true, true);
		}
	}
}
