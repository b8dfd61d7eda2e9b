/// <summary>
/// Marks where on its path the enemy starts shooting. It has no duration of its own: the enemy's
/// shooting plan reads the marks when the custom command estimates its duration, and the enemy
/// starts shooting when it reaches the mark.
/// </summary>
[System.Serializable]
public class EnemyCommandStartShooting : EnemyCommand
{
    public static string CommandName()
    {
        return "StartShooting";
    }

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
            shooting.StartShooting();
        }
        isDone = true;
    }

    public override void FixedUpdate()
    {

    }
}
