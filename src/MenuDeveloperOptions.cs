/*
 * Exposes the last awakened instance statically. Toggle flips the active state of its first child.
 */
using UnityEngine;

public class MenuDeveloperOptions : MonoBehaviour
{
	public static MenuDeveloperOptions Instance;
	
	private void Awake()
	{
		Instance = this;
	}
	
	public void Toggle()
	{
		transform.GetChild(0).gameObject.SetActive(!transform.GetChild(0).gameObject.activeSelf);
	}
}
