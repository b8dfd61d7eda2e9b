/*
 * Orders slices by GameObject name, ignoring case, using the current culture.
 */
using System.Collections;
using System.Collections.Generic;

public class SliceComparer : IComparer<SlicedProgressBarSlice>
{
    public int Compare(SlicedProgressBarSlice x, SlicedProgressBarSlice y)
    {
        return new CaseInsensitiveComparer().Compare(x.name, y.name);
    }
}
