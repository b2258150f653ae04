/*
 * Sets up shared state when the main menu loads. It creates the input and player audio managers if
 * they are absent, hides the cursor and caps the frame rate at 120. On the first frame with
 * unapplied settings, it pushes the stored display, volume and vsync values into the engine.
 */
using UnityEngine;
using UnityEngine.Audio;

public class MainMenuIntro : MonoBehaviour
{
	[SerializeField] private AudioMixerGroup masterMixerGroup;

	private AudioMixer mixer;
	private UnlockManager unlockManager;


	private void Awake()
	{
		if (GameObject.Find("InputManager") == null)
		{
			// Instantiate adds a "(Clone)" suffix to the copy's name, so the name is reset to keep
			// the Find check above matching on later loads.
			GameObject inputManager = (GameObject)Instantiate(Resources.Load("Prefabs/Managers/InputManager"));
			inputManager.name = "InputManager";
		}

		if (GameObject.Find("PlayerAudioManager") == null)
		{
			GameObject playerAudioManager = (GameObject)Instantiate(Resources.Load("Prefabs/Managers/PlayerAudioManager"));
			playerAudioManager.name = "PlayerAudioManager";
		}

		if (unlockManager == null) unlockManager = Singleton<UnlockManager>.Instance;

		if (masterMixerGroup != null) mixer = masterMixerGroup.audioMixer;

		Cursor.visible = false;
		Application.targetFrameRate = 120;
		RuleManager ruleManager = Singleton<RuleManager>.Instance;
	}

	private void Update()
	{
		// The settingsLoaded flag on the SettingsManager singleton limits this to a single pass.
		// Volumes are stored as mixer decibels and applied unchanged.
		if (!Singleton<SettingsManager>.Instance.settingsLoaded)
		{
			SettingsManager settings = Singleton<SettingsManager>.Instance;
			Screen.fullScreen = settings.Fullscreen;
			Screen.SetResolution(settings.ResolutionWidth, settings.ResolutionHeight, settings.Fullscreen);
			mixer.SetFloat("musicVol", settings.MusicVolume);
			mixer.SetFloat("sfxVol", settings.SFXVolume);
			if (settings.UseVSync)
			{
				QualitySettings.vSyncCount = 1;
			}
			else
			{
				QualitySettings.vSyncCount = 0;
			}
			settings.settingsLoaded = true;
		}
	}
}
