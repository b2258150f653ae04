using UnityEngine;

/// <summary>
/// Simple class to track the frame rate of the game.
/// </summary>
/// <remarks>
/// http://wiki.unity3d.com/index.php/FramesPerSecond
/// </remarks>
public class FPSTracker : MonoBehaviour
{
	private int frameCount;
	private float dt;
	private float fps;
	
	/// <summary>
	/// Requires a tk2dTextMesh on the same GameObject.
	/// </summary>
	private tk2dTextMesh textMesh;

	private float updateRate = 4f; // updates per second

	void Start()
	{
		textMesh = GetComponent<tk2dTextMesh>();
	}
	
	void Update()
	{
		frameCount++;
		dt += Time.deltaTime;
		// Window of 1/4 s. For example, 15 frames in 0.26 s gives about 57 FPS. Subtracting the
		// window rather than resetting carries the leftover time into the next window.
		if (dt > 1f / updateRate)
		{
			fps = frameCount / dt;
			frameCount = 0;
			dt -= 1f / updateRate;

			textMesh.text = ((int)fps).ToString() + " FPS";
			textMesh.Commit();
		}
	}
}
