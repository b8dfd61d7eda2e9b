/*
 * Routes the exit click three ways: an active trial weapon gets a finish event instead of leaving;
 * a normal exit announces itself and refreshes the last results before leaving; a
 * finished-challenge exit leaves at once with the false flag.
 */
using UnityEngine;

public class ExitToMainMenuButton : MonoBehaviour
{
    public bool challengeFinishedExit = false;
    
    void OnClick()
    {
		// if trial weapon ...
		if (ChallengeTrialWeapon.Instance.trialWeaponFlag)
		{
			Evt.Dispatch(ChallengeTrialWeapon.TRIAL_WEAPON_FINISH);
			return;
		}
		else if (!challengeFinishedExit)
		{
            Evt.Dispatch("ExitToMainMenuClicked");
            ScoreManager.Instance.RefreshLastResults();
            PlayerManager.instance.ExitToMainMenu(true);
        }
        else
        {
            PlayerManager.instance.ExitToMainMenu(false);
        }
    }
}
