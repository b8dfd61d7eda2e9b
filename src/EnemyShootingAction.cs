/// <summary>
/// One step of an enemy's shooting plan: what it does and for how long, in seconds.
/// </summary>
public class EnemyShootingAction
{
	public EnemyShootingActionType type;
	public float duration;

	public EnemyShootingAction(EnemyShootingActionType type, float duration)
	{
		this.type = type;
		this.duration = duration;
	}
}
