/*
 * DeleteAll destroys every GameObject that FindObjectsOfType returns, including this one; Awake
 * does nothing.
 */
using UnityEngine;

public class SwitchToSplashScene : MonoBehaviour
{
    void Awake()
    {
    }

    public void DeleteAll()
    {
        GameObject[] rootObjects = FindObjectsOfType<GameObject>();

        foreach (GameObject o in rootObjects)
        {
            Destroy(o);
        }
    }
}
