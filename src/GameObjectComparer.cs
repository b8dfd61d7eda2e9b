using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Simple comparer for using with List<T>.Sort();
/// Used for GameObject objects.
/// </summary>
public class GameObjectComparer : System.Collections.Generic.IComparer<GameObject>
{
    /// <summary>
    /// Compares names case-insensitively with the current culture. Null objects throw because .name
    /// is read.
    /// </summary>
    public int Compare(GameObject x, GameObject y)
    {
        var ci = new System.Collections.CaseInsensitiveComparer();
        return ci.Compare(x.name, y.name);
    }
}
