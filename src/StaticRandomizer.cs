/*
 * Keeps a random subset of direct children and deactivates the rest: it keeps floor(amount), plus
 * one with a chance equal to the fraction, so 2.3 keeps 2 or, about 30% of the time, 3.
 */
using System.Collections.Generic;
using UnityEngine;

public class StaticRandomizer : MonoBehaviour
{
	public float amount = 1f;

	public void Start()
	{
		int extra = ((Random.Range(0f, 1f) <= amount - Mathf.Floor(amount)) ? 1 : 0);
		int keepCount = Mathf.FloorToInt(amount) + extra;
		List<GameObject> list = new List<GameObject>();
		foreach (Transform child in base.transform)
		{
			list.Add(child.gameObject);
		}
		keepCount = Mathf.Min(keepCount, list.Count);
		for (int i = 0; i < keepCount; i++)
		{
			int index = Random.Range(0, list.Count);
			list.RemoveAt(index);
		}
		foreach (GameObject childObject in list)
		{
			childObject.SetActive(false);
		}
	}
}
