/// <summary>
/// Event names as an enum; ToString() gives the name that Evt dispatches.
/// </summary>
public enum EventId
{
	UserUpgradeItem
}
