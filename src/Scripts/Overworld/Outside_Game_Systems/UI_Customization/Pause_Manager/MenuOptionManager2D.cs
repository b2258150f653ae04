using UnityEngine;
using System.Collections;

/// <summary>
/// Grid menu built from this object's children. Each child except the last is a row, and each child
/// of a row is one option. Input comes from the fixed playerId, or else from whichever device moves
/// first.
/// </summary>
public class MenuOptionManager2D : MessageBehaviour {

	public delegate void ControllingPlayerAction (int controllingPlayer);
	public ControllingPlayerAction OnNewControllingPlayer;
	private DeviceManager deviceMgr;
	
	[SerializeField] private GenericPlayerSoundManager playerSounds;
	
	/// <summary>
	/// -1 means no fixed player, so input follows controllingPlayer instead.
	/// </summary>
	public int playerId = -1;
	/// <summary>
	/// -1 means nobody owns the menu. The first device to move claims it, and it is cleared 0.5 s
	/// after input stops.
	/// </summary>
	private int controllingPlayer = -1;
	private int currentRow;
	private int currentColumn;
	private int numDevices;
	private int numRows;
	private float lastInputX;
	private float lastInputY;
	private bool isActive;
	private bool cursorLocked;
	private MenuOption[][] menuOptions;
	private MenuCursor cursor;
	private bool relinquishingPlayer;
	
	private void Awake()
	{
		cursor = GetComponentInChildren<MenuCursor>();
		
		// Options are gathered here so Reset, run from OnEnable right after Awake, can index
		// menuOptions.
		PopulateMenuOptions();
		
		// If player ID was set, initialize all the menu options
		if ( playerId > -1 )
		{
			for ( int i = 0;  i < menuOptions.Length;  ++i )
			{
				for ( int j = 0; j < menuOptions[i].Length;  ++j )
				{
					menuOptions[i][j].playerId = playerId;
				}
				
			}
		}
	}
	
	protected override void OnStart()
	{
		deviceMgr = Singleton<DeviceManager>.Instance;
		numDevices = deviceMgr.NumDevices;
		
		lastInputX = 0;
		lastInputY = 0;
	}
	
	void OnEnable()
	{
		Reset();
	}
	
	private void PopulateMenuOptions()
	{
		// The last child is never read as a row, so N children give N-1 rows.
		numRows = transform.childCount - 1;
		menuOptions = new MenuOption[ numRows ][];
		
		for ( int i = 0;  i < numRows;  ++i )
		{
			Transform row = transform.GetChild( i );
			if ( row != null )
			{
				int numColumns = row.childCount;
				MenuOption[] columns = new MenuOption[ numColumns ];
				for ( int j = 0;  j < numColumns;  ++j )
				{
					MenuOption option = row.GetChild( j ).GetComponent<MenuOption>();
					columns[j] = option;
				}
				
				menuOptions[i] = columns;
			}
		}
	}
	
	private void Update()
	{
		// Navigation stays frozen until Activate is called, and again whenever the game is paused.
		if ( !isActive || Singleton<PauseManager>.Instance.Paused )
			return;
		
		HandleInput();
	}
	
