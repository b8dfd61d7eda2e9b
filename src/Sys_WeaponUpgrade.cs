/// <summary>
/// Indices of the host's weapon events sent with GameEventCollection.EventSend_weapon from the
/// weapon upgrade panel. Event indices are unique across the game.
/// </summary>
public static class Sys_WeaponUpgrade
{
	public const int UpgradeBtn = 32;
	public const int Upgrade_Nosou = 33;
	public const int Skip_Success = 34;
	public const int Skip_Nosou = 35;
	public const int OneKeyBtn = 36;
	public const int OneKeySuccess = 37;
	public const int PurchaseItem = 38;
	public const int PurchaseItem3 = 39;
	public const int PurchaseItem4 = 40;
	public const int PurchaseSkip = 41;
	public const int PurchaseSkip3 = 42;
	public const int PurchaseSkip4 = 43;
}
