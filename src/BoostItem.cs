/*
 * Shop row for one boost item. On enable it wires the buy button, shows the price and the owned
 * count, and swaps the buy button for a max marker once that count reaches the cap. If the player
 * has too little hard currency, buying first opens a purchase popup for the shortfall and then the
 * confirmation. A confirmed buy grants the powerup, refreshes the row and sends a count event for
 * the boost's type.
 */
using UnityEngine;
using System.IO;

public class BoostItem : MonoBehaviour 
{
	[TextArea]
	public string itemDescription;
	public GearItem itemType;
	public UILabel priceLabel;
	public UILabel currentQuantity;
	public UIButtonDelegate buyButton;
	public GameObject maxButton;
	public ConfirmMonit infoPopup;

	/// <summary>
	/// Compared against the inventory count: at or above it, the buy button is hidden and the max
	/// marker is shown instead.
	/// </summary>
	public int maxQuantity = 5;

	public static char sep = Path.AltDirectorySeparatorChar;
	/// <summary>
	/// Relative resource folder built with the alternate separator, giving Prefabs/GUI/items/ with
	/// a trailing separator.
	/// </summary>
	public static string pathToNametags = "Prefabs" + sep + "GUI" + sep + "items" + sep;

	private void OnEnable()
	{
		buyButton.onClickHandler = BuyItem;
		priceLabel.text = itemType.price.ToString ();
		SetQuantity ();
		CheckIfMax ();
	}

	private void OnClick()
	{
		ShowItemInfo ();
	}

	void ShowItemInfo()
	{
		if (infoPopup != null && infoPopup.message != null) 
		{
			infoPopup.message.text = Localization.Get (itemDescription);
			infoPopup.Show ();
		}
	}

	void SetQuantity()
	{
		currentQuantity.text = EquipmentManager.Instance.GetInventoryItemCount(itemType).ToString ();
	}

	void CheckIfMax()
	{
		if (EquipmentManager.Instance.GetInventoryItemCount(itemType) >= maxQuantity) 
		{
			buyButton.gameObject.SetActive (false);
			maxButton.SetActive (true);
		} 
		else 
		{
			buyButton.gameObject.SetActive (true);
			maxButton.SetActive (false);
		}
	}

	void BuyItem()
	{
		if (UserPreferences.HardCurrency >= itemType.price) {
            ConfirmationPopup.Instance.Show (itemType, delegate() {
                OnBuySuccess();
            }, null);
		} else {
			// The popup asks only for the shortfall: a price of 50 with 30 held asks for 20. Once
			// that purchase completes, the same confirmation as the affordable path follows.
			PurchasePopup.Instance.Show((int)(itemType.price - UserPreferences.HardCurrency), false, "BUY_BOOST",
				delegate
				{
					ConfirmationPopup.Instance.Show(itemType, delegate() { OnBuySuccess();}, null);
				}, null);
        }
	}

	void OnBuySuccess()
	{
		// The powerup is granted first so that CheckIfMax and SetQuantity read the new count.
		PersistentDataAccessors.BuyPowerup(itemType as PowerupItem);
		CheckIfMax ();
		SetQuantity();
		
		if(itemType is GrenadeItem)
			GameEventCollection.EventSend_Count(GameEventType.type_boost_bomb_buy);
		else if(itemType is MedikitItem)
			GameEventCollection.EventSend_Count(GameEventType.type_boost_health_buy);
		else if(itemType is BulletTimeItem)
			GameEventCollection.EventSend_Count(GameEventType.type_boost_bullettime_buy);
			
	}
}
