/// <summary>
/// Marks where on its path the enemy stops shooting (see EnemyCommandShootingMark).
/// </summary>
[System.Serializable]
public class EnemyCommandStopShooting : EnemyCommandShootingMark
{
    public static string CommandName()
    {
        return "StopShooting";
    }

    protected override void Mark(EnemyShooting shooting)
    {
        shooting.StopShooting();
    }
}
