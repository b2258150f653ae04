/*
 * Plays a two-stage squash on impact. Activate tweens the scale toward squashTarget, and each
 * ScaleFinished message from the Scale component moves the state machine on. From Squashing it
 * tweens back to a scale of 1, and from Recovering it broadcasts ImpactFinished and returns to
 * Idle. A dying player returns with the short linear deathDelay, and a surviving one with the
 * longer recoveryDelay and an EaseOutBack overshoot.
 */
using UnityEngine;

public class ImpactSquash : ListenerBehaviour 
{
	private enum State
	{
		Idle,
		Squashing,
		Recovering
	}

	[SerializeField] Vector2 squashTarget = new Vector2(1.1f, 0.84f);
	[SerializeField] float squashDelay = 0.16f;			// if you change these, be sure to change them in movement
	[SerializeField] float deathDelay = 0.064f;
	[SerializeField] float recoveryDelay = 0.33f;
	
	#region CACHED VARIABLES
	bool isActive;
	bool isDying;
	Scale scaleScript;
	State state;
	#endregion

	#region CACHING
	void Awake ()
	{
		scaleScript = GetComponent<Scale>();
	}
	#endregion
	
	#region EVENT REGISTRATION
	protected override void AddListeners ()
	{
		listeners.Add(new Listener("ScaleFinished", gameObject, "OnScaleFinish"));
	}
	#endregion
	
	#region INTERFACE
	public void Activate (Vector2 impactVector, bool dying)
	{
		isActive = true;
		isDying = dying;
		
		state = State.Squashing;
		scaleScript.duration = squashDelay;
		scaleScript.TargetScale = squashTarget;
		scaleScript.EaseType = Interpolate.EaseType.Linear;
		scaleScript.Activate();
	}
	#endregion
	
	#region MESSAGE HANDLERS
	public void OnScaleFinish (Message m)
	{
		// ScaleFinished is received from any object, so messages raised by other objects' Scale
		// components are ignored here.
		if (m.MessageSource != gameObject)
		{
			return;
		}
		
		if (m.MessageName == "ScaleFinished")
		{
			switch (state)
			{
			case State.Squashing:
				if (isDying)
				{
					scaleScript.duration = deathDelay;
					scaleScript.easeType = Interpolate.EaseType.Linear;
				}
				else
				{
					scaleScript.duration = recoveryDelay;
					scaleScript.easeType = Interpolate.EaseType.EaseOutBack;
				}
				// The return always targets a scale of 1, whatever the scale was before the squash
				// started.
				scaleScript.TargetScale = new Vector2(1.0f, 1.0f);
				scaleScript.Activate();
				state = State.Recovering;
			break;
			case State.Recovering:
				Messenger.SendToListeners(new Message(gameObject, "ImpactFinished", string.Empty));
				state = State.Idle;
			break;
			// A ScaleFinished that arrives while Idle, for example from an unrelated scale tween
			// on this object, does nothing.
			default:
			break;
			}
		}
	}
	#endregion
}
