/*
 * Shows one of a set of objects as selected by setting the alpha of the UIWidgets on it and its
 * children to 1 and those on every other listed object to 0. Widgets whose GameObject also has a
 * BoxCollider keep their alpha.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityHelpers;
using System.Linq;

public class RadioObjectsGroup : MonoBehaviour
{
    public GameObject[]    radioButtonObjects;

    private void DeselectAll()
    {
        foreach (var obj in radioButtonObjects)
        {
            var widgets = obj.GetComponentSOnSelfOrInChilds<UIWidget>();
            SetWidgetAlpha(widgets, 0.0f);
        }
    }

    private void SetWidgetAlpha(List<UIWidget> widgets, float value)
    {
        var widgetCount = widgets.Count();
        UIWidget widget = null;
        for (int i = 0; i < widgetCount; ++i)
        {
            widget = widgets[i];
            if (widget != null && widget.gameObject.GetComponent<BoxCollider>() == null)
            {
                widget.alpha = value;
            }
        }
    }

    /// <summary>
    /// Returns false and changes nothing when go is not in radioButtonObjects.
    /// </summary>
    public bool SelectObject(GameObject go)
    {
        if (radioButtonObjects != null && radioButtonObjects.Contains(go))
        {
            DeselectAll();
            SetWidgetAlpha(go.GetComponentSOnSelfOrInChilds<UIWidget>(), 1.0f);
            return true;
        }
        else
        {
            return false;
        }        
    }

    /// <summary>
    /// Accepts 0 through Length - 1; the object at that index is then selected through
    /// SelectObject, which deselects all again itself.
    /// </summary>
    public bool SelectIndex(int index)
    {
        if (radioButtonObjects != null && index < radioButtonObjects.Length && index > -1)
        {
            DeselectAll();
            SelectObject(radioButtonObjects[index]);
            return true;
        }
        else
        {
            return false;
        }
    }
}
