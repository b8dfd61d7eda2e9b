/*
 * Unlocks the inspector-chosen achievement once, when this component starts.
 */
using UnityEngine;

public class UnlockAchievementOnEnable : MonoBehaviour {
    public AchievementsService.Achievements achievement;
	
    void Start () {
	    AchievementsService.UnlockAchievement(achievement);
	}
}
