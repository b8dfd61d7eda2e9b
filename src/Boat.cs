/*
 * Moves the boat with majorTransf in LateUpdate, keeping x and z from it and holding y at the
 * height captured in Start. Named events switch its flags. Run and Stop gate following and the
 * engine sound. Accelerate raises the pitch toward 1.5, and dropping it lowers the pitch toward 1.
 * With fixR on, the boat turns toward a look target: camTransf while accelerating, otherwise the
 * current path point. That target is lifted by up to boatTarget. NextPoint advances through path
 * and wraps around.
 */
using UnityEngine;
using UnityHelpers;

[RequireComponent(typeof(AudioSource))]
public class Boat : MonoBehaviour 
{
	public Transform majorTransf;	
	public Transform camTransf;
	/// <summary>
	/// Highest lift, above startPosY, of the point the boat turns toward.
	/// </summary>
	private const float boatTarget = 0.5f;
	private float startPosY;
	private bool run = false;
	private bool fixR = false;
	private bool accelerate = false;
	private Quaternion qTo;
	
	public string eventNameOn = "EngineOn";
	public string eventNameOff = "EngineOff";
	
	public string eventFixRotaterOn = "FixRotateOn";
	public string eventFixRotateOff = "FixRotateOff";
	
	public string eventAccelerateOn = "AccelerateOn";
	public string eventAccelerateOff = "AccelerateOff";
	
	public string eventNextPoint = "NextPoint";
	
	private AudioSource audioSource;
	/// <summary>
	/// Current lift; it rises or falls by one unit per second between 0 and boatTarget.
	/// </summary>
	private float boatTargetTmp;
	
	public Transform[] path;
	
	private int pointNr = 0;
	
	//***********************************************************************************
	void  Awake() 
	{
		// Registered in Awake, before Start, and kept while the object is disabled until
		// OnDestroy.
		RegisterEvents();
	}
	//***********************************************************************************
	void RegisterEvents()
	{
		EvtBase<EvtDelegate>.Register(eventNameOn, Run);
		EvtBase<EvtDelegate>.Register(eventNameOff, Stop);
		
		EvtBase<EvtDelegate>.Register(eventFixRotaterOn, FixRotateOn);
		EvtBase<EvtDelegate>.Register(eventFixRotateOff, FixRotateOff);
		
		EvtBase<EvtDelegate>.Register(eventAccelerateOn, AccelerateOn);	
		EvtBase<EvtDelegate>.Register(eventAccelerateOff, AccelerateOff);
		
		EvtBase<EvtDelegate>.Register(eventNextPoint, NextPoint);
	}
	
	//***********************************************************************************
	
	void UnregisterEvents()
	{
		EvtBase<EvtDelegate>.Unregister(eventNameOn, Run);
		EvtBase<EvtDelegate>.Unregister(eventNameOff, Stop);
		
		EvtBase<EvtDelegate>.Unregister(eventFixRotaterOn, FixRotateOn);
		EvtBase<EvtDelegate>.Unregister(eventFixRotateOff, FixRotateOff);
		
		EvtBase<EvtDelegate>.Unregister(eventAccelerateOn, AccelerateOn);	
		EvtBase<EvtDelegate>.Unregister(eventAccelerateOff, AccelerateOff);
		
		EvtBase<EvtDelegate>.Unregister(eventNextPoint, NextPoint);
	}
	//***********************************************************************************
	
	void Start()
	{
		audioSource = GetComponent<AudioSource>();
		startPosY = transform.position.y;
	}
	//***********************************************************************************
	
	void Run()
	{
		run = true;
	}
	
	//***********************************************************************************
	
	/// <summary>
	/// Stop all action by boat.
	/// </summary>
	void Stop()
	{
		run = false;
	}
	//***********************************************************************************
	
	void FixRotateOn()
	{
		fixR = true;
	}
	//***********************************************************************************
	
	void FixRotateOff()
	{
		fixR = false;
	}
	//***********************************************************************************
	
	void AccelerateOn()
	{
		accelerate = true;
	}
	//***********************************************************************************
	
	void AccelerateOff()
	{
		accelerate = false;
	}
	
	//***********************************************************************************
	
	void NextPoint()
	{
		// For example, with three points, index 2 wraps to 0; with an empty path it stays 0.
		pointNr = pointNr + 1 < path.Length ? pointNr + 1 : 0;
	}
	//***********************************************************************************
	/// <summary>
	/// Unregister events.
	/// </summary>
	void OnDestroy()
	{
		UnregisterEvents();
	}
	//***********************************************************************************
	
	void LateUpdate() 
	{
		if(run)
		{
			// Only x and z follow majorTransf; the height stays fixed.
			transform.position = new Vector3(majorTransf.position.x, startPosY, majorTransf.position.z);
		    
			//boat start accelerate/decelerate.
			if(accelerate)
			{
				// The pitch steps by deltaTime and can pass 1.5 for one frame. For example, 1.49
				// plus 0.02 gives 1.51, which the next frame clamps to 1.5.
				audioSource.pitch = audioSource.pitch < 1.5f ? audioSource.pitch + Time.deltaTime : 1.5f;
			}
			else
			{
				audioSource.pitch = audioSource.pitch > 1.0f ? audioSource.pitch - Time.deltaTime : 1.0f;
			}
				
			if(!audioSource.isPlaying)
			{
				audioSource.Play();
			}
			
			//boat start rotating.
			if(fixR)
			{
				Vector3 camera;
				
				//check accelerate or decelerate
				if(accelerate)
				{
					boatTargetTmp = boatTargetTmp < boatTarget ? boatTargetTmp + Time.deltaTime : boatTarget;
						
					camera = new Vector3(camTransf.position.x, startPosY + boatTargetTmp, camTransf.position.z);
				}
				else
				{
					boatTargetTmp = boatTargetTmp > 0.0f ? boatTargetTmp - Time.deltaTime : 0.0f;
						
					// Reading path[pointNr] here needs a non-empty path whenever fixR is on and
					// not accelerating.
					camera = new Vector3(path[pointNr].position.x, startPosY + boatTargetTmp, path[pointNr].position.z);
				}	
				
				if(!audioSource.isPlaying)
				{
					audioSource.Play();
				}
				
				Vector3 qq = Quaternion.LookRotation(camera - transform.position, transform.up).eulerAngles;
				// A factor of 5 × deltaTime moves roughly a twelfth of the way per frame at 60
				// fps.
				transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(qq), Time.deltaTime * 5f);
			}
		}
		
		// This runs even when stopped, and slowly levels the forward direction onto the horizontal
		// plane.
		Vector3 boa = transform.forward;
		boa.y = 0;
		transform.forward = Vector3.Lerp(transform.forward, boa.normalized, Time.deltaTime);
	}
}
