// Stand-in for the Unity engine: Gyroscope, Compass, Handheld, SleepTimeout and Caching (values a test can set, nothing on a device).
namespace UnityEngine
{
	public class Gyroscope
	{
		public bool enabled;
		public Quaternion attitude = Quaternion.identity;
		public Vector3 gravity = new Vector3(0f, -1f, 0f);
	}

	public class Compass
	{
		public bool enabled;
		public double timestamp;
	}

	public static class Handheld
	{
		/// How many times Vibrate was called.
		public static int vibrateCount;

		public static void Vibrate() { vibrateCount++; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	/// The asset-bundle cache; CleanCache empties it (counted) and succeeds.
	public static class Caching
	{
		public static int cleanCacheCount;
		public static bool enabled = true;
		public static bool ready = true;
		public static long spaceOccupied;

		public static bool CleanCache()
		{
			cleanCacheCount++;
			spaceOccupied = 0;
			return true;
		}
	}
}

namespace UnityEngine
{
	/// Puts the static settings of the plain parts back to their start values (for Engine.Reset).
	internal static class PlainState
	{
		internal static void Reset()
		{
			RenderSettings.Reset();
			QualitySettings.Reset();
			Shader.ResetGlobals();
			AudioListener.volume = 1f;
			AudioListener.pause = false;
			Handheld.vibrateCount = 0;
			Caching.cleanCacheCount = 0;
			Caching.spaceOccupied = 0;
		}
	}
}
