// Stand-in for the Unity engine: Application (paths, platform, levels, OpenURL, Quit, genuine check) and its enums.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		OSXDashboardPlayer = 4,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		XBOX360 = 10,
		PS3 = 9,
		Android = 11,
		NaCl = 12,
		FlashPlayer = 15,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		WebGLPlayer = 17,
		MetroPlayerX86 = 18,
		WSAPlayerX86 = 18,
		MetroPlayerX64 = 19,
		WSAPlayerX64 = 19,
		MetroPlayerARM = 20,
		WSAPlayerARM = 20,
		WP8Player = 21,
		BlackBerryPlayer = 22,
		TizenPlayer = 23,
		PSP2 = 24,
		PS4 = 25,
		PSM = 26,
		XboxOne = 27,
		SamsungTVPlayer = 28,
		WiiU = 30,
		tvOS = 31
	}

	public enum SystemLanguage
	{
		Afrikaans = 0,
		Arabic = 1,
		Basque = 2,
		Belarusian = 3,
		Bulgarian = 4,
		Catalan = 5,
		Chinese = 6,
		Czech = 7,
		Danish = 8,
		Dutch = 9,
		English = 10,
		Estonian = 11,
		Faroese = 12,
		Finnish = 13,
		French = 14,
		German = 15,
		Greek = 16,
		Hebrew = 17,
		Hugarian = 18,
		Icelandic = 19,
		Indonesian = 20,
		Italian = 21,
		Japanese = 22,
		Korean = 23,
		Latvian = 24,
		Lithuanian = 25,
		Norwegian = 26,
		Polish = 27,
		Portuguese = 28,
		Romanian = 29,
		Russian = 30,
		SerboCroatian = 31,
		Slovak = 32,
		Slovenian = 33,
		Spanish = 34,
		Swedish = 35,
		Thai = 36,
		Turkish = 37,
		Ukrainian = 38,
		Vietnamese = 39,
		ChineseSimplified = 40,
		ChineseTraditional = 41,
		Unknown = 42,
		Hungarian = 18
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public static class Application
	{
		internal static string s_PersistentDataPath;

		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		/// <summary>Raised for every Debug.Log* message.</summary>
		public static event LogCallback logMessageReceived;

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback handler = logMessageReceived;
			if (handler != null)
				handler(condition, stackTrace, type);
		}

		/// <summary>From the environment variable UNITY_PERSISTENT_DATA_PATH, else a folder under the
		/// system temp folder; Engine.SetPersistentDataPath changes it.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (string.IsNullOrEmpty(s_PersistentDataPath))
				{
					string env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
					s_PersistentDataPath = !string.IsNullOrEmpty(env) ? env : Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
				}
				Directory.CreateDirectory(s_PersistentDataPath);
				return s_PersistentDataPath;
			}
		}

		public static string temporaryCachePath
		{
			get
			{
				string p = Path.Combine(persistentDataPath, "cache");
				Directory.CreateDirectory(p);
				return p;
			}
		}

		public static string dataPath
		{
			get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar); }
		}

		public static string streamingAssetsPath
		{
			get { return Path.Combine(dataPath, "StreamingAssets"); }
		}

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static bool isEditor { get { return false; } }
		public static bool isWebPlayer { get { return false; } }
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		public static bool isPlaying { get { return true; } }
		public static bool isFocused { get; set; } = true;
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string version { get; set; } = "1.0";
		public static string identifier { get; set; } = "com.standin.game";
		public static string bundleIdentifier { get { return identifier; } }
		public static string productName { get; set; } = "Game";
		public static string companyName { get; set; } = "";
		public static string unityVersion { get { return "5.6.0f3"; } }
		public static string cloudProjectId { get { return ""; } }

		// The genuine check stays in force: this stand-in is not a genuine Unity build, so the check is
		// available and reports not genuine.
		public static bool genuineCheckAvailable { get { return true; } }
		public static bool genuine { get { return false; } }

		internal static void ResetValues()
		{
			platform = RuntimePlatform.Android;
			systemLanguage = SystemLanguage.English;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			targetFrameRate = -1;
			isFocused = true;
		}

		// ---- levels ----

		public static string loadedLevelName
		{
			get { return SceneManagement.SceneManager.GetActiveScene().name; }
		}

		public static int loadedLevel
		{
			get { return SceneManagement.SceneManager.GetActiveScene().buildIndex; }
		}

		public static int levelCount
		{
			get { return Engine.BuildScenes.Count; }
		}

		public static bool isLoadingLevel
		{
			get { return SceneManagement.SceneManager.HasPendingLoads; }
		}

		public static void LoadLevel(string name)
		{
			SceneManagement.SceneManager.LoadScene(name, SceneManagement.LoadSceneMode.Single);
		}

		public static void LoadLevel(int index)
		{
			SceneManagement.SceneManager.LoadScene(index, SceneManagement.LoadSceneMode.Single);
		}

		public static void LoadLevelAdditive(string name)
		{
			SceneManagement.SceneManager.LoadScene(name, SceneManagement.LoadSceneMode.Additive);
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			return SceneManagement.SceneManager.LoadSceneAsync(name, SceneManagement.LoadSceneMode.Single);
		}

		public static AsyncOperation LoadLevelAsync(int index)
		{
			return SceneManagement.SceneManager.LoadSceneAsync(index, SceneManagement.LoadSceneMode.Single);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			return SceneManagement.SceneManager.LoadSceneAsync(name, SceneManagement.LoadSceneMode.Additive);
		}

		// ---- outside ----

		/// <summary>Records the address into Engine.OpenedUrls; nothing is opened.</summary>
		public static void OpenURL(string url)
		{
			Engine.OpenedUrls.Add(url);
		}

		/// <summary>Sets Engine.QuitRequested; OnApplicationQuit goes to every active behaviour at the end
		/// of the frame (at once when no frame runs) and PlayerPrefs are written.</summary>
		public static void Quit()
		{
			Engine.RequestQuit();
		}
	}
}
