/*
 * Shows download progress on a progress bar; Show and Hide both set the bar to zero and switch the
 * fade object on or off.
 */
using UnityEngine;

public class BundleDownloadProgress : MonoBehaviour
{
    /* SERIALIZABLE*/

    [SerializeField]
    UIProgressBar progressBar;

    [SerializeField]
    GameObject fade;

    /* PUBLIC */

    public void UpdateProgress(float progress)
    {
        progressBar.value = progress;
    }

    public void Show()
    {
        progressBar.value = 0;
        fade.SetActive(true);
    }

    public void Hide()
    {
        progressBar.value = 0;
        fade.SetActive(false);
    }
}
