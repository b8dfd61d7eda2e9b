// Stand-in for the Unity engine: Input (mouse, keys, gyroscope, orientation; tests set the values).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum DeviceOrientation
	{
		Unknown = 0,
		LandscapeRight = 4
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		Mouse0 = 323
	}

	/// <summary>Input values are plain state: a test sets them (SetKey, SetMouseButton, mousePosition ...)
	/// and the next frame's scripts read them. A key or button pressed with SetKey/SetMouseButton reads as
	/// "down" until the end of the next frame.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
		static Gyroscope s_Gyro;
		static Compass s_Compass;

		public static Vector3 mousePosition { get; set; }
		public static DeviceOrientation deviceOrientation { get; set; }

		public static Gyroscope gyro
		{
			get
			{
				if (s_Gyro == null)
					s_Gyro = (Gyroscope)Activator.CreateInstance(typeof(Gyroscope), true);
				return s_Gyro;
			}
		}

		public static Compass compass
		{
			get
			{
				if (s_Compass == null)
					s_Compass = (Compass)Activator.CreateInstance(typeof(Compass), true);
				return s_Compass;
			}
		}

		// ---- keys ----

		/// <summary>Test entry: presses (true) or releases (false) a key.</summary>
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed)
			{
				if (s_Held.Add(key))
					s_Down.Add(key);
			}
			else if (s_Held.Remove(key))
			{
				s_Up.Add(key);
			}
		}

		public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }

		// ---- mouse ----

		/// <summary>Test entry: presses (true) or releases (false) a mouse button (0 left).</summary>
		public static void SetMouseButton(int button, bool pressed)
		{
			SetKey(KeyCode.Mouse0 + button, pressed);
		}

		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		internal static void EndFrame()
		{
			s_Down.Clear();
			s_Up.Clear();
		}

		internal static void ResetInput()
		{
			s_Held.Clear();
			EndFrame();
			mousePosition = default(Vector3);
			deviceOrientation = DeviceOrientation.Unknown;
			s_Gyro = null;
			s_Compass = null;
		}
	}
}
