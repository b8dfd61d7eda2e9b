/*
 * On click, leaves for the main menu through PlayerManager with the false flag.
 */
using UnityEngine;

public class GameButtonBackToMainMenu : MonoBehaviour
{
    void OnClick()
    {
        PlayerManager.instance.ExitToMainMenu(false);
    }
}
