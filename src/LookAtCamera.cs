/*
 * Keeps the object turned away from the main camera each frame, so its forward axis points along
 * the camera-to-object line. Optionally it turns only around the local Y axis, and optionally it
 * scales with camera distance so its size on screen stays roughly the same. Camera and transforms
 * are cached once in Start.
 */
using UnityEngine;

/// <summary>
/// Rotate object towards accordingly to main camera
/// Usage example: show score over characters, bonuses etc
/// </summary>
public class LookAtCamera : MonoBehaviour
{
	public bool fixScale;
	public bool holdRotationZ;
	public float fixedScale = 1f;
	
	private Camera _camera;
	private Transform _cameraTransform;
	private Transform _cachedTransform;	
	
	private void Start()
	{
		_camera = Camera.main;
		_cameraTransform = this._camera.transform;
		_cachedTransform = this.transform;
	}

	private void Update()
	{
		if (holdRotationZ)
		{
		       var oldRotation = _cachedTransform.localRotation.eulerAngles;
		       // Aims at position + (position - camera), the point mirrored past the object:
		       // object at origin, camera at (0,0,-10), target (0,0,10).
		       _cachedTransform.LookAt((_cachedTransform.position * 2) - _cameraTransform.position);
		       var newRotation = _cachedTransform.localRotation.eulerAngles;
		       // Only the local Y Euler angle keeps the new value; X and Z are put back to what
		       // they were, so the object only yaws.
		       newRotation.x = oldRotation.x;
		       newRotation.z = oldRotation.z;
		       _cachedTransform.localRotation = Quaternion.Euler(newRotation);

		        if (fixScale)
		        {
			        float distance = (transform.position - _cameraTransform.position).magnitude;
			        // Scale grows linearly with distance: fixedScale 1, distance 10, near plane
			        // 0.3 gives about 33.3.
			        float size = fixedScale * distance / _camera.nearClipPlane;
			        _cachedTransform.localScale = new Vector3(size,size,size);
		        }
		}
		else
		{
        
        	_cachedTransform.LookAt((_cachedTransform.position * 2) - _cameraTransform.position);
			if (fixScale)
			{
				float distance = (_cachedTransform.position - _cameraTransform.position).magnitude;
				float size = fixedScale * distance / _camera.nearClipPlane;
				_cachedTransform.localScale = new Vector3(size,size,size);
			}
		}
	}
}
