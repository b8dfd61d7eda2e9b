/*
 * ScriptableObject for one upgrade step: its price, currency type, value and power increase.
 */
using UnityEngine;


public class GearItemUpgrade : ScriptableObject
{
	public bool currencyTypeIsSoft = true;
	public int price = 1;

	public float theValue = 0f;

	public int powerIncrease = 0;

}
