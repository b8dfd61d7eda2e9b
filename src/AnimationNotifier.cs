/*
 * Broadcasts the ANIM_FINISHED event through Evt.Dispatch, with no payload, whenever
 * NotifyAnimFinished is called.
 */
using UnityEngine;



public class AnimationNotifier : MonoBehaviour
{
    /* EVENTS */
    public struct Event
    {
        public const string ANIM_FINISHED = "EventsCaller.ANIM_FINISHED";
    }

    /* PUBLIC */

    public void NotifyAnimFinished()
    {
        Evt.Dispatch( Event.ANIM_FINISHED );
    }
}
