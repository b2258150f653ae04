/*
 * Options screen that binds sliders, a resolution carousel and toggles to the audio mixer, the
 * screen and quality settings, and saves each change into SettingsManager. On enable it subscribes
 * to the controls and loads the stored values into them. Each change handler applies its effect
 * and then calls SaveSettings, which reads the current values back from the mixer and the
 * controls. Menu1 opens a restore-defaults popup, and the clear-data option opens a confirmation
 * popup.
 */
using UnityEngine;
using UnityEngine.Audio;
using InControl;

public class OptionsMenu : Menu
{

	[SerializeField] private SliderMenuOption musicVolSlider;
	[SerializeField] private SliderMenuOption sfxVolSlider;
	[SerializeField] private StringCarouselMenuOption resolutionCarousel;
	[SerializeField] private ToggleMenuOption vsyncToggle;
	[SerializeField] private ToggleMenuOption fullscreenToggle;
	[SerializeField] private BasicMenuOption clearDataMenuOption;
	[SerializeField] private AudioMixerGroup masterMixerGroup;

	private AudioMixer mixer;
	private Resolution[] supportedResolutions;
	private SettingsManager settings;

	protected override void Awake()
	{
		settings = Singleton<SettingsManager>.Instance;

		if (masterMixerGroup != null) mixer = masterMixerGroup.audioMixer;

		// Carousel entries are built as "width x height". RefreshScreenResolution and SaveSettings
		// parse this exact format, so all three must change together.
		supportedResolutions = Screen.resolutions;
		for (int i = 0; i < supportedResolutions.Length; i++)
		{
			resolutionCarousel.AddString(supportedResolutions[i].width + " x " + supportedResolutions[i].height);
		}

		base.Awake();
	}

	protected override void OnStart()
	{
		base.OnStart();
	}

	protected override void OnEnable()
	{
		musicVolSlider.OnSliderUpdated += RefreshMusicVol;
		sfxVolSlider.OnSliderUpdated += RefreshSFXVol;
		resolutionCarousel.OnCarouselUpdated += RefreshScreenResolution;
		// On and off both go to one handler, which reads IsToggledOn to get the new state.
		fullscreenToggle.OnToggleOn += ToggleFullscreen;
		fullscreenToggle.OnToggleOff += ToggleFullscreen;
		// LoadFromSettings, later in this method, re-inits this toggle from the stored setting.
		vsyncToggle.InitToggle(QualitySettings.vSyncCount != 0);
		vsyncToggle.OnToggleOn += ToggleVSync;
		vsyncToggle.OnToggleOff += ToggleVSync;
		clearDataMenuOption.OnPlayerSelect += ShowClearDataPopup;
		LoadFromSettings();
		base.OnEnable();
	}

	protected override void OnDisable()
	{
		musicVolSlider.OnSliderUpdated -= RefreshMusicVol;
		sfxVolSlider.OnSliderUpdated -= RefreshSFXVol;
		resolutionCarousel.OnCarouselUpdated -= RefreshScreenResolution;
		fullscreenToggle.OnToggleOn -= ToggleFullscreen;
		fullscreenToggle.OnToggleOff -= ToggleFullscreen;
		vsyncToggle.OnToggleOn -= ToggleVSync;
		vsyncToggle.OnToggleOff -= ToggleVSync;
		clearDataMenuOption.OnPlayerSelect -= ShowClearDataPopup;
		base.OnDisable();
	}

	private void ToggleFullscreen()
	{
		Screen.fullScreen = fullscreenToggle.IsToggledOn;
		SaveSettings();
	}

	private void ToggleVSync()
	{
		if (vsyncToggle.IsToggledOn)
		{
			QualitySettings.vSyncCount = 1;
		}
		else
		{
			QualitySettings.vSyncCount = 0;
		}
		SaveSettings();
	}

	private void RestoreMusicVol()
	{
		// Through SetMusicVol, -21 dB maps to a slider position of about 0.496, just under half.
		SetMusicVol(-21f);
		mixer.SetFloat("musicVol", -21f);
	}

	private void RestoreSFXVol()
	{
		SetSFXVol(-21f);
		mixer.SetFloat("sfxVol", -21f);
	}

