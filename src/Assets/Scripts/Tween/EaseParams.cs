/*
 * Holds the state of one easing run: start and end values, elapsed time and an overshoot that
 * defaults to 1.70158.
 */
using UnityEngine;

/// <summary>
/// A class containing the variables used for easing during tween operations.
/// </summary>
public class EaseParams
{
	private float startValue;
	private float endValue;
	private float elapsed;
	private float duration;
	private float overshoot;

	public EaseParams()
	{
		startValue = 0;
		endValue = 0;
		elapsed = 0;
		duration = 0;
		overshoot = 1.70158f;
	}

	public float StartValue
	{
		get { return startValue; }
		set { startValue = value; }
	}

	public float EndValue
	{
		get { return endValue; }
		set { endValue = value; }
	}

	public float Elapsed
	{
		get { return elapsed; }
		set 
		{ 
			// Elapsed is clamped only from above, and only at assignment time, against the current
			// Duration. Set Duration first: with the default Duration of 0, any positive elapsed
			// value becomes 0.
			elapsed = value;
			if (elapsed > duration)
			{
				elapsed = duration;
			}
		}
	}

	public float Duration
	{
		get { return duration; }
		set { duration = value; }
	}

	public float Overshoot
	{
		get { return overshoot; }
		set { overshoot = value; }
	}
}
