/*
 * On start, writes the build date string from DDebug into the label.
 */
using UnityEngine;

public class VersionCounter : MonoBehaviour
{
    public UILabel label;

    // Use this for initialization
    void Start()
    {
        label.text = string.Empty;
        label.text = DDebug.GetBuildDate();
    }
}
