/// <summary>
/// Indices of the host's level events sent with GameEventCollection.EventSend_level when a
/// consumable is used in a mission. Event indices are unique across the game.
/// </summary>
public static class GameEvent
{
	public const int USE_GRENADE = 23;
	public const int USE_KIT = 24;
	public const int USE_OVERCLOCK = 25;
}
