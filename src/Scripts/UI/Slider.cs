using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Value slider driven by horizontal menu input from one player at a time. Holding a direction
/// repeats the change, slowly at first and then faster.
/// </summary>
public class Slider : MonoBehaviour {
  public delegate void SliderAction();
  public SliderAction OnSliderUpdated;

  [SerializeField]
  private bool isActive;
  [SerializeField]
  private float minValue = 1f;
  [SerializeField]
  private float maxValue = 10f;
  [SerializeField]
  private float incrementValue = 1f;    // the value by which we increment/decrement
  [SerializeField]
  private float maxModifyDelay = 0.66f; // max delay between increments/decrements of value
  [SerializeField]
  private float minModifyDelay = 0.08f; // min delay between increments/decrements of value
  [SerializeField]
  private float accelerationTime = 0.66f;    // the amount of time (in seconds) it takes to reach the min modify time when holding down a direction
  private float modifyDelay;
  private float currentValue = 0f;
  private State state = State.Idle;
  private float lastInputX = 0f;
  private float modifyElapsed = 0f; // the amount of seconds that have elapsed since the last increment/decrement occurred
  private int playerId = -1;    // the ID of the player currently utilizing the slider (-1 if uninitialized)
  private SliderButton sliderButton;
  private SliderBar bar;

  private enum State {
    Idle,
    Increment,
    Decrement,
  };

  private void Awake() {
    bar = transform.GetComponentInChildren<SliderBar>();
    sliderButton = transform.GetComponentInChildren<SliderButton>();
    sliderButton.MaxX = bar.GetComponentInChildren<tk2dSprite>().GetBounds().size.x;

    // The setter multiplies by maxValue, so this starts currentValue at minValue. With the
    // defaults, 1 / 10 = 0.1, and 0.1 * 10 = 1. The setter also needs the child SliderButton and
    // SliderBar to have run their Awake.
    InitialValue = minValue / maxValue;
  }

  private void Start() {
    modifyDelay = maxModifyDelay;
  }

  private void Update() {
    if (!isActive) return;
    
    // Input is read before UpdateValue so that a fresh press changes the value in the same frame.
    HandleInput();
    UpdateValue();
    UpdateButton();
  }

  private void UpdateValue() {
    // modify value
    if (state != State.Idle) {
      modifyElapsed += Time.deltaTime;
      if (modifyElapsed >= modifyDelay) {
        ModifyValue();
      }
    }
  }

  private void UpdateButton() {
    // Maps the value range onto 0..1 for the button. With min 1 and max 10, a value of 5.5 gives
    // 0.5.
    sliderButton.PositionValue = (currentValue - minValue) / (maxValue - minValue);
    // The label shows the value truncated toward zero, so 3.9 displays as 3.
    sliderButton.TextValue = ((int)currentValue).ToString();
  }

  // input for left/right on DPad/left thumbstick
  private void HandleInput() {
    // find a player that has input
    if (playerId == -1) {
      float currX = 0f;
      int firstPlayerId = -1;
      for(int i = 0; i < Singleton<DeviceManager>.Instance.NumDevices; i++) {
        currX = GetInputX(i);
        if(lastInputX == 0f && currX != 0f) {
          firstPlayerId = i;
          break;
        } else if(lastInputX != 0f && currX != 0f) {
          break;
        };
      };
      if(firstPlayerId != -1) {
        HandleInputFromPlayer(firstPlayerId);
      };
    } else {
      // Once a player is locked, other devices are ignored until that player's input returns to
      // zero.
      HandleInputFromPlayer(playerId);
    }
  }

