/*
 * On click, toggles the developer options menu, but only while DeveloperOptions reports the
 * options unlocked.
 */
using UnityEngine;

public class DeveloperButtonToggle : MonoBehaviour
{
    void OnClick()
    {
        if (DeveloperOptions.DevelopersOptionsUnlocked)
        {
            MenuDeveloperOptions.Instance.Toggle();
        }
    }
}
