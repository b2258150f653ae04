/*
 * Plays a squash, stretch and wobble scale sequence on the player when a shot charges. Activate
 * starts a linear squash on Scale. Each OnScaleFinish handler unhooks itself, hooks the next stage
 * and restarts Scale with a new duration, easing and target. When the stretch begins, the sprite
 * snaps to kickbackColor and fades back to the color read in Awake. Death, clear or a finished
 * hole fall call StopScale, which ends the sequence at any stage.
 */
using UnityEngine;

public class ShotCharge : MonoBehaviour
{
	enum State 
	{
		Idle,
		Squashing,
		Stretching,
		Wobbling
	}

	private Scale scaleScript;
	private State state;
	private ChangeColor colorScript;
	private float colorDelay;
	private PlayerDeath playerDeath;
	private FallIntoHole holeFall;
	[SerializeField] private float squashDelay = 0.16f;
	[SerializeField] private Vector2 squashTarget = new Vector2(.84f, 1.1f);
	[SerializeField] private float stretchDelay = 0.064f;
	[SerializeField] private Vector2 stretchTarget = new Vector2(1.1f, .84f);
	[SerializeField] private float wobbleDelay = 0.128f;
	private Color originalColor = Color.white;
	[SerializeField] private Color kickbackColor = Color.white;

	private void Awake()
	{
		// With the defaults, 0.064 plus 0.128 gives 0.192 seconds, so the color fade ends together
		// with the wobble.
		colorDelay = stretchDelay + wobbleDelay;
		scaleScript = GetComponent<Scale>();
		colorScript = GetComponent<ChangeColor>();
		playerDeath = GetComponent<PlayerDeath>();
		holeFall = GetComponent<FallIntoHole>();
		originalColor = GetComponent<tk2dSprite>().color;
	}

	private void OnEnable()
	{
		if(playerDeath != null)
		{
			playerDeath.OnPlayerDeath += StopScale;
			playerDeath.OnPlayerClear += StopScale;
		}

		if(holeFall != null)
		{
			holeFall.OnFallComplete += StopScale;
		}
	}

	private void OnDisable()
	{
		if(playerDeath != null)
		{
			playerDeath.OnPlayerDeath -= StopScale;
			playerDeath.OnPlayerClear -= StopScale;
		}

		if(holeFall != null)
		{
			holeFall.OnFallComplete -= StopScale;
		}
	}

	public void Activate()
	{
		state = State.Squashing;
		scaleScript.OnScaleFinish += OnSquashFinish;

		scaleScript.duration = squashDelay;
		scaleScript.EaseType = Interpolate.EaseType.Linear;
		scaleScript.TargetScale = squashTarget;
		scaleScript.Activate();
	}

	private void OnSquashFinish()
	{
		scaleScript.OnScaleFinish -= OnSquashFinish;
		scaleScript.OnScaleFinish += OnStretchFinish;
		state = State.Stretching;
		scaleScript.duration = stretchDelay;
		scaleScript.EaseType = Interpolate.EaseType.Linear;
		scaleScript.TargetScale = stretchTarget;
		scaleScript.Activate();

		//Color back to normal
		if(colorScript != null)
		{
			// Runs only when ChangeColor is present. The snap to kickbackColor is immediate, and
			// the fade then undoes it.
			GetComponent<tk2dSprite>().color = kickbackColor;
			colorScript.duration = colorDelay;
			colorScript.EaseType = Interpolate.EaseType.Linear;
			colorScript.TargetColor = originalColor;
			colorScript.Activate();
		}
	}

	private void OnStretchFinish()
	{
		scaleScript.OnScaleFinish -= OnStretchFinish;
		scaleScript.OnScaleFinish += OnWobbleFinish;
		scaleScript.duration = wobbleDelay;
		scaleScript.EaseType = Interpolate.EaseType.EaseOutBack;
		// Returns to normal scale; EaseOutBack overshoots slightly before settling.
		scaleScript.TargetScale = new Vector2(1.0f, 1.0f);
		scaleScript.Activate();
		state = State.Wobbling;
	}

	private void OnWobbleFinish()
	{
		scaleScript.OnScaleFinish -= OnWobbleFinish;
		state = State.Idle;
	}

	private void StopScale()
	{
		// Removing a handler that is not attached does nothing, so all three can be removed
		// whatever stage is running.
		scaleScript.OnScaleFinish -= OnStretchFinish;
		scaleScript.OnScaleFinish -= OnSquashFinish;
		scaleScript.OnScaleFinish -= OnWobbleFinish;
		scaleScript.Deactivate();
		state = State.Idle;
	}
}
