/*
 * Slides the scene's top and bottom strip objects between their starting position and a
 * "destination" marker under each strip's parent. The direction alternates on each call through a
 * static flag shared by all instances. On the first run it records the start positions by
 * instantiating copies of the destination markers, named "original", at the strips' current
 * positions. While each two-second eased move runs, a Schedule started on that strip calls
 * SwitchNavigator.MarkAsChangedRecursive, and it is aborted when that strip's move finishes.
 */
using UnityEngine;
using UnityHelpers;

[System.Serializable]
public class EnemyCommandTogglMovieStrips : EnemyCommand
{
    /// <summary>
    /// Shared across all instances and never reset here, so the direction alternates globally:
    /// false moves toward destination, true moves back to the recorded original.
    /// </summary>
    protected static bool toggle = false;
    public static string CommandName()
    {
        return "ToggleMovieStrips";
    }

    protected override EnemyCommand InitClone(EnemyCommand other)
    {
        return other;
    }

    public override void StartCommand(Enemy enemy)
    {
        base.StartCommand(enemy);

        GameObject topStrip = GameObject.Find("topStrip");
        GameObject bottomStrip = GameObject.Find("bottomStrip");

        GameObject topStripAux = topStrip.transform.parent.gameObject;
        GameObject bottomStripAux = bottomStrip.transform.parent.gameObject;

        GameObject destinationTopStrip = topStripAux.FindGameObjectWithNameInChilds("destination");

        GameObject destinationBottomStrip = bottomStripAux.FindGameObjectWithNameInChilds("destination");


        GameObject updateTopStrip = topStripAux.FindGameObjectWithNameInChilds("original");
        GameObject updateBottomStrip = bottomStripAux.FindGameObjectWithNameInChilds("original");

        // Copies are created only when neither "original" marker exists; later calls find and
        // reuse them, so the recorded start positions stay fixed.
        if (updateTopStrip == null && updateBottomStrip == null)
        {
            updateTopStrip = GameObject.Instantiate(destinationTopStrip);
            // Parenting the copy beside the destination marker keeps both in the same local space,
            // so the localPosition values read below can be compared directly.
            updateTopStrip.transform.parent = destinationTopStrip.transform.parent;

            // World position is set after parenting, which places the marker exactly where the
            // strip currently sits.
            updateTopStrip.transform.position = topStrip.transform.position;
            updateTopStrip.name = "original";

            updateBottomStrip = GameObject.Instantiate(destinationBottomStrip);
            updateBottomStrip.transform.parent = destinationBottomStrip.transform.parent;
            updateBottomStrip.transform.position = bottomStrip.transform.position;
            updateBottomStrip.name = "original";
        }
        Vector3 destTop = destinationTopStrip.transform.localPosition;
        Vector3 destBottom = bottomStripAux.FindGameObjectWithNameInChilds("destination").transform.localPosition;

        Vector3 originalTop = updateTopStrip.transform.localPosition;
        Vector3 orignalBottom = updateBottomStrip.transform.localPosition;

        if (topStrip && bottomStrip)
        {
            Schedule topStripSchedule = new Schedule(new Call(() =>
            {
                SwitchNavigator.MarkAsChangedRecursive(topStrip);
            }));

            Schedule bottomStripSchedule = new Schedule(new Call(() =>
            {
                SwitchNavigator.MarkAsChangedRecursive(bottomStrip);
            }));

            ActionEase topStripAnimation;
            ActionEase bottomStripAnimation;

            // Moving back eases in exponentially and moving out eases out exponentially, each over
            // 2 seconds.
            if (toggle)
            {
                topStripAnimation = new EaseExponentialIn(
                    new MoveLocalTo(originalTop, 2f, true));

                bottomStripAnimation = new EaseExponentialIn(
                   new MoveLocalTo(orignalBottom, 2f, true));
            }
            else
            {
                topStripAnimation = new EaseExponentialOut(
                    new MoveLocalTo(destTop, 2f, true));

                bottomStripAnimation = new EaseExponentialOut(
                    new MoveLocalTo(destBottom, 2f, true));
            }

            // Flipped before the moves start, so the next call reverses whichever direction was
            // chosen here.
            toggle = !toggle;

            topStripSchedule.Start(topStrip);
            bottomStripSchedule.Start(bottomStrip);
            // Each sequence aborts its own strip's schedule once the move finishes, so the change
            // marking stops with the animation.
            new Sequence(new FiniteTimeAction[]{
                    topStripAnimation,
                    new Call(()=>{
                        topStripSchedule.Abort();
                    })
                }).Start(topStrip);

            new Sequence(new FiniteTimeAction[]{
                    bottomStripAnimation,
                    new Call(()=>{
                        bottomStripSchedule.Abort();
                    })
                }).Start(bottomStrip);
        }

        // Set right away, without waiting for the two-second moves to end.
        isDone = true;
    }

    public override void FixedUpdate()
    {

    }
}
