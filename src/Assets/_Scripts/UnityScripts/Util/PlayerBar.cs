/*
 * Controls one player's score bar as a message-driven state machine. The bar sits off screen,
 * transitions on, rises to a new score while a count-up label keeps pace, and later flattens and
 * leaves. Transition and move completions arrive as messages from its own game object, while the
 * scale step reports through a callback. Each one advances the state only from the expected
 * previous state. MaxValue must be set before the bar is enabled or points are added, because
 * every position and duration divides by it.
 */
using UnityEngine;

public class PlayerBar : ListenerBehaviour {

	[SerializeField]
	private Color secondaryColor = Color.white;
	[SerializeField]
	private float minY = 0.0f;
	[SerializeField]
	private float maxY = 0.0f;

	private float startY = 0.0f;
	private Color primaryColor = Color.white;
	private Vector2 offScreenPosition = Vector2.zero;
	private Vector2 targetPos = Vector2.zero;
	private float maxValue = 0.0f;
	private float currentValue = 0.0f;
	private float targetValue = 0.0f;
	private Move moveScript;
	private Move pointMove;
	private Scale scaleScript;
	private Transition transition;
	private ChangeColor colorScript;
	private CountUpText points;
	private State state;

	void Awake() {
		startY = transform.localPosition.y;
		moveScript = GetComponent<Move>();
		scaleScript = transform.FindChild("Bar").GetComponent<Scale>();
		colorScript = transform.FindChild("Bar").GetComponent<ChangeColor>();
		pointMove = transform.FindChild("Points").GetComponent<Move>();
		transition = GetComponent<Transition>();
		offScreenPosition = transition.WorldOffScreenPosition;
		points = GetComponentInChildren<CountUpText>();
		primaryColor = transform.FindChild("Bar").GetComponent<tk2dSprite>().color;
	}

	protected override void OnEnable() {
		// Resets the bar to its last settled value, full scale and primary colour so each showing
		// starts from the same look. secondaryColor is staged here for the fade that runs during
		// contraction.
		transition.WorldOnScreenPosition = GetPositionFromValue(currentValue);
		points.Value = (int)currentValue;
		transform.FindChild("Bar").localScale = new Vector3(1.0f, 1.0f, 1.0f);
		transform.FindChild("Bar").GetComponent<tk2dSprite>().color = primaryColor;
		colorScript.TargetColor = secondaryColor;
		state = State.OffScreen;
		base.OnEnable();
	}

	protected override void AddListeners() {
		listeners.Add(new Listener("TransitionComplete", gameObject, "HandleMessage"));
		listeners.Add(new Listener("MoveFinished", gameObject, "HandleMessage"));
	}

	public void HandleMessage(Message m) {
		// Messages from other objects are ignored, so each bar reacts only to its own transitions
		// and moves.
		if(m.MessageSource == gameObject) {
			if(m.MessageName == "TransitionComplete") {
				switch(state) {
				case State.OffScreen: state = State.OnScreen; break;
				// After contracting, the bar exits from where it flattened. Once it is off screen,
				// its original off-screen spot and 1 s move time are restored for the next
				// showing.
				case State.Contracted: state = State.OffScreen;
					transition.WorldOffScreenPosition = offScreenPosition;
					transition.ForceOffScreen();
					transition.MoveDuration = 1.0f;
					break;
				default: break;
				}
			}
			else if(m.MessageName == "MoveFinished") {
				switch(state) {
				case State.AddingPoints:
					// currentValue changes only here, when the move ends, so AddPoints always
					// compares against the last finished value.
					currentValue = targetValue;
					state = State.PointsAdded;
					Messenger.SendToListeners(new Message(gameObject, "PointsAdded", string.Empty));
					break;
				case State.ContractMove:
					scaleScript.OnScaleFinish += OnScaleFinish;
					// Flattens the bar to about 6.7% of its height while the colour fade runs.
					scaleScript.TargetScale = new Vector2(1.0f, 0.067f);
					scaleScript.Activate();
					colorScript.Activate();
					state = State.ContractScale;
					transition.WorldOffScreenPosition = (Vector2)transform.position;
					break;
				}
			}
		}
	}

	public void OnScaleFinish() {
		switch(state) {
		case State.ContractScale: state = State.Contracted;
			transition.MoveDuration = 0.33f;
			break;
		}
		scaleScript.OnScaleFinish -= OnScaleFinish;
	}

	public float Value {
		set { targetValue = value; }
	}

	public float MaxValue {
		set { maxValue = value; }
	}
	public bool IsContracted {
		get { return state == State.Contracted; }
	}

	private Vector2 GetPositionFromValue(float f) {
		// For example minY 0, maxY 400 and maxValue 10 put a value of 5 at y = 200.
		return new Vector2(transform.localPosition.x, ((f / maxValue) * (maxY - minY) + minY));
	}

	private void CalculateTargetPosition() {
		targetPos = GetPositionFromValue(targetValue);
	}

	public void AddPoints() {
		// Nothing happens unless the target is above the settled value. The bar and the count-up
		// share a duration proportional to the target, so a target of 5 out of 10 takes 0.33 s.
		if(targetValue <= currentValue) { return; }
		CalculateTargetPosition();
		moveScript.TargetPos = targetPos;
		moveScript.duration = 0.66f * (targetValue / maxValue);
		moveScript.EaseType = Interpolate.EaseType.Linear;
		moveScript.Activate();
		points.TargetValue = (int)targetValue;
		points.Duration = 0.66f * (targetValue / maxValue);
		points.Activate();
		state = State.AddingPoints;
	}

	public void Contract() {
		moveScript.TargetPos = new Vector3(transform.position.x, 120.0f, transform.position.z);
		moveScript.EaseType = Interpolate.EaseType.EaseOutQuad;
		moveScript.duration = 0.16f;
		moveScript.Activate();
		Transform points = pointMove.transform;
		pointMove.TargetPos = new Vector3(points.position.x, 99.0f, points.position.z);
		pointMove.duration = 0.16f;
		pointMove.Activate();
		state = State.ContractMove;
	}

	public void OnTriggerEnter2D(Collider2D c) {
		// A collider on an object named Points starts the count and hides that object's mesh.
		if(c.gameObject.name == "Points") {
			AddPoints();
			c.gameObject.GetComponent<MeshRenderer>().enabled = false;
		}
	}

	private enum State {
		OffScreen,
		OnScreen,
		AddingPoints,
		PointsAdded,
		ContractMove,
		ContractScale,
		Contracted
	}
}
