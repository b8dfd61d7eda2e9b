using UnityEngine;

/// <summary>
/// Runs the ObjectExplosion found under explodeGO whenever the event named by eventName is
/// dispatched.
/// </summary>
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
		EvtDelegate evtDelegate = Explode;
		EvtBase<EvtDelegate>.Register(eventName, evtDelegate);
	}

	private void UnregisterEvents()
	{
		EvtDelegate evtDelegate = Explode;
		EvtBase<EvtDelegate>.Unregister(eventName, evtDelegate);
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
