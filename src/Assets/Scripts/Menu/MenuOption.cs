/*
 * Base for a selectable menu entry that, while active and focused, polls input for Select and then
 * announces the choice. Select plays the player's sound, broadcasts an IntMessage built from
 * msgName, msgValue and the player index, raises OnSelect, OnSelectSpecific and OnPlayerSelect in
 * that order, and hides a visible NewIcon child. Activation and focus are set from outside through
 * Activate, Deactivate, Focus and Unfocus, all virtual along with HandleInput and Select.
 */
using InControl;
using UnityEngine;

public abstract class MenuOption : ListenerBehaviour
{
	public delegate void MenuOptionAction();
	public delegate void MenuOptionPlayerAction( int playerId );
	public delegate void MenuOptionSpecificAction( MenuOption option );
	public MenuOptionAction				OnFocus;
	public MenuOptionAction				OnSelect;
	public MenuOptionSpecificAction		OnSelectSpecific;
	public MenuOptionPlayerAction		OnPlayerSelect;
	[SerializeField] private GenericPlayerSoundManager	playerSounds;

	public string						msgName;
	public string						msgValue;
	public bool							pauseImmune = false;

	protected bool						focused = false;
	protected bool						isActive = false;
	protected Transition				transition;
	private DeviceManager				deviceMgr;
	private int							numDevices;
	private NewIcon						newIcon;

	/// <summary>
	/// -1 accepts Select from every device, each reporting its own index as the player; any other
	/// value listens only to that device index.
	/// </summary>
	public int							playerId = -1;

	protected virtual void Awake()
	{
		Transform newIconTransform = transform.FindChild( "NewIcon" );
		if( newIconTransform != null )
		{
			newIcon = newIconTransform.GetComponent<NewIcon>();
		}

		deviceMgr = Singleton<DeviceManager>.Instance;
		// The device count is read once here and reused by every HandleInput loop.
		numDevices = deviceMgr.NumDevices;
		transition = GetComponent<Transition>();
	}

	protected override void AddListeners()
	{

	}

	protected virtual void Update()
	{
		if( !isActive )
		{
			return;
		}
		// Input is read only while active and focused, and not during pause unless pauseImmune is
		// set.
		if( !focused || ( Singleton<PauseManager>.Instance.Paused && !pauseImmune ) )
		{
			return;
		}
		HandleInput();
	}

	protected virtual void HandleInput()
	{
		InputDevice inputDevice = null;
		if( playerId == -1 )
		{
			for( int i = 0; i < numDevices; ++i )
			{
				inputDevice = deviceMgr.GetDevice( i );
				if( inputDevice == null )
				{
					continue;
				}
				if( inputDevice.DeviceClass == InputDeviceClass.Keyboard )
				{
					PlayerActions actionSet = Singleton<PlayerConfigManager>.Instance.GetActionSet( i );
					if( actionSet.Select.WasPressed )
					{
						Select( i );
					}
				}
				else
				{
					InputControl control = null;
					
					control = inputDevice.GetControl( Singleton<PlayerConfigManager>.Instance.GetInputControlType( i, C.InputActions.Select ) );
					if( control && control.WasPressed )
					{
						Select( i );
					}
				}
			}
		}
		else
		{
			inputDevice = deviceMgr.GetDevice( playerId );
			if( inputDevice == null )
			{
				return;
			}
			if( inputDevice.DeviceClass == InputDeviceClass.Keyboard )
			{
				PlayerActions actionSet = Singleton<PlayerConfigManager>.Instance.GetActionSet( playerId );
				if( actionSet.Select.WasPressed )
				{
					Select( playerId );
				}
			}
			else
			{
				InputControl control = null;
				
				control = inputDevice.GetControl( Singleton<PlayerConfigManager>.Instance.GetInputControlType( playerId, C.InputActions.Select ) );
				if( control && control.WasPressed )
				{
					Select( playerId );
				}
			}
		}
	}

	protected virtual void Select( int playerId )
	{
		if( playerSounds != null )
		{
			playerSounds.PlaySound( playerId );
		}
		// msgValue becomes the message's string value and the player index its int; MenuManager
		// reads these for PushMenu and the Start messages.
		Messenger.SendToListeners( new IntMessage( gameObject, msgName, msgValue, playerId ) );

		if( OnSelect != null )
		{
			OnSelect();
		}
		if( OnSelectSpecific != null )
		{
			OnSelectSpecific( this );
		}
		if( OnPlayerSelect != null )
		{
			OnPlayerSelect( playerId );
		}

		// A NewIcon child is hidden once its option is selected.
		if( newIcon != null && newIcon.gameObject.activeInHierarchy )
		{
			newIcon.Hide();
		}
	}

	public virtual void Focus()
	{
		focused = true;
		if( OnFocus != null )
		{
			OnFocus();
		}
	}

	public virtual void Unfocus()
	{
		focused = false;
	}

	public virtual void AppearActive()
	{
		
	}

	public virtual void Activate()
	{
		isActive = true;
	}

	public virtual void AppearDeactivated()
	{

	}

	public virtual void Deactivate()
	{
		isActive = false;
	}

	/// <summary>
	/// Also requires the object to be active in the hierarchy, whereas Update checks only the flag.
	/// </summary>
	public bool IsActive { get { return isActive && gameObject.activeInHierarchy; } }
	public bool IsFocused { get { return focused; } }
}
