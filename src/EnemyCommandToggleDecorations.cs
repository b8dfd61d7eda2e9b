/*
 * Dispatches a ToggleEnemyDecoration event with a localized header and description and finishes at
 * once. When the header key is "enemyUnlockedHeader", it also shows a tutorial guide chosen by the
 * current mission's key.
 */
using UnityEngine;
using UnityHelpers;

[System.Serializable]
public class EnemyCommandToggleDecorations : EnemyCommand
{
    public string header;
    public string description;

    public static string CommandName()
    {
        return "ToggleDecorations";
    }

    protected override EnemyCommand InitClone(EnemyCommand other)
    {
        (other as EnemyCommandToggleDecorations).clone = true;
        (other as EnemyCommandToggleDecorations).header = header;
        (other as EnemyCommandToggleDecorations).description = description;

        return other;
    }

    public override void StartCommand(Enemy enemy)
    {
        base.StartCommand(enemy);
        // header and description hold localization keys, which are resolved here before dispatch.
        Evt<string, string>.Dispatch("ToggleEnemyDecoration", Localization.Get(this.header, true), Localization.Get(this.description, true));
        isDone = true;

        var missionID = ChallengeBalance.instance.currentMission.UniqueKey;
        Debug.Log("enemey header =  " + header + "enemey des = " + description);
        // Only two mission keys map to guides, GUIDE_KEY3 and GUIDE_KEY6 respectively; any other
        // mission shows no guide even with the unlocked header.
        if (header == "enemyUnlockedHeader")
        {
            if (missionID == "StartTutorialAllInOne")
            {
                Evt<string>.Dispatch(GuideManager.SHOW_GUIDE, GuideManager.instance.GUIDE_KEY3);
            }
            else if (missionID == "Start_666")
            {
                Evt<string>.Dispatch(GuideManager.SHOW_GUIDE, GuideManager.instance.GUIDE_KEY6);
            }
        }
    }

    public override void FixedUpdate()
    {

    }
}
