using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Leaves blood on the surface behind a killed enemy. At most maxBloodDecals stay; the oldest one
/// goes when a new one comes.
/// </summary>
public class BloodDecals : MonoBehaviour
{
	public GameObject[] bloodPrefabs = new GameObject[0];
	public int maxBloodDecals = 20;
	public float surfaceOffset = 0.02f;

	private readonly List<GameObject> decals = new List<GameObject>();

	public void CreateBloodDecal(Vector3 position, Ray ray, RaycastHit hitInfo)
	{
		if (bloodPrefabs == null || bloodPrefabs.Length == 0)
		{
			return;
		}

		decals.RemoveAll(decal => decal == null);
		if (decals.Count >= maxBloodDecals)
		{
			Destroy(decals[0]);
			decals.RemoveAt(0);
		}

		// The decal lies on the surface, facing into it.
		GameObject blood = (GameObject)Instantiate(bloodPrefabs[Random.Range(0, bloodPrefabs.Length)]);
		blood.transform.position = position + hitInfo.normal * surfaceOffset;
		blood.transform.rotation = Quaternion.LookRotation(-hitInfo.normal);
		blood.SetActive(true);
		decals.Add(blood);
	}
}
