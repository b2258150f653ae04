/*
 * Eases a TrailRenderer's start width linearly from its current value to a multiple of the width
 * it had in Awake. The TargetScale setter fixes the start and end values of the ease, and
 * Scale(duration) restarts the timer. Update then advances the timer each frame until the duration
 * has passed.
 */
using UnityEngine;

public class TrailScaleEffect : MonoBehaviour
{
    private float startWidth;
    private float endWidth;

    private float targetStart;
    private float targetEnd;

    private TrailRenderer trail;

    // For scaling script
    private EaseParams easeParams;
    private Interpolate.Function easingFunction;

    private void Awake()
    {
        trail = GetComponent<TrailRenderer>();
        startWidth = trail.startWidth;
        endWidth = trail.endWidth;

        easeParams = new EaseParams();
        easingFunction = Interpolate.Ease(Interpolate.EaseType.Linear);
    }

    public void Update()
    {
        if (easeParams.Elapsed < easeParams.Duration)
        {
            easeParams.Elapsed += Time.deltaTime;
            float currentValue = easingFunction(easeParams);
            trail.startWidth = currentValue;
        }
    }

    public void Scale(float duration)
    {
        easeParams.Elapsed = 0;
        easeParams.Duration = duration;
    }

    public float TargetScale
    {
        set
        {
            // Example: a start width of 0.4 and a value of 0.5 give a target of 0.2.
            targetStart = startWidth * value;
            targetEnd = endWidth * value;
            easeParams.StartValue = trail.startWidth;
            easeParams.EndValue = targetStart;
        }
    }
}
