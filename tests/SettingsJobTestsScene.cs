using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

namespace Tests
{
	/// <summary>
	/// A settings test: besides the empty world of GameTest, the statics these jobs read
	/// start as in a new process (Evt's tables, cached quality, the gyro check).
	/// </summary>
	public abstract class SettingsTest : GameTest
	{
		protected SettingsTest()
		{
			SettingsScene.SetStatic(typeof(QualityController), "qualityLevel", QualityController.QualityLevel.UNDEFINED);
			CameraController._cameraBehavior = CameraBehavior.None;
		}
	}

	/// <summary>
	/// Builds the objects that the settings, language, services and developer jobs (3, 5, 23-30)
	/// need, as the menu scene holds them; the data comes from src/Resources/Settings.
	/// </summary>
	public static class SettingsScene
	{
		/// <summary>An object whose components wake when it (or its parent) is switched on.</summary>
		public static GameObject Inactive(string name, GameObject parent = null)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			if (parent != null)
			{
				go.transform.parent = parent.transform;
				go.SetActive(true);
			}
			return go;
		}

		/// <summary>A static field as a fresh process has it (the statics a restart clears).</summary>
		public static void SetStatic(Type type, string field, object value)
		{
			type.GetField(field, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);
		}

		/// <summary>The player leaves the app (the engine writes the prefs), the system ends it, and it starts
		/// again: objects and the statics that cache saved values are gone, the prefs are read from the file.</summary>
		public static void Restart()
		{
			Engine.Pause(true);
			Engine.Reset();
			PlayerPrefs.Reload();
			SetStatic(typeof(QualityController), "qualityLevel", QualityController.QualityLevel.UNDEFINED);
			SetStatic(typeof(DailyChallengeController), "numEaglesForUpgradeDeliveryMinuteAssigned", false);
		}
	}
}
