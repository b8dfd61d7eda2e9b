/*
 * Defines a ScriptableObject base for purchasable gear. It holds a display name, a price in soft
 * or hard currency, names of related objects, a unique key for lookups, consumable flags,
 * drop-increase upgrades and a category. getCategoryName turns the category into an uppercase
 * display label.
 */
using UnityEngine;

public class GearItem : ScriptableObject
{

	public enum GearItemCategory
	{
		BOOST			= 0,
		PISTOL			= 1,
		ASSAULT_RIFLE	= 2,
		SHOTGUN			= 3,
		HEAVY_RIFLE		= 4,
		ARMOR			= 5,
		SMG				= 6,
	}

	public string gearName = "item";
	public string description = string.Empty;
	public bool currencyTypeIsSoft = true;
	public int price = 1;

	public string iconPath = string.Empty;    
	public string gameObjectName = string.Empty;
	public string titleObjectName = string.Empty;
	public string inventoryObjectName = string.Empty;
	
	/// <summary>
	/// GearItemCollection.GetGearIndex compares against this key and returns only the first match,
	/// so keep it unique within a collection.
	/// </summary>
	public string itemKey = "uniqueItemKey";
	
	public bool consumable = false;
	public bool single = false;
	public int freeConsumable = 0;

	public GearItemUpgrade[] dropIncreaseUpgrades;
	
	public bool dontShowConsumableLabel = false; //used for mystery box	
	public int freeUpgradesToDisplay = 0;
	public string mysteryBoxItemName = string.Empty;

	public bool cantBuyInMenu = false;
	public GearItemCategory category;
	
	public override string ToString()
	{
		return gearName;
	}

	public string getCategoryName()
	{
		// The label stays empty for any category value outside the enum, such as an unlisted
		// integer cast to it.
		string categoryName = string.Empty;
		
		switch (category)
		{
			case GearItemCategory.BOOST:
				categoryName = "BOOST";
				break;
			case GearItemCategory.PISTOL:
				categoryName = "PISTOL";
				break;
			case GearItemCategory.ASSAULT_RIFLE:
				// Some labels differ from the enum names: ASSAULT_RIFLE shows as ASSAULT and
				// HEAVY_RIFLE as HEAVY RIFLE.
				categoryName = "ASSAULT";
				break;
			case GearItemCategory.SHOTGUN:
				categoryName = "SHOTGUN";
				break;
			case GearItemCategory.HEAVY_RIFLE:
				categoryName = "HEAVY RIFLE";
				break;
			case GearItemCategory.ARMOR:
				categoryName = "ARMOR";
				break;
			case GearItemCategory.SMG:
				categoryName = "SMG";
				break;
		}
		
		return categoryName;
	}
}
