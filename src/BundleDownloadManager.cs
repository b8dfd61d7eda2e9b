/*
 * Persistent singleton that prepares the AssetBundleManager and downloads mission scene bundles in
 * the background. Awake removes three named bundles from the cache once (tracked in a pref), reads
 * the bundle name list from a text resource, keeps this object across scene loads and starts a
 * progress logger. When the second mission of the first set loads and the first mission averaged
 * at least 45 fps, StartupDownload initializes the manager and preloads each mission of that set.
 * It downloads them one at a time, waiting for each to finish before starting the next. Initialize
 * can also delete cache directories that no longer match the current manifest.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using AssetBundles;
using CodeStage.AntiCheat.ObscuredTypes;

public class BundleDownloadManager : MonoBehaviour
{
    public static BundleDownloadManager instance;

    /// <summary>
    /// Progress counters for PreloadWorldCoroutine. Setting preloadingWorld to false from outside
    /// stops the loop before the next mission.
    /// </summary>
    [HideInInspector]
	public bool preloadingWorld;
    [HideInInspector]
    public int preloadingWorldCountToDownload;
    [HideInInspector]
    public int preloadingWorldCountDownloaded;
    private bool initializing;
    private bool initialized;

    private bool downloadOnStartup;
    public static List<string> StreamingAssetsBundleNames;
    
    private string lastBundleDownloaded;

	public static bool managerInitialzeFailed = false;

    /// <summary>
    /// The version segment is taken from CurrentBundleVersion.version when the field is
    /// initialized.
    /// </summary>
    private string bundleServerAddress = "http://bundles.example/beta/"+(CurrentBundleVersion.version+"").ToString()+"/";

    public bool logProgress = true;
    public float logDelay = 0.5f;

    private string oldBundlesRemovedKey = "oldBundlesRemoved";
    /// <summary>
    /// Stored in ObscuredPrefs, so the one-time cleanup in Awake stays done across app restarts.
    /// </summary>
    private bool oldBundlesRemoved
    {
        get
        {
            return ObscuredPrefs.GetBool(oldBundlesRemovedKey);
        }
        set
        {
            ObscuredPrefs.SetBool(oldBundlesRemovedKey, value);
        }
    }

    void Awake()
    {
        // Runs once per install: after the three named bundles are removed, the flag is saved as
        // true.
        if (!oldBundlesRemoved)
        {
            AssetBundlesRemover.RemoveAssetBundleFromCache("harborMission328475");
            AssetBundlesRemover.RemoveAssetBundleFromCache("metroMission56789");
            AssetBundlesRemover.RemoveAssetBundleFromCache("desertMission97089");
            oldBundlesRemoved = true;
        }
        StreamingAssetsBundleNames = GetstreamingAssetsBundleNames();

        instance = this;
        // Keeps this object across scene loads so OnLevelWasLoaded fires and the coroutines keep
        // running.
        DontDestroyOnLoad(this);
        StartCoroutine(CheckProgress());

        if (downloadOnStartup)
        {
            StartCoroutine(StartupDownload());
        }
    }

    /// <summary>
    /// Starts preloading only when the loaded level is the second mission of set 0, based on the
    /// average fps recorded for the first mission. For example, 50 fps starts StartupDownload and
    /// 44 fps does not.
    /// </summary>
    void OnLevelWasLoaded()
    {
        if (PersistentAssets.instance != null)
        {
            var missions = PersistentAssets.instance.allWorldsMissions.missionSets[0].missions;
            if (Application.loadedLevelName == missions[1].sceneName)
            {
                var lastPerf = FPSCounter.GetLastPerformanceOf(missions[0].sceneName);
                DDebug.Log("Average fps after first level was: " + lastPerf.fps, LogTags.PERSISTENT);
                if (lastPerf.fps >= 45)
                {
                    StartCoroutine(StartupDownload());
                    DDebug.Log("Started preloading world",LogTags.PERSISTENT);
                }
                else
                {
                    DDebug.Log("Too low average FPS, preloading world not started", LogTags.PERSISTENT);
                }
            }
        }

    }

    /// <summary>
    /// Splits the text resource on newlines and trims carriage returns, so CRLF files work. After
    /// each add, Remove(string.Empty) drops the empty entry, so blank lines never remain; for
    /// example, "a\r\n\r\nb" yields [a, b].
    /// </summary>
    public List<string> GetstreamingAssetsBundleNames()
    {
        List<string> names = new List<string>();
        TextAsset asset = Resources.Load<TextAsset>("bundle");
        string[] lines = asset.text.Split('\n');
        foreach (string line in lines)
        {
            names.Add(line.Trim('\r'));
            names.Remove(string.Empty);

        }
        return names;
    }

    /// <summary>
    /// Waits one second, then initializes the manager and preloads set 0. PreloadWorld ignores the
    /// request if preloading is already running.
    /// </summary>
    public IEnumerator StartupDownload()
    {
        yield return new WaitForSeconds(1);

        yield return StartCoroutine(Initialize());
        var set = PersistentAssets.instance.allWorldsMissions.missionSets[0];
        PreloadWorld(set);
    }

    public void PreloadWorld(ChallengeMissionSet set)
    {
        if (!preloadingWorld)
        {
            StartCoroutine(PreloadWorldCoroutine(set));
        }
    }

    /// <summary>
    /// Before starting each uncached mission, the loop waits until CheckProgress returns -1, which
    /// it treats as no download in progress. Cached missions simply count as downloaded. The
    /// counter goes up when a download starts, not when it finishes.
    /// </summary>
    private IEnumerator PreloadWorldCoroutine(ChallengeMissionSet set)
    {
        preloadingWorld = true;
        preloadingWorldCountToDownload = set.GetAllMissions().Count;
        preloadingWorldCountDownloaded = 0;
        foreach (var mission in set.GetAllMissions())
        {
            if (!preloadingWorld)break;
            
            if (!AssetBundleManager.IsBundleCached(mission.sceneName.ToLower()))
            {
                while (AssetBundleManager.CheckProgress() != -1)
                {
                    yield return null;
                }
                lastBundleDownloaded = mission.name.ToLower();
                AssetBundleManager.PreLoadAssetBundle(mission.sceneName.ToLower());
                preloadingWorldCountDownloaded++;
                yield return new WaitForSeconds(0.1f);
            }
            else
            {
                preloadingWorldCountDownloaded++;
            }
        }
        preloadingWorld = false;
    }

    /// <summary>
    /// Polls every logDelay seconds and logs only when the value changes. The loop ends at the next
    /// check after logProgress becomes false.
    /// </summary>
    private IEnumerator CheckProgress()
    {
        float lastProgress = -1;
        while (logProgress)
        {
            float progress = AssetBundleManager.CheckProgress();
            if (progress != lastProgress)
            {
                DDebug.Log("Bundle download progress: " + progress, LogTags.PERSISTENT);
            }
            lastProgress = progress;
            yield return new WaitForSeconds(logDelay);
        }
    }

    /// <summary>
    /// Two flags guard this method. A call made while another call is initializing returns at once
    /// without waiting for it. Once initialized, it does nothing until AssetBundleManager stops
    /// reporting Initialized.
    /// </summary>
    public IEnumerator Initialize()
    {
        if (!AssetBundleManager.Initialized)
        {
            initialized = false;
        }
        if (!initializing && !initialized)
        {
            // Captured before Initialize, so the cache cleanup below runs only when this build is
            // newer than the build that last saved the manifest.
            int lastDate = AssetBundleManager.buildDateWhenManifestSaved;
            AssetBundleManager.CancelDownload();
            Evt<string>.Dispatch("GameAnalytics.Bundle", "Initializing AssetBundleManager ");
            initializing = true;
            AssetBundleManager.SetSourceAssetBundleURL(bundleServerAddress);
            Evt<string>.Dispatch("GameAnalytics.Bundle", "Bundle server address is: " +
                bundleServerAddress);
            DDebug.Log("Bundle server address is: " + bundleServerAddress, LogTags.PERSISTENT);
            AssetBundleLoadManifestOperation request = AssetBundleManager.Initialize();
            if (request != null)
                yield return StartCoroutine(request);

            int buildDateSeconds = DDebug.GetSecondsFrom1970ToBuildDate();
            if (buildDateSeconds > lastDate)
            {
                DDebug.Log("Checking if some bundles needs to be removed", LogTags.PERSISTENT);
                // Keeps each cache subdirectory whose full name contains the hash-derived name of
                // a bundle in the manifest, and deletes every other subdirectory recursively. When
                // Find returns null, Remove(null) removes nothing.
                string path = Application.persistentDataPath + "//UnityCache//Shared";
                if (Directory.Exists(path))
                {
                    DirectoryInfo directory = new DirectoryInfo(path);
                    var directiories = new List<DirectoryInfo>(directory.GetDirectories());
                    var allAssetBundles = AssetBundleManager.AssetBundleManifestObject.GetAllAssetBundles();
                    foreach (var bundleName in allAssetBundles)
                    {
                        Hash128 hash = AssetBundleManager.AssetBundleManifestObject.GetAssetBundleHash(bundleName);
                        string dirName = AssetBundlesRemover.GetHashString(bundleName + hash.ToString());
                        path = Application.persistentDataPath + "//UnityCache//Shared//" + dirName;
                        directiories.Remove(directiories.Find(x=>x.FullName.Contains(dirName)));
                    }

                    foreach (DirectoryInfo di in directiories)
                    {
                        di.Delete(true);
                        DDebug.Log("Removing unused directory " + di, LogTags.PERSISTENT);
                    }
                }
            }

            initializing = false;
            initialized = true;
        }
    }
}
