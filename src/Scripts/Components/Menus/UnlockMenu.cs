/*
 * Runs the unlock reveal menu. Once the menu has shown, a mystery box shakes over a drumroll, then
 * breaks to burst confetti and bring in the unlock info panel. An enabled player's Select press
 * hides the menu. FinishShowing is also hooked to the info panel's TransitionManager.OnComplete,
 * so it can be called more than once. unlockState gates it: the shake sequence starts only from
 * ShowBox, which Show sets. The cymbal, applause and fireworks sounds are scheduled three seconds
 * after the drumroll starts.
 */
using UnityEngine;
using UnityEngine.Audio;
using InControl;

public class UnlockMenu : InGameMenu
{
	private enum UnlockMenuState
	{
		None,
		ShowBox,
		BoxShake,
		BoxOpen,
		ShowText,
		TotallyUnlocked,
	}
	
	private UnlockMenuState unlockState;
	
	private MysteryBox mysteryBox;
	private Transform unlockInfo;
	
	private Confetti confetti;
	
	[SerializeField]
	private AudioClip drumrollClip;
	[SerializeField]
	private AudioClip cymbalClip;
	[SerializeField]
	private AudioClip applauseClip;
	[SerializeField]
	private AudioClip fireworksClip;
	[SerializeField]
	private AudioMixerGroup mixerGroup;
	[SerializeField]
	private AudioMixerGroup drumrollMixerGroup;
	private FadeAudio drumrollFade;
	private AudioSource drumrollSource;
	private AudioSource cymbalSource;
	private AudioSource applauseSource;
	private AudioSource fireworksSource;

	public UnlockMenu()
	{
	}
	
	protected override void Awake()
	{
		mysteryBox = transform.FindChild("MysteryBox").GetComponent<MysteryBox>();
		unlockInfo = transform.FindChild("InfoContainer").FindChild("UnlockInfo");
		
		confetti = GetComponentInChildren<Confetti>();
		
		// The drumroll goes to drumrollMixerGroup and the other three sources to mixerGroup;
		// volumes range from 0.25 to 1.0.
		drumrollSource = Singleton<AudioHelper>.Instance.AddAudio(gameObject, 0.75f, false, drumrollClip);
		drumrollSource.outputAudioMixerGroup = drumrollMixerGroup;
		cymbalSource = Singleton<AudioHelper>.Instance.AddAudio(gameObject, 1.0f, false, cymbalClip);
		cymbalSource.outputAudioMixerGroup = mixerGroup;
		applauseSource = Singleton<AudioHelper>.Instance.AddAudio(gameObject, 0.25f, false, applauseClip);
		applauseSource.outputAudioMixerGroup = mixerGroup;
		fireworksSource = Singleton<AudioHelper>.Instance.AddAudio(gameObject, 0.25f, false, fireworksClip);
		fireworksSource.outputAudioMixerGroup = mixerGroup;
		
		drumrollFade = gameObject.AddComponent<FadeAudio>();
		drumrollFade.MixerGroup = mixerGroup;
		
		base.Awake();
	}
	
	void OnEnable()
	{
		mysteryBox.OnBreak += RevealUnlock;
		
		unlockInfo.GetComponent<TransitionManager>().OnComplete += FinishShowing;
	}
	
	void OnDisable()
	{
		mysteryBox.OnBreak -= RevealUnlock;
		
		unlockInfo.GetComponent<TransitionManager>().OnComplete -= FinishShowing;
	}
	
	public override void Show()
	{
		unlockState = UnlockMenuState.ShowBox;
		
		base.Show();
	}
	
	public override void Hide()
	{
		base.Hide();
		unlockInfo.GetComponent<TransitionManager>().StartExit();
	}
	
	protected override void HandleInput()
	{
		// Each enabled player's device is checked for that player's Select binding; a press from
		// any one of them calls Hide.
		for (int i = 0; i < Singleton<DeviceManager>.Instance.NumDevices; ++i)
		{
			if (!Singleton<GameData>.Instance.IsPlayerEnabled(i))
			{
				continue;
			}
			
			InputDevice device = Singleton<DeviceManager>.Instance.GetDevice(i);
			
			InputControlType action = Singleton<PlayerConfigManager>.Instance.GetInputControlType(i, C.InputActions.Select);			
			if (device.GetControl(action).WasPressed)
			{
				Hide();
			}
		}
	}
	
	protected override void FinishShowing()
	{
		// Returns unless the state is ShowBox, so only the first completion after Show starts the
		// sequence. The later completion from the info panel is ignored because the state has
		// already moved to BoxShake.
		if (unlockState != UnlockMenuState.ShowBox) { return; }
		unlockState = UnlockMenuState.BoxShake;
		mysteryBox.StartShake();
		drumrollSource.Play();
		drumrollFade.StartFadeIn("Drumroll");
		// PlayDelayed counts from this call, so all three sounds start together three seconds
		// after the drumroll.
		cymbalSource.PlayDelayed(3.0f);
		applauseSource.PlayDelayed(3.0f);
		fireworksSource.PlayDelayed(3.0f);
	}
	
	protected override void FinishHiding()
	{
		base.FinishHiding();
		// Reactivates the info container after hiding.
		unlockInfo.parent.gameObject.SetActive(true);
	}
	
	private void RevealUnlock()
	{
		confetti.Burst();
		// The entry transition's OnComplete calls FinishShowing again, and the state check there
		// ignores it.
		unlockInfo.GetComponent<TransitionManager>().StartEnter();
	}
}
