/*
 * Draws a strike line and reveals or hides it by animating its x scale between 1 and 0 through the
 * Scale component. Start collapses it to x 0, and Show and Hide do nothing without a Scale
 * component.
 */
using UnityEngine;

public class Strikethrough : MonoBehaviour {
  private Scale scaleScript;
  private tk2dSprite sprite;
  private Vector2 activeScale = Vector2.zero;
  private Vector2 hiddenScale = Vector2.zero;
  private float textWidth;
  [SerializeField]
  private float xBuffer = 32f;

  private void Awake() {
    scaleScript = GetComponent<Scale>();
    sprite = GetComponent<tk2dSprite>();
    activeScale = new Vector2(1f, 1f);
    hiddenScale = new Vector2(0f, 1f);
  }

  private void Start() {
    transform.localScale = new Vector3(hiddenScale.x, hiddenScale.y, transform.localScale.z);
  }

  public void Show() {
    if(scaleScript == null) { 
      return;
    };

    if(sprite != null) {
      // The sprite scale x is set to textWidth + xBuffer, so a text width of 200 gives 232 with
      // the default buffer. The transform scale animated below only reveals the line.
      sprite.scale = new Vector3(textWidth + xBuffer, 
                                 sprite.scale.y, 
                                 sprite.scale.z);
    };
    scaleScript.TargetScale = activeScale;
    scaleScript.Activate();
  }

  public void Hide() {
    if(scaleScript == null) {
      return;
    };

    scaleScript.TargetScale = hiddenScale;
    scaleScript.Activate();
  }

  public float TextWidth { 
    set { 
      textWidth = value;
      if(sprite != null) {
        sprite.scale = new Vector3(textWidth + xBuffer, 
                                   sprite.scale.y, 
                                   sprite.scale.z);
      };
    }
  }
}
