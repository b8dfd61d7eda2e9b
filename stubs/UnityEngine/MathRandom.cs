// Stand-in for the Unity engine: Random (seedable xorshift128 generator).
namespace UnityEngine
{
	public sealed class Random
	{
		public struct State
		{
			internal uint s0, s1, s2, s3;
		}

		static State s_State = Seeded(System.Environment.TickCount);

		static State Seeded(int seed)
		{
			State st;
			st.s0 = (uint)seed;
			st.s1 = st.s0 * 1812433253u + 1u;
			st.s2 = st.s1 * 1812433253u + 1u;
			st.s3 = st.s2 * 1812433253u + 1u;
			return st;
		}

		public static void InitState(int seed) { s_State = Seeded(seed); }

		static uint NextUInt()
		{
			uint t = s_State.s0 ^ (s_State.s0 << 11);
			s_State.s0 = s_State.s1;
			s_State.s1 = s_State.s2;
			s_State.s2 = s_State.s3;
			s_State.s3 = s_State.s3 ^ (s_State.s3 >> 19) ^ t ^ (t >> 8);
			return s_State.s3;
		}

		/// In [0, 1], both ends included.
		public static float value { get { return (NextUInt() & 0x7FFFFFu) / 8388607f; } }

		/// Both ends included.
		public static float Range(float min, float max) { return min + (max - min) * value; }

		/// min included, max excluded; returns min when they are equal.
		public static int Range(int min, int max)
		{
			if (max > min) return min + (int)(NextUInt() % (uint)(max - min));
			if (max < min) return min - (int)(NextUInt() % (uint)(min - max));
			return min;
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f) return v;
				}
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = insideUnitSphere;
					float m = v.magnitude;
					if (m > 0.0001f) return v / m;
				}
			}
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					Vector2 v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f) return v;
				}
			}
		}

		public static Quaternion rotation
		{
			get
			{
				// uniform random unit quaternion (Shoemake)
				double u1 = value, u2 = value * 2.0 * System.Math.PI, u3 = value * 2.0 * System.Math.PI;
				double a = System.Math.Sqrt(1.0 - u1), b = System.Math.Sqrt(u1);
				return new Quaternion((float)(a * System.Math.Sin(u2)), (float)(a * System.Math.Cos(u2)), (float)(b * System.Math.Sin(u3)), (float)(b * System.Math.Cos(u3)));
			}
		}
	}
}
