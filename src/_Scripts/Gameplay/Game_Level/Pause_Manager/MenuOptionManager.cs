/*
 * Runs a single-column menu built from this object's children. It caches their MenuOption
 * components, reads vertical stick or keyboard input each frame, and moves focus up or down with
 * wraparound, skipping options whose IsActive is false. With no playerId set, the first device to
 * give vertical input becomes the controlling player, and a coroutine clears that claim after
 * about half a second without input. Cursor moves are broadcast through Messenger as
 * VectorMessages carrying the chosen option's position, while Reset, Refresh and the activate and
 * deactivate methods let other code reset, re-sync or dim options.
 */
using UnityEngine;
using System.Collections;

public class MenuOptionManager : MessageBehaviour {

	public delegate void ControllingPlayerAction (int controllingPlayer);
	public ControllingPlayerAction OnNewControllingPlayer;
	private DeviceManager deviceMgr;
	
	[SerializeField] private GenericPlayerSoundManager playerSounds;
	/// <summary>
	/// When true, input is still handled while PauseManager reports paused.
	/// </summary>
	[SerializeField] private bool pauseImmune;

	/// <summary>
	/// A value of -1 lets any device take control; a value of 0 or more fixes the owner and is
	/// copied to every option in Awake.
	/// </summary>
	public int playerId = -1;
	private int controllingPlayer = -1;
	private int currentMenuIndex;
	private int numDevices;
	private int numMenuOptions;
	/// <summary>
	/// Previous frame's vertical input; the selection moves only on the change from 0 to nonzero,
	/// so a held stick moves one step.
	/// </summary>
	private float lastInputY;
	private bool isActive;
	private bool relinquishingPlayer;
	private MenuOption[] menuOptions;
	
	private void Awake()
	{
		PopulateMenuOptions();
		
		// If player ID was set, initialize all the menu options
		if ( playerId > -1 )
		{
			for ( int i = 0;  i < menuOptions.Length;  ++i )
				menuOptions[i].playerId = playerId;
		}
	}
	
	protected override void OnStart()
	{
		deviceMgr = Singleton<DeviceManager>.Instance;
		numDevices = deviceMgr.NumDevices;
		
		numMenuOptions = menuOptions.Length;
		
		lastInputY = 0;
		Reset();
	}
	
	void OnEnable()
	{
		Reset();
	}
	
	private void PopulateMenuOptions()
	{
		menuOptions = null;
		// The last child is left out, so with 5 children only children 0 to 3 become options; a
		// child without a MenuOption leaves a null entry.
		numMenuOptions = transform.childCount - 1;
		menuOptions = new MenuOption[ numMenuOptions ];
		for ( int i = 0;  i < numMenuOptions;  ++i )
		{
			Transform child =  transform.GetChild( i );
			MenuOption option = child.GetComponent<MenuOption>();
			menuOptions[i] = option;
		}
	}
	
	private void Update()
	{
		if ( !isActive || ( Singleton<PauseManager>.Instance.Paused && !pauseImmune ) )
			return;
		
		HandleInput();
	}
	
	private void HandleInput()
	{
		// Get vertical input from any controller
		float input = 0;
		int playerIndex = playerId;
		if ( playerIndex == -1 )
			playerIndex = controllingPlayer;
		
		// With no owner, devices are polled in index order and the first with nonzero input wins,
		// so the lowest index has priority.
		if ( playerIndex == -1 )
		{
			for ( int i = 0;  i < numDevices;  ++i )
			{
				input = GetInputY( i );
				
				if ( input != 0 )
				{
					AssignNewControllingPlayer( i );
					playerIndex = controllingPlayer;
					break;
				}
			}
		}
		else
			input = GetInputY( playerIndex );
		
		// Increment/decrement menu index and call focus on new menu option
		if ( lastInputY == 0 && input != 0 )
		{
			menuOptions[ currentMenuIndex ].Unfocus();
				
			// Negative y (down) moves to the next index, and positive y (up) moves to the previous
			// one.
			if ( input < 0 )
				IncrementMenuIndex();
			else if ( input > 0 )
				DecrementMenuIndex();
			
			if ( playerSounds != null )
				playerSounds.PlaySound( playerIndex );
			
			menuOptions[ currentMenuIndex ].Focus();
			Messenger.SendToListeners( new VectorMessage( gameObject, "MoveCursor", string.Empty, menuOptions[currentMenuIndex].transform.position ) );
		}
		lastInputY = input;
		
		// Relinquish controlling player if local input returns to 0
		if ( playerId == -1 && controllingPlayer != -1 )
		{
			if ( lastInputY == 0 )
			{
				if ( !relinquishingPlayer )
				{
					relinquishingPlayer = true;
					StartCoroutine( "RelinquishControllingPlayer" );
				}
			}
			else if ( relinquishingPlayer )
			{
				StopCoroutine( "RelinquishControllingPlayer" );
				relinquishingPlayer = false;
			}
		}
	}
	
