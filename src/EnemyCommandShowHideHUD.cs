using UnityEngine.SceneManagement;

/// <summary>
/// The HUD command in its set form: where the toggle flips the HUD, ShowHideHUD puts it in the
/// state asked for, with the same boosts, aim view and weapon visibility that go with it.
/// </summary>
[System.Serializable]
public class EnemyCommandShowHideHUD : EnemyCommandToggleHUD
{
    public static void ShowHideHUD(bool show)
    {
        // As with the toggle, the HUD scene must be loaded beside the level.
        if (SceneManager.sceneCount > 1)
        {
            if (show)
            {
                UIManager.Instance.ShowHUD();
            }
            else
            {
                UIManager.Instance.HideHUD();
            }

            PlayerManager.instance.boostsArePaused = !show;
            Evt.Dispatch(show ? "enableAimView" : "disableAimView");
            Evt.Dispatch(show ? "MakeWeaponsAndHandVisible" : "MakeWeaponsAndHandInvisible");
        }
        else
        {
            DDebug.LogError("UI could have not show or hide properly", LogTags.ALL);
        }
    }
}
