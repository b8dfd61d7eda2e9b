/*
 * Walk variant that moves at crawlVelocity in a lying posture. It sets the walk targets before
 * calling the walk start, then sets the posture. The duration estimate is the distance between the
 * enemy's current and next path points divided by crawlVelocity.
 */
using UnityEngine;

[System.Serializable]
public class EnemyCommandCrawl : EnemyCommandWalk
{
    public float crawlVelocity = 0.4f;

    public static string CommandName()
    {
		return "Crawl";
    }

    public override void StartCommand (Enemy enemy)
    {
        targetOriginalVelocity = crawlVelocity;
        targetVelocity = crawlVelocity;
        targetMovingState = "run";
        base.StartCommand(enemy);

        animController.statePosture = "lie";
    }

    public override float EstimateDuration(Enemy enemy, int pointOffset, float accumulatedDuration)
    {
        var p1 = enemy.GetCurrentPoint(pointOffset);
        var p2 = enemy.GetCurrentPoint(1 + pointOffset);
        if (p1 != null && p2 != null)
        {
            // Example: points 2 units apart at 0.4 give 5 s. If either point is missing, the
            // previous estimate is returned.
            estimatedDuration = (p2.Position - p1.Position).magnitude / crawlVelocity;
        }
        return estimatedDuration;
    }
}
