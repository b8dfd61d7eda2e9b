/*
 * Stores the control scheme picked on a tutorial button, reports it to analytics and the tutorial
 * through Evt, and for gyro also recenters the camera's gyro before the camera's behavior
 * detection is called.
 */
using UnityEngine;

public class TutorialControlsSelection : MonoBehaviour 
{
    public bool isSwipe;

    public void OnClick()
    {
        if (isSwipe)
        {
            // The preference is set before the events go out, so their listeners already see the
            // new control type.
            UserPreferences.currentControlsType = ControlsType.SWIPE;
            Evt<string>.Dispatch("GameAnalytics.MissionProgress", "swipe chosen");
            Evt.Dispatch("TutorialSwipeSelected");;
        }
        else
        {
            UserPreferences.currentControlsType = ControlsType.GYRO;        
            Evt.Dispatch("TutorialGyroSelected");;            
            Evt<string>.Dispatch("GameAnalytics.MissionProgress", "gyro chosen");
            PlayerManager.instance.cameraController.ResetGyroAndCenter();
        }
        
        CameraController.DetectBehavior(false);
    }
}
