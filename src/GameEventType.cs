/// <summary>
/// Indices of the host's counting events sent with GameEventCollection.EventSend_Count for boost
/// purchases. Event indices are unique across the game (0, 1 and 6 to 17 are counted elsewhere).
/// </summary>
public static class GameEventType
{
	public const int type_boost_bomb_buy = 2;
	public const int type_boost_health_buy = 3;
	public const int type_boost_bullettime_buy = 4;
}
