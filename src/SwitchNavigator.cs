/*
 * Runs a horizontal carousel of item graphics laid out on five named anchor points under
 * navigatePoints: left hidden, left border, center, right border and right hidden. Init reads
 * those anchors' local positions once, StretchItems sets the starting layout, and SwitchToLeft or
 * SwitchToRight then slide a window of up to four items around currentItem, either with tweens or
 * by direct placement. While a tweened switch runs, switchInProgress blocks further switches,
 * dragging and restoring, and currentItem and the callbacks are updated through delayed calls.
 * Every placement offsets the item from its anchor by half its widget's x scale, so the same
 * formula appears in each placement method.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityHelpers;
#pragma warning disable 0108 // hides inherited member keyword

public class SwitchNavigator : MonoBehaviour 
{
    /// <summary>
    /// Not serialized, so it must be filled from code before StretchItems or any switch; every
    /// index below assumes it holds the items in display order.
    /// </summary>
    [NonSerialized, HideInInspector]
    public List<GameObject> itemsGraphics = null;
    public GameObject navigatePoints = null;

    /// <summary>
    /// Index of the item at the center anchor; during an animated switch it changes about a third
    /// of the way through the move, not at the start.
    /// </summary>
    public int currentItem { get; private set; }
    public GameObject CurrentItemGraphic { get { return itemsGraphics[currentItem]; } }

    public float switchDuration = 0.3f;

    /// <summary>
    /// Child names that Init looks up under navigatePoints; each must match a child, since the
    /// found object's transform is read directly.
    /// </summary>
    public string pointCenterName = "pointCenter";
    public string pointLeftBorderName = "pointLeftBorder";
    public string pointRightBorderName = "pointRightBorder";
    public string pointLeftHiddenName = "pointLeftHidden";
    public string pointRightHiddenName = "pointRightHidden";

    public Vector3 pointCenter { get; private set; }
    public Vector3 pointLeftBorder { get; private set; }
    public Vector3 pointRightBorder { get; private set; }
    public Vector3 pointLeftHidden { get; private set; }
    public Vector3 pointRightHidden { get; private set; }

    /// <summary>
    /// Set for the length of an animated switch; while true, both switch methods, MoveItemsFreely
    /// and RestoreOriginalPositions return false.
    /// </summary>
    private bool switchInProgress = false;

    public delegate void OnSwitchEnd();
    public delegate void OnSwitchImmediatelly();

    /// <summary>
    /// Both callbacks are invoked without a null check, so they must be assigned before the first
    /// switch of the matching kind.
    /// </summary>
    public OnSwitchEnd onSwitchEnd;
    public OnSwitchImmediatelly onSwitchImmediatelly;

    private bool inited = false;

    /// <summary>
    /// Guarded by inited so the anchors are read once; it is public so callers can run it before
    /// StretchItems if Start has not run yet.
    /// </summary>
    public void Init()
    {
        if (inited)
            return;
        inited = true;

        pointCenter = navigatePoints.FindGameObjectWithNameInChilds(pointCenterName).transform.localPosition;
        pointLeftBorder = navigatePoints.FindGameObjectWithNameInChilds(pointLeftBorderName).transform.localPosition;
        pointRightBorder = navigatePoints.FindGameObjectWithNameInChilds(pointRightBorderName).transform.localPosition;
        pointLeftHidden = navigatePoints.FindGameObjectWithNameInChilds(pointLeftHiddenName).transform.localPosition;
        pointRightHidden = navigatePoints.FindGameObjectWithNameInChilds(pointRightHiddenName).transform.localPosition;
    }

    private void Start()
    {
        Init();
    }

    /// <summary>
    /// Initial layout with currentItem at 0: item 0 goes to the center, item 1 sits just right of
    /// the right border, and every later item is parked inactive at the right hidden point. With
    /// three items, item 2 is hidden and disabled.
    /// </summary>
    public void StretchItems()
    {
        int i = 0;
        foreach (GameObject obj in itemsGraphics)
        {
            var sprite = this.SpriteFromObject(obj);
            Vector3 position = Vector3.zero;

            if (i == 0)
            {
                position = pointCenter;
            }
            else if (i == 1)
            {
                // This is the same spot SwipeItem computes for alignment 1 at the right border, so
                // the first switch starts from a consistent layout.
                position = pointRightBorder + new Vector3(sprite.transform.localScale.x * 0.5f, 0, 0);
            }
            else
            if (i > 1)
            {
                position = pointRightHidden;
                obj.SetActive(false);
            }

            obj.transform.localPosition = position;
            i++;
            // Flags every widget in the item's hierarchy so the moved geometry is redrawn.
            MarkAsChangedRecursive(obj);
        }
    }

    /// <summary>
    /// Returns the object's own UIWidget, else the first direct child that has one, else null; that
    /// widget's x scale drives every alignment offset.
    /// </summary>
    private UIWidget SpriteFromObject(GameObject obj)
    {
        var sprite = obj.GetComponent<UIWidget>();
        
        if(sprite == null)
        {
            
            foreach (Transform t in obj.transform)
            {
                sprite = t.gameObject.GetComponent<UIWidget>();
                Debug.Log("SpritFromObject fangfanei huoqu zhi");
                if (sprite)
                    break;
            }
        }
        return sprite;
    }

    /// <summary>
    /// Per-step duration for multi-page switches shrinks with the square of the remaining pages.
    /// With switchDuration 0.3, pages 3 gives 0.3/9 ≈ 0.033 s, pages 2 gives 0.075 s, and the final
    /// page gets the full 0.3 s, so a long jump starts fast and slows toward the end.
    /// </summary>
    private float ComputeDuration(int pages)
    {
        if (pages > 1)
        {
            pages = Mathf.RoundToInt(Mathf.Pow(pages, 2));
        }
        return switchDuration / (float)pages;
    }

    /// <summary>
    /// Shared signature, so each switch method picks the animated or the immediate placement once
    /// and then calls it the same way.
    /// </summary>
    delegate void Swipe(int index, int alignment, bool deactivate, Vector3 point, int pages, float velocityMult = 1.0f);

    private void SwipeItem(int index, int alignment, bool deactivate, Vector3 point, int pages = 1, float velocityMult = 1.0f)
    {
        Debug.Log("SwipeItem fangfa!!!~~~!!~~!!~!~!~!~!~!~!~!~!!~!~!~!~!~!~!~!");
        var itemGraphic = itemsGraphics[index];
        var sprite = SpriteFromObject(itemGraphic);
        // Runs alongside the move to keep re-marking the item's widgets; the end Call aborts it
        // once the move finishes.
        var repeat = new Schedule(new Call(()=> { MarkAsChangedRecursive(itemGraphic); }));

        itemGraphic.SetActive(true);
        // alignment is -1, 0 or 1: the item is shifted by half its widget's x scale to the left,
        // not at all, or to the right of the anchor.
        Vector3 targetPosition = point + new Vector3(sprite.transform.localScale.x * 0.5f * alignment, 0, 0);
        float duration = ComputeDuration(pages);
        var moveTo = new MoveLocalTo(targetPosition, duration * velocityMult);
        ActionInterval easeMove = null;
        // Deactivation waits until the move ends, so an item sliding to a hidden point stays
        // visible on its way there.
        var end = new Call(()=> { 
            if (deactivate) 
                itemGraphic.SetActive(false);
            repeat.Abort();
        });

        // Only the last page eases out; intermediate pages move linearly, so chained steps join
        // without slowing at each one.
        if (pages == 1)
        {
            easeMove = new EaseExponentialOut(moveTo);
        }
        else
        {
            easeMove = moveTo;
        }

        new Sequence(easeMove, end).Start(itemGraphic);
        repeat.Start(itemGraphic);
    }

    /// <summary>
    /// Reaches the same target as SwipeItem but sets it at once; the item is activated first so its
    /// widgets are marked while active, then it is disabled if asked.
    /// </summary>
    private void SwipeItemImmediatelly(int index, int alignment, bool deactivate, Vector3 point, int pages = 1, float velocityMult = 1.0f)
    {
        Debug.Log("SwipeItemimmediatelly fangfa !@#$%^&*()");
        var itemGraphic = itemsGraphics[index];
        var sprite = SpriteFromObject(itemGraphic);
        Vector3 targetPosition = point + new Vector3(sprite.transform.localScale.x * 0.5f * alignment, 0, 0);
        
        itemGraphic.SetActive(true);
        itemGraphic.transform.localPosition = targetPosition;
        MarkAsChangedRecursive(itemGraphic);

        if (deactivate)
            itemGraphic.SetActive(false);
    }
        
    /// <summary>
    /// Advances toward higher indices: the item before current goes to left hidden and is disabled,
    /// current goes to the left border, the next item goes to the center and the one after it to
    /// the right border. pages is clamped first, so with 5 items at currentItem 3 a request for 4
    /// pages becomes 1.
    /// </summary>
    public bool SwitchToLeft(int pages = 1, bool immediatelly = false, bool ease = true)
    {
        if (currentItem + pages > itemsGraphics.Count - 1)
        {
            pages = itemsGraphics.Count - 1 - currentItem;
        }

        // Keeps the clamped count for the recursive call that handles the remaining pages.
        int _pages = pages;

        if (!switchInProgress)
        {
            // The last item cannot move left, so nothing happens and false is returned when
            // currentItem is already Count - 1.
            if (currentItem >= 0 && currentItem < itemsGraphics.Count - 1)
            {
                Swipe del;

                if (immediatelly)
                    del = SwipeItemImmediatelly;
                else
                    del = SwipeItem;

                if (currentItem - 1 >= 0)
                    del(currentItem - 1, 0, true, pointLeftHidden, pages);

                del(currentItem, -1, false, pointLeftBorder, pages);

                if (currentItem + 1 < itemsGraphics.Count)
                    del(currentItem + 1, 0, false, pointCenter, pages);

                if (currentItem + 2 < itemsGraphics.Count)
                    del(currentItem + 2, 1, false, pointRightBorder, pages);

                // Immediate mode recurses once per page, advancing currentItem each time, and
                // fires onSwitchImmediatelly only on the final page.
                if (immediatelly)
                {
                    currentItem++;

                    if (pages == 1)
                        onSwitchImmediatelly();
                    else
                        SwitchToLeft(_pages - 1, immediatelly, ease);
                }
                else
                {
                    // Blocking animations
                    switchInProgress = true;

                    float duration = ComputeDuration(pages);

                    // For a single page the lock lasts the full move; currentItem and onSwitchEnd
                    // are handled separately below.
                    if (pages == 1)
                    {
                        // Unblock animations
                        Delayed.Call(duration, () =>
                        {
                            switchInProgress = false;
                        });
                    }
                    else // Until last page is reached
                    {
                        
                        // Multi-page: when this step's shorter move ends, advance one item,
                        // release the lock and start the next step with one page fewer;
                        // onSwitchEnd fires only when that chain reaches its last page.
                        Delayed.Call(duration, () =>
                        {
                            currentItem++;
                            switchInProgress = false;
                            SwitchToLeft(_pages - 1, immediatelly);
                        });
                    }

                    // The index and callback change at a third of the move, while the lock still
                    // holds for the rest of it.
                    if (pages == 1)
                    {
                        // Fire onSwitchEnd when a string animation is finished
                        Delayed.Call(duration * 0.33f, () => {
                            currentItem++;
                            onSwitchEnd();
                        });
                    }
                }



                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True when moving right by pages would still leave an item to the left: at currentItem 3,
    /// pages 2 gives true and pages 3 gives false.
    /// </summary>
    public bool SwitchRightAvailableAfter(int pages)
    {   
        return(currentItem - pages > 0);
    }

    /// <summary>
    /// Mirror check: with 5 items at currentItem 1, pages 2 gives true (3 &lt; 4) and pages 3 gives
    /// false.
    /// </summary>
    public bool SwitchLeftAvailableAfter(int pages)
    {
        return(currentItem + pages < itemsGraphics.Count - 1);
    }

    /// <summary>
    /// Mirror of SwitchToLeft toward lower indices; pages is clamped to currentItem, and
    /// velocityMult scales every move and delay, so a value of 2 doubles their length.
    /// </summary>
    public bool SwitchToRight(int pages = 1, bool immediatelly = false, bool ease = true, float velocityMult = 1f)
    {
        if (currentItem - pages < 0)
        {
            pages = currentItem;
        }

        int _pages = pages;

        if (!switchInProgress)
        {
            // The first item cannot move right, so the call fails at currentItem 0.
            if (currentItem > 0 && currentItem < itemsGraphics.Count)
            {
                Swipe del;

                if (immediatelly)
                    del = SwipeItemImmediatelly;
                else
                    del = SwipeItem;

                if (currentItem + 1 < itemsGraphics.Count)
                    del(currentItem + 1, 0, true, pointRightHidden, pages, velocityMult);

                del(currentItem, 1, false, pointRightBorder, pages, velocityMult);

                if (currentItem - 1 >= 0)
                    del(currentItem - 1, 0, false, pointCenter, pages, velocityMult);

                if (currentItem - 2 >= 0)
                    del(currentItem - 2, -1, false, pointLeftBorder, pages, velocityMult);

                if (immediatelly)
                {
                    currentItem--;
                    if (pages == 1)
                        onSwitchImmediatelly();
                    else
                        SwitchToRight(_pages - 1, immediatelly, ease, velocityMult);
                }
                else
                {
                    // Blocking animations
                    switchInProgress = true;

                    float duration = ComputeDuration(pages);

                    // Unblock animations
                    if (pages == 1)
                    {
                        // For one page ComputeDuration returns switchDuration, so this equals
                        // duration * velocityMult.
                        Delayed.Call(switchDuration * velocityMult, () => {
                            switchInProgress = false;
                        });
                    }
                    else // Until last page is reached
                    {
                        Delayed.Call(duration * velocityMult, () => {
                            currentItem--;
                            switchInProgress = false;
                            SwitchToRight(_pages - 1, immediatelly, true, velocityMult);
                        });
                    }

                    if (pages == 1)
                    {
                        // Fire onSwitchEnd when a string animation is finished
                        Delayed.Call(switchDuration * velocityMult * 0.33f, () => {
                            currentItem--;
                            onSwitchEnd();
                        });
                    }
                }



                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Drag follow: the previous, current and next items move by 0.05, 0.3 and 0.1 of offset, so
    /// the center item tracks the drag most. An offset of 10 shifts them by 0.5, 3 and 1 units.
    /// </summary>
    public bool MoveItemsFreely(float offset)
    {
        if (switchInProgress)
            return false;

        int index;

        index = currentItem - 1;
        if (index >= 0)
        {
            GameObject obj = itemsGraphics[index];
            obj.transform.localPosition += Vector3.right * offset * 0.05f;
        }
        index = currentItem;
        GameObject center = itemsGraphics[index];
        center.transform.localPosition += Vector3.right * offset * 0.3f;
        index = currentItem + 1;
        if (index < itemsGraphics.Count)
        {
            GameObject obj = itemsGraphics[index];
            obj.transform.localPosition += Vector3.right * offset * 0.1f;
        }

        return true;
    }

    /// <summary>
    /// Sends the previous, current and next items back to their resting anchors using the same
    /// alignment rules as a switch.
    /// </summary>
    public bool RestoreOriginalPositions()
    {
        if (switchInProgress)
            return false;

        bool hasCorrectPositions = false;
        
        int index;

        index = currentItem - 1;
        if (index >= 0)
            hasCorrectPositions &= RestorePosition(index, -1, pointLeftBorder);  
        index = currentItem;
        hasCorrectPositions &= RestorePosition(index, 0, pointCenter);
        index = currentItem + 1;

        if (index < itemsGraphics.Count)
            hasCorrectPositions &= RestorePosition(index, 1, pointRightBorder);

        if (hasCorrectPositions)
        {
            switchInProgress = true;
            Delayed.Call(0.2f, () => {
                switchInProgress = false;
            });
        }
        return true;
    }

    /// <summary>
    /// Recomputes the item's resting spot as SwipeItem does and, if the item has moved away, eases
    /// it back over 0.2 s; returns whether a tween was started.
    /// </summary>
    private bool RestorePosition(int index, int alignment, Vector3 point)
    {
        var itemGraphic = itemsGraphics[index];
        var sprite = SpriteFromObject(itemGraphic);

        Vector3 originalPosition = point + new Vector3(sprite.transform.localScale.x * 0.5f * alignment, 0, 0);
        if (itemGraphic.transform.localPosition != originalPosition)
        {
            var back = new MoveLocalTo(originalPosition, 0.2f, true);
            var ease = new EaseExponentialOut(back);
            ease.Start(itemGraphic);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Depth-first walk over the whole hierarchy, calling MarkAsChanged on each UIWidget it finds.
    /// </summary>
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
