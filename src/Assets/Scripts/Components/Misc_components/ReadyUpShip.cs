/*
 * One player's ship on the ready-up screen, coloured by that player's state and rotated away when
 * the screen hides. Its colours come from the C tables, indexed by the serialized playerId in
 * Awake. OnEnable resets its rotation and its colour to idle. On RotateReadyShips, the Rotate
 * component turns it 180 degrees. When its own RotateFinished arrives, it broadcasts ShipRotated,
 * which ReadyUp counts.
 */
using UnityEngine;

public class ReadyUpShip : ListenerBehaviour
{
	[SerializeField]
	private int playerId = -1;

	private Color idleColor = Color.white;
	private Color readyColor = Color.white;
	/// <summary>
	/// Grey used for players who dropped out, with each byte value divided by 255 to give a 0–1
	/// channel.
	/// </summary>
	private readonly Color DropOutColor = new Color(185.0f / 255.0f, 181.0f / 255.0f, 165.0f / 255.0f);
	
	private ChangeColor colorScript;
	private Rotate rotateScript;
	private Transition transition;
	
	private bool isOnScreen;
	
	public ReadyUpShip()
	{
	}

	void Awake()
	{
		colorScript = GetComponent<ChangeColor>();
		rotateScript = GetComponent<Rotate>();
		
		idleColor = C.PlayerSecondaryColors[playerId];
		readyColor = C.PlayerColors[playerId];
		
		transition = GetComponent<Transition>();
	}

	void OnEnable()
	{
		transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
		GetComponent<tk2dSprite>().color = idleColor;
		
		base.OnEnable();
	}

	protected override void AddListeners()
	{
		listeners.Add(new Listener("RotateReadyShips", gameObject, "HandleMessage"));
		listeners.Add(new Listener("RotateFinished", gameObject, "HandleMessage"));
	}

	public void HandleMessage(Message m)
	{
		if (m.MessageName == "RotateReadyShips")
		{
			rotateScript.DegreesToRotate = 180.0f;
			rotateScript.Activate();
		}
		else if (m.MessageName == "RotateFinished")
		{
			// RotateFinished is broadcast, so only this ship's own message is forwarded.
			if (m.MessageSource == gameObject)
			{
				Messenger.SendToListeners(new Message(gameObject, "ShipRotated", string.Empty));
			}
		}
	}
	
	public void Dropout()
	{
		// Sets the colour immediately, unlike DropOut, which goes through ChangeColor.
		GetComponent<tk2dSprite>().color = DropOutColor;
	}
	
	public void Show()
	{
		transition.StartEnter();
		isOnScreen = true;
	}
	
	public void Hide()
	{
		if (transition.IsOnScreen)
		{
			transition.StartExit();
			// isOnScreen is cleared only after the exit transition completes; if the transition is
			// already off screen, nothing happens.
			transition.OnComplete += FinishHiding;
		}
	}
	
	private void FinishHiding(Transition t)
	{
		t.OnComplete -= FinishHiding;
		isOnScreen = false;
	}
	
	/// <summary>
	/// Private, but ManagePlayerReadyState reaches it by name through SendMessage("ReadyUp").
	/// </summary>
	private void ReadyUp()
	{
		colorScript.TargetColor = readyColor;
		colorScript.Activate();
	}
	
	private void DropOut()
	{
		colorScript.TargetColor = DropOutColor;
		colorScript.Activate();
	}
	
	private void Idle()
	{
		colorScript.TargetColor = idleColor;
		colorScript.Activate();
	}
	
	public bool IsOnScreen
	{
		get { return isOnScreen; }
	}
}
