using System;
using System.Globalization;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using Galnovia.IAPs;
using UnityEngine;

[Serializable]
public class PMProductInfo
{
	[SerializeField]
	public PMPurchaseController.TabType tabType;
	
	[SerializeField] public PMProductGear[] gears;

	[SerializeField] public float softValue;

	[SerializeField] public float hardValue;

	[SerializeField]
	private string productIDForIOS = string.Empty;

	[SerializeField]
	private string productIDForAndroid = string.Empty;

	[SerializeField] public string mainIconPath;
	[SerializeField] public string softIconPath;
	[SerializeField] public string hardIconPath;

	[SerializeField] public string topBarBanner;

	[SerializeField] public string itemName = string.Empty;

	[SerializeField] public GameObject buttonPrefab;

	[SerializeField] private bool visible = true;

	public string _price = "?";
	private string _formattedPrice = "?";
	private string _currencySymbol = string.Empty;
	private string _currencyCode = string.Empty;
	
	/// <summary>
	/// The Android ID is returned on every platform; productIDForIOS is only stored and cloned.
	/// </summary>
	public string productID { get { 
		return productIDForAndroid;
	}}
	private const string VISIBLE_IN_STORE_KEY = "PMProductInfo.VisibleInStore.";
	//we can check if this product was bought, allow multiple purchases or not
	[SerializeField] public bool consumable = true;

		
	[SerializeField] private string _name = "item pack";

	/// <summary>
	/// info about purchase last error, that exists after purchase process failed
	/// </summary>
	public static PMLastErrorType LastErrorType = PMLastErrorType.Unknown;

	
	public string currencyCode { get { return _currencyCode; } }
	
	public string price { get { return _price; } private set { _price = value; } }

	/// <summary>
	/// Getter and setter both use _price, so formattedPrice and price are one value;
	/// FillWithProduct ends with the formatted store string there.
	/// </summary>
	public string formattedPrice { get { return _price; } private set { _price = value; } }

	public string currencySymbol { get { return _currencySymbol; } private set { _currencySymbol = value; } }

	public string name { get { return _name; } set { _name = value; } }

	public bool available { get; set; }

	public  bool visibleInStore
	{
		get
		{
			// Products not yet stored fall back to the serialized visible flag. Because the key is
			// built from productID, products sharing an ID share this setting.
			return ObscuredPrefs.GetBool(VISIBLE_IN_STORE_KEY + productID, visible);
		}
		set
		{
			ObscuredPrefs.SetBool(VISIBLE_IN_STORE_KEY + productID, value);
		}
	}
		
	public void FillWithProduct(StoreItemVO product)
	{
		price = product.price;
		currencySymbol = product.currencySymbol;
		formattedPrice = product.formattedPrice;
		_currencyCode = product.currencyCode;
	}
	
	/// <summary>
	/// gears and buttonPrefab are shared with the original, not copied. The currency fields are not
	/// carried over.
	/// </summary>
	public PMProductInfo Clone()
	{
        return new PMProductInfo
        {
            mainIconPath = this.mainIconPath,
            softIconPath = this.softIconPath,
            hardIconPath = this.hardIconPath,
            topBarBanner = this.topBarBanner,
            productIDForAndroid = this.productIDForAndroid,
            productIDForIOS = this.productIDForIOS,
            gears = this.gears,
            buttonPrefab = this.buttonPrefab,
            softValue = this.softValue,
            hardValue = this.hardValue,
            itemName = this.itemName,
            price = this.price,
            formattedPrice = this.formattedPrice,
            name = this.name,
            available = this.available,
            visible = this.visible,
            consumable = this.consumable,
			tabType = this.tabType
        };
	}
	
	/// <summary>
	/// Compares as sets of gearItem, ignoring order and skin. Equal length plus every own item
	/// being found in the other array means the other array's duplicates can still differ.
	/// </summary>
	public bool AreGearsTheSame(PMProductGear[] gearsToCompare)
	{
		if (gearsToCompare == null && gears == null)
			return true;
		
		if (gearsToCompare != null && gears == null || gearsToCompare == null && gears != null)
			return false;
		
		if (gearsToCompare.Length != gears.Length)
			return false;
		
		bool found;
		GearItem item;
		for (int i = 0; i < gears.Length; i++)
		{
			item = gears[i].gearItem;
			found = true;
			for (int j = 0; j < gearsToCompare.Length; j++)
			{
				if (item == gearsToCompare[j].gearItem)
				{
					// Here found means "still missing"; it is cleared when a match turns up.
					found = false;
					break;
				}
			}
			if (found)
				return false;
		}
		return true;
	}

    private int IndexOf(GearItem item, GearItem[] collectionToSearchIn)
    {
        for (int i = 0; i < collectionToSearchIn.Length; i++)
            if (collectionToSearchIn[i] == item)
                return i;
        return -1;
    }

	/// <summary>
	/// The chars that can be contained in numeric value
	/// </summary>
	private const string numericChars = "1234567890.";

	/// <summary>
	/// decimal point char value
	/// </summary>
	private const char punctuationChar = '.';
	
	/// <summary>
	/// Transformations the iap price to double value.
	/// </summary>
	/// <returns>The iap price to double value.</returns>
	/// <param name="value">Original string</param>
	public static float ParseIAPPrice(string value)
	{
		//I don't know how to work with preserving numbers grouped in thousands correctly, so I will remove this number separators to don't confuse int parser
		value = value.Replace(',', '.');
		System.Text.StringBuilder transformedValue = new System.Text.StringBuilder();
		bool numberMet = false;
		bool punctuationAlreadyHasBeenInValue = false;
		// Keeps the first run of digits with at most one point and stops at the next non-numeric
		// char or second point. "$12.50 USD" gives 12.5, and text with no digit gives -1.
		foreach (char currentChar in value)
		{
			if (numericChars.IndexOf(currentChar) >= 0)
			{
				if (currentChar == punctuationChar)
				{
					if (!numberMet)
						//whole part of number always starts with numbers, ignoring any non-numeric chars
						continue;
					else
						if (punctuationAlreadyHasBeenInValue)
							//we have already met punctuation symbol - we need only one of them
							break;
						else
							punctuationAlreadyHasBeenInValue = true;
				}
				
				numberMet = true;
				transformedValue.Append(currentChar); 
			}
			else if (numberMet)
				break;
		}
		if (transformedValue.Length > 0 && transformedValue[transformedValue.Length - 1] == '.')
			//if after point there is no number - we are adding simple zero
			transformedValue.Append('0');
		if (numberMet == false)
			return -1.0f;
		// Invariant culture is used so the point is read as the decimal separator whatever the
		// device locale.
		return float.Parse(transformedValue.ToString(), CultureInfo.InvariantCulture);
	}
}