  private void HandleInputFromPlayer(int player) {
    InControl.InputDevice device = Singleton<DeviceManager>.Instance.GetDevice(player);
    if(device == null) {   // if this device has been removed, we don't want to worry about it at all
      if(player == playerId) {  // don't want to remove another player as our reference player
        playerId = -1;
      };
      return;
    };
    float inputX = GetInputX(player);
    if(inputX < 0f) {    // decrement
      if(state != State.Decrement) {
        // Restarting the acceleration on a new direction means a reversal begins again at the slow
        // maxModifyDelay rate.
        StopCoroutine("DecreaseIncrementTime");
        modifyDelay = maxModifyDelay;
        // Setting elapsed equal to the delay makes UpdateValue apply the first step on this same
        // frame.
        modifyElapsed = modifyDelay;
        state = State.Decrement;
        playerId = player;
        StartCoroutine("DecreaseIncrementTime");
      }
    } else if(inputX > 0f) {   // increment
      if(state != State.Increment) {
        StopCoroutine("DecreaseIncrementTime");
        modifyDelay = maxModifyDelay;
        modifyElapsed = modifyDelay;
        state = State.Increment;
        playerId = player;
        StartCoroutine("DecreaseIncrementTime");
      }
    } else {    // if the input reads that it's not on either left or right, we reset everything
      state = State.Idle;
      modifyElapsed = 0f;
      modifyDelay = maxModifyDelay;
      StopCoroutine("DecreaseIncrementTime");
      playerId = -1;
    }
  }

  private float GetInputX(int playerIndex) {
    float inputX = 0f;
    InControl.InputDevice device = Singleton<DeviceManager>.Instance.GetDevice(playerIndex);
    // A null device yields 0, which HandleInputFromPlayer treats as released.
    if(device != null) {
      if(device.DeviceClass == InControl.InputDeviceClass.Keyboard) {
        PlayerActions actionSet = Singleton<PlayerConfigManager>.Instance.GetActionSet(playerIndex);
        // If left and right are both held they cancel out to 0.
        if(actionSet.MenuLeft.IsPressed) {
          inputX--;
        };
        if(actionSet.MenuRight.IsPressed) {
          inputX++;
        };
      } else {
        inputX = device.LeftStick.Vector.x;
        // Stick deflection of 0.5 or less counts as no input.
        if(Mathf.Abs(inputX) <= 0.5f) {
          inputX = 0f;
        };
        if(inputX == 0f) { // if the primary stick for any device is 0, go ahead and test the secondary one (if there is one)
          inputX = device.RightStick.Vector.x;
          if(Mathf.Abs(inputX) <= 0.5f) {
            inputX = 0f;
          };
        };
      };
    };
    return inputX;
  }

  private void ModifyValue() {
    switch (state) {
      case State.Increment:
        IncrementValue();
        break;
      case State.Decrement:
        DecrementValue();
        break;
    }
    
    // Elapsed resets after every step, so steps repeat once per modifyDelay.
    modifyElapsed = 0f;
    bar.SetFillPercentage(currentValue/maxValue);

    // This fires on every step, even when clamping left the value unchanged at a bound.
    if(OnSliderUpdated != null) {
      OnSliderUpdated();
    };
  }

  /* Coroutines */

  // decreases the amount of time we wait between increments/decrements
  private IEnumerator DecreaseIncrementTime() {
    float elapsed = 0f;
    while(elapsed < accelerationTime) {
      yield return null;
      elapsed += Time.deltaTime;
    }
    modifyDelay = minModifyDelay;
  }

  private void IncrementValue() {
    if (currentValue >= maxValue) return;

    // Overshoot is clamped. For example, with a step of 3 and a max of 10, a value of 9 becomes 12
    // and then 10.
    currentValue += incrementValue;

    if (currentValue > maxValue) {
      currentValue = maxValue;
    }
  }

  private void DecrementValue() {
    if (currentValue <= minValue) return;

    currentValue -= incrementValue;

    if (currentValue < minValue) {
      currentValue = minValue;
    }
  }

  /* Public methods */

  public void Activate() {
    isActive = true;
    // Each activation starts at the slow repeat rate.
    modifyDelay = maxModifyDelay;
    if(sliderButton != null) {
      sliderButton.Activate();
    };
    if(bar != null) {
      bar.Activate();
    };
  }

  public void Deactivate() {
    isActive = false;
    if(sliderButton != null) {
      sliderButton.Deactivate();
    };
    if(bar != null) {
      bar.Deactivate();
    }
  }

  // mutators
  public float InitialValue {
    set { 
      currentValue = value * maxValue;
      sliderButton.SnapPositionValue(ValuePercentage);
      bar.InitFillPercentage(ValuePercentage);
    }
  }

  public float CurrentValue {
    get { return currentValue; }
  }

  public float ValuePercentage {
    // This is relative to maxValue, not to the min..max range: 5 / 10 = 0.5.
    get { return currentValue / maxValue; }
  }
}
