/*
 * Decides in Awake whether Target ends up active: showAfterBack when UserPreferences.backToMenu is
 * set, otherwise showAtStart. When that is true, it first calls a named public method, by
 * reflection, on a named component of each targets entry. When Target is unset, nothing happens.
 */
using UnityEngine;
using System.Reflection;

public class ActivateAfterBackToMenu : MonoBehaviour
{
    public bool showAfterBack;
    public bool showAtStart;
    public GameObject Target;
    
    public GameObject[] targets;
    public string[] messages;
    public string[] components;
    public GameObject[] parameters;

    void Awake()
    {
        if (Target != null)
        {
            bool active = UserPreferences.backToMenu ? showAfterBack : showAtStart;
			if (active) {
				// messages drives the loop, and components, parameters and targets are read at the
				// same index, so each must be at least as long as messages.
				for (int i = 0; i < messages.Length; i++) {
					string message = messages[i];
					string componentName = components[i];
				
					GameObject parameter = parameters[i];
					GameObject targetObject = targets[i];
					Component component = targetObject.GetComponent(componentName);
					MethodInfo mi = component.GetType().GetMethod(message);
					if (parameter == null) {
						mi.Invoke(component, null);
					} else {
						// A non-null parameters entry is passed as the only argument, so the named
						// method must take one parameter that accepts a GameObject.
						mi.Invoke(component, new object[1] {parameter});
					}
				}
			}
            Target.SetActive(active);
        }
    }
}