	// Query for available input y
	private float GetInputY( int index )
	{
		float input = 0;
		
		InControl.InputDevice device = deviceMgr.GetDevice( index );
		// A missing device reads as no input, so the polling loop can pass any index below
		// numDevices.
		if (device == null)
			return input;
		
		// If query device is on keyboard, use keyboard aiming
		if ( device.DeviceClass == InControl.InputDeviceClass.Keyboard )
		{
		    PlayerActions playerActions = Singleton<PlayerConfigManager>.Instance.GetActionSet( index );
			
			// Keyboard input uses WasPressed, so a held key gives a value only on its first frame.
			if ( playerActions.MenuUp.WasPressed )
				input = 1.0f;
			else if ( playerActions.MenuDown.WasPressed )
				input = -1.0f;
		}
		else
		{
			// Check the left stick first
			input = device.LeftStick.Vector.y;
			// Dead zone: a magnitude of 0.5 or less counts as none, so 0.4 gives 0 and -0.6 stays
			// -0.6.
			if ( Mathf.Abs( input ) <= 0.5f )
				input = 0;
			
			// Check right stick if no input was received from left stick
			if ( input == 0 )
			{
				input = device.RightStick.Vector.y;
				if ( Mathf.Abs( input ) <= 0.5f )
					input = 0;
			}
		}
		
		return input;
	}
	
	private void AssignNewControllingPlayer( int index )
	{
		controllingPlayer = index;
		
		if ( OnNewControllingPlayer != null )
			OnNewControllingPlayer( controllingPlayer );
	}
	
	private IEnumerator RelinquishControllingPlayer() 
	{
		float elapsed = 0;
		
		// Adds up frame deltas until at least 0.5 seconds have passed, then clears the controlling
		// player.
		while ( elapsed < 0.5f )
		{
			yield return null;
			
			elapsed += Time.deltaTime;
		}
		
		controllingPlayer = -1;
	}
	
	/// <summary>
	/// Only takes effect when no device currently controls the menu.
	/// </summary>
	public void UpdateControllingPlayer( int newControllingPlayer )
	{
		if ( controllingPlayer == -1 )
			controllingPlayer = newControllingPlayer;
	}
	
	// Increment menu index with wraparound
	private void IncrementMenuIndex()
	{
		do
		{
			// Example: with 4 options, the current index at 3 and option 0 inactive, the index
			// goes 3 to 0 (skipped) to 1.
			if ( ++currentMenuIndex == numMenuOptions )
				currentMenuIndex = 0;
		}
		while ( !menuOptions[currentMenuIndex].IsActive );
	}
	
	// Decrement menu index with wraparound
	private void DecrementMenuIndex()
	{
		do
		{
			// Wraps before decrementing, so with 4 options index 0 becomes 3.
			if ( currentMenuIndex == 0 )
				currentMenuIndex = numMenuOptions;
			
			currentMenuIndex--;
		}
		while ( !menuOptions[currentMenuIndex].IsActive );
	}
	
	private void UnfocusAll()
	{
		for ( int i = 0; i < numMenuOptions; ++i )
		{
			menuOptions[i].Unfocus();
		}
	}
	
	public void Reset()
	{
		if ( menuOptions == null || menuOptions.Length == 0 )
			PopulateMenuOptions();
		
		// Every option is unfocused first, so only option 0 is focused afterwards.
		currentMenuIndex = 0;
		UnfocusAll();
		FocusCurrent();
	}
	
	public void Refresh()
	{
		// If the current option has become inactive, the selection steps forward to the next
		// active one before refocusing.
		if ( !menuOptions[currentMenuIndex].IsActive )
		{
			menuOptions[currentMenuIndex].Unfocus();
			IncrementMenuIndex();
		}
		FocusCurrent();
	}
	
	public void FocusCurrent()
	{
		menuOptions[currentMenuIndex].Focus();
		
		// With no Messenger the cursor message is skipped, but the focus change still happens.
		if ( Messenger != null )
		{
			Messenger.SendToListeners( new VectorMessage( gameObject, "SetCursorPosition", string.Empty, menuOptions[currentMenuIndex].transform.position ) );
		}
	}
	
	public void AppearActive( int index )
	{
		menuOptions[index].AppearActive();
	}

	public MenuOption GetMenuOption( int index )
	{
		return menuOptions[index];
	}

	public void Activate()
	{	
		ActivateOptions();
		isActive = true;
	}
	
	public void ActivateOption( int index )
	{
		menuOptions[index].Activate();
	}
	
	public void AppearDeactivated( int index )
	{
		// If the item is the current one, increment to the next item
		if ( index == currentMenuIndex )
		{
			// When the current option is dimmed, the selection moves to the next index with
			// wraparound, so index 3 of 4 goes to 0.
			if ( ++currentMenuIndex >= numMenuOptions )
				currentMenuIndex = 0;
			
			// Show the new item as active
			menuOptions[currentMenuIndex].Focus();
			menuOptions[currentMenuIndex].AppearActive();
			Messenger.SendToListeners( new VectorMessage( gameObject, "SetCursorPosition", string.Empty, menuOptions[currentMenuIndex].transform.position ) );
		}
		
		menuOptions[index].AppearDeactivated();
	}
	
	public void Deactivate()
	{	
		DeactivateOptions();
		isActive = false;
	}
	
	public void DeactivateOption( int index )
	{
		menuOptions[index].Deactivate();
	}
	
	private void ActivateOptions()
	{
		for ( int i = 0; i < numMenuOptions;  ++i )
		{
			menuOptions[i].Activate();
		}
	}
	
	private void DeactivateOptions()
	{
		for ( int i = 0; i < numMenuOptions;  ++i )
		{
			menuOptions[i].Deactivate();
		}
	}
}
