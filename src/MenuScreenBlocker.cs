/*
 * Shares one child named "Blocker" through static methods that show or hide it. The last awakened
 * instance supplies that child.
 */
using UnityEngine;

public class MenuScreenBlocker : MonoBehaviour
{
	private static GameObject blocker;
	public static bool IsBlocked
	{
		get { return blocker.activeSelf; }
	}
	
	private void Awake()
	{
		blocker = transform.Find("Blocker").gameObject;
	}
	
	public static void Block()
	{
		if(blocker)	blocker.SetActive(true);
	}
	
	public static void Unblock()
	{
		if(blocker)	blocker.SetActive(false);
	}
}
