/*
 * Holds the ID of a bought item and whether it is consumable, which defaults to true.
 */
namespace Galnovia.IAPs {
	public class PurchasedProductVO {
		public string itemID = string.Empty;
		public bool consumable = true;

		public PurchasedProductVO(string id, bool consumable = true) {
			itemID = id;
			this.consumable = consumable;
		}
	}
}
