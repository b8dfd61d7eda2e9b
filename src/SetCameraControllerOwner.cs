/*
 * Exposes the latest instance so that Set can give the sibling PlayerManager the Player-tagged
 * object as its camera owner and then enable it.
 */
using UnityEngine;

public class SetCameraControllerOwner : MonoBehaviour
{
    public static SetCameraControllerOwner Instance;

    void Awake()
    {
        Instance = this;
    }

    public void Set()
    {
        PlayerManager my = GetComponent<PlayerManager>();
        my.CameraControllerOwner = GameObject.FindGameObjectWithTag("Player");
        my.enabled = true;
    }
}
