/*
 * Runs scene transitions behind a full-screen loading panel, kept as a single instance that
 * survives scene loads. A load request fades the panel in while Advisor changes the hint, then
 * waits for Advisor to load the set's background. It then loads the scene either directly by name
 * or from an asset bundle, optionally adds SharedScene on top, and fades the panel out. A static
 * flag is set when a load starts and cleared in OnLevelWasLoaded, and while it is set LoadScene
 * and LoadMainMenu ignore new requests.
 */
using System.Collections;
using UnityEngine;
using AssetBundles;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    public bool StartWithFadeOut;
    public Advisor advisor;
    public GameObject particle;

    private UIPanel panel;
    private static bool isSceneAlreadyLoading = false;
    private float fadeSpeed = 0.08f;

    public static SceneLoader Instance = null;

    private void Awake()
    {
        // A second loader, such as one created by a later scene, destroys its own object, so the
        // first instance and its panel stay in charge.
        if(Instance != null && Instance != this)
        {
            {
                Debug.LogWarning("Destroying scene loader instance");
                Destroy(this.gameObject);
            }            
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
            DontDestroyOnLoad(this);
            
            this.panel = GetComponent<UIPanel>();
            if (StartWithFadeOut)
            {
                StartCoroutine(this.HidePanel());
            }
        }

        // This runs for both the kept instance and the destroyed one, so the particle effect
        // starts hidden.
        particle.SetActive(false);
    }

    public IEnumerator SharedObjectLoad()
    {
        object o = Instance;
        
        float sharedObjectLoad = Time.realtimeSinceStartup;
        
        // SharedScene is added to the loaded scenes instead of replacing them; the log reports how
        // long that took in real time.
        yield
        return (object) SceneManager.LoadSceneAsync("SharedScene", LoadSceneMode.Additive);

        Debug.Log("--- Shared object load from scene: " + (Time.realtimeSinceStartup - sharedObjectLoad));
    }

    private void OnDisable()
    {
        if (this.panel != null)
            this.panel.alpha = 0f;
        particle.SetActive(false);
    }

    public void LoadScene(string sceneName)
    {
        if (!isSceneAlreadyLoading)
        {
            this.StartCoroutine(this.LoadSceneCoroutine(sceneName:sceneName, loadSharedObjects:true));
        }
    }

    public void LoadMainMenu(string view = "overview")
    {
        if (!isSceneAlreadyLoading)
        {
            // The view is stored before the load starts, so it is already set when MainMenu loads.
            UIMap.defaultView = view;
            this.StartCoroutine(this.LoadSceneCoroutine(sceneName:"MainMenu", loadSharedObjects:false));
        }
    }

    private void OnLevelWasLoaded(int level)
    {
        isSceneAlreadyLoading = false;
    }

    private IEnumerator LoadSceneCoroutine(string sceneName, bool loadSharedObjects = false)
    {
        isSceneAlreadyLoading = true;
        yield return this.StartCoroutine(this.ShowPanel());

        yield return this.StartCoroutine(advisor.LoadTexture());

        // The main menu and the Harbor and Metro sets load their scene by name, and every other
        // set's scene comes from an asset bundle; currentSet must not be null even for MainMenu,
        // because its name is read first.
        if (UnityHelpers.MonoSingleton<ChallengeBalance>.instance.currentSet.name == "Harbor"
            || UnityHelpers.MonoSingleton<ChallengeBalance>.instance.currentSet.name == "Metro"
            || sceneName == "MainMenu")
        {
            Debug.Log("SceneManager.LoadSceneAsync(sceneName)"+sceneName);
            yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);

            if(loadSharedObjects)
                yield return StartCoroutine(SharedObjectLoad());
        }
        else
        {
            yield return StartCoroutine(InitializeLevelAsync(sceneName, false));

            if(loadSharedObjects)
                yield return StartCoroutine(SharedObjectLoad());
        }

        yield return this.StartCoroutine(HidePanel());
    }

    private IEnumerator ShowPanel()
    {
        Advisor.Instance.ChangeHint();

        // Alpha rises by fadeSpeed once per frame: starting from 0 with a step of 0.08, 12 steps
        // reach 0.96 and the 13th passes 1, after which the value is clamped to exactly 1.
        while (this.panel.alpha < 1f)
        {
            this.panel.alpha += fadeSpeed;
            yield return new WaitForEndOfFrame();
        }

        this.panel.alpha = 1f;
        particle.SetActive(true);
    }

    private IEnumerator HidePanel()
    {
        // The half-second pause, measured in scaled time, keeps the panel up for a moment after
        // the new scene is loaded, before the fade starts.
        yield return new WaitForSeconds(0.5f);

        while (this.panel.alpha > 0f)
        {
            this.panel.alpha -= fadeSpeed;
            yield return new WaitForEndOfFrame();
        }

        this.panel.alpha = 0f;
        particle.SetActive(false);
    }

    protected IEnumerator InitializeLevelAsync(string levelName, bool isAdditive)
    {
        // Bundle management is initialized first because the level load below goes through
        // AssetBundleManager, using the lowercased level name as the bundle name.
        yield return this.StartCoroutine(BundleDownloadManager.instance.Initialize());

        float startTime = Time.realtimeSinceStartup;

        Evt<string>.Dispatch("GameAnalytics.Bundle", "Loading mission " + levelName + " from asset bundle: " + levelName.ToLower());

        // Load level from assetBundle.
        AssetBundleLoadOperation request = AssetBundleManager.LoadLevelAsync(levelName.ToLower(), levelName, isAdditive, true);
        // A null request ends this coroutine early, skipping the finish analytics event and log;
        // the caller still goes on to the shared objects and the fade-out.
        if (request == null)
            yield break;

        yield return StartCoroutine(request);

        float elapsedTime = Time.realtimeSinceStartup - startTime;

        Evt<string>.Dispatch("GameAnalytics.Bundle", "Finished loading scene " + levelName + " in " + elapsedTime + " seconds");
        Debug.Log("Finished loading scene " + levelName + " in " + elapsedTime + " seconds");
    }
}
