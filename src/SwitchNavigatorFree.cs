/*
 * Runs a looping carousel in which each item sits on one of an ordered list of slot transforms and
 * takes that slot's world position and local scale. Init finds the off-screen slot's index,
 * StretchItems places the items with currentItem at 0, and SwitchCommon shifts every item's slot
 * by one step with wrap-around, animating or snapping each one. Items beyond the number of slots
 * are stacked on the off-screen slot. An animated switch holds switchInProgress for
 * switchDuration, while currentItem and onSwitchEnd update a third of the way in.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityHelpers;
#pragma warning disable 0108 // hides inherited member keyword

public class SwitchNavigatorFree : MonoBehaviour
{
    [NonSerialized, HideInInspector]
    public List<GameObject> itemsGraphics = new List<GameObject>();
    /// <summary>
    /// Slots in display order; offScreenTransform1 must be one of them, otherwise offScreen1 stays
    /// 0.
    /// </summary>
    public Transform[] navigatePointsInOrder;
    public Transform offScreenTransform1;

    private int offScreen1;

    public int currentItem { get; private set; }

    public float switchDuration = 0.3f;

    private bool switchInProgress = false;

    public delegate void OnSwitchEnd();
    public delegate void OnSwitchImmediatelly();

    [NonSerialized, HideInInspector]
    public OnSwitchEnd onSwitchEnd;
    [NonSerialized, HideInInspector]
    public OnSwitchImmediatelly onSwitchImmediatelly;

    private bool inited = false;

    public void Init()
    {
        if (inited)
            return;
        inited = true;

        // Records where offScreenTransform1 sits in the slot list; the slot mapping uses that
        // index as the point where extra items pile up.
        for (int i = 0; i < navigatePointsInOrder.Length; i++)
        {
            if (offScreenTransform1 == navigatePointsInOrder[i])
                this.offScreen1 = i;
        }
    }

    private void Start()
    {
        Init();
    }

    public void StretchItems()
    {
        if (itemsGraphics == null || navigatePointsInOrder == null)
            return;

        // diff is how many more items there are than slots, which is how many extra items share
        // the off-screen slot.
        int diff = itemsGraphics.Count - navigatePointsInOrder.Length;
        if (diff < 0)
        {
            DDebug.LogError("Amount of graphic items should be grather than " + itemsGraphics.Count, LogTags.UI);
        }

        int i = 0;
        foreach (GameObject obj in itemsGraphics)
        {
            // Before offScreen1 an item takes its own index, the next diff + 1 items share
            // offScreen1, and later items shift back by diff. With 7 slots, offScreen1 at 3 and 10
            // items, items 0-2 take slots 0-2, items 3-6 all take slot 3, and items 7-9 take slots
            // 4-6.
            int adaptiveOffset;
            if (i < offScreen1)
                adaptiveOffset = i;
            else if (i - offScreen1 <= diff)
                adaptiveOffset = offScreen1;
            else
                adaptiveOffset = i - diff;

            // The slot's world position but only its local scale are copied, so any parent scale
            // above the slot is not carried over.
            Vector3 position = navigatePointsInOrder[adaptiveOffset].position;
            Vector3 scale = navigatePointsInOrder[adaptiveOffset].localScale;

            obj.transform.position = position;
            obj.transform.localScale = scale;

            i++;
            MarkAsChangedRecursive(obj);
        }

        currentItem = 0;
    }

    private UIWidget SpriteFromObject(GameObject obj)
    {
        var sprite = obj.GetComponent<UIWidget>();

        if (sprite == null)
        {
            foreach (Transform t in obj.transform)
            {
                sprite = t.gameObject.GetComponent<UIWidget>();
                if (sprite)
                    break;
            }
        }
        return sprite;
    }

    delegate void Swipe(GameObject graphic, int alignment, bool deactivate, Vector3 point, Vector3 scale);

    /// <summary>
    /// Moves and scales together with an exponential ease-out over switchDuration, then disables
    /// the item if asked and stops the re-marking schedule.
    /// </summary>
    private void SwipeItem(GameObject itemGraphic, int alignment, bool deactivate, Vector3 point, Vector3 scale)
    {
        var repeat = new Schedule(new Call(() => { MarkAsChangedRecursive(itemGraphic); }));

        itemGraphic.SetActive(true);
        var moveTo = new MoveTo(point, switchDuration, true);
        var scaleTo = new ScaleTo(scale, switchDuration, true);
        var easeMove = new EaseExponentialOut(moveTo);
        var easeScale = new EaseExponentialOut(scaleTo);
        var end = new Call(() => {
            if (deactivate)
                itemGraphic.SetActive(false);
            repeat.Abort();
        });


        new Sequence(
                        new Simultaneity(
                            easeMove,
                            easeScale
                        ),
                        end
                    ).Start(itemGraphic);

        repeat.Start(itemGraphic);
    }

    private void SwipeItemImmediatelly(GameObject itemGraphic, int alignment, bool deactivate, Vector3 point, Vector3 scale)
    {
        Vector3 targetPosition = point;

        itemGraphic.SetActive(true);
        itemGraphic.transform.position = targetPosition;
        itemGraphic.transform.localScale = scale;
        MarkAsChangedRecursive(itemGraphic);

        if (deactivate)
            itemGraphic.SetActive(false);
    }


    /// <summary>
    /// Convenience overload: prev true steps back one slot, false steps forward one.
    /// </summary>
    public bool Switch(bool prev = false, bool immediatelly = false)
    {
        return Switch(prev ? -1 : 1, immediatelly);
    }

    public bool Switch(int offset = 1, bool immediatelly = false)
    {
        if (itemsGraphics == null || navigatePointsInOrder == null)
            return false;

        return SwitchCommon(immediatelly, offset);
    }

    
    /// <summary>
    /// Every item is reassigned: item k gets the slot mapped from position currentItem + offset +
    /// k, wrapping past the end. With 4 items, currentItem 0 and offset 1, items 0-3 get the slots
    /// for positions 1, 2, 3 and 0.
    /// </summary>
    public bool SwitchCommon(bool immediatelly, int offset)
    {
        if (!switchInProgress)
        {
            Swipe del;

            if (immediatelly)
                del = SwipeItemImmediatelly;
            else
                del = SwipeItem;

            int diff = itemsGraphics.Count - navigatePointsInOrder.Length;
            if (diff < 0)
            {
                DDebug.LogError("Amount of graphic items should be grather than " + itemsGraphics.Count, LogTags.UI);
            }

            // Only one wrap is applied, so offsets are expected to stay within one list length.
            int pos = currentItem + offset;
            if (pos >= itemsGraphics.Count)
                pos = 0;
            if (pos < 0)
                pos = itemsGraphics.Count - 1;

            foreach (GameObject item in itemsGraphics)
            {
                int adaptiveOffset;
                if (pos < offScreen1)
                    adaptiveOffset = pos;
                else if (pos - offScreen1 <= diff)
                    adaptiveOffset = offScreen1;
                else
                    adaptiveOffset = pos - diff;

                Vector3 position = navigatePointsInOrder[adaptiveOffset].position;
                Vector3 scale = navigatePointsInOrder[adaptiveOffset].localScale;

                // Jump from point to point when weapon goes off-screen
                if ( ( offset < 0 && adaptiveOffset == offScreen1 ) ||
                     ( offset > 0 && adaptiveOffset == offScreen1 + 1 ) )
                {
                    // Going forward, the item reaching offScreen1 + 1 leaves the stacked pile;
                    // going back, the item reaching offScreen1 joins it. In both cases it is
                    // placed at once instead of being tweened across the screen.
                    SwipeItemImmediatelly(item, 0, false, position, scale);
                }
                else
                {
                    del(item, 0, false, position, scale);
                }

                // Each item needs a SkinSlot component, which records the slot index the item now
                // occupies.
                item.GetComponent<SkinSlot>().currentOffset = adaptiveOffset;
                pos++;
                if (pos >= itemsGraphics.Count)
                    pos = 0;


                MarkAsChangedRecursive(item);
            }

            // onSwitchImmediatelly and onSwitchEnd are invoked without a null check, so they must
            // be assigned before switching.
            if (immediatelly)
            {
                ChangeCurrent(offset);
                onSwitchImmediatelly();
            }
            else
            {
                // Blocking animations
                switchInProgress = true;

                // Unblock animations

                Delayed.Call(switchDuration, () => {
                    switchInProgress = false;
                });
                                
                int _offset = offset;
                // Fire onSwitchEnd when a string animation is finished
                Delayed.Call(switchDuration * 0.33f, () => {
                    ChangeCurrent(_offset);
                    onSwitchEnd();                    
                });
                                
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Moves currentItem by exactly one step in the direction of offset's sign, with wrap-around.
    /// An offset of 0 counts as forward, and stepping back from 0 gives Count - 1.
    /// </summary>
    private void ChangeCurrent(int offset)
    {
        if (offset < 0)
        {
            --currentItem;
            if (currentItem < 0)
                currentItem = itemsGraphics.Count - 1;
        }
        else
        {
            ++currentItem;
            if (currentItem >= itemsGraphics.Count)
                currentItem = 0;
        }
    }

    public static void MarkAsChangedRecursive(GameObject obj)
    {
        var widget = obj.GetComponent<UIWidget>();
        if (widget != null)
        {
            widget.MarkAsChanged();
        }

        foreach (Transform t in obj.transform)
        {
            MarkAsChangedRecursive(t.gameObject);
        }
    }
}
