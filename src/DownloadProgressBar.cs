/*
 * While the static showDownloader flag is set, shows asset bundle download progress during world
 * preloading and reacts to download errors. Update combines the finished bundle count with the
 * current bundle's fraction into one bar value. On the first error it cancels downloads, stops
 * preloading, turns off showDownloader and shows a connection popup. The static Instance points at
 * the copy that ran Awake most recently.
 */
using AssetBundles;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;


// Display downloading bundles information
public class DownloadProgressBar : MonoBehaviour
{
    public GameObject downloadProgressBar;
    public UIProgressBar progressBar;

    public ConfirmMonit internetConnectionPopup;

    float downloadProgress = 0;
    float lastProgress = 0;
    bool popupShown = false;

    public static bool showDownloader;

    public static DownloadProgressBar Instance = null;

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        if (showDownloader)
        {
            downloadProgress = AssetBundleManager.CheckProgress();

            if (BundleDownloadManager.instance.preloadingWorld)
            {
                if (!downloadProgressBar.activeSelf)
                {
                    downloadProgressBar.SetActive(true);
                }

                float downloaded = BundleDownloadManager.instance.preloadingWorldCountDownloaded;
                float count = BundleDownloadManager.instance.preloadingWorldCountToDownload;

                // A progress of -1 from the manager counts as zero progress on the current bundle.
                if (downloadProgress == -1.0f)
                {
                    downloadProgress = 0.0f;
                }

                // With 4 bundles, 2 finished and the current one at 0.5, progress is 0.5/4 + 2/4 =
                // 0.625. The bar only moves forward, so a lower reading never pulls it back.
                float progress = downloadProgress / count;
                progress += downloaded / count;

                if (progress > lastProgress)
                {
                    progressBar.value = progress;
                    lastProgress = progressBar.value;
                }
            }
            else
            {
                if (downloadProgressBar.activeSelf)
                {
                    downloadProgressBar.SetActive(false);
                }
            }

            string bundleName;
            string error;
            if (AssetBundleManager.GetDownloadErrors(out bundleName, out error))
            {       
                // popupShown keeps the popup from being shown again while errors persist.
                // Confirming logs the failed bundle and its error, then clears the flag.
                if (!popupShown)
                {
                    internetConnectionPopup.onConfirmClick = (go) =>
                    {
                        DDebug.Log("There was an error while downloading bundle " + bundleName + "(" + error + ")");
                        popupShown = false;
                    };
                    
                    AssetBundleManager.CancelDownload();
                    BundleDownloadManager.instance.preloadingWorld = false;
                    popupShown = true;
                    internetConnectionPopup.Show("Download error", "There was some errors while downloading content, please check your internet connection");

                    showDownloader = false;
                }
            }
        }
        else
        {
            if (downloadProgressBar.activeSelf)
            {
                downloadProgressBar.SetActive(false);
            }
        }
    }
}
