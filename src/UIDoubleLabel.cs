using UnityEngine;

/// <summary>
/// Label component that DownloadProgressBar names only in a using alias (DoubleLabel); nothing
/// calls it.
/// </summary>
public class UIDoubleLabel : MonoBehaviour
{
}
