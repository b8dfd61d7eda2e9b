/*
 * Holds an item's ID and its price details as strings, all starting empty and set field by field
 * after construction.
 */
namespace Galnovia.IAPs {
	public class StoreItemVO {
		public string price = string.Empty;
		public string currencySymbol = string.Empty;
		public string formattedPrice = string.Empty;
		public string currencyCode= string.Empty;
		public string itemID = string.Empty;

		public StoreItemVO() {
		}

	}
}
