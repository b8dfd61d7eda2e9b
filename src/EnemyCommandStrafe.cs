/*
 * Strafe is a walk command that swaps in the enemy's strafe velocity and a moving state before the
 * base walk starts the move toward the next waypoint. It then sets posture and a left or right
 * direction on the animation controller. These fields must be filled before base.StartCommand,
 * because the base falls back to walk values when targetOriginalVelocity is near zero. On
 * completion the posture settles to crouch or stand and the direction is blanked.
 */
using UnityEngine;

[System.Serializable]
public class EnemyCommandStrafe : EnemyCommandWalk
{
    public bool fromCrouch, toCrouch;
    public bool leftSide;
    public bool strafeRun;

    public static string CommandName()
    {
        return "Strafe";
    }

    protected override EnemyCommand InitClone(EnemyCommand other)
    {
        var target = other as EnemyCommandStrafe;
        target.fromCrouch = this.fromCrouch;
        target.toCrouch = this.toCrouch;
        target.leftSide = this.leftSide;
        target.strafeRun = this.strafeRun;
        return other;
    }

    public override void StartCommand(Enemy enemy)
    {
        targetOriginalVelocity = enemy.velocityRunStrafe;
        targetVelocity = enemy.VelocityRunStrafe;
        // strafeRun selects the "strafe" moving state; otherwise the strafe velocity is paired
        // with the "run" state.
        targetMovingState = this.strafeRun ? "strafe" : "run";
        base.StartCommand(enemy);

        // toCrouch alone gives "crouch"; only the crouch-to-stand case uses "standing", which
        // differs from the "stand" used when neither flag is set.
        if (this.fromCrouch && this.toCrouch)
            animController.statePosture = "crouch";
        else if (!this.fromCrouch && this.toCrouch)
            animController.statePosture = "crouch";
        else if (this.fromCrouch && !this.toCrouch)
            animController.statePosture = "standing";
        else if (!this.fromCrouch && !this.toCrouch)
            animController.statePosture = "stand";

        animController.stateDirection = this.leftSide ? "left" : "right";
    }

    /// <summary>
    /// Travel time between the waypoints at pointOffset and pointOffset+1 at strafe speed, e.g. 6
    /// units at 3 per second gives 2 seconds; if either point is missing, the previous
    /// estimatedDuration is returned unchanged.
    /// </summary>
    public override float EstimateDuration(Enemy enemy, int pointOffset, float accumulatedDuration)
    {
        WayPoint p1 = enemy.GetCurrentPoint(pointOffset);
        WayPoint p2 = enemy.GetCurrentPoint(1 + pointOffset);
        if (p1 != null && p2 != null)
            estimatedDuration = (p2.Position - p1.Position).magnitude / enemy.VelocityRunStrafe;

        return estimatedDuration;
    }

    protected override void SetIsDone()
    {
        base.SetIsDone();
        animController.statePosture = this.toCrouch ? "crouch" : "stand";
        animController.stateDirection = " ";
    }
}
