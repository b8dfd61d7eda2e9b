/*
 * Each time the object is enabled, unless paused or a setting is empty, finds the named component
 * on target by reflection and calls its public method by name, passing param as the only argument
 * or none.
 */
using UnityEngine;

public class MessageOnEnable : MonoBehaviour
{
	public GameObject target;
	public GameObject param;
	public string functionName;
	public string componentName;
	
	private bool paused;
	
	public void Pause()
	{
		paused = true;
	}

	public void Resume()
	{
		paused = false;
	}
	
	private void OnEnable()
	{
		if (paused) return;
		if (target == null || string.IsNullOrEmpty(functionName) ||
		    string.IsNullOrEmpty(componentName)) return;

		var comp = target.GetComponent(componentName);
		var func = comp.GetType().GetMethod(functionName);
		if (param == null)
		{
			func.Invoke(comp, null);
		}
		else
		{
			func.Invoke(comp, new [] { param });
		}
	}
}
