/*
 * Taunt plays a taunt animation with the chosen attack variant through the enemy's EnemyHitting
 * component. It marks itself done after a fixed 1.5 second delay run by a timed sequence, so the
 * duration estimate is that same constant.
 */
using UnityEngine;
using UnityHelpers;

[System.Serializable]
public class EnemyCommandTaunt : EnemyCommand
{
    const float duration = 1.5f;

    public int variant = 1;

    public override bool cloneable
    {
        get
        {
            return true;
        }
    }

    public static string CommandName()
    {
        return "Taunt";
    }

    protected override EnemyCommand InitClone(EnemyCommand other)
    {
        (other as EnemyCommandTaunt).clone = true;
        (other as EnemyCommandTaunt).variant = variant;

        return other;
    }
    public override void StartCommand(Enemy enemy)
    {
        base.StartCommand(enemy);

        EnemyHitting enemyHitting = enemy.GetComponent<EnemyHitting>();
        if (enemyHitting != null)
        {
            enemyHitting.CurrentAttackVariant = variant;
            enemyHitting.PlayTauntAnimation(false);
        }

        // The sequence is started with no target object and the delay alone sets isDone, so
        // FixedUpdate has nothing to do.
        new Sequence(new FiniteTimeAction[]{
			new DelayTime(EnemyCommandTaunt.duration),
			new Call(()=>{
				this.isDone = true;
			})
		}).Start(null);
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
