/*
 * Keeps the energy refill price in ObscuredPrefs under a fixed key and exposes it through one
 * static read/write property.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// COMMON utils
/// </summary>
public class CommonUtil
{
    #region Events

    const string Evt_EnergyRefilled = "EnergyRefilled";

    #endregion

    #region Keys

    const string EnergyRefillPriceKey = "EnergyRefillPrice_Key";

    #endregion

    #region Public accessors

    public static int refillPrice
    {
        get
        {
            // Returns 40 until a price has been written under the key.
            return ObscuredPrefs.GetInt(EnergyRefillPriceKey, 40);
        }

        set
        {
            ObscuredPrefs.SetInt(EnergyRefillPriceKey, value);
        }
    }

    #endregion
}
