/// <summary>
/// Marks where on its path the enemy starts (or, in EnemyCommandStopShooting, stops) shooting. It has
/// no duration of its own: the enemy's shooting plan reads the marks when the custom command estimates
/// its duration, and the enemy starts or stops shooting when it reaches the mark.
/// </summary>
public abstract class EnemyCommandShootingMark : EnemyCommand
{
    protected override EnemyCommand InitClone(EnemyCommand other)
    {
        return other;
    }

    public override void StartCommand(Enemy enemy)
    {
        base.StartCommand(enemy);
        EnemyShooting shooting = enemy.GetComponent<EnemyShooting>();
        if (shooting != null)
        {
            Mark(shooting);
        }
        isDone = true;
    }

    protected abstract void Mark(EnemyShooting shooting);

    public override void FixedUpdate()
    {

    }
}

[System.Serializable]
public class EnemyCommandStartShooting : EnemyCommandShootingMark
{
    public static string CommandName()
    {
        return "StartShooting";
    }

    protected override void Mark(EnemyShooting shooting)
    {
        shooting.StartShooting();
    }
}
