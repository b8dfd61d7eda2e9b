/*
 * Shows selection through sprite visibility: selecting shows either the highlight or the normal
 * sprite, and hover swaps in the hover variant that matches the stored selection.
 */
using UnityEngine;

public abstract class UISelectBase : MonoBehaviour, IUISelectable<UISelectBase> {
    public abstract bool selected { get; set; }
}

public class UISelectSprite : UISelectBase {
    public UISprite normal;
    public UISprite highlight;
    public UISprite hoverNormal;
    public UISprite hoverHighlight;
    public override bool selected { 
        get {
            // Reads sprite state rather than _selected, so it reports false when there is no
            // highlight sprite, even after being set to true.
            return highlight ? highlight.enabled : false;
        }
        set {
            _selected = value;
            DisableAll();                     
            if (highlight) highlight.enabled = value;
            if (normal) normal.enabled = !value;
        }
    }
    /// <summary>
    /// Stored for OnHover, which uses it to pick the highlight pair or the normal pair.
    /// </summary>
    protected bool _selected;
    /// <summary>
    /// Entering shows the hover variant, falling back to the plain sprite; leaving shows the plain
    /// sprite.
    /// </summary>
    public void OnHover(bool isOver)
    {
        // Everything is turned off first, so only one of the four sprites ends up on, or none when
        // the fallback sprite is missing.
        DisableAll();
        if (_selected)
        {
            if (isOver && hoverHighlight != null)
                hoverHighlight.enabled = true;
            else if (highlight != null)
                highlight.enabled = true;
        }
        else
        {
            if (isOver && hoverNormal != null)
                hoverNormal.enabled = true;
            else if (normal != null)
                normal.enabled = true;
        }
    }
    protected void DisableAll()
    {
        if (normal) normal.enabled = false;
        if (highlight) highlight.enabled = false;
        if (hoverNormal) hoverNormal.enabled = false;
        if (hoverHighlight) hoverHighlight.enabled = false;
    }
}
