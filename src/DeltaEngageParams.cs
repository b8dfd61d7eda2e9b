using System.Collections.Generic;

/// <summary>
/// One engage (remote tuning and campaign) response: its parameters as received (value), whether
/// it came from the cache, and the fields GameAnalytics parses out of it. A response carries a
/// campaign when its parameters name an engage action. Tuning values that were not sent stay
/// negative, so SetGameConfig leaves the game's own balance alone.
/// </summary>
public class DeltaEngageParams
{
	public DeltaEngageParams(Dictionary<string, object> parameters, bool areCached)
	{
		value = parameters ?? new Dictionary<string, object>();
		this.areCached = areCached;
		engageShowPopup = MenuTutorialPopup.MenuTutorialPopupType.NO_POPUP;
		promoPercentage = -1;
		oneEnergyRefillTimeInMins = -1;
		energyRefillPrice = -1;
		playerHealth = -1f;
		headshotBonus = -1;
		numEaglesForUpgradeDeliveryMinute = -1f;
		object action;
		if (value.TryGetValue("engageAction", out action))
		{
			engageAction = action as string;
		}
	}

	public Dictionary<string, object> value { get; private set; }
	public bool areCached { get; private set; }

	public bool IsCampaignActive
	{
		get { return !string.IsNullOrEmpty(engageAction); }
	}

	public string statusCode { get; set; }
	public string engageAction { get; set; }
	public MenuTutorialPopup.MenuTutorialPopupType engageShowPopup { get; set; }

	public string messageHead { get; set; }
	public string messageBody { get; set; }
	public string confirmBtnLabel { get; set; }
	public string cancelBtnLabel { get; set; }
	public string messagePopupOnConfirmView { get; set; }
	public float messagePopupOnConfirmHideDelay { get; set; }

	public string mode { get; set; }
	public string gearName { get; set; }
	public string productID { get; set; }
	public string baseProductID { get; set; }
	public string currencyName { get; set; }
	public int currencyAmount { get; set; }
	public int duration { get; set; }

	public int promoPercentage { get; set; }
	public int oneEnergyRefillTimeInMins { get; set; }
	public int energyRefillPrice { get; set; }
	public float playerHealth { get; set; }
	public int headshotBonus { get; set; }
	public float numEaglesForUpgradeDeliveryMinute { get; set; }
}
