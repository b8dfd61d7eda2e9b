/*
 * Builds a list of gear buttons, one WeaponBuyEquip per listed item, from an inspector-filled or
 * filtered item list. Awake picks the items, pulls out any gear in gearsAvailableOnlyWhenBought
 * that is not yet bought, and registers for purchase success; each enable then rebuilds the list.
 * An object whose name contains "Get" lists only bought items, any other lists only unbought ones.
 * items, itemImages and lockedItemImages are parallel lists that every add or remove must change
 * at the same index.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityHelpers;


/// <summary>
/// Keeps a held-back gear with both its preview images, so a purchase can put all three back into
/// the parallel lists together.
/// </summary>
internal class GearData
{
	public GearItem gearItem;
	public GameObject preview;
	public GameObject previewLocked;

	public GearData (GearItem gearItem, GameObject preview, GameObject previewLocked)
	{
		this.gearItem = gearItem;
		this.preview = preview;
		this.previewLocked = previewLocked;
	}
}


public class GearCategory : MonoBehaviour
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

	public GameObject prefabsButton;
	public PowerupUpgrade powerupUpgrade;
	public ConfirmMonit infoPanel;
	public SlotSelection slotPopup;


	private bool swipeIsAllowed;
	private UnityHelpers.Sequence scheduledAllowed;


	public const string REFRESH_WEAPON_VIEW = "REFRESH_WEAPON_VIEW";
	public GearItem[] gearsAvailableOnlyWhenBought;
	private List<GearData> removedGears;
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
		 // Each read instantiates a new copy of the first item's preview.
		 get { return Instantiate(itemImages[0]); }
	}

	void Awake ()
	{
		if (collection == null)
		{
			return;
		}

		// currentWeaponOnly wins over useCategory; the list then holds only the secondary weapon
		// from EquipmentManager.
		if (currentWeaponOnly)
		{
			items = new List<GearItem>();
			items.Add(EquipmentManager.Instance.GetSecondaryWeapon());
		}
		else if (useCategory)
		{
			items = new List<GearItem>();
			foreach (GearItem item in collection.items)
			{
				if (item.category == category)
				{
					items.Add(item);
				}
			}
		}
		else
		{
			items = collection.items;
		}

		removedGears = new List<GearData>();
		foreach (GearItem gear in gearsAvailableOnlyWhenBought)
		{
			if (!PersistentDataAccessors.ItemIsBought(gear))
			{
				// The same index removes the item and its two images, e.g. items [A, B, C] with B
				// unbought become [A, C] and the images [a, c].
				int index = items.IndexOf(gear);
				if (index > -1)
				{
					removedGears.Add(new GearData(gear, itemImages[index], lockedItemImages[index]));
					items.RemoveAt(index);
					itemImages.RemoveAt(index);
					lockedItemImages.RemoveAt(index);
				}
			}
		}


		Debug.Log("tell me the obj"+gameObject.name);
		// Unlike the OnEnable registrations, this one lasts from Awake to OnDestroy, across
		// disables.
		Evt<PMProductInfo, string, string>.Register("PMPurchaseController.PURCHASE_SUCCESS", OnPurchaseSuccess);
		swipeIsAllowed = true;
	}

	public void OnDestroy()
	{
		Evt<PMProductInfo, string, string>.Unregister("PMPurchaseController.PURCHASE_SUCCESS", OnPurchaseSuccess);
	}

	void OnPurchaseSuccess(PMProductInfo productInfo, string receipt, string receiptSignature)
	{
		if (productInfo.gears == null || productInfo.gears.Length == 0)
		{
			return;
		}
		// Walks backwards so RemoveAt(i) does not shift entries still to be visited.
		for (int i = removedGears.Count - 1; i > -1; i--)
		{
			GearItem gear = removedGears[i].gearItem;
			foreach (PMProductGear product in productInfo.gears)
			{
				if (product.gearItem == gear)
				{
					
					// A restored gear goes to index 0, making it CurrentItem.
					items.Insert(0, gear);
					itemImages.Insert(0, removedGears[i].preview);
					lockedItemImages.Insert(0, removedGears[i].previewLocked);
					removedGears.RemoveAt(i);
					if(gameObject.name.Contains("Get"))
					{
						ResetNavigator_factory();
					}
					else
					{
						ResetNavigator();
					}
					// Leaves the product loop once this gear is restored, so the next removed gear
					// is checked.
					break;
				}
			}
		}
	}
	/// <summary>
	/// Rebuilds the buttons for items not yet bought: old WeaponBuyEquip buttons are collected, the
	/// list's children are detached, those buttons are destroyed, and the list is reparented under
	/// container and given its layer.
	/// </summary>
	private void ResetNavigator()
	{
		Debug.Log("resetNavigator");
		GameObject list=gameObject.FindGameObjectWithNameInChilds("List");
		UIGrid grid=list.GetComponent<UIGrid>();
		WeaponBuyEquip[] weapons=list.GetComponentsInChildren<WeaponBuyEquip>();
		if (weapons != null)
		{
			foreach (Transform child in list.transform)
			{
				child.parent=null;
			}
			foreach (WeaponBuyEquip gearButton in weapons)
			{
				DestroyImmediate(gearButton.gameObject);
			}
		}

		list.transform.parent=container.transform;
		list.layer = container.layer;
		
		int i = 0;
		// i must advance on every path, including skipped items, because it indexes
		// itemImages and lockedItemImages in step with items.
		foreach (GearItem item in items)
		{
			WeaponItem weapon=item as WeaponItem;

			GameObject lockedItemImage = itemImages[i];
			if(PersistentDataAccessors.ItemIsBought(item))
			{
				        i=i+1;
				continue;
			}
			if (weapon!=null&&PersistentDataAccessors.IsWeaponLocked(weapon))
			{
				lockedItemImage = lockedItemImages[i];
			}

			if (item!=null)
			{
				// A locked weapon shows its locked preview image, any other item its preview.
				GameObject prefab=NGUITools.AddChild(list,prefabsButton);
				prefab.name=item.itemKey;
				WeaponBuyEquip weaponPrefab=prefab.GetComponent<WeaponBuyEquip>();
				weaponPrefab.itemImg=lockedItemImage;
				weaponPrefab.infoPopup=infoPanel;
				weaponPrefab.slotSelectionPopup=slotPopup;
				weaponPrefab.gear=this;
				weaponPrefab.Show(item);
				
				prefab.SetActive(true);
			}
			else
			{
				Debug.Log("item.name");
			}

			// Runs after each added button; bought items skip it because they continue earlier.
			list.transform.parent.gameObject.GetComponent<UIPanel>().SetDirty();

			grid.Reposition();
			grid.repositionNow=true;//立刻排序一次
			i = i + 1;
		}
	}


	/// <summary>
	/// Counterpart of ResetNavigator for "Get" objects: it lists only bought items, finds old
	/// buttons by the name "weaponButton(Clone)" and leaves the list under its current parent.
	/// </summary>
	private void ResetNavigator_factory()
	{
		Debug.Log("resetNavigator     factory");
		GameObject list=gameObject.FindGameObjectWithNameInChilds("List");
		UIGrid grid=list.GetComponent<UIGrid>();
		List<GameObject> weapons=list.FindAllGameObjectsWithNameInChilds("weaponButton(Clone)");
		if (weapons != null)
		{
			foreach (Transform child in list.transform)
			{
				child.parent=null;
			}
			foreach (GameObject gearButton in weapons)
			{
				DestroyImmediate(gearButton);
			}
		}
		
		int i = 0;
		foreach (GearItem item in items)
		{
			WeaponItem weapon=item as WeaponItem;
			
			GameObject lockedItemImage = itemImages[i];
			// Unbought items are skipped, but i still advances to stay aligned with the image
			// lists.
			if(!PersistentDataAccessors.ItemIsBought(item))
			{
				i=i+1;
				continue;
			}

			if (weapon!=null&&PersistentDataAccessors.IsWeaponLocked(weapon))
			{
				lockedItemImage = lockedItemImages[i];
			}
			
			if (item!=null)
			{
				// Unlike ResetNavigator, the button keeps its default name.
				GameObject prefab=NGUITools.AddChild(list,prefabsButton);

				WeaponBuyEquip weaponPrefab=prefab.GetComponent<WeaponBuyEquip>();
				weaponPrefab.itemImg=lockedItemImage;
				weaponPrefab.infoPopup=infoPanel;
				weaponPrefab.slotSelectionPopup=slotPopup;
				weaponPrefab.gear=this;
				weaponPrefab.Show(item);
				prefab.SetActive(true);
			}
			else
			{
				Debug.Log("item.name");
			}
			
			list.transform.parent.gameObject.GetComponent<UIPanel>().SetDirty();
			
			grid.Reposition();
			grid.repositionNow=true;//立刻排序一次
			i = i + 1;
		}
	}
	private void OnEnable()
	{

		// OnEnable is itself the REFRESH_WEAPON_VIEW handler, so dispatching that event rebuilds
		// the list; unregistering first keeps a single registration when the event re-runs this
		// method.
		EvtBase<EvtDelegate>.Unregister(REFRESH_WEAPON_VIEW, OnEnable);
		EvtBase<EvtDelegate>.Register(REFRESH_WEAPON_VIEW, OnEnable);
		EvtBase<EvtDelegate<GearItem>>.Unregister("UserBuyItem", OnUserBuyItem);
		EvtBase<EvtDelegate<GearItem>>.Register("UserBuyItem", OnUserBuyItem);

		if(gameObject.name.Contains("Get"))
		{
			ResetNavigator_factory();
		}
		else
		{
			ResetNavigator();
		}
	}

	private void OnDisable()
	{
		EvtBase<EvtDelegate>.Unregister(REFRESH_WEAPON_VIEW, OnEnable);
		EvtBase<EvtDelegate<GearItem>>.Unregister("UserBuyItem", OnUserBuyItem);
	}	

	private void OnUserBuyItem(GearItem item)
	{
		// Any purchase reported by "UserBuyItem" just activates buyComplete; the item itself is
		// not used.
		buyComplete.SetActive(true);
	}

	private void Update()
	{

	}
	
	/// <summary>
	/// items must be non-empty; indexing an empty list throws.
	/// </summary>
	public GearItem CurrentItem()
	{
		// The first item, the one CurrentItemGraphic shows.
		return items[0];
	}

	/// <summary>
	/// Rebuilds the list with the same name-based choice as OnEnable.
	/// </summary>
	public void UpdateCurrentItem(bool anim = false)
	{
		if(gameObject.name.Contains("Get"))
		{
			ResetNavigator_factory();
		}
		else
		{
			ResetNavigator();
		}
	}
}
