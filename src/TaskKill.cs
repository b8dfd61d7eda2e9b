/// <summary>
/// Counts the enemies killed while the task is entered ("TaskKillEvent"); hostages do not count.
/// </summary>
public class TaskKill : TaskWithAmount
{
	public override void OnEnter()
	{
		base.OnEnter();
		// Unregistered first, so a task that is both main and bonus task counts each kill once.
		Evt.Unregister<WeaponItem, Enemy, bool, bool>("TaskKillEvent", OnKill);
		Evt.Register<WeaponItem, Enemy, bool, bool>("TaskKillEvent", OnKill);
	}

	public override void OnExit()
	{
		Evt.Unregister<WeaponItem, Enemy, bool, bool>("TaskKillEvent", OnKill);
		base.OnExit();
	}

	private void OnKill(WeaponItem weapon, Enemy enemy, bool headshot, bool barrel)
	{
		if (enemy != null && !enemy.isHostage)
		{
			Add(1);
		}
	}
}
