/*
 * A menu option that picks which stick drives modern aiming. Selecting it flips between left and
 * right stick, writes LeftStickX or RightStickX to PlayerConfig, highlights the chosen stick
 * sprite and moves the brace marker onto it. lStick holds the current choice; OnEnable sets it
 * from the stored binding, and any value other than RightStickX counts as left. Focus alpha is set
 * directly when the option is on screen, or otherwise through the Transitions' on-screen alpha.
 */
using UnityEngine;

public class ModernAimToggleMenuOption : BasicMenuOption {
	private Move braceMover;
	private tk2dSprite[] stickSprites;
	private tk2dTextMesh[] braces;
	[SerializeField]
	private PlayerConfig playerConfig;
	private PlayerConfigManager playerConfigManager;
	private bool lStick = true;

	protected override void Awake() {
		playerConfigManager = Singleton<PlayerConfigManager>.Instance;
		Transform brace = transform.FindChild("Braces");
		if(brace != null) {
			braceMover = brace.GetComponent<Move>();
			braces = brace.GetComponentsInChildren<tk2dTextMesh>();
		}

		// Index 0 is the left stick and index 1 the right; the other methods rely on this order.
		stickSprites = new tk2dSprite[] { 
			FindHelper.FindComponentInChild<tk2dSprite>(transform, "LeftStick"), 
			FindHelper.FindComponentInChild<tk2dSprite>(transform, "RightStick")
		};

		base.Awake();
	}

	protected override void OnEnable() {
		InControl.InputControlType modernAim = playerConfigManager.GetInputControlType(playerConfig.PlayerId, C.InputActions.ModernAim);
		if(modernAim == InControl.InputControlType.RightStickX) {
			lStick = false;
			// The braces are snapped into place here without animation.
			braceMover.transform.position = stickSprites[1].transform.position;
		} else {
			lStick = true;
			braceMover.transform.position = stickSprites[0].transform.position;
		}

		base.OnEnable();
	}

	public override void Focus() {
		base.Focus();
		SetAimToggleAlpha(focusAlpha);
	}

	public override void Unfocus() {
		base.Unfocus();
		SetAimToggleAlpha(unfocusAlpha);
	}

	private void SetAimToggleAlpha(float alpha) {
		Color c = Color.white;

		tk2dSprite aimStick = null;
		if(lStick) {
			aimStick = stickSprites[0];
		} else {
			aimStick = stickSprites[1];
		}

		Transition t = GetComponent<Transition>();

		// Does nothing unless this option has a Transition.
		if(t != null) {
			if(t.IsOnScreen) {
				for(int i = 0; i < braces.Length; i++) {
					c = braces[i].color;
					c.a = alpha;
					braces[i].color = c;
				}

				c = aimStick.color;
				c.a = alpha;
				aimStick.color = c;
			} else {
				for(int i = 0; i < braces.Length; i++) {
					// Off screen, the alpha is stored as the on-screen target, so it applies when
					// the items transition in.
					braces[i].GetComponent<Transition>().OnScreenAlpha = alpha;
				}

				aimStick.GetComponent<Transition>().OnScreenAlpha = alpha;
			}
		}
	}

	protected override void Select(int playerId) {
		tk2dSprite activeSprite = null;
		tk2dSprite inactiveSprite = null;
		Color c = Color.white;

		// Flipped first, so a selection while on the left stick picks the right stick and writes
		// RightStickX.
		lStick = !lStick;
		if(lStick) {
			activeSprite = stickSprites[0];
			inactiveSprite = stickSprites[1];
			playerConfig.ModernAim = InControl.InputControlType.LeftStickX;
		} else {
			inactiveSprite = stickSprites[0];
			activeSprite = stickSprites[1];
			playerConfig.ModernAim = InControl.InputControlType.RightStickX;
		}

		c = activeSprite.color;
		c.a = focusAlpha;
		activeSprite.color = c;

		c = inactiveSprite.color;
		c.a = unfocusAlpha;
		inactiveSprite.color = c;

		// The braces animate to the new stick, unlike the snaps in OnEnable and Reset.
		braceMover.TargetPos = activeSprite.transform.position;
		braceMover.Activate();
	}

	public void Reset() {
		// Resets only the display to the left stick; it does not write to playerConfig.ModernAim.
		lStick = true;
		UpdateBracePosition();
	}

	private void UpdateBracePosition() {
		// Stops the mover before snapping the braces to the left stick.
		braceMover.Deactivate();
		braceMover.transform.position = stickSprites[0].transform.position;
	}
}
