// Stand-in for the Unity engine: Screen and SystemInfo (plain values a test can set).
using System;

namespace UnityEngine
{
	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5,
		Landscape = 3
	}

	public enum DeviceType
	{
		Unknown = 0,
		Handheld = 1,
		Console = 2,
		Desktop = 3
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get; set; } = 320f;
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static bool showCursor { get; set; } = true;

		public static Resolution currentResolution
		{
			get
			{
				Resolution r = new Resolution();
				r.width = width;
				r.height = height;
				r.refreshRate = 60;
				return r;
			}
		}

		internal static void ResetValues()
		{
			width = 1280;
			height = 720;
			dpi = 320f;
			fullScreen = true;
			sleepTimeout = SleepTimeout.SystemSetting;
			orientation = ScreenOrientation.LandscapeLeft;
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			SetResolution(width, height, fullscreen);
		}
	}

	public static class SystemInfo
	{
		public const string unsupportedIdentifier = "n/a";

		public static string deviceModel { get; set; } = "Stand-in Device";
		public static string deviceName { get; set; } = "stand-in";
		public static string deviceUniqueIdentifier { get; set; } = "00000000000000000000000000000000";
		public static DeviceType deviceType { get; set; } = DeviceType.Handheld;
		public static string operatingSystem { get; set; } = "Android OS (stand-in)";
		public static string graphicsDeviceName { get; set; } = "Stand-in GPU";
		public static string graphicsDeviceVendor { get; set; } = "Stand-in";
		public static string graphicsDeviceVersion { get; set; } = "OpenGL ES 3.0";
		public static int graphicsMemorySize { get; set; } = 1024;
		public static int graphicsShaderLevel { get; set; } = 30;
		public static int systemMemorySize { get; set; } = 2048;
		public static int processorCount { get; set; } = Environment.ProcessorCount;
		public static string processorType { get; set; } = "stand-in CPU";
		public static bool supportsAccelerometer { get; set; }
		public static bool supportsGyroscope { get; set; }
		public static bool supportsVibration { get; set; } = true;
		public static bool supportsLocationService { get; set; }
		public static bool supportsImageEffects { get; set; } = true;
		public static bool supportsRenderTextures { get; set; } = true;
		public static bool supportsShadows { get; set; } = true;
		public static int maxTextureSize { get; set; } = 4096;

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
