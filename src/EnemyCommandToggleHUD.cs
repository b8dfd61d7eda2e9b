/*
 * Flips the HUD between shown and hidden and keeps related state in step. Boosts are paused while
 * the HUD is hidden, and the aim view and weapon and hand visibility events follow the HUD's new
 * state. It acts only when more than one scene is loaded and otherwise logs an error; either way
 * it finishes immediately.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityHelpers;

[System.Serializable]
public class EnemyCommandToggleHUD : EnemyCommand
{
    public static string CommandName()
    {
        return "ToggleHUD";
    }

    protected override EnemyCommand InitClone(EnemyCommand other)
    {
        return other;
    }

    public override void StartCommand(Enemy enemy)
    {
        base.StartCommand(enemy);
        if (SceneManager.sceneCount > 1)
        {
            var HUDEnabled = UIManager.Instance.IsHUDEnabled();

            if (HUDEnabled)
            {
                UIManager.Instance.HideHUD();
            }
            else
            {
                UIManager.Instance.ShowHUD();
            }

            // HUDEnabled holds the state before toggling, so true here means the HUD was just
            // hidden and boosts get paused.
            PlayerManager.instance.boostsArePaused = HUDEnabled;
            if (!HUDEnabled)
            {
                Evt.Dispatch("enableAimView");
                Evt.Dispatch("MakeWeaponsAndHandVisible");
            }
            else
            {
                Evt.Dispatch("disableAimView");
                Evt.Dispatch("MakeWeaponsAndHandInvisible");
            }
        }
        else
        {
            DDebug.LogError("UI could have not show or hide properly", LogTags.ALL);
        }
        isDone = true;
    }

    public override void FixedUpdate()
    {

    }
}
