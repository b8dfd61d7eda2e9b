/*
 * Extends strafing by flagging the target enemy as strafing and starting its EnemyShooting
 * component, if it has one, after the strafe has begun. On completion it clears the flag and stops
 * shooting before the base resets posture and direction.
 */
using UnityEngine;

[System.Serializable]
public class EnemyCommandStrafeAndShoot : EnemyCommandStrafe
{
    public static new string CommandName()
    {
        return "StrafeAndShoot";
    }

    public override void StartCommand(Enemy enemy)
    {
        base.StartCommand(enemy);

        target.isStrafeing = true;

        EnemyShooting enemyShooting = target.GetComponent<EnemyShooting>();
        if (enemyShooting != null)
        {
            enemyShooting.StartShooting();
        }
    }

    /// <summary>
    /// Same distance-over-strafe-speed estimate as the parent, measured between the two waypoints
    /// at the offset.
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
        target.isStrafeing = false;

        EnemyShooting enemyShooting = target.GetComponent<EnemyShooting>();
        if (enemyShooting != null)
        {
            enemyShooting.StopShooting();
        }

        base.SetIsDone();
    }
}
