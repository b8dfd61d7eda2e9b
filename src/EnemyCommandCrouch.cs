/*
 * Sets the enemy's posture to "crouch" and finishes within StartCommand, so a containing custom
 * command moves on at its next FixedUpdate.
 */
using UnityEngine;

[System.Serializable]
public class EnemyCommandCrouch : EnemyCommand
{
	public static string CommandName()
    {
		return "Crouch";
    }

    /// <summary>
    /// There are no fields to copy, so the fresh instance is returned as is.
    /// </summary>
    protected override EnemyCommand InitClone(EnemyCommand other)
    {
        return other;
    }

	public override void StartCommand (Enemy enemy)
    {
        base.StartCommand(enemy);

		AnimationStateController animController = enemy.GetComponent<AnimationStateController>();

		animController.statePosture = "crouch";

		isDone = true;
    }

    public override void FixedUpdate ()
    {

    }
}
