/*
 * When the object starts, asks AchievementsService to sign in automatically if that is enabled.
 */
using UnityEngine;

public class SignInToAchievementsService : MonoBehaviour {

    void Start () {
        AchievementsService.AutoSignInIfEnabled();
    }
	
}
