/*
 * Singleton holding master, effects and music volume levels, each starting at 1.
 */
using UnityEngine;
using InControl;

public class AudioManager : Singleton<AudioManager>
{
	private float masterVolume = 1f;
	private float sfxVolume = 1f;
	private float musicVolume = 1f;
}
