/*
 * Drives one spin of the party wheel as a chain of callbacks. A random wind-up rotation leads into
 * a free decelerating spin, then a centring turn onto whichever wedge is focused when the spin
 * stops, then that wedge's pulse. After the pulse, OnWedgeSelected reports the wedge. Each step's
 * handler removes itself from the event it was hooked to, so repeated spins do not stack handlers.
 */
using UnityEngine;

public class PartyWedgeManager : MonoBehaviour {

	public delegate void PartyWedgeAction(PartyWedge pw);
	public PartyWedgeAction OnWedgeSelected;

	[SerializeField]
	private float minWindUp = 20.0f;
	[SerializeField]
	private float maxWindUp = 100.0f;

	private SpinAndStop spin;
	private PartyWedge[] wedges;
	private PartyWedge selectedWedge;
	private Rotate rotateScript;

	void Awake() {
		spin = GetComponent<SpinAndStop>();
		wedges = GetComponentsInChildren<PartyWedge>();
		rotateScript = GetComponent<Rotate>();
	}

	void OnEnable() {
		selectedWedge = null;
		spin.OnSpinStop += AssignSelectedWedge;
	}

	void OnDisable() {
		spin.OnSpinStop -= AssignSelectedWedge;
	}
	
	public void Spin() {
		WindUp();
	}

	private void SpinWheel() {
		rotateScript.OnRotateFinished -= SpinWheel;
		spin.Activate();
	}

	private void AssignSelectedWedge() {
		// Takes the first focused wedge. If none is focused when the spin stops, the chain ends
		// here and OnWedgeSelected is not raised.
		for(int i = 0; i < wedges.Length; ++i) {
			if(wedges[i].IsFocused) {
				selectedWedge = wedges[i];
				CenterWedge();
				break;
			}
		}
	}

	private void CenterWedge() {
		if(selectedWedge != null) {
			// Calculate the extra distance from the selected wedge to 0 ("Home")
			float distanceFromZero = selectedWedge.DistanceFromZero;
			
			// Overshoot the wheel so it doesn't visibly drag back
			if(distanceFromZero < 0) {
				rotateScript.EaseType = Interpolate.EaseType.EaseOutBack;
			}
			else {
				rotateScript.EaseType = Interpolate.EaseType.EaseOutQuint;
			}
			
			// Base the duration on how far it has to turn
			rotateScript.duration = 0.66f + Mathf.Abs(distanceFromZero) / selectedWedge.FocusRadius * 1.5f;
			
			// Set distance to move
			rotateScript.DegreesToRotate = distanceFromZero;
			
			// Move the wheel
			rotateScript.Activate();
			
			// Pulse the wedge after the dust is settled
			rotateScript.OnRotateFinished += PulseWedge;
		}
	}
	
	private void PulseWedge() {
		rotateScript.OnRotateFinished -= PulseWedge;
		selectedWedge.OnPulseFinished += NotifyWedgeSelected;
		selectedWedge.Pulse();
	}

	private void NotifyWedgeSelected() {
		if(selectedWedge != null) {
			selectedWedge.OnPulseFinished -= NotifyWedgeSelected;
			if(OnWedgeSelected != null) { OnWedgeSelected.Invoke(selectedWedge); }
		}
	}

	private void WindUp() {
		// By default this rotates a random 20 to 100 degrees over 0.66 s before SpinWheel starts
		// the free spin.
		float distanceToRotate = Random.Range(minWindUp, maxWindUp);
		rotateScript.EaseType = Interpolate.EaseType.EaseOutQuad;
		rotateScript.duration = 0.66f;
		rotateScript.DegreesToRotate = distanceToRotate;
		rotateScript.Activate();
		rotateScript.OnRotateFinished += SpinWheel;
	}
}
