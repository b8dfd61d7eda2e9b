using UnityHelpers;
using UnityEngine;

/// <summary>
/// Toggles the developer mode UI.
/// </summary>
public class ShowDeveloperUi : MonoBehaviour
{

    public DeveloperModeUi developerModeUi;

    void OnClick()
    {
        // Each click flips visibility.
        developerModeUi.show = !developerModeUi.show;
    }

}
