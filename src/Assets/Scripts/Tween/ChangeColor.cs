/*
 * Begin picks one colour target and records its colour as the start. Tween's Update then passes
 * eased fractions to Apply, which blends all four channels, alpha included.
 */
using UnityEngine;

/// <summary>
/// Tweens the colour of the object's sprite (else its text mesh, else its renderer's material) to TargetColor.
/// Sends "ColorChangeFinished" when done.
/// </summary>
public class ChangeColor : Tween {
	[SerializeField]
	private Color targetColor = Color.white;

	private tk2dSprite sprite;
	private tk2dTextMesh textMesh;
	private Renderer meshRenderer;
	private Color startColor;

	public Color TargetColor {
		get { return targetColor; }
		set { targetColor = value; }
	}

	protected override void Begin() {
		sprite = GetComponent<tk2dSprite>();
		// Only one target is kept. A text mesh is looked up only when there is no sprite, and a
		// renderer only when there is neither, the same order Apply and CurrentColor use.
		textMesh = sprite == null ? GetComponent<tk2dTextMesh>() : null;
		meshRenderer = sprite == null && textMesh == null ? GetComponent<Renderer>() : null;
		startColor = CurrentColor;
	}

	protected override void Apply(float t) {
		Color c = new Color(Lerp(startColor.r, targetColor.r, t), Lerp(startColor.g, targetColor.g, t), Lerp(startColor.b, targetColor.b, t), Lerp(startColor.a, targetColor.a, t));
		if (sprite != null) {
			sprite.color = c;
		}
		else if (textMesh != null) {
			textMesh.color = c;
			// Commit is called so the new colour reaches the text mesh.
			textMesh.Commit();
		}
		else if (meshRenderer != null) {
			meshRenderer.material.color = c;
		}
	}

	protected override void Finish() {
		SendFinishedMessage("ColorChangeFinished");
	}

	private Color CurrentColor {
		get {
			if (sprite != null) {
				return sprite.color;
			}
			if (textMesh != null) {
				return textMesh.color;
			}
			// With nothing to colour, the start is just targetColor, and Apply changes nothing.
			return meshRenderer != null ? meshRenderer.material.color : targetColor;
		}
	}
}
