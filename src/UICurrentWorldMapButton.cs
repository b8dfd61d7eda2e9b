using UnityEngine;

/// <summary>
/// Always opens the map view named by the saved world, whatever viewName held before.
/// </summary>
public class UICurrentWorldMapButton : UIMapButton
{
    /*!
     * \brief 
     *      Called manually via NGUI inspector's UIButtonMessage component
     * \details
     *      Hides all map views and shows the one requested
     */
    public void OnClick()
    {
        if (gameObject.activeInHierarchy && isEnabled)
        {
            viewName = UserPreferences.WorldName;
            UIMap.Show(viewName);
        }
    }

    /// <summary>
    /// Copies this button's enabled state to the NGUI UIButton so the visuals match.
    /// </summary>
    void Awake()
    {
        if (this.GetComponent<UIButton>())
        {
            this.GetComponent<UIButton>().isEnabled = isEnabled;
        }
    }
}
