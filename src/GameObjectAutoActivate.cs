/*
 * Sets Target's active state to Active once in Awake, and does nothing when Target is unset.
 */
using UnityEngine;

public class GameObjectAutoActivate : MonoBehaviour
{
	public bool Active = true;
	public GameObject Target;

	void Awake()
	{
		if (Target != null)
		{
			Target.SetActive(this.Active);
		}
	}
}
