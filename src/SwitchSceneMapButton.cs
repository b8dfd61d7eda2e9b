/*
 * Loads the main menu with a view name chosen on click. A name given through SetViewName wins;
 * otherwise the current world name is used when mapCurrWorld is set, and viewName when it is not.
 */
using UnityEngine;

/// <summary>
/// Switch scene
/// </summary>
public class SwitchSceneMapButton : MonoBehaviour
{
    public string sceneName = string.Empty;
    public string viewName = string.Empty;
    [Tooltip("when this field is checked - 'View Name' is ignored")]
    public bool mapCurrWorld = false;
    private bool setted = false;
    private string view = "";

    void OnClick()
    {
        if (!setted)
        {
            if (mapCurrWorld)
            {
                view = UserPreferences.WorldName;
            }
            else
            {
                view = this.viewName;
            }

            setted = false;
        }

        SceneLoader.Instance.LoadMainMenu(view);
    }

    public void SetViewName(string sViewName)
    {
        setted = true;
        // After this call, later clicks keep using this value, because the flag is never cleared.
        view = sViewName;
    }
}
