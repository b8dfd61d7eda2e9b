using UnityEngine;

public class SharedScene : MonoBehaviour
{
    /// <summary>
    /// Connects the scene's audio sources to AmbientSoundManager and enables it only once all
    /// sources are assigned.
    /// </summary>
    void Awake()
    {
        float s = Time.realtimeSinceStartup;

        GameObject sceneRoot = gameObject;

        //  get sources
        var uiSource = sceneRoot.transform.Find("2D - UI");
        // Find returns null when the path is missing, and the GetComponent calls below would then
        // throw.
        var gameLoopSource = sceneRoot.transform.Find("Player container/AmbientLoopSource");

        //  set sources to audio manager
        //  !! MUST call 'AmbientSoundManager.instance' for init and call before set
        AmbientSoundManager.instance.musicSource = uiSource.GetComponent<AudioSource>();

        //Assigning Camera controller and sensor
        SetCameraControllerOwner.Instance.Set();

        AmbientSoundManager.instance.gameSource = gameLoopSource.GetComponent<AudioSource>();
        AmbientSoundManager.instance.additionsSource = sceneRoot.transform.Find("Player container").GetComponent<AudioSource>();

        //  enable 'AmbientSoundManager' instance
        AmbientSoundManager.instance.enabled = true;
    }


}
