/*
 * One wedge of a radial selection popup: it hides or shows itself by unlock state, grows while the
 * cursor focuses it and, when selected, writes its action into the parent RadialPopup's game type
 * and panel. Selection then runs the OnSelect chain wired in OnEnable, which refreshes every tab's
 * asterisk, refreshes the CurrentJam display and pushes a yes/no confirmation popup. The asterisk
 * marks the tab matching the popup's current choice, and a tab showing it cannot be selected again
 * unless it is a Fave tab. Angular bounds around the tab's z rotation let the popup decide which
 * tab the cursor is over.
 */
using UnityEngine;
using System.Collections;

public class PopupTab : MonoBehaviour 
{
	// delegates
	public delegate void PopupTabAction();
	
	// action signals
	public PopupTabAction OnSelect;
	
	// serialized members
	[SerializeField]
	private float focusRadius = 22.5f;
	[SerializeField]
	private Vector2 idleScale = Vector2.zero;
	[SerializeField]
	private Vector2 focusScale = Vector2.zero;
	[SerializeField]
	private Vector2 hiddenScale = Vector2.zero;
	
	[SerializeField]
	protected C.GameAction action = C.GameAction.None;
	[SerializeField]
	protected int actionValue = -1;
	
	// components
	protected RadialPopup popup;
	
	// member components
	private bool isHidden;
	private bool isFocused;
	private bool isSelected;
	private Scale scaleScript;
	private GameObject content;
	private GameObject asterisk;
	protected CurrentJam currentJam;
	private tk2dSprite background;
	private tk2dSprite asteriskBackground;
	private UnlockManager unlockManager;
	
	/// <summary>
	/// Requires children named Content and Asterisk (the latter with its own Background sprite), a
	/// Background child sprite, and a RadialPopup at or above the parent that has a CurrentJam
	/// child.
	/// </summary>
	protected virtual void Awake()
	{
		scaleScript = GetComponent<Scale>();
		scaleScript.PauseImmune = true;
		content = transform.FindChild("Content").gameObject;
		asterisk = transform.FindChild("Asterisk").gameObject;
		popup = transform.parent.GetComponentInParent<RadialPopup>();
		currentJam = popup.GetComponentInChildren<CurrentJam>();
		background = FindHelper.FindComponentInChild<tk2dSprite>(transform, "Background");
		asteriskBackground = FindHelper.FindComponentInChild<tk2dSprite>(asterisk.transform, "Background");
		unlockManager = Singleton<UnlockManager>.Instance;
	}
	
	protected virtual void OnEnable()
	{
		DetermineIfHidden();
		// Subscription order sets call order: asterisks and the jam display refresh from the new
		// selection before the confirmation popup is pushed.
		OnSelect += popup.RefreshAsterisks;
		OnSelect += currentJam.Refresh;
		OnSelect += ConfirmSelection;
		RefreshAsterisk();
	}
	
	protected virtual void OnDisable()
	{
		// Dropping every subscriber here keeps the += in OnEnable from stacking duplicate handlers
		// on each re-enable.
		OnSelect = null;
		isFocused = false;
		isSelected = false;
	}

	/// <summary>
	/// Switches the asterisk off, then back on only when this tab matches the popup's current
	/// choice: Preset needs both the game type and the panel to match, Party, Chaos and Fave need
	/// only the type, and Sector needs only the panel.
	/// </summary>
	public void RefreshAsterisk()
	{
		asterisk.SetActive(false);
		switch (action)
		{
			case C.GameAction.ChangeToPreset:
				if (popup.GameType == C.GameType.Preset && actionValue == popup.SelectedPanel)
				{
					asterisk.SetActive(true);
				}
				break;
			case C.GameAction.ChangeToParty:
				if (popup.GameType == C.GameType.Party)
				{
					asterisk.SetActive(true);
				}
				break;
			case C.GameAction.ChangeToChaos:
				if (popup.GameType == C.GameType.Chaos)
				{
					asterisk.SetActive(true);
				}
				break;
			case C.GameAction.ChangeToFave:
				if (popup.GameType == C.GameType.Fave)
				{
					asterisk.SetActive(true);
				}
				break;
			case C.GameAction.ChangeToSector:
				if (popup.SelectedPanel == actionValue)
				{
					asterisk.SetActive(true);
				}
				break;
		}
	}
		
