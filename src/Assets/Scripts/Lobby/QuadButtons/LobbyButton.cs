/*
 * Base for lobby buttons that react to bullet hits: Awake caches the object's Scale and
 * AudioSource and sends the audio to the serialized mixer group, and subclasses implement
 * HandleBulletCollision.
 */
using UnityEngine;

public abstract class LobbyButton : MonoBehaviour {
	#region Actions
	public delegate void LobbyButtonAction();
	#endregion

	#region Events
	public LobbyButtonAction OnButtonPress;
	#endregion

	#region Member Variables
	[SerializeField]
	private UnityEngine.Audio.AudioMixerGroup mixerGroup;

	/// <summary>
	/// Set in the inspector; subclasses compare it with the shooter's id.
	/// </summary>
	[SerializeField]
	protected int playerId = -1;
	protected AudioSource audioSource;
	protected Scale scaleScript;
	#endregion

	#region Initialization
	protected virtual void Awake() {
		scaleScript = GetComponent<Scale>();
		audioSource = GetComponent<AudioSource>();
		audioSource.outputAudioMixerGroup = mixerGroup;
	}
	#endregion

	#region Event Handling
	public abstract void HandleBulletCollision(GameObject player);
	#endregion
}
