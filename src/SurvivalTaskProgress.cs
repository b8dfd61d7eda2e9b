/*
 * Shows the running score of a survival challenge's kill task and hides itself in every other
 * case. Start keeps the object active only in challenge mode, on a survival mission whose main
 * task is a TaskKill with finishImmediately set. Each frame, Update then writes the kills times
 * the set's per-kill reward, plus the headshot bonus, into the label.
 */
using UnityEngine;

public class SurvivalTaskProgress : MonoBehaviour
{
    private TaskKill killTask;

    public UIText taskProgress;

    void Start()
    {
        if (ChallengeBalance.instance.IsInChallengeMode
            && ChallengeBalance.instance.currentMission.missionType == MissionType.Survival)
        {
            killTask = ChallengeBalance.instance.mainTask as TaskKill;
            if (killTask != null && killTask.finishImmediately)
            { 
                return;
            }
        }

        gameObject.SetActive(false);
    }

    void Update()
    {
        UpdateDisplayedTask();
    }

    void UpdateDisplayedTask()
    {
        int enemyScoreForSet = ChallengeBalance.instance.currentSet.survivalRewardForKills;

        if (killTask != null)
        {
            float headshotBonus = DailyChallengeController.headshotBonus * ScoreManager.Instance.headshotKillCount;

            // Once the task is done, its target amount replaces the live count. Example: an amount
            // of 20, a reward of 5 and 3 headshots at a bonus of 10 show 130.
            if (killTask.IsDone())
            {
                taskProgress.text = ((killTask.amount * enemyScoreForSet) + headshotBonus).ToString();
            }
            else
            {
                taskProgress.text = ((killTask.GetAmount() * enemyScoreForSet) + headshotBonus).ToString();
            }
        }
    }
}
