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
		public float startSize = 1f;
		public Color startColor = Color.white;
		public float startDelay;
		public float startRotation;
		public float playbackSpeed = 1f;
		public float emissionRate = 10f;
		public bool enableEmission = true;
		public int maxParticles = 1000;
		public float gravityModifier;

		bool m_Playing;
		bool m_Paused;
		float m_PlayStart;
		float m_LastEmit = float.NegativeInfinity;
		float m_StopTime = float.NegativeInfinity;
		int m_Emitted;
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
				if (m_Paused || loop) return true;
				return Time.time - m_PlayStart < duration;
			}
		}

		float LastParticleBirth
		{
			get
			{
				float t = m_LastEmit;
				if (m_Playing && !m_Paused)
				{
					float end = loop ? Time.time : Mathf.Min(Time.time, m_PlayStart + duration);
					if (end > t) t = end;
				}
				if (m_StopTime > t) t = m_StopTime;
				return t;
			}
		}

		bool ParticlesLeft { get { return Time.time - LastParticleBirth < startLifetime; } }

		public bool isPlaying { get { return Emitting && !m_Paused; } }
		public bool isPaused { get { CheckAwake(); return m_Paused; } }
		public bool isStopped { get { return !Emitting && !ParticlesLeft; } }
		public bool isEmitting { get { return isPlaying; } }

		public float time
		{
			get { CheckAwake(); return m_Playing ? Time.time - m_PlayStart : 0f; }
			set { CheckAwake(); m_PlayStart = Time.time - value; }
		}

		public int particleCount { get { return IsAlive() ? m_Emitted : 0; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			CheckAwake();
			if (m_Paused)
			{
				m_Paused = false;
				return;
			}
			if (!Emitting)
			{
				m_Playing = true;
				m_PlayStart = Time.time;
			}
		}

		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			CheckAwake();
			if (m_Playing && !m_Paused) m_StopTime = LastParticleBirth;
			m_Playing = false;
			m_Paused = false;
		}

		public void Pause() { Pause(true); }
		public void Pause(bool withChildren)
		{
			CheckAwake();
			if (m_Playing) m_Paused = true;
		}

		public void Clear() { Clear(true); }
		public void Clear(bool withChildren)
		{
			CheckAwake();
			m_LastEmit = float.NegativeInfinity;
			m_StopTime = float.NegativeInfinity;
			m_Emitted = 0;
			if (m_Playing) m_PlayStart = Time.time;
		}

		public void Emit(int count)
		{
			CheckAwake();
			if (count <= 0) return;
			m_Emitted += count;
			m_LastEmit = Time.time;
		}

		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren) { return Emitting || ParticlesLeft; }

		public void Simulate(float t) { }
	}

	/// Legacy emitter: emit keeps it emitting; Emit() makes one burst.
	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public bool enabled = true;
		public float minEmission = 50f;
		public float maxEmission = 50f;
		public float minEnergy = 3f;
		public float maxEnergy = 3f;
		public Vector3 worldVelocity;
		public Vector3 localVelocity;
		public bool useWorldSpace;

		int m_Emitted;

		public int particleCount { get { return m_Emitted; } }

		/// Total particles emitted by Emit calls since the last ClearParticles.
		public int emittedCount { get { return m_Emitted; } }

		public void Emit() { m_Emitted += (int)maxEmission; }
		public void Emit(int count) { m_Emitted += count; }
		public void ClearParticles() { m_Emitted = 0; }
	}
}
