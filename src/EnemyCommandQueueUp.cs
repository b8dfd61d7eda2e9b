using System;

/// <summary>
/// Puts the enemy into the first free place of the melee queue shared by all enemies. A dying
/// enemy frees its places again (EnemyHitHelpers); a new level frees them all (ResetQueue).
/// </summary>
[System.Serializable]
public class EnemyCommandQueueUp : EnemyCommand
{
    public const int QueueLength = 8;

    public static bool[] IsQueueFree = NewQueue();

    public static string CommandName()
    {
        return "QueueUp";
    }

    public static void ResetQueue()
    {
        IsQueueFree = NewQueue();
    }

    private static bool[] NewQueue()
    {
        bool[] queue = new bool[QueueLength];
        for (int i = 0; i < queue.Length; i++)
        {
            queue[i] = true;
        }
        return queue;
    }

    protected override EnemyCommand InitClone(EnemyCommand other)
    {
        return other;
    }

    public override void StartCommand(Enemy enemy)
    {
        base.StartCommand(enemy);

        int index = Array.IndexOf(IsQueueFree, true);
        if (index >= 0)
        {
            IsQueueFree[index] = false;
            enemy.occupyingQueueIndices.Add(index);
            enemy.isOccupyingMeleeQueue = true;
        }

        isDone = true;
    }

    public override void FixedUpdate()
    {

    }
}
