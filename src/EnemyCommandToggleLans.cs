/*
 * Toggles the "lans" action state on the enemy's AnimationStateController, setting it back to a
 * single space when already active. Boss enemies play their intro sound first, and the command
 * completes immediately.
 */
using UnityEngine;

[System.Serializable]
public class EnemyCommandToggleLans : EnemyCommand
{
    public static string CommandName()
    {
        return "ToggleLans";
    }

    protected override EnemyCommand InitClone(EnemyCommand other)
    {
        return other;
    }

    public override void StartCommand(Enemy enemy)
    {
        base.StartCommand(enemy);

        if (enemy.boss)
        {
            enemy.BossIntroSound();
        }

        AnimationStateController animController = enemy.GetComponent<AnimationStateController>();
        // Any other current action, including the cleared single space, switches to "lans".
        if (animController.stateAction.Equals("lans"))
        {
            animController.stateAction = " ";
        }
        else
        {
            animController.stateAction = "lans";
        }

        isDone = true;
    }

    public override void FixedUpdate()
    {

    }
}
