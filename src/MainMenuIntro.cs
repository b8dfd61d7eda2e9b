/*
 * Slides UI elements in from off-screen each time the object is enabled. Each element is pushed
 * 2000 units toward its side, then after a staggered delay it is eased back to the local position
 * captured on the first enable. sides[i] picks the direction for elements[i], so both arrays must
 * be the same length or nothing animates.
 */
using UnityEngine;
using UnityHelpers;
using Random = System.Random;

public class MainMenuIntro : MonoBehaviour
{
    public GameObject[] elements;
    public AudioClip sound;

    /// <summary>
    /// Up1, Down2, Left3, Right4
    /// </summary>
    public int[] sides;

    private bool soundPlayed = false;
    
    private Vector3[] orgPositions;

    void OnEnable()
    {
        if (elements.Length != sides.Length)
            return;

        // Positions are recorded only once, so a later enable returns elements to their first-seen
        // places even if an earlier intro was cut off.
        if (orgPositions == null)
        {
            orgPositions = new Vector3[elements.Length];

            for (int i = 1; i <= elements.Length; i++)
            {
                var el = elements[i-1];
                orgPositions[i-1] = el.transform.localPosition;
            }
        }
        

        float introDelay = 0.2f;
        float elementDelay = 0.1f;
        
        for (int i = 1; i <= elements.Length; i++)
        {
            var side = sides[i-1];

            var el = elements[i-1];
            var orgPos = orgPositions[i-1];

            Vector3 unit = Vector3.up;
            // Values outside 1 to 4 keep the upward default.
            switch (side)
            {
                case 1:
                    unit = Vector3.up;
                    break;
                case 2:
                    unit = Vector3.down;
                    break;
                case 3:
                    unit = Vector3.left;
                    break;
                case 4:
                    unit = Vector3.right;
                    break;
            }
            el.transform.localPosition += unit*2000f;

            // Element i (counting from 1) starts after 0.2 + 0.1·i seconds, e.g. 0.3 s for the
            // first element and 0.5 s for the third.
            var delayAction = new DelayTime(introDelay + elementDelay * i);
            var moveAction = new UnityHelpers.MoveLocalTo(orgPos, 0.3f); 
            var easeMove = new EaseExponentialOut(moveAction);
            var call = new Call(delegate
            {
                if (!soundPlayed && sound != null)
                {
                    Delayed.Call(0.2f, delegate
                    {
                        NGUITools.PlaySound(sound);
                    });
                        
                }
                // The flag flips on every call, so the sound is scheduled 0.2 s later for the
                // first, third, fifth element and so on; the flag is not reset between enables.
                soundPlayed = !soundPlayed;
            });
            var seq = new Sequence(delayAction, call, easeMove);
            seq.Start(el);
        }
    }

}
