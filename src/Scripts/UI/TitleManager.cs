/*
 * Tracks a title's transition state. At start it counts as on screen if its position lies within x
 * ±720 and y ±540, bounds included. When its parent reports "MenuTransitionedIn" it broadcasts
 * "TransitionedStarted" and moves to the Entering state.
 */
using UnityEngine;

public class TitleManager : ListenerBehaviour {
  private enum TitleState {
    OffScreen,
    Entering,
    OnScreen,
    Exiting
  };
  [SerializeField]
  private float transitionDelay = 0.08f;
  private float elapsed = 0f;
  private TitleState titleState = TitleState.OffScreen;

  protected override void OnStart() {
    if(transform.position.x >= -720f && transform.position.x <= 720f &&
       transform.position.y >= -540f && transform.position.y <= 540f) {
      titleState = TitleState.OnScreen;
    };
    base.OnStart();
  }

  protected override void AddListeners() {
    // The handler is named by a string, so this string must stay in step with HandleMessage.
    listeners.Add(new Listener("MenuTransitionedIn", gameObject, "HandleMessage"));
  }

  // Message Handler 

  public void HandleMessage(Message m) {
    // we want to enter only when our parent menu has transitioned in, which is signified by the "MenuTransitionedIn" message
    if(m.MessageName == "MenuTransitionedIn" && m.MessageSource.transform == transform.parent) {
      // Only messages whose source is this object's parent get here, and the broadcast goes out
      // before the state changes.
      Messenger.SendToListeners(new Message(gameObject, "TransitionedStarted", string.Empty));
      Enter();
    };
  }

  private void Update() {
  }

  // our transition methods

  private void Enter() {
    titleState = TitleState.Entering;
    elapsed = transitionDelay;
  }

  private void Exit() {
    titleState = TitleState.Exiting;
    elapsed = transitionDelay;
  }
}
