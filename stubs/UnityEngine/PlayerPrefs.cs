// Stand-in for the Unity engine: PlayerPrefs kept in a JSON file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>Values live in memory and are written to PlayerPrefs.json in persistentDataPath by
	/// Save(), by Application.Quit() and by Engine.Pause(true), as the engine does on a device.
	/// Reload() drops what is in memory and reads the file again (a restart).</summary>
	public sealed class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.json";

		sealed class Entry
		{
			public string type { get; set; }
			public string value { get; set; }
		}

		static Dictionary<string, Entry> s_Values;

		public static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, FileName); }
		}

		static Dictionary<string, Entry> Values
		{
			get
			{
				if (s_Values == null)
					Load();
				return s_Values;
			}
		}

		static void Load()
		{
			s_Values = new Dictionary<string, Entry>();
			string path = FilePath;
			if (!File.Exists(path))
				return;
			try
			{
				Dictionary<string, Entry> read = JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(path));
				if (read != null)
					s_Values = read;
			}
			catch (Exception e)
			{
				Debug.LogWarning("PlayerPrefs file could not be read: " + e.Message);
			}
		}

		internal static void Unload()
		{
			s_Values = null;
		}

		/// <summary>Drops the values in memory and reads the file again, as after a restart.</summary>
		public static void Reload()
		{
			Load();
		}

		public static void Save()
		{
			string json = JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true });
			string path = FilePath;
			string tmp = path + ".tmp";
			File.WriteAllText(tmp, json);
			File.Move(tmp, path, true);
		}

		static void Set(string key, string type, string value)
		{
			if (key == null)
				throw new ArgumentNullException("key");
			Entry e = new Entry();
			e.type = type;
			e.value = value;
			Values[key] = e;
		}

		static Entry Get(string key, string type)
		{
			Entry e;
			if (key != null && Values.TryGetValue(key, out e) && e != null && e.type == type)
				return e;
			return null;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, "int", value.ToString(CultureInfo.InvariantCulture));
		}

		public static int GetInt(string key, int defaultValue)
		{
			Entry e = Get(key, "int");
			int v;
			return e != null && int.TryParse(e.value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture));
		}

		public static float GetFloat(string key, float defaultValue)
		{
			Entry e = Get(key, "float");
			float v;
			return e != null && float.TryParse(e.value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static void SetString(string key, string value)
		{
			Set(key, "string", value ?? "");
		}

		public static string GetString(string key, string defaultValue)
		{
			Entry e = Get(key, "string");
			return e != null ? e.value : defaultValue;
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static bool HasKey(string key)
		{
			return key != null && Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			if (key != null)
				Values.Remove(key);
		}

		public static void DeleteAll()
		{
			Values.Clear();
		}
	}
}
