/*
 * Ends an enemy. It marks the enemy dead and stops its shooting. A hostage triggers the rescue
 * task event and score, and its removal is delayed by the length of its thank-you clip, if any: a
 * 2.4 s clip gives Remove(2.4). Other enemies are removed at once. The command completes within
 * StartCommand.
 */
using UnityEngine;

[System.Serializable]
public class EnemyCommandDestroy : EnemyCommand
{
	public static string CommandName()
    {
		return "Destroy";
    }

    protected override EnemyCommand InitClone(EnemyCommand other)
    {
        return other;
    }

	public override void StartCommand (Enemy enemy)
    {
        base.StartCommand(enemy);

		EnemyShooting shooting = enemy.GetComponent<EnemyShooting>();

        enemy.alive = false;

        if (shooting)
        {
            shooting.StopShooting();
        }

        if (enemy.isHostage)
        {
            SoundAsset hostageThankYouAsset = enemy.GetHostageThankYouAsset();

            Evt.Dispatch("TaskRescueEvent");
            ScoreManager.Instance.HostageRescue(enemy);

            if (hostageThankYouAsset)
            {
                enemy.PlaySoundAsset(hostageThankYouAsset);
                enemy.Remove(hostageThankYouAsset.clip.length);
            }
            else
            {
                enemy.Remove(0);
            }
        }
        else
        {
            enemy.Remove(0);
        }

        isDone = true;
    }

    public override void FixedUpdate()
    {

    }
}
