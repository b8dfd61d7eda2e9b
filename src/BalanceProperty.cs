/*
 * One step of a balance table: _value applies from the 1-based module _from onward.
 */
using UnityEngine;

[System.Serializable]
public class BalanceProperty
{
	public float _value;
	public int _from = 1;
}
