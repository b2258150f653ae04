/*
 * Menu option that scales up when focused and down when unfocused, keeping its Title text's alpha
 * matched to its sprite. If an attached Transition is off screen, the target scale is stored as
 * its on-screen scale instead of animating, so the option arrives at the right size.
 */
using UnityEngine;
using InControl;

public class MainMenuOption : BasicMenuOption {
	[SerializeField]
	private Vector2 FocusScale = Vector2.zero;
	[SerializeField]
	private Vector2 UnfocusScale = Vector2.zero;

	private Scale scaleScript;
	private tk2dTextMesh title;

	public MainMenuOption() {}

	protected override void Awake() {
		scaleScript = GetComponent<Scale>();
		// Requires a child named Title that carries a tk2dTextMesh.
		title = transform.FindChild("Title").GetComponent<tk2dTextMesh>();
		base.Awake();
	}

	public override void Focus() {
		base.Focus();
		Color titleColor = title.color;
		titleColor.a = sprite.color.a;
		title.color = titleColor;
		Transition t = GetComponent<Transition>();
		if(t!=null) {
			if(t.IsOnScreen) {
				// Focus and unfocus both animate over a fixed 0.16 duration.
				scaleScript.duration = 0.16f;
				scaleScript.TargetScale = FocusScale;
				scaleScript.Activate();
			}
			else {
				t.OnScreenScale = FocusScale;
			}
		}
		else {
			scaleScript.duration = 0.16f;
			scaleScript.TargetScale = FocusScale;
			scaleScript.Activate();
		}
	}

	public override void Unfocus() {
		base.Unfocus();
		Color titleColor = title.color;
		titleColor.a = sprite.color.a;
		title.color = titleColor;
		Transition t = GetComponent<Transition>();
		if(t!=null) {
			if(t.IsOnScreen) {
				scaleScript.duration = 0.16f;
				scaleScript.TargetScale = UnfocusScale;
				scaleScript.Activate();
			}
			else {
				t.OnScreenScale = UnfocusScale;
			}
		}
		else {
			scaleScript.duration = 0.16f;
			scaleScript.TargetScale = UnfocusScale;
			scaleScript.Activate();
		}
	}
}
