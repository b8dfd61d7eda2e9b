using UnityEngine;


/// <summary>
/// Used only in Unity editor. 
/// Destroys itself on awake. Since it is initialized instantly, it is not attached to cameras in start scene because we want to give platform specific rotaion one frame to initialize.
/// </summary>
public class EditorCameraController : CameraController
{
	
	/// <summary>
	/// Overrides the base Awake without calling it, so none of the base setup runs before the
	/// component is removed.
	/// </summary>
	public override void Awake ()
	{
		Destroy(this);
	}		
}
