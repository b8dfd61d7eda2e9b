/*
 * Extension helpers for Unity hierarchies. They walk a GameObject and its descendants depth-first
 * to find the first or all objects matching a tag, a name, a substring or a component type. They
 * also provide lazy enumerators over descendants, get-or-add component access, reparenting that
 * keeps local transform values, a recursive UIWidget alpha setter and a hex formatter for colours.
 * Every search starts at the given object itself, while the Enumerate methods yield descendants
 * only.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityHelpers
{
	public static class GameObjectExtensions
	{
// SECTION Extend GameObject

        public static GameObject FindGameObjectWithTagInChilds(this GameObject gameObject, string tag)
        {
            // The object itself is tested first, then each child subtree in order; the first hit
            // ends the search, and null means no match anywhere.
            if (gameObject.tag.Equals(tag))
            {
                return gameObject;
            }

            foreach (Transform child in gameObject.transform)
            {
                var result = FindGameObjectWithTagInChilds(child.gameObject, tag);
                if (result != null) return result;
            }

            return null;
        }

	    /// <summary>
	    /// The name comparison is exact and case-sensitive; otherwise the search works like the tag
	    /// search above.
	    /// </summary>
	    public static GameObject FindGameObjectWithNameInChilds(this GameObject gameObject, string name)
        {
            if (gameObject.name.Equals(name))
            {
                return gameObject;
            }

            foreach (Transform child in gameObject.transform)
            {
                var result = FindGameObjectWithNameInChilds(child.gameObject, name);
                if (result != null) return result;
            }

            return null;
        }

        /// <summary>
        /// Collects every match, not just the first. The list is in pre-order: the object itself
        /// comes before its children's results.
        /// </summary>
        public static List<GameObject> FindAllGameObjectsWithNameInChilds(this GameObject gameObject, string name)
        {
	        var collectedGameObjects = new List<GameObject>();
            if (gameObject.name.Equals(name))
            {
                collectedGameObjects.Add(gameObject);
            }

            foreach (Transform child in gameObject.transform)
            {
                collectedGameObjects.AddRange(FindAllGameObjectsWithNameInChilds(child.gameObject, name));
            }

            return collectedGameObjects;
        }

	    public static List<GameObject> FindAllGameObjectsContainingStringInChilds(this GameObject gameObject, string name)
	    {
		    var collectedGameObjects = new List<GameObject>();
		    // string.Contains is an ordinal, case-sensitive substring test, so an empty search
		    // string matches every object in the subtree.
		    if (gameObject.name.Contains(name))
		    {
			    collectedGameObjects.Add(gameObject);
		    }

		    foreach (Transform child in gameObject.transform)
		    {
			    collectedGameObjects.AddRange(FindAllGameObjectsContainingStringInChilds(child.gameObject, name));
		    }

		    return collectedGameObjects;
	    }

        public static List<T> FindAllGameObjectsWithComponentInChilds<T>(this GameObject gameObject) where T : Component
        {
            var collectedComponents = new List<T>();
            // GetComponent returns at most one component per object, so an object with two
            // components of type T contributes only one.
            var component = (T) gameObject.GetComponent(typeof (T));
            if (component != null)
            {
                collectedComponents.Add(component);
            }

            foreach (Transform child in gameObject.transform)
            {
                collectedComponents.AddRange(FindAllGameObjectsWithComponentInChilds<T>(child.gameObject));
            }

            return collectedComponents;
        }

	    /// <summary>
	    /// Returns the first T found in pre-order, beginning with the object itself.
	    /// </summary>
	    public static T FindGameObjectWithComponentInChilds<T>(this GameObject gameObject) where T : Component
	    {
		    T result = (T) gameObject.GetComponent (typeof(T)) ;
		    if (result != null)
			    return result;
       
		    foreach (Transform child in gameObject.transform)
		    {
			    result = FindGameObjectWithComponentInChilds<T>(child.gameObject);
			    if (result != null)
				    return result;
		    }
       
		    return null;
	    }
		
	    /// <summary>
	    /// Assigning parent keeps the world pose, so local position, scale and rotation would
	    /// change; saving them first and writing them back keeps the same offsets relative to the
	    /// new parent. This is a plain static method, not an extension.
	    /// </summary>
	    public static void SetParentWithoutChangingLocalTransformations(Transform parent, Transform child)
	    {
		    Vector3 oldPosition = child.localPosition;
		    Vector3 oldScale = child.localScale;
		    Quaternion oldRotation = child.localRotation;
           
		    child.parent = parent;
			
		    child.localPosition = oldPosition;
		    child.localScale = oldScale;
		    child.localRotation = oldRotation;
	    }

	    /// <summary>
	    /// Get-or-add: returns the existing T, or adds a new one when none is present.
	    /// </summary>
	    public static T SafeComponent<T>(this GameObject gameObject) where T : Component
	    {
		    var result = gameObject.GetComponent<T>();
		    if (result == null)
			    result = gameObject.AddComponent<T>();
			
		    return result;
	    }

	    public static T GetComponentOnSelfOrInChilds<T>(this GameObject gameObject) where T : Component
	    {
		    var result = gameObject.GetComponent<T>();
		    if (result == null)
			    result = gameObject.GetComponentInChildren<T>();
			
		    return result;
	    }
	    /// <summary>
	    /// Same pre-order collection as FindAllGameObjectsWithComponentInChilds, using the generic
	    /// GetComponent.
	    /// </summary>
	    public static List<T> GetComponentSOnSelfOrInChilds<T>(this GameObject gameObject) where T : Component
	    {
			var collectedComponents = new List<T>();
		    var component = gameObject.GetComponent<T>();
		    if (component != null)
		    {
			    collectedComponents.Add(component);
		    }

		    foreach (Transform child in gameObject.transform)
		    {
				collectedComponents.AddRange(GetComponentSOnSelfOrInChilds<T>(child.gameObject));
		    }

			return collectedComponents;
	    }


//*** Rekurencyjny enumerator

        public static IEnumerable<Transform> Enumerate(this Transform transform)
        {
            foreach (Transform child in transform)
            {
                yield return child;
                foreach (Transform grandchild in child.Enumerate())
                    yield return grandchild;
            }
        }

	    /// <summary>
	    /// Same order as the Transform version, yielding GameObjects; the root object is excluded.
	    /// </summary>
	    public static IEnumerable<GameObject> Enumerate(this GameObject gameObject)
	    {
		    foreach (Transform child in gameObject.transform)
		    {
			    yield return child.gameObject;
			    foreach (Transform grandchild in child.Enumerate())
				    yield return grandchild.gameObject;
		    }
	    }

	    public static IEnumerable<GameObject> Enumerate(this Component component)
	    {
		    return component.gameObject.Enumerate();
	    }

	    /// <summary>
	    /// Yields only descendants that have a T, but it still descends through children without
	    /// one, so matches nested under non-matching objects are found.
	    /// </summary>
	    public static IEnumerable<GameObject> Enumerate<T>(this GameObject gameObject) where T : Component
	    {
		    foreach (Transform child in gameObject.transform)
		    {
				var childGameObj = child.gameObject;
				T component = childGameObj.GetComponent<T>();
				if (component != null)
					yield return childGameObj;
				foreach (var grandchild in childGameObj.Enumerate<T>())
					yield return grandchild;
		    }
	    }
	    public static IEnumerable<GameObject> Enumerate<T>(this Component component) where T : Component
	    {
		    return component.gameObject.Enumerate<T>();
	    }
//end**** Rekurencyjny enumerator

		public static void SetAlphaRecirsive(this GameObject gameObject, float alpha)
		{
			// Sets alpha on a UIWidget, if present, for the object and every descendant.
			var widget = gameObject.GetComponent<UIWidget>();
			if (widget != null)
			{
				widget.alpha = alpha;
			}
			
			foreach (Transform child in gameObject.transform)
			{
				child.gameObject.SetAlphaRecirsive(alpha);
			}
		}

	    //SECTIOn colors

	    //return hex value
	    public static string ToHexString(this Color color)
	    {
		    // Converting to Color32 turns each channel into a byte, so Color.red becomes FF0000.
		    // Alpha is left out, giving six uppercase hex digits.
		    Color32 col = color;
		    String s = col.r.ToString("X2") + col.g.ToString("X2") + col.b.ToString("X2");
		    return s;
	    }
	}
}
