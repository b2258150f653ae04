using UnityEngine;

/// <summary>
/// Base of the tween components (Scale, Move, Rotate, Fade, ChangeColor): eases a value from where it is
/// toward a target over duration seconds once activated. Holds while the game is paused unless PauseImmune.
/// </summary>
public abstract class Tween : MonoBehaviour {
	public float duration = 0.33f;

	[SerializeField]
	private Interpolate.EaseType easeType;
	[SerializeField]
	private bool pauseImmune = false;

	private bool isActive = false;
	private float elapsed = 0f;
	private EaseParams easeParams = new EaseParams();
	private MessageManager messenger;

	public Interpolate.EaseType EaseType {
		get { return easeType; }
		set { easeType = value; }
	}

	public bool PauseImmune {
		get { return pauseImmune; }
		set { pauseImmune = value; }
	}

	public bool IsActive {
		get { return isActive; }
	}

	// Starts (or restarts) from the current value toward the target.
	public void Activate() {
		elapsed = 0f;
		isActive = true;
		Begin();
	}

	public void Deactivate() {
		isActive = false;
	}

	protected virtual float Overshoot {
		get { return Interpolate.DefaultOvershoot; }
	}

	// Takes the current value as the start of the tween.
	protected abstract void Begin();
	// Sets the value a fraction of the way from start to target (the fraction overshoots with Back/Elastic eases).
	protected abstract void Apply(float t);
	// Raises the component's finish event and message.
	protected abstract void Finish();

	protected static float Lerp(float from, float to, float t) {
		return t == 1f ? to : from + (to - from) * t;
	}

	protected void SendFinishedMessage(string messageName) {
		if (messenger == null) {
			GameObject managerObject = GameObject.Find("MessageManager");
			if (managerObject != null) {
				messenger = managerObject.GetComponent<MessageManager>();
			}
		}
		if (messenger != null) {
			messenger.SendToListeners(new Message(gameObject, messageName, string.Empty));
		}
	}

	protected void Update() {
		if (!isActive || (!pauseImmune && Singleton<PauseManager>.Instance.Paused)) {
			return;
		}

		elapsed += pauseImmune ? Time.unscaledDeltaTime : Time.deltaTime;

		if (elapsed >= duration) {
			isActive = false;
			Apply(1f);
			Finish();
			return;
		}

		easeParams.StartValue = 0f;
		easeParams.EndValue = 1f;
		easeParams.Duration = duration;
		easeParams.Elapsed = elapsed;
		easeParams.Overshoot = Overshoot;
		Apply(Interpolate.Ease(easeType)(easeParams));
	}
}
