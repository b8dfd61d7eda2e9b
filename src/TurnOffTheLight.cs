/*
 * Destroys its object destroyTime seconds after the event named by eventNameOff fires. It
 * subscribes in Awake and unsubscribes when destroyed.
 */
using UnityEngine;

public class TurnOffTheLight : MonoBehaviour
{
	public float destroyTime;

	public string eventNameOff = "LightOff";

	private void Awake()
	{
		RegisterEvents();
	}

	private void Start()
	{
	}

	private void RegisterEvents()
	{
		EvtBase<EvtDelegate>.Register(eventNameOff, TurnOff);
	}

	private void UnregisterEvents()
	{
		EvtBase<EvtDelegate>.Unregister(eventNameOff, TurnOff);
	}

	private void TurnOff()
	{
		Object.Destroy(base.gameObject, destroyTime);
	}

	private void OnDestroy()
	{
		UnregisterEvents();
	}
}
