/*
 * Tracks one player's ready state on the ready-up screen and turns a Select press into a
 * PlayerReady broadcast. OnEnable finds this player's ship and prompt set by name under the
 * grandparent. It then resets to Idle, shows prompts 0 and 1 and broadcasts PlayerIdle. Update
 * polls input only while Idle and the player is enabled. ReadyPlayer switches to Ready, recolours
 * the ship through SendMessage, swaps the prompts for prompt 2 and broadcasts PlayerReady, which
 * ReadyUp counts.
 */
using UnityEngine;
using InControl;

public class ManagePlayerReadyState : MessageBehaviour
{
	private enum ReadyState
	{
		Idle,
		Ready,
		DropOut,		
	}
	
	[SerializeField]
	private int playerId = -1;
	
	private ReadyUpShip ship;
	private ReadyPrompts prompts;
	private InputDevice device;
	
	private InputControlType action1 = InputControlType.Action1;
	
	private ReadyState state;
	
	void Awake()
	{
		// The device and Select binding are fetched once, from the serialized playerId.
		device = Singleton<DeviceManager>.Instance.GetDevice(playerId);
		
		action1 = Singleton<PlayerConfigManager>.Instance.GetInputControlType(playerId, C.InputActions.Select);
	}
	
	void OnEnable()
	{
		Transform container = transform.parent.parent.FindChild("PlayerShips");
		// Object names are built from playerId; for example, player 2 uses PlayerShip2 and
		// Prompts2.
		ship = container.FindChild("PlayerShip" + playerId.ToString()).GetComponent<ReadyUpShip>();
		
		container = transform.parent.parent.FindChild("ButtonPrompts");
		prompts = container.FindChild("Prompts" + playerId.ToString()).GetComponent<ReadyPrompts>();
		
		state = ReadyState.Idle;
		
		prompts.ShowPrompt(0);
		prompts.ShowPrompt(1);
		
		// When Messenger is null, no PlayerIdle is sent for this enable.
		if (Messenger != null)
		{
			Messenger.SendToListeners(new Message(gameObject, "PlayerIdle", string.Empty));
		}
	}
	
	void Update()
	{
		if (device == null)
		{
			return;
		}
		
		switch (state)
		{
			case ReadyState.Idle:
			
			if (Singleton<GameData>.Instance.IsPlayerEnabled(playerId))
			{
				// We need to check the keyboard directly because multiple players could be using it
				if (device.DeviceClass == InputDeviceClass.Keyboard)
				{
					PlayerActions actions = Singleton<PlayerConfigManager>.Instance.GetActionSet(playerId);
					
					if (actions.Select.WasPressed)
					{
						ReadyPlayer();
					}
				}
				
				// The state check prevents a second ReadyPlayer call in the same frame after the
				// keyboard path has already readied the player.
				if (state == ReadyState.Idle && device.GetControl(action1).WasPressed)
				{
					ReadyPlayer();
				}
			}		
			
			break;
			case ReadyState.Ready:
			
			if (Singleton<GameData>.Instance.IsPlayerEnabled(playerId))
			{
			}
			
			break;
			case ReadyState.DropOut:
			break;
		}
	}
	
	private void ReadyPlayer()
	{
		state = ReadyState.Ready;
		ship.SendMessage("ReadyUp");
		prompts.HidePrompt(0);
		prompts.HidePrompt(1);
		prompts.ShowPrompt(2);
		
		Messenger.SendToListeners(new Message(gameObject, "PlayerReady", string.Empty));
	}
}
