// Stand-in for the Unity engine: Input (touches, mouse, keys, axes, sensors; tests set the values).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public enum DeviceOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		FaceUp = 5,
		FaceDown = 6
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Clear = 12,
		Return = 13,
		Pause = 19,
		Escape = 27,
		Space = 32,
		Alpha0 = 48,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		Alpha4 = 52,
		Alpha5 = 53,
		Alpha6 = 54,
		Alpha7 = 55,
		Alpha8 = 56,
		Alpha9 = 57,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		Delete = 127,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Insert = 277,
		Home = 278,
		End = 279,
		PageUp = 280,
		PageDown = 281,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		RightAlt = 307,
		LeftAlt = 308,
		Menu = 319,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325
	}

	/// <summary>Input values are plain state: a test sets them (SetKey, SetMouseButton, touches,
	/// mousePosition, acceleration, SetAxis ...) and the next frame's scripts read them. A key or button
	/// pressed with SetKey/SetMouseButton reads as "down" until the end of the next frame.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		static readonly HashSet<string> s_ButtonsHeld = new HashSet<string>();
		static readonly HashSet<string> s_ButtonsDown = new HashSet<string>();
		static readonly HashSet<string> s_ButtonsUp = new HashSet<string>();
		static Touch[] s_Touches = new Touch[0];
		static Gyroscope s_Gyro;
		static Compass s_Compass;

		public static Vector3 mousePosition { get; set; }
		public static Vector2 mouseScrollDelta { get; set; }
		public static Vector3 acceleration { get; set; }
		public static DeviceOrientation deviceOrientation { get; set; }
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool touchSupported { get; set; } = true;
		public static bool mousePresent { get; set; } = true;
		public static bool simulateMouseWithTouches { get; set; } = true;
		public static string inputString { get; set; } = "";
		public static bool compensateSensors { get; set; } = true;

		public static Touch[] touches
		{
			get { return (Touch[])s_Touches.Clone(); }
			set { s_Touches = value ?? new Touch[0]; }
		}

		public static int touchCount
		{
			get { return s_Touches.Length; }
		}

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= s_Touches.Length)
				throw new ArgumentException("Index out of bounds.");
			return s_Touches[index];
		}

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

		public static bool anyKey
		{
			get { return s_Held.Count > 0 || s_ButtonsHeld.Count > 0; }
		}

		public static bool anyKeyDown
		{
			get { return s_Down.Count > 0 || s_ButtonsDown.Count > 0; }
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
		public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }

		static KeyCode KeyFromName(string name)
		{
			KeyCode k;
			if (name == "escape")
				return KeyCode.Escape;
			if (name == "space")
				return KeyCode.Space;
			if (name == "return" || name == "enter")
				return KeyCode.Return;
			if (Enum.TryParse(name, true, out k))
				return k;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		// ---- mouse ----

		/// <summary>Test entry: presses (true) or releases (false) a mouse button (0 left, 1 right, 2 middle).</summary>
		public static void SetMouseButton(int button, bool pressed)
		{
			SetKey(KeyCode.Mouse0 + button, pressed);
		}

		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		// ---- axes and buttons ----

		/// <summary>Test entry: sets the value of a named axis.</summary>
		public static void SetAxis(string axisName, float value)
		{
			s_Axes[axisName] = value;
		}

		public static float GetAxis(string axisName)
		{
			float v;
			return s_Axes.TryGetValue(axisName, out v) ? v : 0f;
		}

		public static float GetAxisRaw(string axisName)
		{
			float v = GetAxis(axisName);
			return v > 0f ? 1f : (v < 0f ? -1f : 0f);
		}

		/// <summary>Test entry: presses (true) or releases (false) a named virtual button.</summary>
		public static void SetButton(string buttonName, bool pressed)
		{
			if (pressed)
			{
				if (s_ButtonsHeld.Add(buttonName))
					s_ButtonsDown.Add(buttonName);
			}
			else if (s_ButtonsHeld.Remove(buttonName))
			{
				s_ButtonsUp.Add(buttonName);
			}
		}

		public static bool GetButton(string buttonName) { return s_ButtonsHeld.Contains(buttonName); }
		public static bool GetButtonDown(string buttonName) { return s_ButtonsDown.Contains(buttonName); }
		public static bool GetButtonUp(string buttonName) { return s_ButtonsUp.Contains(buttonName); }

		public static void ResetInputAxes()
		{
			s_Axes.Clear();
		}

		internal static void EndFrame()
		{
			s_Down.Clear();
			s_Up.Clear();
			s_ButtonsDown.Clear();
			s_ButtonsUp.Clear();
		}

		internal static void ResetInput()
		{
			s_Held.Clear();
			EndFrame();
			s_ButtonsHeld.Clear();
			s_Axes.Clear();
			s_Touches = new Touch[0];
			mousePosition = default(Vector3);
			mouseScrollDelta = default(Vector2);
			acceleration = default(Vector3);
			deviceOrientation = DeviceOrientation.Unknown;
			inputString = "";
			s_Gyro = null;
			s_Compass = null;
		}
	}
}
