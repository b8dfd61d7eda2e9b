using UnityEngine;

/// <summary>
/// Offer of the minigun pack (store product "minigun"), shown after missions until the minigun is
/// owned. Buying goes through PurchaseAndroid like the other gift packs.
/// </summary>
public class MinigunGiftPopup : AbstractPopup
{
	public const string PRODUCT_NAME = "minigun";

	public UIButtonDelegate buyButton;
	public UIButtonDelegate closeButton;
	public ConfirmMonit confirmPanel;

	private static MinigunGiftPopup instance;

	public static MinigunGiftPopup Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<MinigunGiftPopup>();
			}
			return instance;
		}
	}

	/// <summary>
	/// Like the other popups, it starts hidden.
	/// </summary>
	private void Awake()
	{
		instance = this;
		gameObject.SetActive(false);
	}

	public bool CanShow()
	{
		PMProductInfo product = GetProduct();
		return product != null && !PersistentDataAccessors.ItemIsBought(product.gears[0].gearItem);
	}

	/// <summary>
	/// Queued behind any popup already on screen.
	/// </summary>
	public void Show()
	{
		if (!base.Show(true))
		{
			return;
		}

		buyButton.onClickHandler = OnBuy;
		closeButton.onClickHandler = Hide;
		gameObject.SetActive(true);
		OnIntroFinish();
	}

	protected override void ShowDequeuedPopup(object[] showParams)
	{
		Show();
	}

	private void OnBuy()
	{
		PurchaseAndroid.getInstance().purchase(PRODUCT_NAME, OnPurchaseSuccess, OnPurchaseFailed);
	}

	private void OnPurchaseSuccess(string index)
	{
		PMProductInfo product = GetProduct();
		PersistentDataAccessors.AbsorbBoughtProduct(product);
		Hide();
		confirmPanel.Show(Localization.Get("PopupPurchaseSucceedHeader"), product.name + " " + Localization.Get("PopupPurchaseSucceedDescription"));
	}

	private void OnPurchaseFailed(string index)
	{
		confirmPanel.Show(Localization.Get("popuppurchasesucceedfailed"), Localization.Get("popuppurchasesucceedfailed"));
	}

	private PMProductInfo GetProduct()
	{
		foreach (PMProductInfo product in PMPurchaseController.Instance.curProducts)
		{
			if (product.itemName == PRODUCT_NAME)
			{
				return product;
			}
		}
		return null;
	}
}
