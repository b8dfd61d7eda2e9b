// Stand-in for the Unity engine: ParticleSystem and the legacy ParticleEmitter (state only, nothing drawn).
namespace UnityEngine
{
	/// Plays from creation when playOnAwake; emission ends after duration unless it loops, and each
	/// emitted particle lives startLifetime seconds of Time.time.
	public class ParticleSystem : Component
	{
		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		public float startLifetime = 5f;
		public float startSpeed = 5f;

		bool m_Playing;
		float m_PlayStart;
		float m_LastEmit = float.NegativeInfinity;
		float m_StopTime = float.NegativeInfinity;
		bool m_AwakeChecked;

		void CheckAwake()
		{
			if (m_AwakeChecked) return;
			m_AwakeChecked = true;
			if (playOnAwake)
			{
				m_Playing = true;
				m_PlayStart = Time.time;
			}
		}

		bool Emitting
		{
			get
			{
				CheckAwake();
				if (!m_Playing) return false;
				if (loop) return true;
				return Time.time - m_PlayStart < duration;
			}
		}

		float LastParticleBirth
		{
			get
			{
				float t = m_LastEmit;
				if (m_Playing)
				{
					float end = loop ? Time.time : Mathf.Min(Time.time, m_PlayStart + duration);
					if (end > t) t = end;
				}
				if (m_StopTime > t) t = m_StopTime;
				return t;
			}
		}

		bool ParticlesLeft { get { return Time.time - LastParticleBirth < startLifetime; } }

		public bool isPlaying { get { return Emitting; } }

		public void Play()
		{
			CheckAwake();
			if (!Emitting)
			{
				m_Playing = true;
				m_PlayStart = Time.time;
			}
		}

		public void Stop()
		{
			CheckAwake();
			if (m_Playing) m_StopTime = LastParticleBirth;
			m_Playing = false;
		}

		public void Emit(int count)
		{
			CheckAwake();
			if (count <= 0) return;
			m_LastEmit = Time.time;
		}

		public bool IsAlive() { return Emitting || ParticlesLeft; }
	}

	/// Legacy emitter: emit keeps it emitting; Emit() makes one burst.
	public class ParticleEmitter : Component
	{
		public bool emit = true;

		public void Emit() { }
	}
}
