/*
 * Toggles a HoldingRotationToCamera component on the enemy: it adds one with the configured
 * forceRotate value when absent, removes it when present, and completes at once.
 */
using UnityEngine;

[System.Serializable]
public class EnemyCommandToggleHoldingRotation : EnemyCommand
{
    public bool forceRotate = false;

    public static string CommandName()
    {
        return "ToggleHoldingRotation";
    }

    protected override EnemyCommand InitClone(EnemyCommand other)
    {
        (other as EnemyCommandToggleHoldingRotation).forceRotate = this.forceRotate;
        return other;
    }

    public override void StartCommand(Enemy enemy)
    {
        base.StartCommand(enemy);
        if (enemy.GetComponent<HoldingRotationToCamera>() == null)
        {
            enemy.gameObject.AddComponent<HoldingRotationToCamera>();
            enemy.GetComponent<HoldingRotationToCamera>().forceRotate = forceRotate;
        }
        else
        {
            // Removal ignores forceRotate; the flag only matters when the component is being
            // added.
            MonoBehaviour.Destroy(enemy.GetComponent<HoldingRotationToCamera>());
        }

        isDone = true;
    }

    public override void FixedUpdate()
    {

    }
}
