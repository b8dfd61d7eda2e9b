/*
 * Static front over ObscuredPrefs for settings, currencies, XP and HP, plus values kept only for
 * the session. The currency and XP setters compare old and new amounts and dispatch spend, earn or
 * XP-gain events with the whole-unit difference. The purchase helpers pick the right currency and
 * subtract the price through those setters. They return false without charging when funds are
 * short.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public static class UserPreferences
{
	public static readonly float defaultHardCurrency = 100;
	public static readonly float defaultSoftCurrency = 0;

	public static int QualitySetting
	{
		get
		{
			return ObscuredPrefs.GetInt("qualitySetting", 0);
		}
		set
		{
			ObscuredPrefs.SetInt("qualitySetting", value);
			ObscuredPrefs.Save();
		}
	}

	public static ControlsType currentControlsType
	{
		get
		{
			// Defaults to joystick controls when nothing is stored.
			return (ControlsType)ObscuredPrefs.GetInt("controlsType", (int)ControlsType.JOYSTICK );
		}
		set
		{
			ObscuredPrefs.SetInt("controlsType", (int)value);
			ObscuredPrefs.Save();
			// Listeners learn of the change only after it has been saved.
			Evt.Dispatch("controlsTypeChanged");
		}
	}

	public static float SwipeSensitivity
	{
		get
		{
			// Sensitivity defaults to 0.2, and setting it also broadcasts the new value.
			return ObscuredPrefs.GetFloat("swipeSensitivity", 0.2f );
		}
		set
		{
			ObscuredPrefs.SetFloat("swipeSensitivity", value);
			ObscuredPrefs.Save();
			Evt<float>.Dispatch("swipeSensitivityChanged", value);
		}
	}

	static private readonly string newSoftKey = "softCurrencyKey";
	static private readonly string newHardKey = "hardCurrencyKey";

	static public float HardCurrency
	{
		get
		{
			// A missing key is first written with the default of 100, so a fresh install starts
			// with that amount.
			if(!ObscuredPrefs.HasKey(newHardKey))
				ObscuredPrefs.SetFloat(newHardKey, defaultHardCurrency);

			return ObscuredPrefs.GetFloat(newHardKey);
		}
		set
		{
			// Example: going from 100 to 70 gives change 30 and a spend event. Going from 70 to
			// 75.5 floors -5.5 to -6, giving an earn event of 6.
			int change = Mathf.FloorToInt(HardCurrency - value);
			if( change > 0 )
			{
				Evt<int>.Dispatch("SpendHardCurrency", change );
			}
			else if(change < 0)
			{
				Evt<int>.Dispatch("EarnHardCurrency", (-change) );
			}

			// Any value at or below 0 is stored as 0, while the events above use the requested
			// value.
			ObscuredPrefs.SetFloat(newHardKey, value);

			if (value <= 0)
			{
				ObscuredPrefs.SetFloat(newHardKey, 0);
			}

			ObscuredPrefs.Save();
		}
	}

	static public float SoftCurrency
	{
		get
		{
			if(!ObscuredPrefs.HasKey(newSoftKey))
				ObscuredPrefs.SetFloat(newSoftKey, defaultSoftCurrency);

			return ObscuredPrefs.GetFloat(newSoftKey);
		}
		set
		{	
			// Uses the same floor-based change as HardCurrency, but here the value is saved before
			// the events fire and is not clamped at 0.
			int change = Mathf.FloorToInt( SoftCurrency - value);
			ObscuredPrefs.SetFloat(newSoftKey, value);
			ObscuredPrefs.Save();

			if( change > 0 )
			{
				Evt<int>.Dispatch("SpendSoftCurrency", change );
			}
			else if(change < 0)
			{
				Evt<int>.Dispatch("EarnSoftCurrency", (-change) );
			}

		}
	}

	static private readonly string xpCountKey = "xpCountKey";

	static public int XpCount
	{
		get
		{
			return ObscuredPrefs.GetInt(xpCountKey, 0);
		}

		set
		{
			// Only gains dispatch an event; lowering XP saves without one.
			int change = value - ObscuredPrefs.GetInt(xpCountKey);
			ObscuredPrefs.SetInt(xpCountKey, value);
			ObscuredPrefs.Save();

			if (change > 0)
				Evt<int>.Dispatch("PlayerGainedXP", change);
		}
	}

	private const string PLAYER_HP_KEY = "UserPreferences.PlayerHP";
	public static readonly float defaultPlayerHP = 20f;

	public static float PlayerHP
	{
		get
		{
			return ObscuredPrefs.GetFloat(PLAYER_HP_KEY, defaultPlayerHP);
		}

		set
		{
			// Unlike the other stored setters here, this one does not call Save.
			ObscuredPrefs.SetFloat(PLAYER_HP_KEY, value);
		}
	}

	public static int UserRank
	{
		get
		{
			RanksDefinition rnak = UnityHelpers.MonoSingleton<PersistentAssets>.instance.ranks;
			// The rank comes from stored XP, looked up in the ranks definition on the
			// PersistentAssets singleton.
			return rnak.GetRank(XpCount);
		}
	}

	private static readonly string worldNameKey = "worldNameKey";

	static public string WorldName
	{
		get
		{
			return ObscuredPrefs.GetString(worldNameKey, "harborIn");
		}
		set
		{
			ObscuredPrefs.SetString(worldNameKey, value);
			ObscuredPrefs.Save();
		}
	}

	/// <summary>
	/// The static fields from here on are never saved, so they reset each time the app starts.
	/// </summary>
	private static string selectedCheckpointName;
	public static string SelectedCheckpointName
	{
		get
		{
			return selectedCheckpointName;
		}
		set
		{
			selectedCheckpointName = value;
		}
	}

	private static bool skipMovie = false;
	public static bool SkipMovie
	{
		get
		{
			return skipMovie;
		}
		set
		{
			skipMovie = value;
		}
	}

	private static string challengeMissionLevelName = string.Empty;
	public static string ChallengeMissionLevelName
	{
		get
		{
			return challengeMissionLevelName;
		}
		set
		{
			challengeMissionLevelName = value;
		}
	}

	static public bool HasMoneyForItem(GearItem item)
	{
		if (item.currencyTypeIsSoft)
		{
			// Soft-currency items are checked against soft currency and all others against hard; a
			// balance equal to the price counts as enough.
			if (SoftCurrency < item.price)
				return false;
		}
		else
		{
			if (HardCurrency < item.price)
				return false;
		}

		return true;
	}

	static public bool PurchaseItem(GearItem item)
	{
		if (item.currencyTypeIsSoft)
		{
			if (SoftCurrency >= item.price)
			{
				// Deducting through the property setter saves the new total and fires the spend
				// event.
				SoftCurrency -= item.price;
			}
			else
			{
				return false;
			}
		}
		else
		{
			if (HardCurrency >= item.price)
			{
				HardCurrency -= item.price;
			}
			else
			{
				return false;
			}
		}

		// Fired only for items; PurchaseUpgrade sends no purchase event of its own.
		Evt<GearItem>.Dispatch("itemHasBeenPurchased", item);

		return true;
	}

	/// <summary>
	/// Upgrades purchasing started here
	/// </summary>
	/// <returns><c>true</c>, if money for upgrade was hased, <c>false</c> otherwise.</returns>
	/// <param name="upgrade">Upgrade.</param>
	static public bool HasMoneyForUpgrade(GearItemUpgrade upgrade)
	{
		if (upgrade.currencyTypeIsSoft)
		{
			if (SoftCurrency < upgrade.price)
				return false;
		}
		else
		{
			if (HardCurrency < upgrade.price)
				return false;
		}
		
		return true;
	}

	static public bool PurchaseUpgrade(GearItemUpgrade upgrade)
	{
		if (upgrade.currencyTypeIsSoft)
		{
			if (SoftCurrency >= upgrade.price)
			{
				SoftCurrency -= upgrade.price;
			}
			else
			{
				return false;
			}
		}
		else
		{
			if (HardCurrency >= upgrade.price)
			{
				HardCurrency -= upgrade.price;
			}
			else
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Purchases the upgrade delivery. Deliver UpgradeGear for fixed price.
	/// </summary>
	/// <returns><c>true</c>, if upgrade delivery was purchased, <c>false</c> otherwise.</returns>
	static public bool PurchaseUpgradeDelivery(int price)
	{
		// Regular delivery is always paid in soft currency, and the instant variant in hard
		// currency.
		if (SoftCurrency >= price)
		{
			SoftCurrency -= price;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Purchases the instant upgrade delivery. Deliver UpgradeGear just after the call.
	/// </summary>
	/// <returns><c>true</c>, if instant upgrade delivery was purchased, <c>false</c> otherwise.</returns>
	static public bool PurchaseInstantUpgradeDelivery(int price)
	{
		if (HardCurrency >= price)
		{
			HardCurrency -= price;
			Evt<bool, int>.Dispatch("GameAnalytics.InstantUpgradeDelivery", false, price);
			return true;
		}
		return false;
	}

	private static string  assetBundleName = string.Empty;
	public static string AssetBundleName
	{
		get
		{
			return assetBundleName;
		}
		set
		{
			assetBundleName = value;
		}
	}
	private static bool useAssetBundle = false;
	public static bool UseAssetBundle
	{
		get
		{
			return useAssetBundle;
		}
		set
		{
			useAssetBundle = value;
		}
	}

	public static bool backToMenu = false;
	public static int CurrentRecommendedWeaponPower = 100;
}
