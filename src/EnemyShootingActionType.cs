/// <summary>
/// Enemy shooting steps whose fixed numeric values differ from their declaration order.
/// </summary>
public enum EnemyShootingActionType
{
	WAIT_FOR_SHOOT = 0,
	WAIT_FOR_AIM = 6,
	RELOAD = 1,
	SERIE_DELAY = 2,
	TAUNT = 7,
	SHOOT_AND_MISS = 3,
	SHOOT_AND_HIT = 4,
	NOT_SHOOTING = 5,
}
