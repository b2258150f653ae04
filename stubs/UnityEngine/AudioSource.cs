// Stand-in for UnityEngine.AudioSource (Unity can't be had here): a player with no sound device; it is playing for the clip's length ÷ pitch of unscaled time (audio ignores Time.timeScale), or forever when looping.
using System;
using UnityEngine.Audio;

namespace UnityEngine {
	public class AudioSource : Behaviour {
		private AudioClip m_Clip;
		private AudioMixerGroup m_OutputGroup;
		private float m_Volume = 1f;
		private float m_Pitch = 1f;
		private bool m_Loop;
		private bool m_PlayOnAwake = true;
		[NonSerialized] private bool playing;
		[NonSerialized] private double startTime;   // unscaled time at which playback reaches startPosition (later than now while delayed)
		[NonSerialized] private float startPosition;
		[NonSerialized] private float pendingPosition; // where the next Play starts (set through time while stopped)
		[NonSerialized] private AudioClip lastOneShot;
		[NonSerialized] private int oneShotCount;

		public AudioClip clip {
			get => m_Clip;
			set {
				if (ReferenceEquals(value, m_Clip)) return;
				Stop();
				m_Clip = value;
			}
		}
		public AudioMixerGroup outputAudioMixerGroup { get => m_OutputGroup; set => m_OutputGroup = value; }
		public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
		public bool loop { get => m_Loop; set => m_Loop = value; }
		public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }

		public float pitch {
			get => m_Pitch;
			set {
				if (playing) Rebase(Position());
				m_Pitch = value;
			}
		}

		public bool isPlaying {
			get {
				Refresh();
				return playing;
			}
		}

		// Playback position in seconds.
		public float time {
			get {
				Refresh();
				return playing ? Position() : pendingPosition;
			}
			set {
				float len = m_Clip == null ? 0f : m_Clip.length;
				value = Mathf.Clamp(value, 0f, len);
				if (isPlaying) Rebase(value);
				else pendingPosition = value;
			}
		}

		public int timeSamples {
			get => m_Clip == null ? 0 : (int)(time * m_Clip.frequency);
			set { if (m_Clip != null && m_Clip.frequency > 0) time = (float)value / m_Clip.frequency; }
		}

		// Stand-in only: the last clip given to PlayOneShot and how many one-shots were played.
		public AudioClip LastOneShot => lastOneShot;
		public int OneShotCount => oneShotCount;

		public void Play() => PlayAfter(0f);
		public void PlayDelayed(float delay) => PlayAfter(Math.Max(delay, 0f));

		public void PlayOneShot(AudioClip clip) {
			if (clip == null || !isActiveAndEnabled) return;
			lastOneShot = clip;
			oneShotCount++;
		}

		public void Stop() {
			playing = false;
			pendingPosition = 0f;
		}

		private void PlayAfter(float delay) {
			if (m_Clip == null || !isActiveAndEnabled) return;
			startPosition = playing ? 0f : pendingPosition;
			startTime = Now + delay;
			pendingPosition = 0f;
			playing = true;
		}

		private static double Now => Time.unscaledTime;

		private float Position() {
			float p = startPosition + (float)Math.Max(0.0, Now - startTime) * m_Pitch;
			float len = m_Clip == null ? 0f : m_Clip.length;
			if (m_Loop && len > 0f) p = ((p % len) + len) % len;
			return p;
		}

		private void Rebase(float position) {
			startPosition = position;
			startTime = Math.Max(Now, startTime);
		}

		// A non-looping clip stops when its end (or, at negative pitch, its start) is reached.
		private void Refresh() {
			if (!playing || m_Loop) return;
			float len = m_Clip == null ? 0f : m_Clip.length;
			float p = startPosition + (float)Math.Max(0.0, Now - startTime) * m_Pitch;
			if (m_Clip == null || p >= len || p < 0f) Stop();
		}

		private void OnEnable() {
			if (m_PlayOnAwake && m_Clip != null) Play();
		}

		private void OnDisable() => Stop();
	}
}
