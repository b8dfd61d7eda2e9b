using UnityEngine;

/// <summary>
/// A list of objects set up in the scene for a script to walk through.
/// </summary>
public class BehaviorArray : MonoBehaviour
{
	public GameObject[] array = new GameObject[0];
}
