// Stand-in for the Unity engine: Time, advanced by Engine.Step.
namespace UnityEngine
{
	public static class Time
	{
		static float s_Time;
		static float s_DeltaTime;
		static float s_UnscaledTime;
		static float s_UnscaledDeltaTime;
		static float s_Realtime;
		static float s_TimeScale = 1f;
		static float s_LevelLoadTime;
		static int s_FrameCount;
		static float s_FixedDeltaTime = 0.02f;

		public static float time { get { return s_Time; } }
		public static float deltaTime { get { return s_DeltaTime; } }
		public static float unscaledTime { get { return s_UnscaledTime; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
		/// <summary>
		/// Unity's realtimeSinceStartup follows the real clock; here it grows only in BeginFrame,
		/// by each frame's unscaled delta.
		/// </summary>
		public static float realtimeSinceStartup { get { return s_Realtime; } }
		public static float timeSinceLevelLoad { get { return s_Time - s_LevelLoadTime; } }
		public static int frameCount { get { return s_FrameCount; } }

		public static float fixedDeltaTime
		{
			get { return s_FixedDeltaTime; }
			set { s_FixedDeltaTime = value; }
		}

		public static float timeScale
		{
			get { return s_TimeScale; }
			set
			{
				if (value < 0f)
				{
					Debug.LogError("Time.timeScale is out of range. The value must be greater than or equal to 0.");
					return;
				}
				s_TimeScale = value;
			}
		}

		internal static void BeginFrame(float unscaled)
		{
			s_FrameCount++;
			s_UnscaledDeltaTime = unscaled;
			// Not capped by maximumDeltaTime, unlike Unity.
			s_DeltaTime = unscaled * s_TimeScale;
			s_Time += s_DeltaTime;
			s_UnscaledTime += unscaled;
			s_Realtime += unscaled;
		}

		internal static void LevelLoaded()
		{
			s_LevelLoadTime = s_Time;
		}

		internal static void ResetTime()
		{
			s_Time = 0f;
			s_DeltaTime = 0f;
			s_UnscaledTime = 0f;
			s_UnscaledDeltaTime = 0f;
			s_Realtime = 0f;
			s_TimeScale = 1f;
			s_LevelLoadTime = 0f;
			s_FrameCount = 0;
		}
	}
}
