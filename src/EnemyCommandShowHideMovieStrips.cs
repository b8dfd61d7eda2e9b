using UnityEngine;
using UnityHelpers;

/// <summary>
/// The movie strips command in its set form: ShowHideMovieStrips slides the strips to their
/// "destination" markers (shown) or back to their "original" places (hidden) over the given time,
/// and leaves the toggle's shared state saying where they are.
/// </summary>
[System.Serializable]
public class EnemyCommandShowHideMovieStrips : EnemyCommandTogglMovieStrips
{
    public static void ShowHideMovieStrips(bool show, float duration)
    {
        GameObject topStrip = GameObject.Find("topStrip");
        GameObject bottomStrip = GameObject.Find("bottomStrip");
        if (topStrip == null || bottomStrip == null)
        {
            return;
        }

        MoveStrip(topStrip, show, duration);
        MoveStrip(bottomStrip, show, duration);
        toggle = show;
    }

    private static void MoveStrip(GameObject strip, bool show, float duration)
    {
        GameObject stripAux = strip.transform.parent.gameObject;
        GameObject destination = stripAux.FindGameObjectWithNameInChilds("destination");
        GameObject original = stripAux.FindGameObjectWithNameInChilds("original");

        // The first move marks where the strip started, as the toggle does.
        if (original == null)
        {
            original = GameObject.Instantiate(destination);
            original.transform.parent = destination.transform.parent;
            original.transform.position = strip.transform.position;
            original.name = "original";
        }

        Vector3 target = (show ? destination : original).transform.localPosition;
        ActionEase slide = show
            ? (ActionEase)new EaseExponentialOut(new MoveLocalTo(target, duration, true))
            : new EaseExponentialIn(new MoveLocalTo(target, duration, true));

        Schedule markChanged = new Schedule(new Call(() =>
        {
            SwitchNavigator.MarkAsChangedRecursive(strip);
        }));
        markChanged.Start(strip);
        new Sequence(new FiniteTimeAction[]{
                slide,
                new Call(() => {
                    markChanged.Abort();
                })
            }).Start(strip);
    }
}