	private void RestoreDefaultResolutions()
	{
		string resolutionString = 1920 + " x " + 1080;
		Screen.SetResolution(1920, 1080, true);
		// Selects the matching carousel entry, which SaveSettings then parses for the resolution
		// to store.
		resolutionCarousel.FindItem(resolutionString);
	}

	private void RestoreDefaultFullscreen()
	{
		Screen.fullScreen = true;
		fullscreenToggle.InitToggle(true);
	}

	private void RestoreDefaultVsync()
	{
		QualitySettings.vSyncCount = 1;
		vsyncToggle.InitToggle(true);
	}

	private void RefreshMusicVol()
	{
		// A slider value of 1 gives log10(1)=0, so 0 dB. A value of 0 gives log10(0.1)=-1, so -80
		// dB. A value of 0.5 gives log10(0.55)≈-0.26, so about -20.8 dB.
		float dbLevel = 1f + Mathf.Log10(0.9f * musicVolSlider.SliderValue + 0.1f);

		mixer.SetFloat("musicVol", (80f * dbLevel) - 80f);

		SaveSettings();
	}

	private void RefreshSFXVol()
	{
		float dbLevel = 1f + Mathf.Log10(0.9f * sfxVolSlider.SliderValue + 0.1f);

		mixer.SetFloat("sfxVol", (80f * dbLevel) - 80f);

		SaveSettings();
	}

	private void RefreshScreenResolution()
	{
		string resolution = resolutionCarousel.Value;
		// "1920 x 1080" splits into "1920", "x" and "1080", so width is part 0 and height is part
		// 2. The fullscreen flag comes from the saved setting, not the toggle.
		string[] strings = resolution.Split(new char[] { ' ' }, 3);
		int width = int.Parse(strings[0]);
		int height = int.Parse(strings[2]);
		Screen.SetResolution(width, height, settings.Fullscreen);

		SaveSettings();
	}

	private void ClearSaveData()
	{
		Singleton<UnlockManager>.Instance.ClearData();
		Singleton<RuleManager>.Instance.EraseAllFaves();
	}

	/// <summary>
	/// None of the restore steps saves, so the final SaveSettings stores all of the defaults
	/// together.
	/// </summary>
	private void RestoreDefaults()
	{
		RestoreMusicVol();
		RestoreSFXVol();
		RestoreDefaultResolutions();
		RestoreDefaultFullscreen();
		RestoreDefaultVsync();

		SaveSettings();
	}

	private void SaveSettings()
	{
		// Volumes are read back from the mixer, so the stored values are decibels, the same unit
		// that LoadFromSettings and MainMenuIntro write straight into the mixer.
		float musicVol = 0f;
		float sfxVol = 0f;
		string resolution = resolutionCarousel.Value;
		string[] strings = resolution.Split(new char[] { ' ' }, 3);
		int width = int.Parse(strings[0]);
		int height = int.Parse(strings[2]);

		mixer.GetFloat("musicVol", out musicVol);
		mixer.GetFloat("sfxVol", out sfxVol);

		settings.MusicVolume = musicVol;
		settings.SFXVolume = sfxVol;
		settings.Fullscreen = fullscreenToggle.IsToggledOn;
		settings.UseVSync = vsyncToggle.IsToggledOn;
		settings.SetResolution(width, height);
	}

	private void LoadFromSettings()
	{
		mixer.SetFloat("musicVol", settings.MusicVolume);
		mixer.SetFloat("sfxVol", settings.SFXVolume);
		SetMusicVol(settings.MusicVolume);
		SetSFXVol(settings.SFXVolume);
		fullscreenToggle.InitToggle(settings.Fullscreen);
		vsyncToggle.InitToggle(settings.UseVSync);
		resolutionCarousel.FindItem(settings.ResolutionWidth + " x " + settings.ResolutionHeight);
	}

	private void SetMusicVol(float music)
	{
		float dbLevel = 0f;
		float displayLevel = 0f;

		// This inverts the RefreshMusicVol curve: dbLevel=(v+80)/80, then
		// display=(10^(dbLevel-1)-0.1)/0.9. For example, -80 dB gives 0, and 0 dB gives
		// (1-0.1)/0.9=1.
		dbLevel = (music + 80f) / 80f;
		displayLevel = (Mathf.Pow(10, dbLevel - 1) - 0.1f) / 0.9f;
		musicVolSlider.InitSliderValue(displayLevel);
	}

