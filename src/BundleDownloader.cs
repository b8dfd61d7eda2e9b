/*
 * Button that downloads one named asset bundle and shows its state through cancel, retry and
 * download labels, a progress bar and a lock screen. Enabling it, or clicking it in the NONE or
 * ABORTED state, runs CheckBundle. CheckBundle initializes the shared BundleDownloadManager,
 * preloads the bundle and polls until AssetBundleManager reports no download, then records DONE or
 * ABORTED. SetDownloadState accepts only certain transitions and updates the UI along with them,
 * while Update feeds the progress bar during IN_PROGRESS. The isChecking flag keeps at most one
 * CheckBundle run active.
 */
using UnityEngine;
using System.Collections;
using AssetBundles;
using UnityHelpers;

public class BundleDownloader : MonoBehaviour
{
    [SerializeField]
    private string bundleName;
    [SerializeField]
    private UILabel cancelText;
    [SerializeField]
    private UILabel retryText;
    [SerializeField]
    private UILabel downloadText;
    [SerializeField]
    private UIProgressBar progressBar;
    [SerializeField]
    private GameObject bundleLockscreen;
    [SerializeField]
    private ChallengeMissionSetSlot setSlot;

    /// <summary>
    /// True while a CheckBundle run is active; a second call made meanwhile only requests
    /// IN_PROGRESS again.
    /// </summary>
    private bool isChecking = false;

    /// <summary>
    /// Changed only through SetDownloadState, which ignores any transition it does not list.
    /// </summary>
    [System.NonSerialized()] public DownloadState currentDownloadState = DownloadState.NONE;
    private DownloadState lastState = DownloadState.NONE;
    public enum DownloadState
    {
        NONE,
        IN_PROGRESS,
        ABORTED,
        DONE,
    }
    /// <summary>
    /// Starts a check every time the object is enabled. The coroutine's first yield comes before
    /// any state change, so the bar reset on the next line still happens before progress is read.
    /// </summary>
    private void OnEnable()
    {
        StartCoroutine(CheckBundle());
        progressBar.value = 0;
    }

    private void OnDisable()
    {
        // Disabling stops running coroutines, so a check in flight never reaches its end.
        isChecking = false;
    }

    /// <summary>
    /// In DONE a click only re-runs setSlot.OnEnable, and in IN_PROGRESS it cancels the download.
    /// </summary>
    void OnClick()
    {
        switch (currentDownloadState)
        {
            case DownloadState.NONE:
                StartCoroutine(CheckBundle());
                break;
            case DownloadState.IN_PROGRESS:
                CancelDownload();
                break;
            case DownloadState.DONE:
                setSlot.OnEnable();
                break;
            case DownloadState.ABORTED:
                StartCoroutine(CheckBundle());
                break;
        }
    }

    /// <summary>
    /// Logs each state change once by comparing with the state seen on the previous frame. While
    /// IN_PROGRESS, the bar reads CheckProgress directly every frame.
    /// </summary>
    private void Update()
    {

        if (lastState != currentDownloadState)
        {
            Debug.Log("State changes from: " + lastState + " to " + currentDownloadState);
        }
        if (currentDownloadState == DownloadState.IN_PROGRESS)
        {
            progressBar.value = (AssetBundleManager.CheckProgress());
        }
        lastState = currentDownloadState;
    }
    private IEnumerator CheckBundle()
    {
        if (!isChecking)
        {
            isChecking = true;
            // Starts Initialize on the manager's own object, so disabling this one stops only
            // CheckBundle and not the initialization.
            yield return BundleDownloadManager.instance.StartCoroutine(BundleDownloadManager.instance.Initialize());
            Debug.Log("Getting asset bundle: " + bundleName);
            SetDownloadState(DownloadState.IN_PROGRESS);
            AssetBundleManager.PreLoadAssetBundle(bundleName);
            // Polling starts after 0.1 s and repeats every 0.1 s until CheckProgress returns -1.
            yield return new WaitForSeconds(0.1f);
            while (AssetBundleManager.CheckProgress() != -1)
            {
                yield return new WaitForSeconds(0.1f);
            }

            // ABORTED here means CancelDownload ran during polling. Otherwise a download error for
            // this bundle aborts, and no error means DONE, in which case setSlot.OnEnable runs
            // inside SetDownloadState and again on the following line.
            if (currentDownloadState == DownloadState.ABORTED)
            {
                DDebug.Log("Asset bundle download aborted", LogTags.PERSISTENT);
            }
            else if (AssetBundleManager.GetDownloadError(bundleName) != null)
            {
                DDebug.LogWarning(AssetBundleManager.GetDownloadError(bundleName), LogTags.PERSISTENT);
                SetDownloadState(DownloadState.ABORTED);
            }
            else
            {
                SetDownloadState(DownloadState.DONE);
                setSlot.OnEnable();
            }
            isChecking = false;
        }
        else
        {
            SetDownloadState(DownloadState.IN_PROGRESS);
        }
    }


    /// <summary>
    /// Allowed transitions are NONE to IN_PROGRESS, IN_PROGRESS to DONE or ABORTED, and ABORTED to
    /// IN_PROGRESS or DONE. Any other request, including every request made from DONE, leaves both
    /// the state and the UI unchanged. For example, CancelDownload while in NONE leaves the state
    /// at NONE.
    /// </summary>
    private void SetDownloadState(DownloadState newState)
    {
        switch (currentDownloadState)
        {
            case DownloadState.NONE:
                switch (newState)
                {
                    case DownloadState.IN_PROGRESS:
                        cancelText.gameObject.SetActive(true);
                        retryText.gameObject.SetActive(false);
                        downloadText.gameObject.SetActive(false);
                        bundleLockscreen.SetActive(true);
                        currentDownloadState = newState;
                        break;
                }
                break;
            case DownloadState.IN_PROGRESS:
                switch (newState)
                {
                    case DownloadState.DONE:
                        cancelText.gameObject.SetActive(false);
                        retryText.gameObject.SetActive(false);
                        downloadText.text = "DONE";
                        downloadText.gameObject.SetActive(true);
                        bundleLockscreen.SetActive(false);

                        setSlot.OnEnable();
                        currentDownloadState = newState;
                        break;
                    case DownloadState.ABORTED:
                        cancelText.gameObject.SetActive(false);
                        retryText.gameObject.SetActive(true);
                        downloadText.gameObject.SetActive(false);
                        bundleLockscreen.SetActive(false);
                        currentDownloadState = newState;
                        break;
                }
                break;
            case DownloadState.ABORTED:
                switch (newState)
                {
                    case DownloadState.IN_PROGRESS:
                        cancelText.gameObject.SetActive(true);
                        retryText.gameObject.SetActive(false);
                        downloadText.gameObject.SetActive(false);
                        bundleLockscreen.SetActive(true);
                        currentDownloadState = newState;
                        break;
                    case DownloadState.DONE:
                        cancelText.gameObject.SetActive(false);
                        retryText.gameObject.SetActive(false);
                        downloadText.text = "DONE";
                        downloadText.gameObject.SetActive(true);
                        bundleLockscreen.SetActive(false);

                        setSlot.OnEnable();
                        currentDownloadState = newState;
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// The state becomes ABORTED before the manager cancels, so a CheckBundle poll that sees the
    /// download end reports an abort instead of checking for errors.
    /// </summary>
    public void CancelDownload()
    {
        SetDownloadState(DownloadState.ABORTED);
        AssetBundleManager.CancelDownload();
    }
}
