using UnityEngine;

/// <summary>
/// Deactivates its object as soon as Awake runs, on every platform.
/// </summary>
public class DisableOnAndroid : MonoBehaviour
{
	// Use this for initialization
	void Awake ()
	{
		gameObject.SetActive(false);
	}
}
