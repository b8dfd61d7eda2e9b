/*
 * Builds a gear button list once, in Awake, with a button for every item, and shows the first item
 * in whichever panel is assigned. Item selection and the holding back of unbought
 * gearsAvailableOnlyWhenBought entries follow the same rules as GearCategory, including the
 * parallel items, itemImages and lockedItemImages lists. A purchase success restores matching
 * held-back gear to the front, rebuilds the buttons and refreshes the current-item view;
 * UpdateCurrentItem sends items[0] to an unlocked or locked view depending on whether it is
 * bought.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityHelpers;


/// <summary>
/// Holds a gear withheld in Awake together with its two preview images until a purchase restores
/// them.
/// </summary>
internal class GearData_factory
{
	public GearItem gearItem;
	public GameObject preview;
	public GameObject previewLocked;

	public GearData_factory (GearItem gearItem, GameObject preview, GameObject previewLocked)
	{
		this.gearItem = gearItem;
		this.preview = preview;
		this.previewLocked = previewLocked;
	}
}


public class GearCategory_factory : MonoBehaviour
{

	public GameObject itemSlot;
	public GameObject container;
	public GearItemCollection collection;
	public GearItem.GearItemCategory category;
	public bool useCategory;
	public bool currentWeaponOnly;
	public GameObject buyComplete;
	public AudioClip itemBoughtSound;
	public AudioClip swipeSound;

	public List<GearItem> items;
	public List<GameObject> itemImages;
	public List<GameObject> lockedItemImages;
	
	[HideInInspector] public string requestItem;

	public WeaponStatsPanel weaponStatsPanel;
	public WeaponBuyEquip weaponBuyEquip;
	public GameObject prefabsButton;
	public PowerupUpgrade powerupUpgrade;
	public ConfirmMonit infoPanel;
	public SlotSelection slotPopup;


	public PurchasePopup purchasePopup;

	public GameObject next;
	public GameObject previous;

	private bool swipeIsAllowed;
	private UnityHelpers.Sequence scheduledAllowed;


	public GearItem[] gearsAvailableOnlyWhenBought;
	private List<GearData_factory> removedGears;
	private bool isStarted = false;
	private int currentPage;
	private GameObject equipButton;
	private GameObject equipped;
	private bool touchBegan = false;
	private Vector2 previousOffset = Vector2.zero;
	public static string currentItemShown = null;
	

	public static char sep = Path.AltDirectorySeparatorChar;
	public static string pathToNametags= "Prefabs" + sep + "GUI" + sep + "items" + sep;
	static bool reRolled =false;

	public static bool dontReroll=false;



	public GameObject CurrentItemGraphic
	{
		 // Each read instantiates a new copy of the first preview.
		 get { return Instantiate(itemImages[0]); }
	}

	void Awake ()
	{
		Debug.Log("shuaxinle wuqi jiemian !!!!!!!!!!!!!!!!!");

		if(collection==null)
			return;
		if (currentWeaponOnly)
		{
			items = new List<GearItem>();
			items.Add(EquipmentManager.Instance.GetSecondaryWeapon());

		}
		else if (useCategory)
		{
			items=new List<GearItem>();
			foreach (var item in collection.items)
			{
				if (item.category==category)
				{
					items.Add(item);
				}
			}
		}
		else
		{
			items = collection.items;

		}

		removedGears = new List<GearData_factory>();
		foreach (GearItem gear in gearsAvailableOnlyWhenBought)
		{
			if (!PersistentDataAccessors.ItemIsBought(gear))
			{
				// The index found in items is used on both image lists, so they must line up with
				// items entry for entry.
				int index = items.IndexOf(gear);
				if (index > -1)
				{
					removedGears.Add(new GearData_factory(gear, itemImages[index], lockedItemImages[index]));
					items.RemoveAt(index);
					itemImages.RemoveAt(index);
					lockedItemImages.RemoveAt(index);
				}
			}
		}

		Debug.Log("@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@");
		Evt<PMProductInfo, string, string>.Register("PMPurchaseController.PURCHASE_SUCCESS", OnPurchaseSuccess);
		Debug.Log("@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@");
		// Runs before isStarted is set, so this first build leaves existing children of the list
		// in place.
		ResetNavigator();



		isStarted = true;
		swipeIsAllowed = true;
	}

	public void OnDestroy()
	{
		Evt<PMProductInfo, string, string>.Unregister("PMPurchaseController.PURCHASE_SUCCESS", OnPurchaseSuccess);
	}

	void OnPurchaseSuccess(PMProductInfo productInfo, string receipt, string receiptSignature)
	{
		Debug.Log("@@@@@@@@@@@@@@@@@!!!!!!!!!!!!!!!!!!!!!!!!!!!@@@@@@@@@!!!!!!!!!!@@@@@@@@@@@@@@");
		if (productInfo.gears == null || productInfo.gears.Length == 0)
		{
			return;
		}
		// Backwards, so RemoveAt(i) does not shift the entries still to be checked.
		for (int i = removedGears.Count - 1; i > -1; i--)
		{
			GearItem gear = removedGears[i].gearItem;
			foreach (PMProductGear product in productInfo.gears)
			{
				if (product.gearItem == gear)
				{
	
					// Index 0 makes the restored gear the item UpdateCurrentItem shows next.
					items.Insert(0, gear);
					itemImages.Insert(0, removedGears[i].preview);
					lockedItemImages.Insert(0, removedGears[i].previewLocked);
					removedGears.RemoveAt(i);
					// Clears the old buttons and adds a full new set.
					ResetNavigator();
					UpdateCurrentItem();
					break;
				}
			}
		}
	}
	

	private void ResetNavigator()
	{
		GameObject list=gameObject.FindGameObjectWithNameInChilds("List");
		
	
		list.transform.parent=container.transform;
		// The list's local position comes from this object's world position plus 210 and 80, e.g.
		// world (10, 20) gives local (220, 100, 0).
		list.transform.localPosition = new Vector3(gameObject.transform.position.x + 210, gameObject.transform.position.y + 80, 0);
		list.transform.localRotation=Quaternion.identity;
		list.transform.localScale=Vector3.one;
		list.layer = container.layer;
		if (isStarted)
		{
			// Counts down from the last child; this clearing only happens on builds after the one
			// in Awake.
			for (int c = list.transform.childCount - 1; c >= 0; c--)
				NGUITools.Destroy(list.transform.GetChild(c).gameObject);
		}
		

		int i = 0;
		// Every item in the list gets a button, bought or not. i keeps itemImages and lockedItemImages in step
		// with items.
		foreach (GearItem item in items)
		{
			WeaponItem weapon=item as WeaponItem;

			// A locked weapon swaps in its locked preview; every other item keeps its normal
			// preview.
			GameObject lockedItemImage = itemImages[i];
			if (weapon!=null&&PersistentDataAccessors.IsWeaponLocked(weapon))
			{
				lockedItemImage = lockedItemImages[i];
				Debug.Log("weapon name   suo:"+lockedItemImage.name);

			}
			Debug.Log("the graphic name:"+lockedItemImage.name);

			GameObject prefab=NGUITools.AddChild(list,prefabsButton);
			WeaponBuyEquip weaponPrefab=prefab.GetComponent<WeaponBuyEquip>();
			weaponPrefab.itemImg=lockedItemImage;
			weaponPrefab.infoPopup=infoPanel;
			weaponPrefab.slotSelectionPopup=slotPopup;
			weaponPrefab.Show(item);

			prefab.SetActive(true);
			i = i + 1;
		}
	}

	private void OnEnable()
	{
		EvtBase<EvtDelegate<GearItem>>.Register("UserBuyItem", OnUserBuyItem);
	}

	private void OnDisable()
	{
		// Blocks swiping and aborts any pending scheduledAllowed sequence.
		swipeIsAllowed = false;
		if (scheduledAllowed != null)
		{
			scheduledAllowed.Abort();
			scheduledAllowed = null;
		}
		EvtBase<EvtDelegate<GearItem>>.Unregister("UserBuyItem", OnUserBuyItem);
	}	

	private void OnUserBuyItem(GearItem item)
	{
		buyComplete.SetActive(true);
	}

	private void Update()
	{

	}
	
	public GearItem CurrentItem()
	{
		return items[0];
	}

	public void SellAll()
	{
        // PlayerPrefs.DeleteAll erases every saved preference key, not only purchases, before the
        // view refreshes.
        PlayerPrefs.DeleteAll();
        UpdateCurrentItem();
	}

	public void UpdateCurrentItem(bool anim = false)
	{
		GearItem gear = items[0];
		GearItem first = EquipmentManager.Instance.GetFirstNotUnlockedWeapon();
		// A bought item, or one flagged cantBuyInMenu, goes to the unlocked view, anything else to
		// the locked view; items must be non-empty.
		if (PersistentDataAccessors.ItemIsBought(gear) || gear.cantBuyInMenu)
		{
			UpdateCurrentItemUnlocked(anim);
		}
		else
		{
			UpdateCurrentItemLocked(anim);
		}
	}

	private void UpdateCurrentItemUnlocked(bool anim = false)
	{
		GearItem gear = items[0];

		// Panel priority: weaponBuyEquip for a WeaponItem, else powerupUpgrade, else
		// weaponStatsPanel; the first one that applies is shown and the rest are not touched.
		if (weaponBuyEquip != null && gear as WeaponItem)
		{
			weaponBuyEquip.Show(gear);
			return;
		}
		if (powerupUpgrade != null)

		{
			powerupUpgrade.Show(gear);
			return;
		}
		if (weaponStatsPanel != null)
		{
			weaponStatsPanel.Show(gear, true, true);
			return;
		}
	}

	private void UpdateCurrentItemLocked(bool anim = false)
	{
		GearItem gear = items[0];

		// Only a weapon with weaponBuyEquip assigned is shown; any other locked item leaves the
		// views unchanged.
		if (weaponBuyEquip != null && gear as WeaponItem)
		{
			weaponBuyEquip.Show(gear);

			
			return;
		}
	}
}
