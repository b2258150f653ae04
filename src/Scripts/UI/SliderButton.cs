/*
 * Moves a slider knob along x to origX plus a 0–1 fraction of MaxX, and shows the value text and a
 * fixed description label. SnapPositionValue stops the Move component and jumps straight to that
 * x, while PositionValue hands the same target to Move and activates it. Both clamp the fraction
 * first, so with origX 100 and MaxX 200, 0.25 gives x 150 and 1.4 gives 300.
 */
using UnityEngine;

public class SliderButton : MonoBehaviour {
  [SerializeField]
  private Color activeColor = Color.white;
  [SerializeField]
  private Color inactiveColor = Color.black;
  [SerializeField]
  private string description = string.Empty;
  private float maxX;
  private tk2dTextMesh textValue;
  private tk2dTextMesh descriptor;
  private tk2dSprite sprite;
  private Move moveScript;
  private float origX;
  private Vector2 cachedTargetPos = Vector2.zero;

  private void Awake() {
    sprite = transform.FindChild("Foreground").GetComponent<tk2dSprite>();
    textValue = transform.FindChild("Value").GetComponent<tk2dTextMesh>();
    descriptor = transform.FindChild("Descriptor").GetComponent<tk2dTextMesh>();
    descriptor.text = description;
    moveScript = GetComponent<Move>();
    // The knob's world x at Awake is the zero point. MaxX is 0 until it is set, so until then
    // every fraction lands here.
    origX = transform.position.x;

    Deactivate();
  }

  /// <summary>
  /// Only the foreground sprite and the descriptor change color; the value text keeps its own
  /// color.
  /// </summary>
  public void Activate() {
    sprite.color = activeColor;
    descriptor.color = activeColor;
  }

  public void Deactivate() {
    sprite.color = inactiveColor;
    descriptor.color = inactiveColor;
  }

  public void SnapPositionValue(float positionValue) {
    if(positionValue > 1f) {
      positionValue = 1f;
    } else if(positionValue < 0f) {
      positionValue = 0f;
    };
    if(moveScript.IsActive) {
      moveScript.Deactivate();
    };
    Debug.Log("1: " + transform.position.x);
    transform.position = new Vector3(origX + positionValue*maxX,
                                     transform.position.y, 
                                     transform.position.z);
    Debug.Log("2: " + transform.position.x);
  }

  // mutators
  public float PositionValue {
    set { 
      if(value > 1f) {
        value = 1f;
      } else if(value < 0f) {
        value = 0f;
      };
      moveScript.TargetPos = new Vector2(origX + value*maxX,
                                         transform.position.y);
      moveScript.Activate();
    }
  }

  public string TextValue {
    set { textValue.text = value; }
  }

  public float MaxX {
    set { maxX = value; }
  }
}
