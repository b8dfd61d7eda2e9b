/*
 * Fills three text fields once at start with the build version, the bundle version code and the
 * build date, each with a leading space.
 */
using UnityHelpers;

using UnityEngine;

public class SettingsSupportDataDisplay : MonoBehaviour
{
    public UIText buildVersion;
    public UIText buildNumber;
    public UIText buildDate;

    // Use this for initialization
    private void Start()
    {
        buildVersion.text = " " + CurrentBundleVersion.version + "";
        buildNumber.text = " " + CurrentBundleVersion.bundleVersionCode;
        buildDate.text = " " + DDebug.GetBuildDate();
    }
}
