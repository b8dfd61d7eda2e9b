// Stand-in for the Unity engine: Application (paths, platform, levels, OpenURL, Quit, genuine check) and its enums.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXWebPlayer = 3,
		WindowsWebPlayer = 5,
		Android = 11,
		FlashPlayer = 15,
		WP8Player = 21
	}

	public enum SystemLanguage
	{
		Arabic = 1,
		English = 10,
		French = 14,
		German = 15,
		Polish = 27,
		Portuguese = 28,
		Russian = 30,
		Spanish = 34,
		Thai = 36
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

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static bool isEditor { get { return false; } }
		public static bool isWebPlayer { get { return false; } }
		public static int targetFrameRate { get; set; } = -1;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

		// The genuine check stays in force: this stand-in is not a genuine Unity build, so the check is
		// available and reports not genuine.
		public static bool genuineCheckAvailable { get { return true; } }
		public static bool genuine { get { return false; } }

		internal static void ResetValues()
		{
			platform = RuntimePlatform.Android;
			systemLanguage = SystemLanguage.English;
			targetFrameRate = -1;
		}

		// ---- levels ----

		public static string loadedLevelName
		{
			get { return SceneManagement.SceneManager.GetActiveScene().name; }
		}

		public static void LoadLevel(string name)
		{
			SceneManagement.SceneManager.LoadScene(name, SceneManagement.LoadSceneMode.Single);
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
