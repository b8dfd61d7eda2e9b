/*
 * On click, hides the scene object named GyroscopeEnabled and forces the main camera's controller
 * into compass mode.
 */
using UnityEngine;

public class GyroscopeEnabledButton : MonoBehaviour
{
    void OnClick()
    {
        GameObject gyroObject = GameObject.Find("GyroscopeEnabled");
        gyroObject.SetActive(false);
        CameraController cameraController = GameObject.Find("Camera - Main").GetComponent<CameraController>();
        cameraController.ForceCompass();
    }
}
