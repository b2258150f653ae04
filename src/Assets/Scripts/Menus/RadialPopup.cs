/*
 * Runs a radial menu of PopupTabs steered by a RadialCursor: each frame on screen it focuses
 * whichever visible tab the cursor angle falls in, and Select or Back input selects that tab or
 * pops the popup. Selection is tentative, recording the previous type, panel and tab so a declined
 * confirmation can roll them back. A confirmed choice is sent through OnSelect to the game state
 * manager, and Exit plays the exit transition only if the player cancelled or the choice differs
 * from the one captured in Awake, popping all popups afterward unless cancelled.
 */
using UnityEngine;
using InControl;

public class RadialPopup : Popup
{
	public delegate void PopupTabSelectAction(C.GameAction action, int value);
	
	/// <summary>
	/// Subscribed to the game state's HandleGameAction while enabled; fired only by
	/// ConfirmSelection.
	/// </summary>
	public PopupTabSelectAction OnSelect;
	
	private RadialCursor cursor;
	private Transform tabContainer;
	
	protected PopupTab[] tabs;
	protected PopupTab activeTab;
	
	private ManageGameState gameState;
	private TransitionManager transition;
	private C.GameType gameType;
	/// <summary>
	/// Choice captured from GameData in Awake, compared in Exit to decide whether anything changed.
	/// </summary>
	private C.GameType origGameType;
	private int selectedPanel = -1;
	private int origPanel = -1;
	private int origSector = -1;
	private bool cancelledOut;
	private CurrentJam currentJam;
	
	private PopupTab selectedTab;
	private PopupTab prevSelectedTab;
	private C.GameType prevGameType;
	private int prevPanelSelected = -1;
	/// <summary>
	/// Checked by PopupTab.TryExit to decide whether to schedule an exit.
	/// </summary>
	public bool immediateSwitch = true;
	
	protected override void Awake()
	{
		base.Awake();
		
		cursor = GetComponentInChildren<RadialCursor>();
		tabContainer = transform.FindChild ("Tabs");
		tabs = tabContainer.GetComponentsInChildren<PopupTab>();
		icon = cursor.transform.FindChild("Icon").GetComponent<tk2dSpriteAnimator>();
		transition = GetComponent<TransitionManager>();
		
		GameObject game = GameObject.Find("Game");
		if (game != null)
		{
			gameState = game.GetComponent<SelectGameStateManager>().GetSelectedStateManager();
		}
		
		origGameType = gameType = Singleton<GameData>.Instance.GameType;
		origPanel = Singleton<GameData>.Instance.PanelSelected;
		origSector = Singleton<GameData>.Instance.SectorNumber;
		// Sector menus track the sector number in selectedPanel; the others track the panel index.
		if (tabs[0].Action == C.GameAction.ChangeToSector)
		{
			selectedPanel = origSector;
		}
		else
		{
			selectedPanel = origPanel;
		}
		currentJam = GetComponentInChildren<CurrentJam>();
	}
	
	protected override void OnEnable()
	{		
		if (gameState != null)
		{
			OnSelect += gameState.HandleGameAction;
		}
		base.OnEnable();
	}
	
	private void OnDisable()
	{
		if (gameState != null)
		{
			OnSelect -= gameState.HandleGameAction;
		}
		base.OnDisable();
	}
	
	protected override void Update()
	{	
		switch (state)
		{
			case PopupState.OnScreen:
				RefreshTabFocus();
				break;
		}
		base.Update();
	}
	
	public override void Enter()
	{
		// The tab carrying the asterisk, that is the current choice, or null when none shows one.
		selectedTab = GetSelectedTab();
		prevSelectedTab = null;
		base.Enter();
	}
	
	private PopupTab GetSelectedTab()
	{
		for (int i = 0; i < tabs.Length; i++)
		{
			PopupTab tab = tabs[i];
			if (tab.gameObject.activeInHierarchy && tab.IsAsteriskShown)
			{
				return tabs[i];
			}
		}
		return null;
	}
	
	private PopupTab GetLeftMostTab()
	{
		for (int i = 0; i < tabs.Length; i++)
		{
			if (tabs[i].gameObject.activeInHierarchy)
			{
				return tabs[i];
			}
		}
		return null;
	}
	
