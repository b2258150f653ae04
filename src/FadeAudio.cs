using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Fades a music layer: the exposed mixer parameter "[name]Vol" goes between silent (-80 dB) and full (0 dB).
/// The mixer is the one of MixerGroup, else the output group of an AudioSource on this object.
/// StartFadeOut's shouldFadeIn says another layer fades in in its place: then it is a cross-fade over the
/// fade-in time, otherwise the layer fades away over the fade-out time.
/// </summary>
public class FadeAudio : MonoBehaviour {
	private const float SilentDb = -80f;
	private const float FullDb = 0f;

	[SerializeField]
	private AudioMixerGroup mixerGroup;
	[SerializeField]
	private float fadeInTime = 1f;
	[SerializeField]
	private float fadeOutTime = 2f;

	private AudioMixer mixer;
	private string parameter;
	private float fromDb;
	private float toDb;
	private float duration;
	private float elapsed;
	private bool isFading;
	private bool forcedIn;

	private void Update() {
		if (!isFading) {
			return;
		}

		elapsed += Time.unscaledDeltaTime;
		ApplyFade();
	}

	public void StartFadeIn(string name) {
		StartFade(name, FullDb, fadeInTime);
	}

	public void StartFadeOut(string name, bool shouldFadeIn) {
		StartFade(name, SilentDb, shouldFadeIn ? fadeInTime : fadeOutTime);
	}

	// Jumps to full volume (stopping any fade); the next fade starts from there.
	public void ForceFadedIn() {
		isFading = false;
		forcedIn = true;
		if (parameter != null && mixer != null) {
			mixer.SetFloat(parameter, FullDb);
		}
	}

	private void StartFade(string name, float targetDb, float time) {
		mixer = FindMixer();
		parameter = name + "Vol";

		float current;
		if (forcedIn) {
			current = FullDb;
		} else if (mixer == null || !mixer.GetFloat(parameter, out current)) {
			current = targetDb == FullDb ? SilentDb : FullDb;
		}
		forcedIn = false;

		fromDb = current;
		toDb = targetDb;
		duration = time;
		elapsed = 0f;
		isFading = true;
		ApplyFade();
	}

	private void ApplyFade() {
		float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
		// interpolate the loudness (linear amplitude), not the decibels
		float from = Mathf.Pow(10f, fromDb / 20f);
		float to = Mathf.Pow(10f, toDb / 20f);
		float amplitude = from + (to - from) * t;
		float db = amplitude > 0.0001f ? Mathf.Max(20f * Mathf.Log10(amplitude), SilentDb) : SilentDb;
		if (t >= 1f) {
			db = toDb;
			isFading = false;
		}

		if (mixer != null) {
			mixer.SetFloat(parameter, db);
		}
	}

	private AudioMixer FindMixer() {
		if (mixerGroup != null) {
			return mixerGroup.audioMixer;
		}

		AudioSource[] sources = GetComponents<AudioSource>();
		for (int i = 0; i < sources.Length; i++) {
			if (sources[i].outputAudioMixerGroup != null) {
				return sources[i].outputAudioMixerGroup.audioMixer;
			}
		}
		return null;
	}

	public AudioMixerGroup MixerGroup {
		set { mixerGroup = value; }
	}
}
