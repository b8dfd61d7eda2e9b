/*
 * Instance methods that forward to MenuScreenBlocker's static ones, for use where an instance
 * method is required.
 */
using UnityEngine;

public class MenuScreenBlockerAccess : MonoBehaviour
{
	public void Block()
	{
		MenuScreenBlocker.Block();
	}
	
	public void Unblock()
	{
		MenuScreenBlocker.Unblock();
	}
}