	private PopupTab GetRightMostTab()
	{
		for (int i = tabs.Length - 1; i > -1; i--)
		{
			if (tabs[i].gameObject.activeInHierarchy)
			{
				return tabs[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Focus uses each tab's bounds and the same bounds shifted by 360 to handle wraparound: a tab
	/// at 0 with radius 22.5 spans -22.5 to 22.5 and 337.5 to 382.5, so a cursor at 350 focuses it.
	/// A focused tab drops focus once the cursor leaves both spans; at 30 it does, since 30 lies
	/// above 22.5 and below 337.5.
	/// </summary>
	private void RefreshTabFocus()
	{
		for (int i = 0; i < tabs.Length; i++)
		{
			PopupTab tab = tabs[i];
			float cursorRotation = cursor.transform.eulerAngles.z;

			float leftBound = tab.LeftBound;
			float rightBound = tab.RightBound;
			float leftBoundFar = leftBound + 360f;
			float rightBoundFar = rightBound + 360f;
			
			if (tab.IsFocused)
			{
				if (cursorRotation > leftBound && cursorRotation < rightBoundFar)
				{
					tab.Unfocus();
					if (tab == activeTab)
					{
						activeTab = null;
					}
				}
				else if (cursorRotation < rightBound)
				{
					tab.Unfocus ();
					if (tab == activeTab)
					{
						activeTab = null;
					}
				}
			}
			else if (!tab.IsHidden)
			{
				if ((cursorRotation < leftBound && cursorRotation > rightBound) ||
					(cursorRotation < leftBoundFar && cursorRotation > rightBoundFar))
				{
					tab.Focus();
					activeTab = tab;
				}
			}
		}
	}
	
	protected override void HandleInput ()
	{
		if (device != null)
		{
			if (device.DeviceClass == InputDeviceClass.Keyboard)
			{
				PlayerActions actionSet = Singleton<PlayerConfigManager>.Instance.GetActionSet(playerId);
				// Select takes priority over Back when both are pressed in one frame.
				if (actionSet.Select.WasPressed)
				{
					SelectActiveTab();
				}
				else if (actionSet.Back.WasPressed)
				{
					CancelOut();
				}
			}
			else 
			{
				if (device.GetControl(action1).WasPressed)
				{
					SelectActiveTab();
				}
				else if (device.GetControl(action2).WasPressed)
				{
					CancelOut();
				}
			}
		}
	}
	
	/// <summary>
	/// A tab already marked current is skipped unless it is a Fave tab; the pre-selection type and
	/// panel are saved from GameData, with the previous tab, so RollbackSelectedTab can restore
	/// them.
	/// </summary>
	private void SelectActiveTab()
	{
		if (activeTab != null)
		{
			if (!activeTab.IsAsteriskShown || activeTab.GameType == C.GameType.Fave)
			{
				prevGameType = Singleton<GameData>.Instance.GameType;
				prevPanelSelected = Singleton<GameData>.Instance.PanelSelected;
				prevSelectedTab = selectedTab;
				selectedTab = activeTab;
				activeTab.Select();
			}
		}
	}
	
	private void CancelOut()
	{
		// Set before popping so Exit transitions out regardless of the choice and the completion
		// handler skips PopAll.
		cancelledOut = true;
		Singleton<PopupManager>.Instance.PopPopup();
	}
	
	protected override void FinishEnter()
	{
		transition.StartEnter();
		base.FinishEnter();
	}
	
	/// <summary>
	/// With no change and no cancel this does nothing, leaving the popup on screen.
	/// </summary>
	public override void Exit ()
	{
		if 
		(
			 cancelledOut ||
			(activeTab.Action != C.GameAction.ChangeToSector && (gameType != origGameType || (gameType == origGameType && selectedPanel != origPanel)) ||
			(activeTab.Action == C.GameAction.ChangeToSector && selectedPanel != origSector))
		)
		{		
			transition.StartExit();
			transition.OnComplete += HandleExitTransitionComplete;
		}
	}
	
	/// <summary>
	/// Unsubscribes first so the handler runs once per exit; a committed choice then closes every
	/// popup, a cancel only this one.
	/// </summary>
	private void HandleExitTransitionComplete()
	{
		transition.OnComplete -= HandleExitTransitionComplete;
		base.Exit();
		
		if (!cancelledOut)
		{
			Singleton<PopupManager>.Instance.PopAll();
		}
	}
	
	/// <summary>
	/// Passes the tab's action and value only once the tab has been selected, and exits either way.
	/// </summary>
	public void ConfirmSelection()
	{
		if (activeTab != null)
		{
			if (activeTab.IsSelected)
			{
				if (OnSelect != null)
				{
					OnSelect(activeTab.Action, activeTab.ActionValue);
				}
			}
		}
		Exit();
	}
	
	public override void Activate ()
	{
		cursor.Activate();
		base.Activate ();
	}
	
	public override void Deactivate ()
	{
		cursor.Deactivate();
		base.Deactivate ();
	}
	
	public void RefreshAsterisks()
	{
		for (int i = 0; i < tabs.Length; i++)
		{
			PopupTab tab = tabs[i];
			tab.RefreshAsterisk();
		}
	}
	
	/// <summary>
	/// Restores the state saved in SelectActiveTab and redraws the asterisks and the jam display,
	/// undoing a declined switch.
	/// </summary>
	public void RollbackSelectedTab()
	{
		selectedTab = prevSelectedTab;
		prevSelectedTab = null;
		gameType = prevGameType;
		selectedPanel = prevPanelSelected;
		RefreshAsterisks();
		currentJam.Refresh();
	}
	
	protected override void RefreshBackgroundColor ()
	{
		base.RefreshBackgroundColor ();
		cursor.CursorColor = background.color;
	}
	
	/// <summary>
	/// Also hands the player to the cursor so it reads the same device.
	/// </summary>
	public override int PlayerId 
	{
		set 
		{ 
			base.PlayerId = value; 
			cursor.playerId = value;
		}
	}
	
	public C.GameType GameType
	{
		get { return gameType; }
		set { gameType = value; }
	}
	
	public int SelectedPanel
	{
		get { return selectedPanel; }
		set { selectedPanel = value; }
	}
}
