// Stand-in for the Unity engine: Screen and SystemInfo (plain values a test can set).
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get; set; } = 320f;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		internal static void ResetValues()
		{
			width = 1280;
			height = 720;
			dpi = 320f;
			sleepTimeout = SleepTimeout.SystemSetting;
		}

		/// <summary>
		/// fullscreen is ignored here, unlike Unity, which also applies the full-screen mode.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	public static class SystemInfo
	{
		public static string deviceModel { get; set; } = "Stand-in Device";
		public static string graphicsDeviceName { get; set; } = "Stand-in GPU";
		public static int graphicsMemorySize { get; set; } = 1024;
		public static int systemMemorySize { get; set; } = 2048;
		public static bool supportsAccelerometer { get; set; }
		public static bool supportsGyroscope { get; set; }

		internal static void ResetValues()
		{
			deviceModel = "Stand-in Device";
			graphicsDeviceName = "Stand-in GPU";
			graphicsMemorySize = 1024;
			systemMemorySize = 2048;
			supportsAccelerometer = false;
			supportsGyroscope = false;
		}
	}
}
