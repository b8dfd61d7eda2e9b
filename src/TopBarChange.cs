/*
 * Switches among four sprites so that at most one shows for the current selection and hover state.
 * Setting selected records the state, hides all four, then shows highlight or normal. OnHover
 * hides all four and, while the pointer is over, picks the hover sprite for the recorded state,
 * otherwise the plain one. Null sprites are skipped everywhere.
 */
using UnityEngine;

/// <summary>
/// Topbar items which change icons based on selection state
/// </summary>
public class TopBarChange : UISelectBase
{
    public UISprite normal;
    public UISprite highlight;
    public UISprite hoverNormal;
    public UISprite hoverHighlight;
    protected bool _selected;

    public override bool selected
    {
        // This reads back highlight's visibility, not _selected, so a selected item reports false
        // while hoverHighlight is showing.
        get { return highlight != null ? highlight.enabled : false; }
        set
        {
            _selected = value;
            DisableAll();
            if(highlight != null)
                highlight.enabled = value;
            if(normal != null)
                normal.enabled = !value;
        }
    }

    public void OnHover(bool isOver)
    {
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
        if(normal != null)
            normal.enabled = false;

        if(highlight != null)
            highlight.enabled = false;

        if(hoverNormal != null)
            hoverNormal.enabled = false;

        if(hoverHighlight != null)
            hoverHighlight.enabled = false;
    }
}
