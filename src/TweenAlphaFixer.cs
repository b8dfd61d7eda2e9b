/*
 * Restores the widget color captured in Awake each time the object is enabled.
 */
using UnityEngine;

public class TweenAlphaFixer : MonoBehaviour
{
    UIWidget widget;
    Color startColor;

    void Awake()
    {
        widget = GetComponent<UIWidget>();
        startColor = widget.color;
    }

    void OnEnable()
    {
        widget.color = startColor;
    }
}
