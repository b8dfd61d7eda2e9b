// Stand-in for the game's store manager (IAPsManager): the store behind PMPurchaseController holds no purchase, so a restore finds nothing paid and fails; only a test's own AddPurchasedProduct call records one.
using System;
using System.Collections.Generic;
using Galnovia.IAPs;

public class IAPsManager
{
	public Action initializeSuccessEvent;
	public Action<string> initializeFailEvent;
	public Action<List<StoreItemVO>> availableProductsReceivedEvent;
	public Action<string> availableProductsFailedEvent;
	public Action<List<string>> purchasedProductsReceivedEvent;
	public Action<string> purchasedProductsFailedEvent;
	public Action<string, string, string> purchaseSuccessEvent;
	public Action<string> purchaseFailedEvent;

	private readonly List<string> purchasedProducts = new List<string>();

	public void Initialize(PMPurchaseController controller, List<string> productIDs, string publicKey)
	{
		if (initializeSuccessEvent != null)
		{
			initializeSuccessEvent();
		}
	}

	/// <summary>
	/// Answers the products paid for; with none on record the restore fails.
	/// </summary>
	public void GetPurchasedProducts(bool explicitRequest)
	{
		if (purchasedProducts.Count == 0)
		{
			if (purchasedProductsFailedEvent != null)
			{
				purchasedProductsFailedEvent("No purchases to restore");
			}
		}
		else if (purchasedProductsReceivedEvent != null)
		{
			purchasedProductsReceivedEvent(new List<string>(purchasedProducts));
		}
	}

	public void ConsumeProduct(string productID)
	{
		purchasedProducts.Remove(productID);
	}

	/// <summary>
	/// For tests only: records a product as paid for.
	/// </summary>
	public void AddPurchasedProduct(string productID)
	{
		purchasedProducts.Add(productID);
	}
}
