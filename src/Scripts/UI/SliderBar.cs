/*
 * Shows a slider's track: Activate and Deactivate recolor the "Frame" and "RightCap" sprites, and
 * the "Fill" child's x scale shows the filled fraction. InitFillPercentage deactivates the fill's
 * Scale component and sets the scale at once, while SetFillPercentage gives that component a
 * target and activates it.
 */
using UnityEngine;

public class SliderBar : MonoBehaviour {
  [SerializeField]
  private Color activeColor = Color.white;
  [SerializeField]
  private Color inactiveColor = Color.black;
  private tk2dSprite sprite;
  private tk2dSprite frameCap;
  private Transform fill;
  private Scale scaleScript;

  private void Awake() {
    sprite = transform.FindChild("Frame").GetComponent<tk2dSprite>();
    frameCap = transform.FindChild("RightCap").GetComponent<tk2dSprite>();
    fill = transform.FindChild("Fill");
    scaleScript = fill.GetComponent<Scale>();
    // The bar starts in the inactive colors until a caller activates it.
    Deactivate();
  }

  public void Activate() {
    sprite.color = activeColor;
    frameCap.color = activeColor;
  }

  public void Deactivate() {
    sprite.color = inactiveColor;
    frameCap.color = inactiveColor;
  }

  public void InitFillPercentage(float fillPercentage) {
    scaleScript.Deactivate();
    fill.localScale = new Vector3(fillPercentage, 1f, 1f);
  }

  public void SetFillPercentage(float fillPercentage) {
    scaleScript.TargetScale = new Vector2(fillPercentage - 0.05f, 1f);
    scaleScript.Activate();
  }
}
