// Stand-in for the Unity engine: AudioClip, AudioSource and AudioListener (state only, no sound).
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		int m_Samples;
		int m_Frequency = 44100;

		public AudioClip() { }

		/// A clip of the given length in seconds (for whoever plays the engine's part).
		public AudioClip(string name, float lengthSeconds)
		{
			this.name = name;
			m_Samples = (int)(lengthSeconds * m_Frequency);
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.m_Samples = lengthSamples;
			clip.m_Frequency = frequency;
			return clip;
		}

		public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}

	/// Play starts the clip at Time.unscaledTime (audio ignores timeScale); it stops being played once its length (scaled by pitch) has
	/// passed unless it loops. PlayOneShot keeps isPlaying true for the shot's length.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool ignoreListenerVolume;

		bool m_Playing;
		bool m_Paused;
		float m_StartClock;   // Time.unscaledTime at which position 0 of the clip was (virtually) played
		float m_PausedPosition;
		float m_OneShotEnd = -1f;
		float m_PendingStart;

		/// Every clip passed to PlayOneShot, in order (state for tests; nothing is heard).
		public readonly List<AudioClip> oneShots = new List<AudioClip>();

		float Rate { get { float p = System.Math.Abs(pitch); return p > 0f ? p : 0f; } }

		float Position
		{
			get
			{
				if (m_Paused) return m_PausedPosition;
				return (Time.unscaledTime - m_StartClock) * Rate;
			}
		}

		bool MainPlaying
		{
			get
			{
				if (!m_Playing || m_Paused) return false;
				if (clip == null) return false;
				if (loop) return true;
				return Position < clip.length;
			}
		}

		public bool isPlaying
		{
			get { return MainPlaying || (!m_Paused && m_OneShotEnd >= 0f && Time.unscaledTime < m_OneShotEnd); }
		}

		public float time
		{
			get
			{
				if (!m_Playing && !m_Paused) return 0f;
				float pos = Position;
				if (clip != null && clip.length > 0f)
				{
					if (loop) pos = pos % clip.length;
					else if (pos > clip.length) pos = clip.length;
				}
				return pos;
			}
			set
			{
				if (m_Paused) m_PausedPosition = value;
				else if (!MainPlaying) m_PendingStart = value;
				else m_StartClock = Time.unscaledTime - (Rate > 0f ? value / Rate : 0f);
			}
		}

		public void Play()
		{
			m_Playing = true;
			m_Paused = false;
			m_StartClock = Time.unscaledTime - (Rate > 0f ? m_PendingStart / Rate : 0f);
			m_PendingStart = 0f;
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null) return;
			oneShots.Add(clip);
			float end = Time.unscaledTime + (Rate > 0f ? clip.length / Rate : 0f);
			if (end > m_OneShotEnd) m_OneShotEnd = end;
		}

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
			m_OneShotEnd = -1f;
		}

		public void Pause()
		{
			if (!m_Playing || m_Paused) return;
			m_PausedPosition = Position;
			m_Paused = true;
		}
	}
}
