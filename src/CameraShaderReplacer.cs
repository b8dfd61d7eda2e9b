/*
 * Applies a replacement shader to this camera by render type, with a separate variant for Tegra 2
 * and Tegra 3 devices. In the desert world it switches to fog variants whose near and far
 * distances follow the camera zoom. Start caches the scene's fog distances and the field of view,
 * then calls OnEnable itself. The started flag stops the OnEnable call that comes before Start
 * from running before that cache exists.
 */
using UnityEngine;

public class CameraShaderReplacer : MonoBehaviour
{
	private const float zoomedFogDistanceFactor = 1.3f;

	public Shader shader;
	public Shader tegra3shader;
	public Shader iOsShader;
	public Shader shaderFog;
	public Shader tegra3shaderFog;
	public Shader iOsShaderFog;

	private Camera camera;
	private CameraZoomController zoomController;
	private float fogNear;
	private float fogFar;
	private float fov;
	private bool started = false;

	void Start()
	{
		camera = GetComponent<Camera>();
		zoomController = GetComponent<CameraZoomController>();
		fogNear = RenderSettings.fogStartDistance;
		fogFar = RenderSettings.fogEndDistance;
		fov = camera.fieldOfView;
		started = true;
		Shader.SetGlobalColor("_FogColor", RenderSettings.fogColor);
		OnEnable();
	}
	
	void OnEnable()
	{
		if(!started) return;
		// The swap runs once: afterwards shader equals shaderFog, so re-enabling does not start a
		// second update coroutine.
		if(UnityHelpers.MonoSingleton<ChallengeBalance>.instance.currentSet.world == ChallengeWorld.Desert && shader != shaderFog)
		{
			shader = shaderFog;
			tegra3shader = tegra3shaderFog;
			iOsShader = iOsShaderFog;
			SetFogShaderParameters();
			StartCoroutine(UpdateFogShaderParameters());
		}
		 if(SystemInfo.graphicsDeviceName.Contains("Tegra 3") || SystemInfo.graphicsDeviceName.Contains("Tegra 2")) camera.SetReplacementShader (tegra3shader, "RenderType");
		 else camera.SetReplacementShader (shader, "RenderType");
	}

	private void SetFogShaderParameters()
	{
		float hardFog = zoomController.ZoomOutFOV - zoomController.ZoomInFOV;
		// 0 at zoom-in FOV and 1 at zoom-out FOV. With 40 in, 60 out and a current FOV of 50, this
		// is 0.5, so fog start becomes Lerp(1.3 × near, near, 0.5) = 1.15 × near. Zooming in
		// pushes the fog further out.
		float fogStrength = (camera.fieldOfView - zoomController.ZoomInFOV) / hardFog;
		RenderSettings.fogStartDistance = Mathf.Lerp(fogNear * zoomedFogDistanceFactor, fogNear, fogStrength);
		RenderSettings.fogEndDistance = Mathf.Lerp(fogFar * zoomedFogDistanceFactor, fogFar, fogStrength);
		Shader.SetGlobalFloat("_FogNear", RenderSettings.fogStartDistance);
		Shader.SetGlobalFloat("_FogFar", RenderSettings.fogEndDistance);
	}
	private System.Collections.IEnumerator UpdateFogShaderParameters()
	{
		while (true)
		{
			// Recomputes only when the field of view changed since the last frame, checking once
			// per frame.
			if (fov != camera.fieldOfView)
			{
				SetFogShaderParameters();
				fov = camera.fieldOfView;
			}
			yield return null;
		}
	}
}
