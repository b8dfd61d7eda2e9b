/*
 * Each time the object is enabled, clears the UIWidget's anchor after a 0.2 second delay, so the
 * widget no longer follows an anchor target.
 */
using UnityEngine;
using UnityHelpers;

[RequireComponent(typeof(UIWidget))]
public class DisableWidgetAnchorOnEnable : MonoBehaviour 
{
    UIWidget widget;
    
    void Awake()
    {
        widget = GetComponent<UIWidget>();
    }

    void OnEnable()
    {
        Delayed.Call(0.2f, () => {
            widget.SetAnchor(null);
        });
    }
}
