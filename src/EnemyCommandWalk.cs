/*
 * Walk moves the enemy in a straight line to its next waypoint with a timed MoveBy and marks
 * itself done when the move ends. Meanwhile it sets the animation controller's moving state and a
 * speed ratio. Subclasses reuse this path by filling targetVelocity, targetOriginalVelocity and
 * targetMovingState before calling StartCommand, and by overriding TranslateEnemyTo or SetIsDone.
 * The overload taking an action runs that action on the enemy instead of the default move, and in
 * that case no completion call is scheduled here.
 */
using UnityEngine;
using UnityHelpers;

[System.Serializable]
public class EnemyCommandWalk : EnemyCommand
{
    public bool patrol;
    public EnemyCommandCustom patrolCommand;

    protected AnimationStateController animController;
    protected float targetVelocity;
    /// <summary>
    /// Filled by subclasses before StartCommand; a value of 0.001 or less makes StartCommand fall
    /// back to walk velocity and the "walk" state.
    /// </summary>
    protected float targetOriginalVelocity;
    protected string targetMovingState;

    public static string CommandName()
    {
        return "Walk";
    }

    public bool Patrol
    {
        get { return patrol; }
    }

    public override void Destroy()
    {
        // The patrol command is destroyed along with this one; each clone owns a separate copy
        // made in InitClone.
        if (patrolCommand)
        {
            patrolCommand.Destroy();
            patrolCommand = null;
        }

        animController = null;

        base.Destroy();
    }

    /// <summary>
    /// Clones the patrol command so a copy and its source never share the same instance.
    /// </summary>
    protected override EnemyCommand InitClone(EnemyCommand other)
    {
        (other as EnemyCommandWalk).patrol = this.patrol;
        (other as EnemyCommandWalk).patrolCommand = this.patrolCommand == null ? null : (this.patrolCommand.Clone() as EnemyCommandCustom);

        return other;
    }

    public override void StartCommand(Enemy enemy)
    {
        StartCommand(enemy, null);
    }

    public void StartCommand(Enemy enemy, UnityHelpers.Action action)
    {
        base.StartCommand(enemy);

        // Looks on the enemy object first, then in its children.
        animController = enemy.gameObject.GetComponent<AnimationStateController>();
        if (animController == null)
        {
            animController = enemy.gameObject.GetComponentInChildren<AnimationStateController>();
        }

        // A plain walk leaves these unset and gets walk values; a strafe has already set its own
        // and keeps them.
        if (targetOriginalVelocity <= 0.001f)
        {
            targetOriginalVelocity = target.velocityWalk;
            targetVelocity = target.VelocityWalk;
            targetMovingState = "walk";
        }

        WayPoint nextPoint = enemy.GetNextPoint();
        if (nextPoint != null)
        {
            if (action == null)
                TranslateEnemyTo(nextPoint.Position);
            else
                action.Start(target.gameObject);

            animController.stateMoving = targetMovingState;
            // Ratio of current to base velocity, e.g. a current 6 over an original 4 plays the
            // animation at 1.5.
            animController.SetCurrentSpeed(targetVelocity / targetOriginalVelocity);
        }
        else
        {
            // With no next waypoint the command ends at once without moving.
            SetIsDone();
        }
    }

    protected virtual void TranslateEnemyTo(Vector3 point)
    {
        Vector3 movement = point - target.transform.position;

        // Duration is distance over speed, e.g. 10 units at 2 per second takes 5 seconds, after
        // which the Call ends the command.
        MoveBy mb = new MoveBy(movement, movement.magnitude / targetVelocity);
        Call call = new Call(() =>
        {
            SetIsDone();
        });

        Sequence seq = new Sequence(new FiniteTimeAction[] { mb, call });
        seq.Start(target.gameObject);
    }

    public override void FixedUpdate()
    {

    }

    public override float EstimateDuration(Enemy enemy, int pointOffset, float accumulatedDuration)
    {
        WayPoint p1 = enemy.GetCurrentPoint(pointOffset);
        WayPoint p2 = enemy.GetCurrentPoint(1 + pointOffset);
        if (p1 != null && p2 != null)
            estimatedDuration = (p2.Position - p1.Position).magnitude / enemy.VelocityWalk;

        return estimatedDuration;
    }

    /// <summary>
    /// Subclasses override this to restore their own animation state and call this base to set
    /// isDone and return the moving state to idle.
    /// </summary>
    protected virtual void SetIsDone()
    {
        isDone = true;
        if (animController)
            animController.stateMoving = "idle";
    }

}
