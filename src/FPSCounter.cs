using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Measures the frame rate while a counter lives in a scene: average frames per second and the
/// shortest and longest frame (unscaled seconds). A counter's lifetime ends with its scene, and its
/// figures stay as the last lifetime's and as that scene's last performance.
/// </summary>
public class FPSCounter : MonoBehaviour
{
	public class FPSPerformance
	{
		public float fps;
		public FrameTime frameTime;
	}

	public struct FrameTime
	{
		public float min;
		public float max;
	}

	private static FPSCounter running;
	private static int frames;
	private static float time;
	private static FrameTime frameTime;
	private static FPSPerformance lastLifetime = new FPSPerformance();
	private static readonly Dictionary<string, FPSPerformance> lastOfScene = new Dictionary<string, FPSPerformance>();

	private string sceneName;

	private void Start()
	{
		running = this;
		sceneName = SceneManager.GetActiveScene().name;
		ReadPerformanceData(true);
	}

	private void Update()
	{
		if (running != this)
		{
			return;
		}
		float frame = Time.unscaledDeltaTime;
		frameTime.min = frames == 0 ? frame : Mathf.Min(frameTime.min, frame);
		frameTime.max = Mathf.Max(frameTime.max, frame);
		frames++;
		time += frame;
	}

	private void OnDestroy()
	{
		if (running == this)
		{
			running = null;
			lastLifetime = ReadPerformanceData(true);
			lastOfScene[sceneName] = lastLifetime;
		}
	}

	/// <summary>
	/// The figures since the last reset; reset starts a new measurement.
	/// </summary>
	public static FPSPerformance ReadPerformanceData(bool reset)
	{
		FPSPerformance performance = new FPSPerformance();
		performance.fps = time > 0f ? frames / time : 0f;
		performance.frameTime = frameTime;
		if (reset)
		{
			frames = 0;
			time = 0f;
			frameTime = new FrameTime();
		}
		return performance;
	}

	/// <summary>
	/// The running counter's figures so far, or the last finished lifetime's when none runs.
	/// </summary>
	public static FPSPerformance GetLastLifetimePerformanceData()
	{
		return running != null ? ReadPerformanceData(false) : lastLifetime;
	}

	/// <summary>
	/// The figures of the last lifetime spent in that scene; all zero when none was measured.
	/// </summary>
	public static FPSPerformance GetLastPerformanceOf(string scene)
	{
		FPSPerformance performance;
		return lastOfScene.TryGetValue(scene, out performance) ? performance : new FPSPerformance();
	}
}
