/*
 * On click, recenters the view by resetting the gyroscope on the player's CameraController.
 */
using UnityEngine;

public class ButtonCenterCamera : MonoBehaviour
{
    void OnClick()
    {
        PlayerManager.instance.CameraControllerOwner.GetComponent<CameraController>().ResetGyroAndCenter();
    }
}
