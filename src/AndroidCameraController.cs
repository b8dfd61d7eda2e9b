using UnityEngine;

public class AndroidCameraController : CameraController{

	// Use this for initialization
	public override void Awake () {
		// Adds nothing over CameraController yet.
		base.Awake ();
	}
}
