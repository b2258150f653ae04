/*
 * A menu option that holds an on/off flag, which selecting it flips. RefreshSprite shows the state
 * by swapping to the named on or off sprite and by enabling or disabling the renderer of an
 * optional "ToggleOnIndicator" child. Toggle raises OnToggleOn or OnToggleOff for the new state,
 * while InitToggle sets the state without raising either.
 */
using UnityEngine;

public class ToggleMenuOption : BasicMenuOption {
  public delegate void ToggleAction();
  public ToggleAction OnToggleOn;
  public ToggleAction OnToggleOff;

  [SerializeField]
  protected bool toggledOn;
  [SerializeField]
  protected string toggledOnSpriteName = string.Empty;
  [SerializeField]
  protected string toggledOffSpriteName = string.Empty;
  private GameObject toggleOnIndicator;

  protected override void Awake() {
    base.Awake();
    Transform toggleTransform = transform.FindChild("ToggleOnIndicator");
    if(toggleTransform != null) {
      toggleOnIndicator = toggleTransform.gameObject;
    };
    // This shows the serialized starting state before anything is selected.
    RefreshSprite();
  }

  protected override void Select(int playerId) {
    base.Select(playerId);
    Toggle();
  }

  // public methods

  public virtual void InitToggle(bool initToggle) {
    toggledOn = initToggle;
    RefreshSprite();
  }

  public virtual void Toggle() {
    toggledOn = !toggledOn;
    // The visuals update before the callbacks run, so handlers see the new state.
    RefreshSprite();
    if(toggledOn) {
      if(OnToggleOn != null) {
        OnToggleOn();
      };
    } else {
      if(OnToggleOff != null) {
        OnToggleOff();
      };
    };
  }

  protected virtual void RefreshSprite() {
    if(toggledOn) {
      // An empty sprite name leaves the current sprite unchanged.
      if(toggledOnSpriteName != string.Empty) {
        sprite.SetSprite(toggledOnSpriteName);
      };
      if(toggleOnIndicator != null) {
        toggleOnIndicator.GetComponent<Renderer>().enabled = true;
      };
    } else {
      if(toggledOffSpriteName != string.Empty) {
        sprite.SetSprite(toggledOffSpriteName);
      };
      if(toggleOnIndicator != null) {
        toggleOnIndicator.GetComponent<Renderer>().enabled = false;
      };
    };
  }

  // Accessors
  public bool IsToggledOn {
    get { return toggledOn; }
  }

  public string ToggledOnSprite {
    get { return toggledOnSpriteName; }
  }
}
