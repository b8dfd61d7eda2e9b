/*
 * Navigation button: a click shows its view through UIMap. Registering under viewName lets UIMap
 * mark the button selected while that view's node is on the shown chain.
 */
using UnityEngine;

public class UIMapButton : MonoBehaviour, IUISelectable<UIMapButton>
{
    public string viewName = string.Empty;
    public string detailedViewName = string.Empty;
    public UISelectBase selectable;
    public bool isEnabled = true;
    public bool isRegist = true;
    public bool selected
    {
        get { return selectable ? selectable.selected : false; }
        set { if (selectable) selectable.selected = value; }
    }
    protected virtual void Awake()
    {
        // Registration needs a selectable to carry the selected state.
        if (selectable && isRegist)
        {
            UIMap.RegisterButton(this);
        }
        if (GetComponent<UIButton>())
        {
            GetComponent<UIButton>().isEnabled = isEnabled;
        }
    }

    public virtual void OnClick()
    {
        // Shows pistolTab first; ShowNode's per-frame lock then makes the Show below do nothing in
        // the same frame.
        if (this.gameObject.name == "Button - Shop")
        {
            UIMap.Show("pistolTab");
        }
        if (gameObject.activeInHierarchy && isEnabled)
        {
            if (!string.IsNullOrEmpty(detailedViewName))
            {
                UIMap.Show(detailedViewName);
            }
            else if (!string.IsNullOrEmpty(viewName))
            {
                UIMap.Show(viewName);
            }
        }
    }
}
