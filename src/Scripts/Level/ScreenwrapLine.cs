/*
 * Animates one screenwrap line by driving its Move, Scale and Fade components toward fixed
 * targets. Each time the fade finishes, it snaps back to the pose and colour recorded in Awake and
 * starts again, so the line loops until disabled.
 */
using UnityEngine;
public class ScreenwrapLine : MonoBehaviour {
	private Move moveScript;
	private Fade fadeScript;
	private Scale scaleScript;
	private tk2dSprite sprite;
	
	[SerializeField]
	private Vector2 targetPosOffset = Vector2.zero;
	[SerializeField]
	private Vector2 targetScale = Vector2.zero;
	private Vector3 startPos = Vector3.zero;
	private Vector3 startScale = Vector3.zero;
	private Color startColor = Color.white;

	void Awake() {
		moveScript = GetComponent<Move>();
		fadeScript = GetComponent<Fade>();
		scaleScript = GetComponent<Scale>();
		sprite = GetComponent<tk2dSprite>();
		startPos = transform.position;
		startScale = transform.localScale;
		startColor = sprite.color;
	}
	
	void Start() {
		// The offset is rotated by the object's z rotation before it is added, so with a 90°
		// rotation an offset of (1, 0) moves the line by (0, 1) in world space.
		moveScript.TargetPos = (Vector2)transform.position + (Vector2)(Quaternion.AngleAxis(transform.rotation.eulerAngles.z, Vector3.forward) * (Vector3)targetPosOffset);
		scaleScript.TargetScale = targetScale;
		fadeScript.TargetAlpha = 0f;
	}
	
	void OnEnable() {
		fadeScript.OnFadeFinish += Reactivate;
	}

	void OnDisable() {
		fadeScript.OnFadeFinish -= Reactivate;
		Reset();
	}
	
	void Reactivate() {
		Reset();
		Activate();
	}
	
	public void Reset() {
		if (moveScript != null)
			moveScript.Deactivate();
		if (scaleScript != null)
			scaleScript.Deactivate();
		if (fadeScript != null)
			fadeScript.Deactivate();
		if (sprite != null)
			sprite.color = startColor;
		
		transform.position = startPos;
		transform.localScale = startScale;
	}

	public void Activate() {
		moveScript.Activate();
		scaleScript.Activate();
		fadeScript.Activate();
	}
}
