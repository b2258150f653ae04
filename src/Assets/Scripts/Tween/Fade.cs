/*
 * Begin records the sprite's and the text mesh's start alpha separately, so each fades from its
 * own alpha to the shared target. Only alpha is written; RGB is read back every frame. Finish
 * raises OnFadeFinish but posts no bus message.
 */
using UnityEngine;

/// <summary>
/// Tweens the alpha of the object's sprite and/or text mesh to TargetAlpha.
/// </summary>
public class Fade : Tween {
	public delegate void FadeAction();
	public event FadeAction OnFadeFinish;

	[SerializeField]
	private float targetAlpha = 0f;

	private tk2dSprite sprite;
	private tk2dTextMesh textMesh;
	private float spriteStartAlpha;
	private float textStartAlpha;

	public float TargetAlpha {
		get { return targetAlpha; }
		set { targetAlpha = value; }
	}

	// Older spelling of EaseType.
	public Interpolate.EaseType easeType {
		get { return EaseType; }
		set { EaseType = value; }
	}

	protected override void Begin() {
		sprite = GetComponent<tk2dSprite>();
		textMesh = GetComponent<tk2dTextMesh>();
		// Either component may be missing. A start alpha is read, and later used, only for a
		// component that exists.
		if (sprite != null) {
			spriteStartAlpha = sprite.color.a;
		}
		if (textMesh != null) {
			textStartAlpha = textMesh.color.a;
		}
	}

	protected override void Apply(float t) {
		if (sprite != null) {
			Color c = sprite.color;
			c.a = Lerp(spriteStartAlpha, targetAlpha, t);
			sprite.color = c;
		}
		if (textMesh != null) {
			Color c = textMesh.color;
			c.a = Lerp(textStartAlpha, targetAlpha, t);
			textMesh.color = c;
			textMesh.Commit();
		}
	}

	protected override void Finish() {
		if (OnFadeFinish != null) {
			OnFadeFinish();
		}
	}
}