	private void SetSFXVol(float sfx)
	{
		float dbLevel = 0f;
		float displayLevel = 0f;

		dbLevel = (sfx + 80f) / 80f;
		displayLevel = (Mathf.Pow(10, dbLevel - 1) - 0.1f) / 0.9f;
		sfxVolSlider.InitSliderValue(displayLevel);
	}

	protected override void Update()
	{
		switch(menuState)
		{
			case MenuState.Active:
				// Each device is checked for Menu1, keyboards through their player action set and
				// other devices through their configured control type. The first press opens the
				// popup and returns, skipping base.Update for that frame.
				for (int i = 0, len = Singleton<DeviceManager>.Instance.NumDevices; i < len; i++)
				{
					InputDevice device = Singleton<DeviceManager>.Instance.GetDevice(i);

					if (device == null) continue;

					if (device.DeviceClass == InputDeviceClass.Keyboard)
					{
						PlayerActions actionSet = Singleton<PlayerConfigManager>.Instance.GetActionSet(i);
						if (actionSet.Menu1.WasPressed)
						{
							ConfirmRestoreDefaults(i);
							return;
						}
					}
					else
					{
						InputControlType controlType = Singleton<PlayerConfigManager>.Instance.GetInputControlType(i, C.InputActions.Menu1);
						if (device != null && device.GetControl(controlType).WasPressed)
						{
							ConfirmRestoreDefaults(i);
							return;
						}
					}
				}
			break;
		}

		base.Update();
	}

	private void ConfirmRestoreDefaults(int playerId)
	{
		if (playerSounds != null) playerSounds.PlaySound(playerId);
		ShowDefaultsPopup(playerId);
	}

	private void ShowDefaultsPopup(int playerId)
	{
		OptionArg o0 = new OptionArg();
        o0.Name = "Option0";
        o0.MessageName = string.Empty;
        o0.MessageValue = string.Empty;
        // Handlers run in subscription order, so "yes" restores the defaults before the popup
        // closes.
        o0.OnOptionSelect += RestoreDefaults;
        o0.OnOptionSelect += Singleton<PopupManager>.Instance.PopPopup;
        o0.Text = "yes";

        OptionArg o1 = new OptionArg();
        o1.Name = "Option1";
        o1.MessageName = string.Empty;
        o1.MessageValue = string.Empty;
        o1.OnOptionSelect += Singleton<PopupManager>.Instance.PopPopup;
        o1.Text = "no";

        OptionArg[] os = null;
        os = new OptionArg[] { o0, o1 };
        Popup popup = Singleton<PopupManager>.Instance.CreateBasicPopup("RestoreDefaults", playerId, "restore defaults?", os, null);
        Singleton<PopupManager>.Instance.PushPopup(popup);
        Singleton<PauseManager>.Instance.RefreshControllingPlayer(playerId);
	}

	private void ShowClearDataPopup(int playerId)
	{
		OptionArg o0 = new OptionArg();
		o0.Name = "Option0";
		o0.MessageName = string.Empty;
		o0.MessageValue = string.Empty;
		o0.OnOptionSelect += ClearSaveData;
		o0.OnOptionSelect += Singleton<PopupManager>.Instance.PopPopup;
		o0.Text = "absolutely";

        OptionArg o1 = new OptionArg();
        o1.Name = "Option1";
        o1.MessageName = string.Empty;
        o1.MessageValue = string.Empty;
        o1.OnOptionSelect += Singleton<PopupManager>.Instance.PopPopup;
        o1.Text = "heavens no!";

        OptionArg[] os = null;
        // The decline option is placed first in this array, ahead of the option that erases unlock
        // data and all faves.
        os = new OptionArg[] { o1, o0 };
        Popup popup = Singleton<PopupManager>.Instance.CreateBasicPopup("ClearSaveData", playerId, "clear save data?", os, null);
        Singleton<PopupManager>.Instance.PushPopup(popup);
        Singleton<PauseManager>.Instance.RefreshControllingPlayer(playerId);
	}
}
