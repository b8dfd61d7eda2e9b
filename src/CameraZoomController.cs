/*
 * Animates the camera field of view between ZoomOutFOV and ZoomInFOV whenever ZoomEnabled changes.
 * The setter only raises _update, and Update then moves the FOV at a constant rate so a full
 * change takes AnimationDuration seconds. When the target is reached, Update clamps to it and
 * disables the component. Awake validates the settings and snaps to the starting FOV.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraZoomController : MonoBehaviour
{
	private static readonly float MIN_ANIMATION_DURATION = 0.00001f;
	private const float shakeFov = 0.0f;
	
	private Camera _camera;
	
	private bool _zoomEnabled;
	public bool ZoomEnabled
	{
		get { return _zoomEnabled; }
		set	
		{ 
			if (_zoomEnabled != value)
			{
				_zoomEnabled = value;
				_update = true;
			}
		}
	}
	
	public bool ZoomInForDefault = false;
	public float ZoomInFOV = 30.0f;
	public float ZoomOutFOV = 60.0f;
	public float AnimationDuration = 0.5f;
	
	private float _zoomInOutFOVDiff;
	private float _animationSpeed;
	private bool _update;
	
	public void SetInstantly()
	{
		if (_camera != null)
		{
			_update = false;
			_camera.fieldOfView = _zoomEnabled ? ZoomInFOV : ZoomOutFOV;
		}
	}
	
	void Awake ()
	{
		_camera = GetComponent<Camera>();
		_zoomEnabled = ZoomInForDefault;
		// Swapping keeps ZoomInFOV at or below ZoomOutFOV, so _zoomInOutFOVDiff is non-negative
		// and the direction of each Update step is correct.
		if (ZoomOutFOV < ZoomInFOV)
		{
			float tempFov = ZoomInFOV;
			ZoomInFOV = ZoomOutFOV;
			ZoomOutFOV = tempFov;
			DDebug.LogWarning("Zoom out FOV should be greater than zoom in FOV value. Values was swapped!", LogTags.INITIALIZATION);
		}
		
		// The clamp keeps 1 / AnimationDuration finite below.
		if (AnimationDuration < MIN_ANIMATION_DURATION)
		{
			AnimationDuration = MIN_ANIMATION_DURATION;
			DDebug.LogWarning("Animation duration is too small. Setting value to " + CameraZoomController.MIN_ANIMATION_DURATION + ".", LogTags.INITIALIZATION);
		}
		
		_zoomInOutFOVDiff = ZoomOutFOV - ZoomInFOV;
		// For example, FOVs of 30 and 60 with a duration of 0.5 give a diff of 30 and a speed of
		// 2. That is 60 degrees per second, so a full zoom finishes in 0.5 s.
		_animationSpeed = 1.0f / AnimationDuration;
		
		// Snaps to the FOV for the default zoom state and clears _update, so no animation plays on
		// the first frame.
		SetInstantly();
	}
	
	public void ShakeFov()
	{
		if (!ZoomEnabled && _camera)
		{
			_camera.fieldOfView = _camera.fieldOfView;
		}
	}
	
	void Update()
	{	
		if (_update)
		{
			if (_zoomEnabled)
			{
				_camera.fieldOfView -= _zoomInOutFOVDiff * _animationSpeed * Time.deltaTime;
				if (_camera.fieldOfView <= ZoomInFOV)
				{
					_camera.fieldOfView = ZoomInFOV;
					_update = false;
					this.enabled = false;
				}	
			}
			else
			{
				_camera.fieldOfView += _zoomInOutFOVDiff * _animationSpeed * Time.deltaTime;
				if (_camera.fieldOfView >= ZoomOutFOV)
				{
					_camera.fieldOfView = ZoomOutFOV;
					_update = false;
					this.enabled = false;
				}				
			}
		}
		
		// While zoomed out and away from ZoomOutFOV, this eases the FOV toward it by a factor of
		// deltaTime*10 each frame. It runs even when _update is false.
		if (_camera.fieldOfView != ZoomOutFOV && !_zoomEnabled)
		{
			_camera.fieldOfView = Mathf.Lerp(_camera.fieldOfView, ZoomOutFOV, Time.deltaTime * 10);
		}
	}
}
