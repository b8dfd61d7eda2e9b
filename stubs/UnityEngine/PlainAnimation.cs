// Stand-in for the Unity engine: Animation, AnimationState, AnimationClip, Motion, Animator (state only; a clip's time passes with Time.time).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Motion : Object
	{
	}

	public class AnimationClip : Motion
	{
		/// Length in seconds (settable so that whoever plays the engine's part can make clips).
		public float length { get; set; }
		public WrapMode wrapMode = WrapMode.Default;

		public AnimationClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}

		/// <summary>
		/// Empty in this stub: Unity poses the animated properties of go at the given time, but
		/// here nothing on go changes.
		/// </summary>
		public void SampleAnimation(GameObject go, float time)
		{
		}
	}

	/// time runs from the moment it was last set (or the state was played) at speed per second.
	public class AnimationState
	{
		internal Animation m_Owner;
		float m_Time;
		float m_Anchor;
		float m_Speed = 1f;
		bool m_Enabled;

		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public WrapMode wrapMode = WrapMode.Default;

		public float length { get { return clip != null ? clip.length : 0f; } }

		WrapMode EffectiveWrap
		{
			get
			{
				if (wrapMode != WrapMode.Default) return wrapMode;
				if (m_Owner != null && m_Owner.wrapMode != WrapMode.Default) return m_Owner.wrapMode;
				if (clip != null) return clip.wrapMode;
				return WrapMode.Default;
			}
		}

		internal bool Loops { get { WrapMode w = EffectiveWrap; return w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever; } }

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				float t = time;
				m_Enabled = value;
				time = t;
			}
		}

		public float time
		{
			get
			{
				if (!m_Enabled) return m_Time;
				float t = m_Time + (Time.time - m_Anchor) * m_Speed;
				// a clip that does not loop stops at its end (or its start when played backwards)
				if (!Loops && m_Speed != 0f) t = m_Speed > 0f ? Mathf.Min(t, Mathf.Max(m_Time, length)) : Mathf.Max(t, Mathf.Min(m_Time, 0f));
				return t;
			}
			set { m_Time = value; m_Anchor = Time.time; }
		}

		public float speed
		{
			get { return m_Speed; }
			set { float t = time; m_Speed = value; time = t; }
		}

		internal bool Running
		{
			get
			{
				if (!m_Enabled) return false;
				if (Loops) return true;
				float t = time;
				return m_Speed >= 0f ? t < length : t > 0f;
			}
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_States = new List<AnimationState>();
		AnimationClip m_Clip;

		public WrapMode wrapMode = WrapMode.Default;

		public AnimationClip clip
		{
			get { return m_Clip; }
			set
			{
				m_Clip = value;
				if (value != null && this[value.name] == null) AddClip(value, value.name);
			}
		}

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in m_States) if (s.name == name) return s;
				return null;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState existing = this[newName];
			if (existing != null) m_States.Remove(existing);
			AnimationState st = new AnimationState();
			st.m_Owner = this;
			st.clip = clip;
			st.name = newName;
			m_States.Add(st);
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in m_States) if (s.Running) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState st = this[name];
			return st != null && st.Running;
		}

		public bool Play()
		{
			if (m_Clip == null) return false;
			return Play(m_Clip.name);
		}

		public bool Play(string animation)
		{
			AnimationState st = this[animation];
			if (st == null) return false;
			// Every other enabled state is stopped and rewound, whatever its layer; Unity's
			// default play mode stops only the states on the same layer.
			foreach (AnimationState s in m_States)
			{
				if (s != st && s.enabled)
				{
					s.enabled = false;
					s.time = 0f;
				}
			}
			if (!st.Running)
			{
				// a finished state starts over from its beginning (its end when playing backwards)
				if (st.speed >= 0f ? st.time >= st.length : st.time <= 0f)
					st.time = st.speed >= 0f ? 0f : st.length;
			}
			st.enabled = true;
			return true;
		}

		public void CrossFade(string animation, float fadeLength)
		{
			// fadeLength is ignored in this stub, so the new state starts at once; Unity blends
			// the states in and out over fadeLength seconds.
			Play(animation);
		}

		public void Stop()
		{
			foreach (AnimationState s in m_States)
			{
				s.enabled = false;
				s.time = 0f;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return new List<AnimationState>(m_States).GetEnumerator();
		}
	}

	/// Remembers parameters by their hash; triggers are bools that stay set.
	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> m_Params = new Dictionary<int, object>();

		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (char ch in name ?? "")
			{
				byte b = (byte)ch;
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1u) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return (int)~crc;
		}

		T Get<T>(int id)
		{
			object v;
			if (m_Params.TryGetValue(id, out v) && v is T) return (T)v;
			return default(T);
		}

		/// <summary>
		/// Any name is stored here, defined or not, unlike Unity's Animator, which sets only
		/// parameters its controller defines and warns about others.
		/// </summary>
		public void SetBool(string name, bool value) { m_Params[StringToHash(name)] = value; }
		public void SetBool(int id, bool value) { m_Params[id] = value; }
		public bool GetBool(string name) { return Get<bool>(StringToHash(name)); }

		public void SetFloat(string name, float value) { m_Params[StringToHash(name)] = value; }

		public void SetTrigger(string name) { m_Params[StringToHash(name)] = true; }
		public void SetTrigger(int id) { m_Params[id] = true; }
	}
}
