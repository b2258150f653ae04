/*
 * Builds preconfigured AudioSources on a given object, and picks random clips from arrays.
 */
using UnityEngine;

public class AudioHelper : Singleton<AudioHelper> {

	public AudioSource AddAudio(GameObject go, float volume, bool loop, AudioClip clip = null) {
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.loop = loop;
		source.playOnAwake = false;
		return source;
	}

	public AudioClip SelectRandomAudioClip(AudioClip[] clips) {
		if (clips == null || clips.Length == 0) {
			return null;
		}
		// The integer Random.Range excludes its upper bound, so any index from 0 to Length-1 can
		// be chosen.
		return clips[Random.Range(0, clips.Length)];
	}
}
