/*
 * Triggers an explosion when a named event fires. It subscribes in Awake, finds the
 * ObjectExplosion under explodeGO in Start, and unsubscribes on destroy. An event that arrives
 * before Start, or when no explosion was found, does nothing.
 */
using UnityEngine;

public class AutoExplode : MonoBehaviour
{
	public GameObject explodeGO;

	private ObjectExplosion objectExplosion;

	public string eventName = "explode";

	private void Awake()
	{
		RegisterEvents();
	}

	private void Start()
	{
		if (explodeGO != null)
		{
			objectExplosion = explodeGO.GetComponentInChildren<ObjectExplosion>();
		}
	}

	private void RegisterEvents()
	{
		EvtBase<EvtDelegate>.Register(eventName, Explode);
	}

	private void UnregisterEvents()
	{
		EvtBase<EvtDelegate>.Unregister(eventName, Explode);
	}

	private void Explode()
	{
		if (objectExplosion != null)
		{
			objectExplosion.StartExplosion();
		}
	}

	private void OnDestroy()
	{
		UnregisterEvents();
	}
}
