/*
 * Shows a count as a row of slices: the first amount slices are turned on and the rest off, with
 * an optional cap that hides slices beyond it.
 */
using System.Collections.Generic;
using UnityEngine;

public class SlicedProgressBar : MonoBehaviour
{
    public List<SlicedProgressBarSlice> slices = new List<SlicedProgressBarSlice>();

    private void Awake()
    {
        // If none were assigned in the inspector, the slice component of each direct child is
        // collected and sorted by name, so child names set the fill order.
        if (slices.Count == 0)
        {
            foreach (Transform item in this.transform)
            {
                SlicedProgressBarSlice sliceComponent = item.gameObject.GetComponent<SlicedProgressBarSlice>();
                slices.Add(sliceComponent);
            }
            slices.Sort(new SliceComparer());
        }
    }

    public void SetAmount(int amount, bool anim = false)
    {
        for (int i = 0; i < slices.Count; i++)
        {
            // Only the last lit slice animates. For example, amount 3 with anim fades in the slice
            // at index 2.
            slices[i].SetEnabled(i < amount, anim && i + 1 == amount);
        }
    }

    public void SetMaxAmount(int amount)
    {
        for (int i = 0; i < slices.Count; i++)
        {
            // Slices past the cap are deactivated outright, not just shown as off.
            slices[i].gameObject.SetActive(i < amount);
        }
    }
}
