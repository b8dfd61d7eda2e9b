/*
 * Awake turns this GameObject off unless activeBuild is OnlyInGame or All and activePlatform is
 * All or Android. When DestroyIfInactive is set, it also destroys the object.
 */
using UnityEngine;

public class PlatformDependetActiavate : MonoBehaviour 
{
    public ActiveBuild activeBuild;
    public ActivePlatform activePlatform;
    public bool DestroyIfInactive;

    void Awake()
    {
        if (activeBuild != ActiveBuild.OnlyInGame && activeBuild != ActiveBuild.All)
        {
            Deactivate();
            return;
        }

        if (activePlatform != ActivePlatform.All && activePlatform != ActivePlatform.Android)
        {
            Deactivate();
            return;
        }
    }

    private void Deactivate()
    {
        gameObject.SetActive(false);
        // The NGUI panel is refreshed after deactivation and before any destroy.
        NGUIHelpers.RefreshPanelForGameObject(gameObject);
        if (DestroyIfInactive)
        {
            // Unity's Destroy takes effect after the current frame's updates, not immediately.
            Destroy(gameObject);
        }
    }
}
