/*
 * Wraps a child Slider as a menu option. Focusing activates the slider and unfocusing deactivates
 * it, and while the option is enabled each slider update is relayed through its own
 * OnSliderUpdated.
 */
using UnityEngine;

public class SliderMenuOption : BasicMenuOption {
  public delegate void SliderMenuOptionAction();
  public SliderMenuOptionAction OnSliderUpdated;

  private Slider slider;

  protected override void Awake() {
    slider = transform.GetComponentInChildren<Slider>();
    base.Awake();
  }

  protected override void OnEnable() {
    slider.OnSliderUpdated += HandleSliderUpdated;
  }

  protected override void OnDisable() {
    slider.OnSliderUpdated -= HandleSliderUpdated;
  }

  public void InitSliderValue(float value) {
    slider.InitialValue = value;
  }

  public override void Focus() {
    base.Focus();
    if(slider != null) {
      slider.Activate();
    };
  }

  public override void Unfocus() {
    base.Unfocus();
    if(slider != null) {
      slider.Deactivate();
    };
  }

  private void HandleSliderUpdated() {
    if(OnSliderUpdated != null) {
      OnSliderUpdated();
    };
  }

  /// <summary>
  /// This is a fraction, the slider's currentValue divided by its maxValue, not the raw value.
  /// </summary>
  public float SliderValue {
    get { return slider.ValuePercentage; }
  }
}