	/// <summary>
	/// Hides the Party, Chaos and Fave tabs whose menus are locked and sector tabs whose sector is
	/// locked; a sector tab with actionValue 0 or less keeps whatever state it had, and any other
	/// action is shown.
	/// </summary>
	protected void DetermineIfHidden()
	{
		switch (action)
		{
			case C.GameAction.ChangeToParty:
				if (!unlockManager.IsMenuUnlocked("PartyMenu"))
				{
					Hide();
				}
				else
				{
					Show();
				}
				break;
			case C.GameAction.ChangeToChaos:
				if (!unlockManager.IsMenuUnlocked("ChaosMenu"))
				{
					Hide();
				}
				else
				{
					Show();
				}
				break;
			case C.GameAction.ChangeToFave:
				if (!unlockManager.IsMenuUnlocked("CustomMenu"))
				{
					Hide();
				}
				else
				{
					Show();
				}
				break;
			case C.GameAction.ChangeToSector:
				if (actionValue > 0)
				{
					if (!unlockManager.IsSectorUnlocked(actionValue))
					{
						Hide();
					}
					else
					{
						Show();
					}
				}
				break;
			default:
				Show();
				break;
		}
	}
	
	public void Hide()
	{
		// The Scale component is stopped, retargeted and restarted; Grow and Shrink use the same
		// sequence with their own target sizes.
		scaleScript.Deactivate();
		scaleScript.TargetScale = hiddenScale;
		scaleScript.Activate();
		content.SetActive(false);
		isHidden = true;
	}
	
	public void Show()
	{
		// A tab revealed while the cursor is already on it comes back at focus size rather than
		// idle size.
		if (isFocused)
		{
			Grow();
		}
		else
		{
			Shrink();
		}
		content.SetActive(true);
		isHidden = false;
	}
	
	/// <summary>
	/// The focus flag is tracked even while hidden, so a later Show picks the right size.
	/// </summary>
	public void Focus()
	{
		if (!isHidden)
		{
			Grow();
		}
		isFocused = true;
	}
	
	public void Unfocus()
	{
		if (!isHidden)
		{
			Shrink();
		}
		isFocused = false;
	}
	
	public virtual void Select()
	{
		if (!isHidden)
		{
			// GameType here is this tab's own mapping, so only Fave tabs may be reselected while
			// already marked current.
			if (!asterisk.activeInHierarchy || GameType == C.GameType.Fave)
			{
				switch (action)
				{
					case C.GameAction.ChangeToPreset:
						popup.GameType = C.GameType.Preset;
						popup.SelectedPanel = actionValue;
						break;
					case C.GameAction.ChangeToParty:
						popup.GameType = C.GameType.Party;
						break;
					case C.GameAction.ChangeToChaos:
						popup.GameType = C.GameType.Chaos;
						break;
					case C.GameAction.ChangeToFave:
						popup.GameType = C.GameType.Fave;
						popup.SelectedPanel = actionValue;
						break;
					case C.GameAction.ChangeToSector:
						popup.SelectedPanel = actionValue;
						break;
				}
				if (!isSelected)
				{
					isSelected = true;
				}
				// Fires the handlers in OnEnable order, ending with the confirmation popup.
				if (OnSelect != null)
				{
					OnSelect();
				}
			}
		}
	}
	
