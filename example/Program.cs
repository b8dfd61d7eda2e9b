using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
	/// <summary>
	/// The start: plays the engine's part. It registers the Android host stand-in, starts the time and
	/// bundle server stand-ins, loads the first scene (whose objects StartScenes builds) and runs frames
	/// until the game has loaded its next scene: "MainMenu", or on a first run the tutorial mission with
	/// "SharedScene". The game's log goes to the console.
	/// Usage: dotnet run --project example [-- --tutorial-passed]
	/// Without UNITY_PERSISTENT_DATA_PATH each run is a first run in a new empty save folder.
	/// </summary>
	public static class Program
	{
		private const int MaxFrames = 3000;

		public static int Main(string[] args)
		{
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")))
			{
				Engine.SetPersistentDataPath(Path.Combine(Path.GetTempPath(), "game-example", Guid.NewGuid().ToString("N")));
			}
			Console.WriteLine("[example] save folder: " + Application.persistentDataPath);

			AndroidHost.MUtils.Register();
			using Servers.TimeServer timeServer = new Servers.TimeServer(28361);
			using Servers.BundleServer bundleServer = new Servers.BundleServer(StartScenes.BundlePort, StartScenes.BundleFolder);

			if (Array.IndexOf(args, "--tutorial-passed") >= 0)
			{
				StartScenes.PassTutorial();
			}
			Console.WriteLine("[example] tutorial passed: " + TutorialManager.TutorialPassed());

			SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("[example] scene loaded: " + scene.name + (mode == LoadSceneMode.Additive ? " (additive)" : ""));
			StartScenes.Attach();
			SceneManager.LoadScene(StartScenes.FirstScene);

			bool reached = Engine.StepUntil(() => Engine.LoadedScenes.Contains("MainMenu") || Engine.LoadedScenes.Contains("SharedScene") || Engine.QuitRequested, MaxFrames);
			Console.WriteLine("[example] " + (reached ? "reached " : "stopped after " + MaxFrames + " frames in ") + string.Join(" -> ", Engine.LoadedScenes) + " (frame " + Time.frameCount + ")");
			Console.WriteLine("[example] server time synced: " + DailyChallengeController.isSync + ", bundle server requests: " + bundleServer.requests);
			if (Advisor.Instance != null)
			{
				Console.WriteLine("[example] loading screen hint (" + Localization.language + "): " + Advisor.Instance.textField.text);
			}
			return reached && Engine.Exceptions.Count == 0 ? 0 : 1;
		}
	}
}
