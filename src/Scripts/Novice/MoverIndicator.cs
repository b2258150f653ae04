/*
 * Animates one indicator light. Activate and Deactivate scale it to its active or inactive size
 * and raise the matching event once the scale finishes. Light and Dim fade it between two colors.
 */
using UnityEngine;

public class MoverIndicator : MonoBehaviour {

	public delegate void IndicatorAction ();
	public IndicatorAction OnActivationFinished;
	public IndicatorAction OnDeactivationFinished;

	Scale scaleScript;
	ChangeColor colorScript;

	[SerializeField] Vector2 activeScale = Vector2.one;
	[SerializeField] Vector2 inactiveScale = Vector2.zero;
	[SerializeField] Color litColor = Color.white;
	public Color dimColor = Color.white;

	void Awake () {
		scaleScript = GetComponent<Scale>();
		colorScript = GetComponent<ChangeColor>();
	}

	public void Activate () {
		scaleScript.TargetScale = activeScale;
		scaleScript.Activate();
		// The handler removes itself when the scale finishes, so it does not fire again on later
		// scale finishes.
		scaleScript.OnScaleFinish += HandleActivationFinished;
	}

	public void Deactivate () {
		scaleScript.TargetScale = inactiveScale;
		scaleScript.Activate();
		scaleScript.OnScaleFinish += HandleDeactivationFinished;
	}

	public void Light () {
		colorScript.TargetColor = litColor;
		colorScript.Activate();
	}

	public void Dim () {
		colorScript.TargetColor = dimColor;
		colorScript.Activate();
	}

	void HandleActivationFinished () {
		scaleScript.OnScaleFinish -= HandleActivationFinished;
		if (OnActivationFinished != null) { OnActivationFinished(); }
	}

	void HandleDeactivationFinished () {
		scaleScript.OnScaleFinish -= HandleDeactivationFinished;
		if (OnDeactivationFinished != null) { OnDeactivationFinished(); }
	}

	/// <summary>
	/// Exposes the scale duration so MoverIndicatorManager can subtract it when scheduling the
	/// wake-up.
	/// </summary>
	public float ActivationTime {
		get{ return scaleScript.duration; }
	}
}
