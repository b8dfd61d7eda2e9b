/*
 * Reads the device orientation as a quaternion from the native "nativesensors" library.
 * InitSensors calls the native initialiser when the hardware reports a gyroscope and records the
 * outcome in static flags, which all instances share. Any exception thrown by the native call,
 * such as the library not loading, marks the gyro as unavailable. GetRotation returns identity
 * until initialisation succeeds and afterwards maps the four native components into a Unity
 * quaternion.
 */
using System;
using UnityEngine;

public class OpenDiveController : MonoBehaviour
{
	[System.Runtime.InteropServices.DllImport ("nativesensors", EntryPoint="initialize_sensors")]
	static extern void initialize_sensors ();
	
	[System.Runtime.InteropServices.DllImport ("nativesensors", EntryPoint="get_q0")]
	static extern float get_q0 ();
    [System.Runtime.InteropServices.DllImport ("nativesensors", EntryPoint="get_q1")]
	static extern float get_q1 ();
    [System.Runtime.InteropServices.DllImport ("nativesensors", EntryPoint="get_q2")]
	static extern float get_q2 ();
    [System.Runtime.InteropServices.DllImport ("nativesensors", EntryPoint="get_q3")]
	static extern float get_q3 ();
	
	private Quaternion _rot = Quaternion.identity;			
	private static bool initDone = false;
	private static bool isGyroAvailable = true;
	  
    public static void InitSensors()
    {
		try
		{
			if (SystemInfo.supportsGyroscope)
			{
		    initialize_sensors();
			}
			
			// initDone is set even when the device has no gyroscope; GetRotation returns early in
			// that case anyway.
			initDone = true;			
		}
		catch (Exception)
		{
			isGyroAvailable = false;
			DDebug.Log("Dive DLL not found!", LogTags.INITIALIZATION);
		}
    }    
    
    void Start()
    {		
		InitSensors();
    }
    
    public Quaternion GetRotation()
    {
		if (!SystemInfo.supportsGyroscope)
		{
			return Quaternion.identity;
		}
		
		        
		// If GetRotation is called before initialisation, it triggers InitSensors and returns
		// identity for that call. Later calls read the native values.
		if (!initDone)	
		{
			InitSensors();			
		}
		else
		{					
		// The native components are reordered and two are negated: x = -q2, y = q3, z = -q1, w =
		// q0.
		_rot.x = -get_q2();
		_rot.y = get_q3();
		_rot.z = -get_q1();
		_rot.w = get_q0();
		return _rot;
		}					
		
		return Quaternion.identity;
    }
	
	public static bool IsGyroAvailable()
	{
		// Returns true only if the hardware reports a gyroscope and no initialisation exception
		// has been caught.
		return SystemInfo.supportsGyroscope && isGyroAvailable; // If we have gyro, try to get it to work
	}	
}
