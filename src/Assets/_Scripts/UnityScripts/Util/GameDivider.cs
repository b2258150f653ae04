using UnityEngine;

/// <summary>
/// Divider line of the results screen: enters by growing from a flat line to its onscreen scale
/// (through its Scale tween when it has one). PlayerStandings reaches it by SendMessage.
/// </summary>
public class GameDivider : MonoBehaviour {
	[SerializeField]
	private Vector2 onscreenScale = Vector2.one;
	[SerializeField]
	private Vector2 subtitleScale = Vector2.one;
	[SerializeField]
	private float enterDuration = 0.33f;

	private Vector2 targetScale;
	private Scale scaleScript;

	private void Awake() {
		scaleScript = GetComponent<Scale>();
		targetScale = onscreenScale;
	}

	// Enter at the (smaller) size used under a subtitle instead of the full onscreen size
	public void SetOnscreenScaleToSubtitle() {
		targetScale = subtitleScale;
	}

	public void StartEnter() {
		Vector3 scale = transform.localScale;
		if (scaleScript == null) {
			transform.localScale = new Vector3(targetScale.x, targetScale.y, scale.z);
			return;
		}

		scaleScript.Deactivate();
		transform.localScale = new Vector3(0f, targetScale.y, scale.z);
		scaleScript.duration = enterDuration;
		scaleScript.TargetScale = targetScale;
		scaleScript.Activate();
	}
}
