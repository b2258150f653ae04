using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Plays one sound per player (e.g. a menu blip in each player's own pitch); shared by the menus through the inspector.
/// </summary>
public class GenericPlayerSoundManager : MonoBehaviour {
	// One clip per player index
	[SerializeField]
	private AudioClip[] playerClips;
	[SerializeField]
	private AudioMixerGroup mixerGroup;
	[SerializeField]
	private float volume = 1f;

	private AudioSource audioSource;

	private void Awake() {
		InitAudioSource();
	}

	public void PlaySound(int playerIndex) {
		if (playerClips == null || playerIndex < 0 || playerIndex >= playerClips.Length || playerClips[playerIndex] == null) {
			return;
		}
		InitAudioSource();
		audioSource.PlayOneShot(playerClips[playerIndex]);
	}

	private void InitAudioSource() {
		if (audioSource != null) {
			return;
		}
		audioSource = GetComponent<AudioSource>();
		if (audioSource == null) {
			audioSource = Singleton<AudioHelper>.Instance.AddAudio(gameObject, volume, false);
			audioSource.outputAudioMixerGroup = mixerGroup;
		}
	}
}
