/*
 * Drives one menu screen through the Inactive, TransitionIn, Active and TransitionOut states,
 * showing, activating and hiding its MenuOptions child along the way. TransitionIn and
 * TransitionOut start the TransitionManager and attach a finish handler to its OnComplete, which
 * moves the state on and then detaches itself. While Active, Update polls every device for Back
 * and broadcasts PopMenu, which MenuManager answers by popping its stack. Player changes from
 * PanelManager and the option managers are funnelled into OnControllingPlayerChanged.
 */
using UnityEngine;
using UnityEngine.Audio;
using InControl;

public class Menu : ListenerBehaviour
{
	public delegate void ControllingPlayerAction( int playerIndex );
	public delegate void MenuAction();
	/// <summary>
	/// Raised after FinishTransitionIn has activated the options, whereas OnTransitionOut fires as
	/// soon as an exit starts, before the animation ends.
	/// </summary>
	public MenuAction							OnTransitionInFinished;
	public MenuAction							OnTransitionOut;
	public ControllingPlayerAction 				OnControllingPlayerChanged;

	[SerializeField] protected bool 			isActive = false;
	[SerializeField] protected Panel.State		panelState = Panel.State.Subtitle;
	[SerializeField] private string				snapshotName = string.Empty;
	[SerializeField] private float				audioFadeTime = 2.0f;

	protected enum MenuState { Inactive, TransitionIn, Active, TransitionOut }
	/// <summary>
	/// Defaults to Inactive unless Awake finds isActive set; TransitionIn proceeds only from
	/// Inactive and TransitionOut only from Active, so calls made mid-transition are ignored.
	/// </summary>
	protected MenuState							menuState;

	protected GameObject 						menuOptions;

	protected TransitionManager					transition;

	[SerializeField] AudioClip 					menuMusic = null;
	[SerializeField] AudioMixerGroup 			mixerGroup = null;
	[SerializeField] protected GenericPlayerSoundManager playerSounds;
	protected AudioSource 						audioSource = null;

	private PanelManager						panelManager;
	private PlayerConfigManager					configManager;

	/// <summary>
	/// Stays -1 until MenuManager copies the player index from a PushMenu message into it.
	/// </summary>
	public int									controllingPlayer = -1;

	protected virtual void Awake()
	{
		// Options are first forced deactivated, unfocused and hidden so both branches below start
		// from the same state.
		RefreshMenuOptions();
		if( menuOptions != null )
		{
			menuOptions.SendMessage( "Deactivate" );
			menuOptions.SendMessage( "UnfocusAll" );
			menuOptions.SetActive( false );
		}
		transition = GetComponent<TransitionManager>();
		if( isActive )
		{
			menuState = MenuState.Active;
			if( menuOptions != null )
			{
				menuOptions.SetActive( true );
				menuOptions.SendMessage( "Activate" );
			}
		}
		else
		{
			if( menuOptions != null )
			{
				menuOptions.SetActive( false );
			}
			if( transition != null )
			{
				transition.enabled = false;
			}
		}

		// Set up music
		if( menuMusic != null )
		{
			// Music starts in Awake for every menu that has a clip, whether or not the menu is
			// active.
			audioSource = Singleton<AudioHelper>.Instance.AddAudio( gameObject, 1.0f, true, menuMusic );
			audioSource.outputAudioMixerGroup = mixerGroup;
			audioSource.Play();
		}
		// Unity runs Awake before OnEnable on the same object, so this lookup is ready for the
		// subscription in OnEnable.
		panelManager = FindHelper.FindComponentInGameObject<PanelManager>( "PanelManager" );
		configManager = Singleton<PlayerConfigManager>.Instance;
	}

	protected virtual void RefreshMenuOptions()
	{
		Transform optionsTransform = transform.FindChild( "MenuOptions" );
		if( optionsTransform != null )
		{
			menuOptions = optionsTransform.gameObject;
		}
	}

	protected override void OnEnable()
	{
		if( transition != null )
		{
			transition.enabled = true;
		}
		if( panelManager != null )
		{
			panelManager.OnNewControllingPlayer += HandleNewControllingPlayer;
		}

		base.OnEnable();
	}

	protected override void OnDisable()
	{
		if( panelManager != null )
		{
			// Removing here what OnEnable adds keeps a disabled menu from relaying player changes
			// and avoids a second subscription when it is re-enabled.
			panelManager.OnNewControllingPlayer -= HandleNewControllingPlayer;
		}

		base.OnDisable();
	}

	protected override void AddListeners()
	{

	}

	/// <summary>
	/// TransitionIn subscribes and TransitionOut unsubscribes, so option-driven player changes are
	/// relayed only while the menu is entering or active; either manager type, both or neither may
	/// be present.
	/// </summary>
	protected void SubscribeToMenuOptionsEvents()
	{
		if( menuOptions != null )
		{
			MenuOptionManager	menuOptionManager = menuOptions.GetComponent<MenuOptionManager>();
			if( menuOptionManager != null )
			{
				menuOptionManager.OnNewControllingPlayer += HandleNewControllingPlayer;
			}
			MenuOptionManager2D	menuOptionManager2D = menuOptions.GetComponent<MenuOptionManager2D>();
			if( menuOptionManager2D != null )
			{
				menuOptionManager2D.OnNewControllingPlayer += HandleNewControllingPlayer;
			}
		}
	}

