/*
 * Drives one panel's scale, tint and position by starting the Move, Scale and ChangeColor
 * components together, then waiting until all three have stopped. TransitionToState records a
 * transitional PanelState. The move-finish event, the scale-finish event and the
 * "ColorChangeFinished" message each call DetermineNextState, but only once no animator is still
 * active. That call settles the resting state, fades the music and sends "PanelTransitioned".
 * Focus and Unfocus slide and recolor the panel and show either its PanelMenu or its title.
 * RefreshPanelContext swaps the active child context and rebinds the menu and title from it.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Manages the appearance and state of a panel.
/// </summary>
public class Panel : ListenerBehaviour {

	/// <summary>
	/// Display states that callers request; each maps to a target scale in TransitionToState, with
	/// Hidden using HiddenScale.
	/// </summary>
	public enum State {
		Hidden, Subtitle, Panel, Divider
	}

	/// <summary>
	/// Each resting state has a matching transition state, which is held while animations run;
	/// FinishTransition turns a transition value into its resting value.
	/// </summary>
	private enum PanelState {
		Hidden, TransitionToHidden, Subtitle, TransitionToSubtitle, Panel, TransitionToPanel, Divider, TransitionToDivider
	}

	public delegate void PanelAction();
	/// <summary>
	/// Raised from DetermineNextState when a focused panel settles in the Panel state.
	/// </summary>
	public PanelAction OnPanelFocused;
    /// <summary>
    /// Raised by every Unfocus call, and by TransitionToState when a focused panel leaves the Panel
    /// state.
    /// </summary>
    public PanelAction OnPanelUnfocus;

	public delegate void ControllingPlayerAction(int playerIndex);
	/// <summary>
	/// Relays the bound PanelMenu's controlling-player change to subscribers.
	/// </summary>
	public ControllingPlayerAction OnControllingPlayerChanged;

    private const float MusicFadeTime 	= 3f;
    private const string MusicLayerName	= "Game Panels";

	/// <summary>
	/// X of the focused position; the FocusOffsetX setter overwrites it with originalPosX plus the
	/// offset.
	/// </summary>
	[SerializeField] private float focusX;

	/// <summary>
	/// World x captured in InitPanel; Transition always slides the panel back to this x.
	/// </summary>
	private float originalPosX;
	private bool isFocused;

	private GameObject panelTitle;
	private Transform panelIcon;
	private tk2dTextMesh panelText;

	private Move moveScript;
	private Scale scaleScript;
	private ChangeColor colorScript;

	/// <summary>
	/// Starts as Hidden, the first enum member, so InitPanel flattens a fresh panel to zero y scale
	/// unless state was changed before OnStart.
	/// </summary>
	private PanelState state;
	private GameObject panelContext;
	private PanelMenu panelMenu;

	public AudioClip[] transitionSFXList;
	public AudioClip focusedMusic;

    private AudioSource focusLoop;
    [SerializeField] private AudioMixerGroup mixerGroup;

    private FadeAudio musicFade;

	/// <summary>
	/// Zero y collapses the panel vertically while keeping its width.
	/// </summary>
	private readonly Vector2 HiddenScale		= new Vector2(1.0f, 0f);

	[SerializeField] private Vector2 subtitleScale	= Vector2.zero;
	[SerializeField] private Vector2 dividerScale	= Vector2.zero;
	[SerializeField] private Vector2 panelScale		= Vector2.zero;

	/// <summary>
	/// Base duration for scale and color in Transition, multiplied by scaleMod; with the default,
	/// 0.16 × 0.75 gives 0.12 s.
	/// </summary>
	[SerializeField] private float baseScaleDelay 	= 0.16f;
	[SerializeField] private float focusUnfocusDelay = 0.16f;

	[SerializeField] private Color focusColor	= Color.white;
	[SerializeField] private Color unfocusColor	= Color.white;

	/// <summary>
	/// How far left of focusPosition a panel slides when Unfocus is asked to move it.
	/// </summary>
	[SerializeField] private float unfocusOffset	= 800f;

	private Vector2 focusPosition 	= Vector2.zero;
	private string panelName 		= string.Empty;

	/// <summary>
	/// Gate for ActivatePanelMenu; cleared when leaving Panel, set again through
	/// CanActivatePanelMenu.
	/// </summary>
	private bool canActivatePanelMenu;

	/// <summary>
	/// Caches the animator components and creates a looping source with the focused music through
	/// AudioHelper, routed to mixerGroup and played at once; Focus and Unfocus later fade it
	/// through FadeAudio using this object's name.
	/// </summary>
	private void Awake () {
		moveScript			= GetComponent<Move>();
		scaleScript		 	= GetComponent<Scale>();
		colorScript		 	= GetComponent<ChangeColor>();
        musicFade           = GetComponent<FadeAudio>();

        focusLoop = Singleton<AudioHelper>.Instance.AddAudio(this.gameObject, 0.37f, true, focusedMusic);
        focusLoop.outputAudioMixerGroup = mixerGroup;
        focusLoop.Play();
	}

	/// <summary>
	/// InitPanel runs first so originalPosX is set; focusPosition then takes focusX and the current
	/// local y.
	/// </summary>
	protected override void OnStart () {
		InitPanel();

		focusPosition = new Vector2(focusX, transform.localPosition.y);

		base.OnStart();
	}

	/// <summary>
	/// Move completion counts toward settling only while the panel is enabled.
	/// </summary>
	protected override void OnEnable () {
		moveScript.OnMoveFinish += OnMoveFinished;

		base.OnEnable();
	}

	protected override void OnDisable () {
		moveScript.OnMoveFinish -= OnMoveFinished;

		base.OnDisable();
	}

	protected override void AddListeners () {
		// Registers for "ColorChangeFinished"; HandleMessage ignores copies sent by other objects.
		listeners.Add(new Listener("ColorChangeFinished", this.gameObject, "HandleMessage"));
	}

	/// <summary>
	/// The title child is optional; without one, panelTitle and panelText stay null and title
	/// show/hide only touches the icon.
	/// </summary>
	private void InitPanel () {
		// Find title child of object, if not any
		var titleTransform = transform.FindChild("PanelTitle");

		if (titleTransform != null) {
			panelTitle = titleTransform.gameObject;
		}

		if (panelTitle != null) {
			panelText = panelTitle.GetComponent<tk2dTextMesh>();
		}

		// Set unfocused color and initial position
		GetComponent<tk2dSprite>().color = unfocusColor;
		originalPosX 					= transform.position.x;

		// Applies the scale of the current state immediately, without animation; for Hidden, x is
		// kept and only y is flattened.
		switch (state) {
			case PanelState.Divider:
				transform.localScale = new Vector3(dividerScale.x, dividerScale.y, transform.localScale.z);
				break;
			case PanelState.Panel:
				transform.localScale = new Vector3(panelScale.x, panelScale.y, transform.localScale.z);
				break;
			case PanelState.Subtitle:
				transform.localScale = new Vector3(subtitleScale.x, subtitleScale.y, transform.localScale.z);
				break;
			case PanelState.Hidden:
            case PanelState.TransitionToHidden:
            default:
				transform.localScale = new Vector3(transform.localScale.x, 0f, transform.localScale.z);
				break;
		}
	}

	/// <summary>
	/// Whichever of the three animators finishes last triggers the state step; an earlier finisher
	/// sees another still active and does nothing.
	/// </summary>
	public void HandleMessage (Message m) {
		if (m.MessageSource == this.gameObject && m.MessageName == "ColorChangeFinished") {
			if (!moveScript.IsActive && !colorScript.IsActive && !scaleScript.IsActive) {
				DetermineNextState();
			}
		}
	}

	public void OnMoveFinished () {
		if (!moveScript.IsActive && !colorScript.IsActive && !scaleScript.IsActive) {
			DetermineNextState();
		}
	}

	/// <summary>
	/// Transition subscribes this handler on each call, so it unsubscribes itself after firing.
	/// </summary>
	public void OnScaleFinish () {
		if (!moveScript.IsActive && !colorScript.IsActive && !scaleScript.IsActive) {
			DetermineNextState();
		}

		scaleScript.OnScaleFinish -= OnScaleFinish;
	}

	/// <summary>
	/// Leaving Panel notifies unfocus if needed and blocks menu activation until the manager
	/// re-enables it. scaleMod stretches or shortens the shared duration: Divider to Subtitle uses
	/// 0.75 (0.12 s), Divider to Hidden uses 3 (0.48 s).
	/// </summary>
	public void TransitionToState (State newState) {
		// Determine transition more
		float scaleMod	= 1f;

		if (state == PanelState.Panel && newState != State.Panel) {
            if (isFocused && OnPanelUnfocus != null) {
                OnPanelUnfocus();
            }

			canActivatePanelMenu = false;
		}

		switch (newState) {
			case State.Subtitle:
				if (state == PanelState.Divider) {
					scaleMod = 0.75f;
				}

				Transition(subtitleScale, scaleMod, unfocusColor, PanelState.TransitionToSubtitle);
                isFocused = false;
                HidePanelMenu();
				HidePanelTitle();
				break;
			case State.Panel:
				// Entering Panel leaves isFocused and the menu alone; focus comes from a later
				// Focus call.
				Transition(panelScale, 1f, unfocusColor, PanelState.TransitionToPanel);
				break;
			case State.Divider:
				if (state == PanelState.Subtitle) {
					scaleMod = 0.75f;
				}

				Transition(dividerScale, scaleMod, unfocusColor, PanelState.TransitionToDivider);
				isFocused = false;
				HidePanelMenu();
				HidePanelTitle();
				break;
			case State.Hidden:
				if (state == PanelState.Divider) {
					scaleMod = 3f;
				}

				Transition(HiddenScale, scaleMod, unfocusColor, PanelState.TransitionToHidden);
				HidePanelMenu();
				HidePanelTitle();
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Move, scale and color start together, and scale and color share one duration. The new
	/// transitional state is recorded last, and the completion callbacks check it through
	/// DetermineNextState.
	/// </summary>
	private void Transition (Vector2 scale, float scaleMod, Color color, PanelState transitionState) {
		moveScript.Deactivate();
		moveScript.TargetPos = new Vector2(originalPosX, transform.localPosition.y);
		moveScript.Activate();

		scaleScript.OnScaleFinish += OnScaleFinish;
		scaleScript.TargetScale = scale;
		scaleScript.duration	= baseScaleDelay * scaleMod;
		scaleScript.Activate();

		colorScript.duration	= baseScaleDelay * scaleMod;
		colorScript.TargetColor	= color;
		colorScript.Activate();

		state = transitionState;
	}

	/// <summary>
	/// A transitional state is completed. A focused panel resting in Panel shows its menu, tries to
	/// activate it (which still needs canActivatePanelMenu), hides its title and raises
	/// OnPanelFocused. Other resting states do nothing.
	/// </summary>
	private void DetermineNextState() {
		switch (state) {
			case PanelState.TransitionToHidden:
			case PanelState.TransitionToSubtitle:
			case PanelState.TransitionToPanel:
			case PanelState.TransitionToDivider:
				FinishTransition();
				break;
			case PanelState.Panel:
				if (isFocused) {
					ShowPanelMenu();
					ActivatePanelMenu();
					HidePanelTitle();

					if (OnPanelFocused != null) {
						OnPanelFocused();
					}
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Music fades out on reaching Divider, Subtitle or Hidden but not Panel. The message lets
	/// PanelManager count finished panels.
	/// </summary>
	private void FinishTransition () {
		switch (state) {
			case PanelState.TransitionToDivider:
                musicFade.StartFadeOut(this.name, false);
				state = PanelState.Divider;
				break;
			case PanelState.TransitionToPanel:
				state = PanelState.Panel;
				break;
			case PanelState.TransitionToSubtitle:
                musicFade.StartFadeOut(this.name, false);
				state = PanelState.Subtitle;
				break;
			case PanelState.TransitionToHidden:
                musicFade.StartFadeOut(this.name, false);
                state = PanelState.Hidden;
				break;
			default:
				break;
		}

		Messenger.SendToListeners(new Message(this.gameObject, "PanelTransitioned"));
	}

	/// <summary>
	/// When the panel already sits at the focus x, no move will finish to trigger
	/// DetermineNextState, so it is called directly; otherwise the move's finish event triggers it.
	/// </summary>
	public void Focus() {
		colorScript.duration	= focusUnfocusDelay;
		colorScript.TargetColor	= focusColor;
		colorScript.Activate();

		HidePanelTitle();

		isFocused = true;

		musicFade.StartFadeIn(this.name);

        if (transform.position.x == focusPosition.x) {
			DetermineNextState();
        } else {
			moveScript.Deactivate();
			moveScript.duration 	= focusUnfocusDelay;
			moveScript.TargetPos 	= focusPosition;
			moveScript.Activate();
		}
	}

	/// <summary>
	/// With requiresMove the panel slides to focusPosition minus unfocusOffset, e.g. focus x 200
	/// and offset 800 gives -600; without it the panel stays where it is. OnPanelUnfocus fires even
	/// if the panel was not focused.
	/// </summary>
	public void Unfocus(bool requiresMove) {
		if (requiresMove) {
			moveScript.Deactivate();
			moveScript.duration 	= focusUnfocusDelay;
			moveScript.TargetPos 	= focusPosition - new Vector2(unfocusOffset, 0f);
			moveScript.Activate();
		}

		colorScript.duration	= focusUnfocusDelay;
		colorScript.TargetColor	= unfocusColor;
		colorScript.Activate();

		HidePanelMenu();
		ShowPanelTitle();

		isFocused = false;

		musicFade.StartFadeOut(this.name, true);

        if (OnPanelUnfocus != null) {
            OnPanelUnfocus();
        }
    }

    /// <summary>
    /// Slides back to the focus position without touching color, focus or menu.
    /// </summary>
    public void MoveToDefault() {
        moveScript.duration 	= focusUnfocusDelay;
        moveScript.TargetPos 	= focusPosition;
        moveScript.Activate();
    }

	/// <summary>
	/// The old context is hidden first. If no child has the given name, the previous context is
	/// kept and shown again, and menu and title are rebound from it.
	/// </summary>
	public void RefreshPanelContext(string name) {
		var panelContextTransform = transform.FindChild(name);

		if (panelContext != null) {
			panelContext.SetActive(false);
		}

		if (panelContextTransform != null) {
			panelContext = panelContextTransform.gameObject;
		}

		if (panelContext != null) {
			panelContext.SetActive(true);

			RefreshPanelMenu();
			RefreshPanelTitle();
		}
	}

	/// <summary>
	/// Unsubscribes from the previous menu before binding the new one, so only one PanelMenu relays
	/// player changes. The menu is always left deactivated.
	/// </summary>
	private void RefreshPanelMenu () {
		if (panelMenu != null) {
			panelMenu.OnControllingPlayerChanged -= HandleControllingPlayerChanged;
		}

		if (panelContext != null) {
			panelIcon 	= panelContext.transform.FindChild("PanelIcon");
			panelMenu	= panelContext.GetComponentInChildren<PanelMenu>();

			if (panelMenu != null) {
				panelMenu.Deactivate();
				panelMenu.OnControllingPlayerChanged += HandleControllingPlayerChanged;
			}
		} else {
			panelMenu	= null;
			panelIcon	= null;
		}

		HidePanelMenu();
	}

	/// <summary>
	/// When the context has no PanelData, the previous title text stays.
	/// </summary>
	private void RefreshPanelTitle () {
		if (panelContext != null) {
			PanelData pd = panelContext.GetComponent<PanelData>();

			if (pd != null) {
				panelName = pd.panelTitle;

				if (panelText != null) {
					panelText.text = panelName;
				}
			}
		}
	}

	private void ShowPanelMenu () {
		if (panelMenu != null) {
			panelMenu.Show();
		}
	}

    private void HidePanelMenu () {
        if (panelMenu != null) {
            panelMenu.Deactivate();
        }
    }

    /// <summary>
    /// Needs both a bound menu and the manager's permission.
    /// </summary>
    public void ActivatePanelMenu () {
        if (panelMenu != null && canActivatePanelMenu) {
			panelMenu.Activate();
		}
	}

	private void ShowPanelTitle () {
		if (panelTitle != null) {
			panelTitle.SetActive(true);
		}

		if (panelIcon != null) {
			panelIcon.gameObject.SetActive(true);
		}
	}

	private void HidePanelTitle () {
		if (panelTitle != null) {
			panelTitle.SetActive(false);
		}

		if (panelIcon != null) {
			panelIcon.gameObject.SetActive(false);
		}
	}

	public void UpdateControllingPlayer (int controllingPlayer) {
		if (panelMenu != null) panelMenu.UpdateControllingPlayer(controllingPlayer);
	}

	/// <summary>
	/// Relative to originalPosX, which InitPanel sets, and uses the current local y.
	/// </summary>
	public float FocusOffsetX {
		set {
			focusX = originalPosX + value;
			focusPosition = new Vector2(focusX, transform.localPosition.y);
		}
	}

	public bool CanActivatePanelMenu {
		set {
			canActivatePanelMenu = value;
		}
	}

	/// <summary>
	/// Relays the PanelMenu event upward; PanelManager subscribes in its OnEnable.
	/// </summary>
	private void HandleControllingPlayerChanged (int controllingPlayer) {
		if (OnControllingPlayerChanged != null) {
			OnControllingPlayerChanged(controllingPlayer);
		}
	}
}