	/// <summary>
	/// Builds a two-choice prompt: Option1 pops the prompt and rolls back the popup's tentative
	/// choice, cancelling also rolls back, and Option0 commits through
	/// RadialPopup.ConfirmSelection.
	/// </summary>
	protected void ConfirmSelection()
	{
		OptionArg noArg = new OptionArg();
		noArg.Name = "Option1";
		noArg.MessageName = string.Empty;
		noArg.MessageValue = string.Empty;
		noArg.OnOptionSelect += Singleton<PopupManager>.Instance.PopPopup;
		noArg.OnOptionSelect += popup.RollbackSelectedTab;
		noArg.OnCancel += popup.RollbackSelectedTab;
		noArg.Text = "no thanks";
		OptionArg yesArg = new OptionArg();
		yesArg.Name = "Option0";
		yesArg.MessageName = "QuitToMenu";
		yesArg.MessageValue = string.Empty;
		yesArg.OnOptionSelect += popup.ConfirmSelection;
		yesArg.Text = "heck yeah";
		OptionArg[] optionArgs = new OptionArg[] { noArg, yesArg };
		Popup popupTabSwitch = Singleton<PopupManager>.Instance.CreateBasicPopup("PausePopup", popup.PlayerId, "switch up the jam?", optionArgs, popup.RollbackSelectedTab);
		Singleton<PopupManager>.Instance.PushPopup(popupTabSwitch);
	}
	
	/// <summary>
	/// Schedules QueueExit only when the popup switches immediately.
	/// </summary>
	protected void TryExit()
	{
		if (popup.immediateSwitch)
		{
			StartCoroutine("QueueExit");
		}
	}
	
	public void ShowAsterisk()
	{
		asterisk.SetActive(true);
	}
	
	public void HideAsterisk()
	{
		asterisk.SetActive(false);
	}
	
	private void Grow()
	{
		scaleScript.Deactivate();
		scaleScript.TargetScale = focusScale;
		scaleScript.Activate();
	}
	
	private void Shrink()
	{
		scaleScript.Deactivate();
		scaleScript.TargetScale = idleScale;
		scaleScript.Activate();
	}
	
	/// <summary>
	/// Waits about 0.33 seconds of frame time, summing deltaTime after each yielded frame, before
	/// asking the popup to exit.
	/// </summary>
	protected IEnumerator QueueExit()
	{
		float elapsed = 0f;
		while (elapsed < 0.33f)
		{
			yield return null;
			elapsed += Time.deltaTime;
		}
		popup.Exit();
	}
	
	public bool IsAsteriskShown
	{
		get { return asterisk != null && asterisk.activeInHierarchy; }
	}
	
	public bool IsHidden
	{
		get { return isHidden; }
	}
	
	public bool IsFocused
	{
		get { return isFocused; }
	}
	
	public bool IsSelected
	{
		get { return isSelected; }
	}
	
	/// <summary>
	/// Angle in degrees of the tab's larger-angle edge; for z = 90 and radius 22.5 it is 112.5 and
	/// RightBound is 67.5. Neither is wrapped into 0 to 360, so RadialPopup also tests the bounds
	/// shifted by 360.
	/// </summary>
	public float LeftBound
	{
		get { return transform.eulerAngles.z + focusRadius; }
	}
	
	public float RightBound
	{
		get { return transform.eulerAngles.z - focusRadius; }
	}
	
	public float FocusRadius
	{
		get { return focusRadius; }
	}
	
	/// <summary>
	/// Maps the tab's action to a game type; Chaos, Sector and any other action give None.
	/// </summary>
	public C.GameType GameType
	{
		get
		{
			switch (action)
			{
				case C.GameAction.ChangeToPreset:
					return C.GameType.Preset;
				case C.GameAction.ChangeToParty:
					return C.GameType.Party;
				case C.GameAction.ChangeToFave:
					return C.GameType.Fave;
				default:
					return C.GameType.None;
			}
		}
	}
	
	public C.GameAction Action
	{
		get { return action; }
	}
	
	public int ActionValue
	{
		get { return actionValue; }
	}
	
	/// <summary>
	/// Applies one color to both the wedge and its asterisk background so they stay matched.
	/// </summary>
	public Color WedgeColor {
		set {
			background.color = value;
			asteriskBackground.color = value;
		}
	}
}