	private void HandleInput()
	{
		// LockCursor halts movement but leaves the options in their current state.
		if (cursorLocked)
			return;
		
		// Get horizontal and vertical input from any controller
		float inputX = 0;
		float inputY = 0;
		int playerIndex = playerId;
		
		// Get the controlling player, if one is available
		if ( playerIndex == -1 )
			playerIndex = controllingPlayer;
		
		// If we still don't have a controlling player loop through all the input devices until one registers input
		if ( playerIndex == -1 )
		{
			for ( int i = 0;  i < numDevices;  ++i )
			{
				// Check if device is connected
				InControl.InputDevice device = deviceMgr.GetDevice( i );
				if ( device == null )
					continue;

				inputX = GetInputX( i );
				inputY = GetInputY( i );
				
				// The first connected device with either axis nonzero claims control, and the
				// values read from it drive this frame's move.
				if ( inputX != 0 )
				{
					AssignNewControllingPlayer( i );
					playerIndex = controllingPlayer;
					break;
				}
				else if ( inputY != 0 )
				{
					AssignNewControllingPlayer( i );
					playerIndex = controllingPlayer;
					break;
				}
			}
		}
		// Otherwise, just get the input for the controlling player
		else
		{
			inputX = GetInputX( playerIndex );
			inputY = GetInputY( playerIndex );
		}
		
		// Increment/decrement menu indeces and call focus on new menu option
		if ( lastInputX == 0 && inputX != 0 )
		{
			menuOptions[ currentRow ][ currentColumn ].Unfocus();
				
			if ( inputX > 0 )
				IncrementColumn();
			else if ( inputX < 0 )
				DecrementColumn();
			
			if ( playerSounds != null ) 
				playerSounds.PlaySound( playerIndex );
			
			menuOptions[ currentRow ][ currentColumn ].Focus();
			Messenger.SendToListeners( new VectorMessage( gameObject, "MoveCursor", string.Empty, menuOptions[currentRow][currentColumn].transform.position ) );
		}
		if ( lastInputY == 0 && inputY != 0 )
		{
			menuOptions[ currentRow ][ currentColumn ].Unfocus();
				
			// Down (negative y) goes to the next row and up to the previous one.
			if ( inputY < 0 )
				IncrementRow();
			else if ( inputY > 0 )
				DecrementRow();
			
			if ( playerSounds != null ) 
				playerSounds.PlaySound( playerIndex );
			
			menuOptions[ currentRow ][ currentColumn ].Focus();
			Messenger.SendToListeners( new VectorMessage( gameObject, "MoveCursor", string.Empty, menuOptions[currentRow][currentColumn].transform.position ) );
		}
		lastInputX = inputX;
		lastInputY = inputY;
		
		// Start delay for controlling player mode that relinquishes control if no input is received
		if ( controllingPlayer != -1 )
		{
			if ( lastInputX == 0 && lastInputY == 0 )
			{
				if ( !relinquishingPlayer )
				{
					relinquishingPlayer = true;
					// Started by name so that StopCoroutine by the same name can cancel it.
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
	
	// Query for available input x
	private float GetInputX( int index )
	{
		// Keyboards give ±1 only on the frame a menu action is pressed. Gamepads read the left
		// stick, then the right, and count magnitudes up to 0.5 as zero: 0.4 gives 0 and -0.7
		// stays -0.7.
		float input = 0;
		
		InControl.InputDevice device = deviceMgr.GetDevice( index );
		if ( device.DeviceClass == InControl.InputDeviceClass.Keyboard )
		{
		    PlayerActions playerActions = Singleton<PlayerConfigManager>.Instance.GetActionSet( index );
			
			// If both directions are pressed in one frame, left wins.
			if ( playerActions.MenuLeft.WasPressed )
				input = -1.0f;
			else if ( playerActions.MenuRight.WasPressed )
				input = 1.0f;
		}
		else
		{
			// Check the left stick first
			input = device.LeftStick.Vector.x;
			if ( Mathf.Abs(input) <= 0.5f )
				input = 0;
			
			// Check right stick if no input was received from left stick
			if ( input == 0 )
			{
				input = device.RightStick.Vector.x;
				if ( Mathf.Abs(input) <= 0.5f )
					input = 0;
			}
		}
		
		return input;
	}
	
	// Query for available input y
	private float GetInputY( int index )
	{
		float input = 0;
		
		InControl.InputDevice device = deviceMgr.GetDevice( index );
		if ( device.DeviceClass == InControl.InputDeviceClass.Keyboard )
		{
		    PlayerActions playerActions = Singleton<PlayerConfigManager>.Instance.GetActionSet( index );
			
			// If both directions are pressed in one frame, up wins.
			if ( playerActions.MenuUp.WasPressed )
				input = 1.0f;
			else if ( playerActions.MenuDown.WasPressed )
				input = -1.0f;
		}
		else
		{
			// Check the left stick first
			input = device.LeftStick.Vector.y;
			if ( Mathf.Abs(input) <= 0.5f )
				input = 0;
			
			// Check right stick if no input was received from left stick
			if ( input == 0 )
			{
				input = device.RightStick.Vector.y;
				if ( input != 0 && Mathf.Abs(input) <= 0.5f )
					input = 0;
			}
		}
		
		return input;
	}
	
	private void AssignNewControllingPlayer( int playerIndex )
	{
		controllingPlayer = playerIndex;
		
		if ( OnNewControllingPlayer != null )
			OnNewControllingPlayer( controllingPlayer );
	}
	
	/// <summary>
	/// Counts scaled frame time, so the 0.5 s stretches or shrinks with Time.timeScale.
	/// </summary>
	private IEnumerator RelinquishControllingPlayer() 
	{
		float elapsed = 0;
		
		while ( elapsed < 0.5f )
		{
			yield return null;
			
			elapsed += Time.deltaTime;
		}
		
		controllingPlayer = -1;
	}
	
	// Increment current column with wraparound
	private void IncrementColumn()
	{
		// Skips options whose GameObject is inactive in the hierarchy. The row needs at least one
		// active option or this loop does not end.
		do
		{
			currentColumn++;
			if ( currentColumn >= menuOptions[ currentRow ].Length )
				currentColumn = 0;
		} while ( !menuOptions[currentRow][currentColumn].gameObject.activeInHierarchy );
	}
	
	// Increment current row with wraparound
	private void IncrementRow()
	{
		if ( ++currentRow == numRows )
			currentRow = 0;
		
		// Set column to last if it was previously set beyond the size
		if ( currentColumn >= menuOptions[ currentRow ].Length )
			currentColumn = menuOptions[ currentRow ].Length - 1;
		
		// Make sure there is an option selectable in this row
		while ( !menuOptions[currentRow][currentColumn].gameObject.activeInHierarchy )
		{
			IncrementRow();
		}
	}
	
	// Decrement current column with wraparound
	private void DecrementColumn()
	{
		do
		{
			if ( --currentColumn < 0 )
				currentColumn = menuOptions[ currentRow ].Length - 1;
		} while ( !menuOptions[currentRow][currentColumn].gameObject.activeInHierarchy );
	}
	
	// Decrement current row with wraparound
	private void DecrementRow()
	{
		// Row 0 wraps to the last row.
		if ( currentRow == 0 )
			currentRow = numRows;
		--currentRow;
		
		// Set column to last if it was previously set beyond the size
		if ( currentColumn >= menuOptions[ currentRow ].Length )
			currentColumn = menuOptions[ currentRow ].Length - 1;
		
		// Make sure there is an option selectable in this row
		while ( !menuOptions[currentRow][currentColumn].gameObject.activeInHierarchy )
		{
			DecrementRow();
		}
	}
	
	private void UnfocusAll()
	{
		for ( int i = 0;  i < numRows; ++i )
		{
			for ( int j = 0;  j < menuOptions[i].Length;  ++j )
			{
				menuOptions[i][j].Unfocus();
			}
		}
	}
	
	public void Reset()
	{
		currentRow = 0;
		// The integer division happens before CeilToInt, so this rounds down: 5 options give 2
		// (the middle one) and 4 options give 2.
		currentColumn = Mathf.CeilToInt( menuOptions[ currentRow ].Length/2 );
		UnfocusAll();
		FocusCurrent();
		// Places the cursor directly instead of sending a MoveCursor message.
		cursor.OverridePosition( menuOptions[ currentRow ][ currentColumn ].transform.position );
	}
	
	private void FocusCurrent()
	{
		menuOptions[ currentRow ][ currentColumn ].Focus();
	}
	
	public void Activate()
	{	
		ActivateOptions();
		isActive = true;
		FocusCurrent();
	}
	
	private void ActivateOptions()
	{
		for ( int i = 0;  i < numRows;  ++i )
		{
			for ( int j = 0;  j < menuOptions[i].Length;  ++j )
			{
				menuOptions[i][j].Activate();
			}
		}
	}
	
	public void Deactivate()
	{	
		DeactivateOptions();
		isActive = false;
	}
	
	private void DeactivateOptions()
	{
		for ( int i = 0;  i < numRows;  ++i )
		{
			for ( int j = 0;  j < menuOptions[i].Length;  ++j )
			{
				menuOptions[i][j].Deactivate();
			}
		}
	}
	
	public void LockCursor()
	{
		cursorLocked = true;
	}
	
	public void UnlockCursor()
	{
		cursorLocked = false;
	}
	
	public MenuOption GetMenuOption( int row, int column )
	{
		return menuOptions[row][column];
	}
	
	/// <summary>
	/// Matches by reference and does nothing if the option isn't in the grid. Listeners move the
	/// cursor through the message, while SnapCursorToOptions places it directly.
	/// </summary>
	public void MoveCursorToOption( MenuOption menuOption )
	{
		bool found = false;
		
		// Check all rows
		for ( int i = 0;  i < numRows;  ++i )
		{
			// Check all columns for this row
			int numCols = menuOptions[i].Length;
			for ( int k = 0;  k < numCols;  ++k )
			{
				if ( menuOptions[i][k] == menuOption )
				{	
					// Unfocus current and update indices
					menuOptions[ currentRow ][ currentColumn ].Unfocus();
					currentRow = i;
					currentColumn = k;
					
					// Message new cursor position so cursor will move properly
					Messenger.SendToListeners( new VectorMessage( gameObject, "MoveCursor", string.Empty, menuOptions[currentRow][currentColumn].transform.position ) );
					
					// Focus on found option
					FocusCurrent();
					found = true;
					break;
				}
			}
			
			// The inner break only leaves the column loop.
			if ( found )
				break;
		}
	}
	
	public void SnapCursorToOptions( MenuOption menuOption )
	{
		bool found = false;
		
		// Check all rows
		for ( int i = 0;  i < numRows;  ++i )
		{
			// Check all columns for this row
			int numCols = menuOptions[i].Length;
			for ( int k = 0;  k < numCols;  ++k )
			{
				if ( menuOptions[i][k] == menuOption )
				{	
					// Unfocus current and update indices
					menuOptions[ currentRow ][ currentColumn ].Unfocus();
					currentRow = i;
					currentColumn = k;
					
					// Instantly move cursor to new option location
					cursor.OverridePosition( menuOptions[currentRow][currentColumn].transform.position );
					
					// Focus on found option
					FocusCurrent();
					found = true;
					break;
				}
			}
			
			if ( found )
				break;
		}
	}
}
