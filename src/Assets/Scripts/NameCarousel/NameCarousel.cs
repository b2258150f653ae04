/*
 * Turns one player's input into name-carousel events each frame: a left or right key press or
 * stick tilt raises a cycle event, and the select control raises a name-selected event carrying
 * the current name of the child PlayerName. Setting Quad binds the player id. Until then the id
 * stays -1 and no sounds play. The canCycle flag makes a held stick step only once.
 */
using UnityEngine;


public class NameCarousel : MonoBehaviour {

	public NameCarouselAction	OnCycleRight;
	public NameCarouselAction	OnCycleLeft;

	public NameCarouselStringAction OnNameSelected;

	PlayerQuad playerQuad;
	InControl.InputDevice device;
	PlayerActions actionSet;
	PlayerName playerName;

	[SerializeField]
	GenericPlayerSoundManager	playerSounds;
	PlayerConfigManager playerConfig;

	/// <summary>
	/// Cleared by each cycle and set again only on a frame with no left or right input.
	/// </summary>
	bool canCycle = true;

	int playerId = -1;

	InControl.InputControlType action1 = InControl.InputControlType.Action1;

	public PlayerQuad Quad
	{
		set
		{
			if (value != null)
			{
				playerQuad = value;
				playerId = playerQuad.PlayerId;
				device = DeviceManager.Instance.GetDevice(playerId);
				action1 = PlayerConfigManager.Instance.GetInputControlType(playerId, C.InputActions.Select);
			}
		}
	}

	// Use this for initialization
	void Awake ()
	{
		InitPlayerName();
	}

	// Update is called once per frame
	void Update ()
	{
		HandleInput();
	}

	void HandleInput()
	{
		// Re-read every frame, so binding changes in DeviceManager or PlayerConfigManager apply
		// without setting Quad again.
		device = DeviceManager.Instance.GetDevice(playerId);
		actionSet = PlayerConfigManager.Instance.GetActionSet(playerId);
		action1 = PlayerConfigManager.Instance.GetInputControlType(playerId, C.InputActions.Select);

		if (device == null)
			return;

		if (device.DeviceClass == InControl.InputDeviceClass.Keyboard)
		{
			if (actionSet.MenuLeft.WasPressed)
			{
				CycleLeft();
			}
			else if (actionSet.MenuRight.WasPressed)
			{
				CycleRight();
			}
			else
			{
				canCycle = true;
			}

			if (actionSet.Select.WasPressed)
			{
				SelectName();
			}
		}
		else
		{
			// For example, X = -0.7 cycles left once. X must come back between -0.5 and 0.5 before
			// another step.
			if (device.LeftStick.X < -0.5F)
			{
				CycleLeft();
			}
			else if (device.LeftStick.X > 0.5F)
			{
				CycleRight();
			}
			else
			{
				canCycle = true;
			}

			if (device.GetControl(action1).WasPressed)
			{
				SelectName();
			}
		}
	}

	void CycleLeft()
	{
		if (canCycle)
		{
			if (OnCycleLeft != null)
			{
				OnCycleLeft();
			}

			canCycle = false;

			if (playerId > -1)
			{
				playerSounds.PlaySound(playerId);
			}
		}
	}

	void CycleRight()
	{
		if (canCycle)
		{
			if (OnCycleRight != null)
			{
				OnCycleRight();
			}

			canCycle = false;

			if (playerId > -1)
			{
				playerSounds.PlaySound(playerId);
			}
		}
	}

	void SelectName()
	{
		if (playerId > -1)
		{
			playerSounds.PlaySound(playerId);
		}

		if (OnNameSelected != null)
		{
			// The name is read at the moment of selection, from the child PlayerName found in
			// Awake.
			OnNameSelected(playerName.CurrentName);
		}
	}

	void InitPlayerName()
	{
		playerName = GetComponentInChildren<PlayerName>();
	}

	public delegate void NameCarouselAction();
	public delegate void NameCarouselStringAction(string name);
}
