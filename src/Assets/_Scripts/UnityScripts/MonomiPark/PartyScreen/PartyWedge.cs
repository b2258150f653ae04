/*
 * Marks this wedge as focused whenever its z rotation lies within focusRadius degrees of zero. On
 * entry it brightens the wedge and plays a sound, and on exit it dims it back. Update polls the
 * angle every frame, so focus follows the wheel as it turns without any caller. DistanceFromZero
 * and FocusRadius let a controller turn the wheel so the focused wedge lands on zero. Pulse then
 * runs the scale yoyo for numPulses cycles and afterwards raises OnPulseFinished.
 */
using UnityEngine;
using System.Collections;

public class PartyWedge : MonoBehaviour {
	public delegate void PartyWedgeAction();
	public PartyWedgeAction OnPulseFinished;

	[SerializeField]
	private ChangeColor colorScript;
	[SerializeField]
	private float focusRadius = 22.5f;
	[SerializeField]
	private Color focusColor = Color.white;
	[SerializeField]
	private int wedgeIndex = -1;
	[SerializeField]
	private int numPulses = 4;
	[SerializeField]
	private GenericPlayerSoundManager playerSounds;

	private ScaleYoyo scaleScript;
	[SerializeField]
	private bool isFocused = false;
	private readonly Vector2 FocusScale = new Vector2(1.1f, 1.1f);
	private Vector2 defaultScale = Vector2.zero;
	private Color defaultColor = Color.white;
	private bool playSounds = true;

	void Awake() {
		scaleScript = GetComponent<ScaleYoyo>();
		defaultScale = transform.localScale;
		// The Background child's starting colour is what Dim restores.
		defaultColor = transform.FindChild("Background").GetComponent<tk2dSprite>().color;
	}

	void Update() {
		if(!isFocused) {
			// With the default 22.5, focus starts anywhere in [0, 22.5) or (337.5, 360], a
			// 45-degree window centred on zero. The unfocus test below is its exact complement, so
			// a wedge changes state once per crossing.
			if((transform.rotation.eulerAngles.z >= 0 && transform.rotation.eulerAngles.z < focusRadius) || (transform.rotation.eulerAngles.z <= 360 && transform.rotation.eulerAngles.z > (360 - focusRadius))) {
				Focus();
			}
		}
		else {
			if(transform.rotation.eulerAngles.z >= focusRadius && transform.rotation.eulerAngles.z <= (360 - focusRadius)) {
				Unfocus();
			}
		}
	}

	public bool IsFocused {
		get { return isFocused; }
	}

	public bool IsPresetWedge {
		get { return (wedgeIndex < 4); }
	}

	public int WedgeIndex {
		get { return wedgeIndex; }
	}

	public float DistanceFromZero {
		// This is the number of degrees it should move to make its initial position 0
		get {
			float distance = transform.rotation.eulerAngles.z;
			// If the wedge is "behind" the 0-angle
			if(distance > 360 - focusRadius) {
				// For example 350 becomes -10 and returns 10, while 15 returns -15, so the result
				// is the signed turn that brings the wedge to zero.
				distance = distance - 360;
			}
			return -distance;
		}
	}

	public float FocusRadius {
		get { return focusRadius; }
	}

	private void Focus() {
		Brighten();
		isFocused = true;
		// Wedges 4 and up reuse the sounds of wedges 0 to 3, so index 5 plays sound 1.
		if(wedgeIndex >= 4) {
			playerSounds.PlaySound(wedgeIndex - 4);
		}
		else {
			playerSounds.PlaySound(wedgeIndex);
		}
		
	}

	private void Unfocus() {
		Dim();
		isFocused = false;
	}

	private void Brighten() {
		colorScript.TargetColor = focusColor;
		colorScript.Activate();
	}

	private void Dim() {
		colorScript.TargetColor = defaultColor;
		colorScript.Activate();
	}

	public void Pulse() {
		scaleScript.Activate();
		StartCoroutine("QueuePulseEnd");
	}

	private IEnumerator QueuePulseEnd() {
		// With the default four pulses the wait is four yoyo durations before the wedge is snapped
		// back and listeners are told.
		float duration = scaleScript.Duration * numPulses;
		float elapsed = 0.0f;
		while(elapsed < duration) {
			yield return null;
			elapsed += Time.deltaTime;
		}
		scaleScript.ReturnToStart();
		if(OnPulseFinished != null) {
			OnPulseFinished.Invoke();
		}
	}
}
