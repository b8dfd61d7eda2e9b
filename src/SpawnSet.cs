using UnityEngine;

/// <summary>
/// A prefab whose spawns pick one of several enemies or drop items at random.
/// </summary>
public class SpawnSet : MonoBehaviour
{
	public GameObject[] Objects = new GameObject[0];

	/// <summary>
	/// One of Objects, each as likely as the others; null when the set is empty.
	/// </summary>
	public GameObject RandomObject()
	{
		if (Objects == null || Objects.Length == 0)
		{
			return null;
		}
		return Objects[Random.Range(0, Objects.Length)];
	}
}
