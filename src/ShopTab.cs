/// <summary>
/// The shop's tabs under their older name; the items tab is the packs tab of PMPurchaseController.
/// </summary>
public static class ShopTab
{
	public const PMPurchaseController.TabType ITEMS = PMPurchaseController.TabType.Packs;
}
