/*
 * Base for a panel's menu that wraps one MenuOptionManager. Show, Activate and Deactivate forward
 * to that manager, and its controlling-player changes are re-raised as OnControllingPlayerChanged.
 * Start deactivates and hides the options, so a panel begins inactive until it is shown and
 * activated.
 */
using UnityEngine;

public class PanelMenu : MonoBehaviour
{
	public delegate void ControllingPlayerAction(int playerIndex);
	public ControllingPlayerAction OnControllingPlayerChanged;

	protected MenuOptionManager menuOptions;

	protected virtual void Awake()
	{
		// Subclasses may replace menuOptions after this runs. The OnEnable subscription goes to
		// whichever manager is held at that moment.
		menuOptions = transform.GetComponentInChildren<MenuOptionManager>();
	}

	protected virtual void Start()
	{
		Deactivate();
	}

	protected virtual void OnEnable()
	{
		menuOptions.OnNewControllingPlayer += HandleNewControllingPlayer;
	}

	protected virtual void OnDisable()
	{
		menuOptions.OnNewControllingPlayer -= HandleNewControllingPlayer;
	}

	public void Show()
	{
		menuOptions.gameObject.SetActive(true);
	}

	public void Activate()
	{
		menuOptions.Activate();
	}

	public void Deactivate()
	{
		menuOptions.Deactivate();
		menuOptions.gameObject.SetActive(false);
	}

	public void UpdateControllingPlayer(int controllingPlayer)
	{
		menuOptions.UpdateControllingPlayer(controllingPlayer);
	}

	private void HandleNewControllingPlayer(int controllingPlayer)
	{
		if (OnControllingPlayerChanged != null) OnControllingPlayerChanged(controllingPlayer);
	}
}
