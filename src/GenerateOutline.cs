/*
 * At start, clones this object as a child, puts the outline material on the clone's
 * SkinnedMeshRenderer, then removes every other component from the clone.
 */
using UnityEngine;

public class GenerateOutline : MonoBehaviour {
	
	public Material outlineMaterial;
	
	void Start () {
		GameObject outlineObject = (GameObject)Instantiate(gameObject, transform.position, transform.rotation);
		Destroy(outlineObject.GetComponent<GenerateOutline>());
		outlineObject.GetComponent<SkinnedMeshRenderer>().material = outlineMaterial;
		outlineObject.name = gameObject.name + "Outline";
		outlineObject.transform.parent = transform;
		
		foreach (Component component in outlineObject.GetComponents<Component>()) {
			// Only Transform and SkinnedMeshRenderer survive on the clone; scripts, colliders and
			// any other components are destroyed.
			if(component as Transform == null && component as SkinnedMeshRenderer == null) {
				Destroy(component);
			}
		}
	}
}
