/*
 * Makes a popup option that switches the PlayerConfig passed as its first additional argument
 * between classic and modern aim, showing the current style in its AimLabel child.
 */
using UnityEngine;

public class PopupAimToggle : PopupToggleOption {

	private PlayerConfig config;

	private tk2dTextMesh aimLabel;

	protected override void Awake() {
		this.aimLabel = FindHelper.FindComponentInChild<tk2dTextMesh>(this.transform, "AimLabel");
		base.Awake();
	}

	protected override void Select() {
		if (this.config != null) {
			this.config.ToggleAimStyle();
			this.RefreshAimLabel();
		}
		base.Select();
	}

	private void RefreshAimLabel() {
		if (this.config.AimStyle == C.AimStyle.Classic) {
			this.aimLabel.text = "classic";
		}
		else {
			this.aimLabel.text = "modern";
		}
	}

	protected override void SetTextAlpha(float a) {
		if (this.aimLabel == null) {
			return;
		}
		Color c = this.aimLabel.color;
		c.a = a;
		this.aimLabel.color = c;
		base.SetTextAlpha(a);
	}

	public override object[] AdditionalArgs {
		set {
			base.AdditionalArgs = value;
			// Requires a non-null array whose first element is a PlayerConfig; anything else
			// throws here.
			this.config = (PlayerConfig) this.additionalArgs[0];
			this.RefreshAimLabel();
		}
	}
}