	protected void UnsubscribeToMenuOptionsEvents()
	{
		if( menuOptions != null )
		{
			MenuOptionManager	menuOptionManager = menuOptions.GetComponent<MenuOptionManager>();
			if( menuOptionManager != null )
			{
				menuOptionManager.OnNewControllingPlayer -= HandleNewControllingPlayer;
			}
			MenuOptionManager2D	menuOptionManager2D = menuOptions.GetComponent<MenuOptionManager2D>();
			if( menuOptionManager2D != null )
			{
				menuOptionManager2D.OnNewControllingPlayer -= HandleNewControllingPlayer;
			}
		}
	}

	protected virtual void Update()
	{
		if( Singleton<PauseManager>.Instance.Paused )
		{
			return;
		}
		switch( menuState )
		{
			case MenuState.Active:
				int numDevices = Singleton<DeviceManager>.Instance.NumDevices;
				for( int i = 0; i < numDevices; ++i )
				{
					InputDevice inputDevice = Singleton<DeviceManager>.Instance.GetDevice( i );
					if( inputDevice == null )
					{
						continue;
					}
					// The device index is used as the player index: keyboards are read through
					// that player's action set, other devices through the control the player has
					// mapped to Back.
					if( inputDevice.DeviceClass == InputDeviceClass.Keyboard )
					{
						PlayerActions actionSet = configManager.GetActionSet( i );
						if( actionSet.Back.WasPressed )
						{
							// Every device that pressed Back in the same frame sends its own
							// PopMenu.
							PopMenu( i );
						}
					}
					else if( inputDevice.GetControl( configManager.GetInputControlType( i, C.InputActions.Back ) ).WasPressed )
					{
						PopMenu( i);
					}
				}
				break;

			default:
				break;
		}
	}

	private void PopMenu( int index )
	{
		if( playerSounds != null )
		{
			playerSounds.PlaySound( index );
		}
		Messenger.SendToListeners( new Message( gameObject, "PopMenu", string.Empty ) );
	}

	private void HandleNewControllingPlayer( int index )
	{
		if( OnControllingPlayerChanged != null )
		{
			OnControllingPlayerChanged( index );
		}
	}

	public virtual void TransitionIn()
	{
		if( menuState != MenuState.Inactive )
		{
			return;
		}
		if( menuOptions != null )
		{
			menuOptions.SetActive( true );
			// Options become visible but stay deactivated during the entry animation; they are
			// activated only in FinishTransitionIn.
			menuOptions.SendMessage( "DeactivateOptions" );
			menuOptions.SendMessage( "UnfocusAll" );
			menuOptions.SendMessage( "FocusCurrent" );
		}
		// Start transitions.
		if( transition != null )
		{
			// The handler removes itself in FinishTransitionIn, so each entry leaves no callback
			// behind on the shared OnComplete event.
			transition.OnComplete += FinishTransitionIn;
			transition.enabled = true;
			transition.StartEnter();
		}

		SubscribeToMenuOptionsEvents();

		menuState = MenuState.TransitionIn;
	}

	public virtual void TransitionOut()
	{
		if( menuState != MenuState.Active )
		{
			return;
		}
		// isActive drops at the start of the exit, while menuState reaches Inactive only in
		// FinishTransitionOut.
		isActive = false;
		transition.OnComplete += FinishTransitionOut;
		transition.StartExit();
		menuState = MenuState.TransitionOut;

		if( menuOptions != null )
		{
			menuOptions.SendMessage( "Deactivate" );
		}

		if( OnTransitionOut != null )
		{
			OnTransitionOut();
		}

		UnsubscribeToMenuOptionsEvents();
	}

	protected virtual void FinishTransitionIn()
	{
		transition.OnComplete -= FinishTransitionIn;
		menuState = MenuState.Active;
		isActive = true;
		if( menuOptions != null )
		{
			menuOptions.SendMessage( "Activate" );
			menuOptions.SendMessage( "FocusCurrent" );
		}
		if( OnTransitionInFinished != null )
		{
			OnTransitionInFinished();
		}
	}

	protected virtual void FinishTransitionOut()
	{
		transition.OnComplete -= FinishTransitionOut;
		// MenuManager answers this by transitioning in whatever menu is now on top of its stack,
		// so the next menu enters only after this one has finished leaving.
		Messenger.SendToListeners( new Message( gameObject, "MenuTransitionedOut", string.Empty ) );
		menuState = MenuState.Inactive;
		if( menuOptions != null )
		{
			menuOptions.SetActive( false );
		}
		transition.enabled = false;
	}

	public Panel.State PanelState
	{
		get { return panelState; }
	}

	public bool IsActive
	{
		get { return isActive; }
	}

	public AudioMixer Mixer
	{
		get { return mixerGroup == null ? null : mixerGroup.audioMixer; }
	}
}
