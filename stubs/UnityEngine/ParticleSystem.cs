// Stand-in for UnityEngine.ParticleSystem (Unity can't be had here): no particles; it is playing from Play (or activation, with playOnAwake) until duration + startLifetime of game time has passed, unless it loops.
using System;

namespace UnityEngine {
	public class ParticleSystem : Component {
		private float m_Duration = 5f;
		private float m_StartLifetime = 5f;
		private bool m_Loop = true;
		private bool m_PlayOnAwake = true;
		[NonSerialized] private bool playing;
		[NonSerialized] private float startTime;

		// duration is read-only in Unity; settable here for the host.
		public float duration { get => m_Duration; set => m_Duration = Math.Max(value, 0f); }
		public float startLifetime { get => m_StartLifetime; set => m_StartLifetime = Math.Max(value, 0f); }
		public bool loop { get => m_Loop; set => m_Loop = value; }
		public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }

		public bool isPlaying {
			get {
				if (playing && !m_Loop && Time.time >= startTime + m_Duration + m_StartLifetime) playing = false;
				return playing;
			}
		}

		public void Play() {
			if (isPlaying) return;
			playing = true;
			startTime = Time.time;
		}

		public void Stop() => playing = false;

		private void OnEnable() {
			if (m_PlayOnAwake) Play();
		}

		private void OnDisable() => Stop();
	}
}
