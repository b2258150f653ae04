/*
 * Moves and rotates a cursor through its Move and Rotate components in answer to broadcast
 * messages. Vector messages count only when sent by the cursor's parent, float messages when the
 * sender shares that parent; MoveCursor animates to the point plus positionOffset and plays
 * moveSource at a random pitch, while SetCursorPosition snaps there at once.
 */
using UnityEngine;

public class MenuCursor : ListenerBehaviour
{
	[SerializeField] private Interpolate.EaseType		easeType;
	[SerializeField] private Vector2					positionOffset = Vector2.zero;
	[SerializeField] private float						moveTime = 0.16f;
	private AudioSource									moveSource;

	private Move										moveScript;
	private Rotate										rotateScript;

	private void Awake()
	{
		moveScript = GetComponent<Move>();
		moveScript.PauseImmune = true;
		rotateScript = GetComponent<Rotate>();
		moveSource = GetComponent<AudioSource>();
	}

	protected override void AddListeners()
	{
		listeners.Add( new Listener( "SetCursorPosition", gameObject, "HandleVectorMessage" ) );
		listeners.Add( new Listener( "MoveCursor", gameObject, "HandleVectorMessage" ) );
		listeners.Add( new Listener( "RotateCursor", gameObject, "HandleFloatMessage" ) );
		listeners.Add( new Listener( "RotateCursorTo", gameObject, "HandleFloatMessage" ) );
	}

	public void HandleVectorMessage( VectorMessage m )
	{
		if( m.MessageSource == transform.parent.gameObject )
		{
			if( m.MessageName == "MoveCursor" )
			{
				moveScript.duration = moveTime;
				moveScript.EaseType = easeType;
				moveScript.TargetPos = m.Vector + positionOffset;
				moveScript.Activate();
				if( moveSource != null )
				{
					moveSource.pitch = Random.Range( 0.9f, 1.1f );
					moveSource.Play();
				}
			}
			else if( m.MessageName == "SetCursorPosition" )
			{
				OverridePosition( m.Vector );
			}
		}
	}

	public void HandleFloatMessage( FloatMessage m )
	{
		if( m.MessageSource.transform.parent == transform.parent )
		{
			if( m.MessageName == "RotateCursor" )
			{
				rotateScript.DegreesToRotate = m.Float;
				rotateScript.Activate();
			}
			else if( m.MessageName == "RotateCursorTo" )
			{
				// Turns an absolute angle into a relative turn: from 30 degrees a target of 90
				// gives 60, and since eulerAngles.z lies in 0 to 360, a target of 0 from 350 gives
				// -350.
				float degrees = m.Float - transform.eulerAngles.z;
				rotateScript.DegreesToRotate = degrees;
				rotateScript.Activate();
			}
		}
	}

	private void OverrideTarget( Vector2 target )
	{
		// A running move is retargeted rather than restarted; with no move running the cursor
		// snaps in place.
		if( moveScript.IsActive )
		{
			moveScript.TargetPos = target + positionOffset;
		}
		else
		{
			OverridePosition( target );
		}
	}

	public void OverridePosition( Vector2 pos )
	{
		Vector2 targetPos = pos + positionOffset;
		// Keeps the current z so only the 2D position changes.
		transform.position = new Vector3( targetPos.x, targetPos.y, transform.position.z );
	}
}
