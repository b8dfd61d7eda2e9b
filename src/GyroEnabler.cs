/*
 * On Awake, device models containing any of four listed codes get Unity's gyro and compass; every
 * other device gets OpenDiveController's sensor setup.
 */
using UnityEngine;

public class GyroEnabler : MonoBehaviour
{
	void Awake()
	{
		if ( SystemInfo.deviceModel.Contains("KFAP")
			|| SystemInfo.deviceModel.Contains("KFTH")
		    || SystemInfo.deviceModel.Contains("KFJW")
		    || SystemInfo.deviceModel.Contains("KFTT") )
		{
			Input.gyro.enabled = true;
			Input.compass.enabled = true;
			DDebug.Log("DETECTED KINDLE FIRE DEVICE, ENABLING NORMAL GYRO", LogTags.GuiStuff);
			return;
		}

		OpenDiveController.InitSensors();
	}
}
