/*
 * Turns this object about z from one player's input while activated, so RadialPopup can read its
 * angle to pick a tab. Keyboard menu left and right spin it continuously, while a gamepad stick
 * points it, handing a shortest-way turn to the Rotate component with a duration scaled by the
 * angle.
 */
using UnityEngine;
using InControl;

public class RadialCursor : MonoBehaviour 
{	
	/// <summary>
	/// -1 means no player yet; HandleInput does nothing until RadialPopup's PlayerId setter assigns
	/// one.
	/// </summary>
	public int playerId = -1;
	
	[SerializeField]
	private float rotationSpeed = 360f;
	
	private float targetRotation;
	private bool isRotating;
	private Rotate rotateScript;
	private float leftBound;
	private float rightBound;
	private bool isActive;
	private tk2dSprite cursorSprite;
	
	protected void Awake()
	{
		rotateScript = GetComponent<Rotate>();
		rotateScript.PauseImmune = true;
		cursorSprite = transform.FindChild("Cursor").GetComponent<tk2dSprite>();
	}
	
	private void LateUpdate()
	{
		if (!isActive)
		{
			return;
		}
		
		HandleInput();
	}
	
	private void HandleInput()
	{
		if (playerId <= -1)
		{
			return;
		}
		InputDevice device = Singleton<DeviceManager>.Instance.GetDevice(playerId);
		float rotation = transform.eulerAngles.z;
		if (device != null)
		{			
			if (device.DeviceClass == InputDeviceClass.Keyboard)
			{	
				PlayerActions actionSet = Singleton<PlayerConfigManager>.Instance.GetActionSet(playerId);
				if (actionSet.MenuLeft.IsPressed)
				{
					// One full turn per second, about 6 degrees per frame at 60 fps; the wrap
					// keeps the angle in 0 to 360.
					rotation += 360f * Time.deltaTime;
					if (rotation >= 360f)
					{
						rotation -= 360f;
					}
				}
				if (actionSet.MenuRight.IsPressed)
				{
					rotation -= 360f * Time.deltaTime;
					if (rotation < 0f)
					{
						rotation += 360f;
					}
				}
				transform.eulerAngles = new Vector3(0, 0, rotation);
			}
			else
			{
				Vector2 stickVec = device.LeftStick.Vector;
				// The right stick is used only when the left one is at rest.
				if (stickVec == Vector2.zero)
				{
					stickVec = device.RightStick.Vector;
				}
				
				// A magnitude threshold of 0.8 ignores small or partial tilts so the cursor holds
				// its place.
				if (stickVec.magnitude >= 0.8f)
				{
					// Subtracting 90 makes straight up 0 degrees: stick (1, 0) gives -90, wrapped
					// to 270, and (-1, 0) gives 90.
					rotation = Mathf.Atan2 (stickVec.y, stickVec.x) * Mathf.Rad2Deg - 90f;
					if (rotation < 0)
					{
						rotation += 360.0f;
					}
					
					if (rotation != targetRotation)
					{
						targetRotation = rotation;
						float angleDelta = CalcShortestRot(transform.eulerAngles.z, targetRotation);
						
						// Signed turn folded into -180 to 180: from 10 to 350 dif is 340, which
						// becomes -20, a short clockwise turn.
						float dif = targetRotation - transform.eulerAngles.z;
						float time = 0.24f;
				
						if (dif > 180f)
						{
							dif = (360f - dif) * -1f;
						}
						else if (dif < -180f)
						{
							dif = 360f + dif;
						}
						
						// Duration scales linearly from 0.08 s for no turn to 0.24 s for a half
						// turn; 90 degrees takes 0.16 s.
						time = (time - 0.08f) * (Mathf.Abs(dif) / 180f) + 0.08f;
						
						rotateScript.Deactivate();
						rotateScript.duration = time;
						rotateScript.DegreesToRotate = dif;
						rotateScript.Activate();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Signed shortest delta from one angle to another: from 10 to 350 gives -20, from 350 to 10
	/// gives 20.
	/// </summary>
	private float CalcShortestRot(float from, float to)
	{
		if (from < 0f) from += 360f;
		if (to < 0f) to += 360f;
		if (from == to || (from == 0f && to == 360f) || (from == 360f && to == 0f)) return 0f;
		float val1 = 360f-from+to;
		float val2 = from-to;
		if (from < to)
		{
			if (to > 0f)
			{
				val1 = to-from;
				val2 = 360f-to+from;
			}
			else
			{
				val1 = 360f-to+from;
				val2 = to-from;
			}
		}
		return (val1 <= val2 ? val1 : val2*-1f);
	}
	
	public float LeftBound
	{
		get { return leftBound; }
		set { leftBound = value; }
	}
	
	public float RightBound
	{
		get { return rightBound; }
		set { rightBound = value; }
	}
	
	public void Activate()
	{
		isActive = true;
	}
	
	public void Deactivate()
	{
		isActive = false;
	}
	
	public Color CursorColor
	{
		set { cursorSprite.color = value; }
	}
}
