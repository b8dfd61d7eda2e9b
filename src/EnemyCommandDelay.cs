/*
 * Waits duration seconds and then sets isDone, using a timed sequence started with no target
 * object. FixedUpdate does nothing, and the estimate is simply duration.
 */
using UnityEngine;

[System.Serializable]
public class EnemyCommandDelay : EnemyCommand
{
    public override bool cloneable { get { return true; } }
    public float duration = 1f;

	public static string CommandName()
    {
		return "Delay";
    }

    /// <summary>
    /// Copies the duration, the only field that differs between delays.
    /// </summary>
    protected override EnemyCommand InitClone(EnemyCommand other)
    {
        (other as EnemyCommandDelay).clone = true;//Copied from base class
        (other as EnemyCommandDelay).duration = this.duration;

        return other;
    }

    public override void StartCommand(Enemy enemy)
    {
        base.StartCommand(enemy);
        new UnityHelpers.Sequence(new UnityHelpers.DelayTime(duration)
                                  , new UnityHelpers.Call(() => isDone = true))
                                  .Start(null);
    }

    public override float EstimateDuration(Enemy enemy, int pointOffset, float accumulatedDuration)
    {
        estimatedDuration = duration;
        return duration;
    }

    public override void FixedUpdate()
    {

    }
}
