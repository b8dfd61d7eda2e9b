using System.Reflection;
using UnityEngine;

/// <summary>
/// While enabled, a click calls the method functionName of the component named componentName on
/// target.
/// </summary>
public class UIButtonMessageParam : MonoBehaviour
{
	public GameObject target;
	public string componentName;
	public string functionName;

	private void OnClick()
	{
		if (!enabled)
		{
			return;
		}

		foreach (MonoBehaviour component in target.GetComponents<MonoBehaviour>())
		{
			if (component.GetType().Name == componentName)
			{
				MethodInfo method = component.GetType().GetMethod(functionName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
				method.Invoke(component, null);
				return;
			}
		}
	}
}
