/// <summary>
/// Marks where on its path the enemy stops shooting. It has no duration of its own: the enemy's
/// shooting plan reads the marks when the custom command estimates its duration.
/// </summary>
[System.Serializable]
public class EnemyCommandStopShooting : EnemyCommand
{
    public static string CommandName()
    {
        return "StopShooting";
    }

    protected override EnemyCommand InitClone(EnemyCommand other)
    {
        return other;
    }

    public override void StartCommand(Enemy enemy)
    {
        base.StartCommand(enemy);
        isDone = true;
    }

    public override void FixedUpdate()
    {

    }
}
