/*
 * Plays a squash-and-recover animation on the shield when the player is hit. PopShield sets the
 * shrink target and easing, and Update eases both axes toward it. It then switches to easing back
 * to the scale captured in Start, and returns to Idle once that scale is reached. Each axis has
 * its own EaseParams, whose elapsed time advances only while that axis differs from its target.
 */
using UnityEngine;

public class ShieldCollisionEffect : MonoBehaviour
{
    [SerializeField]
    private float scaleDownTime = 0.33f;
    [SerializeField]
    private Vector2 scaleDownTo = new Vector2(0.6f, 0.6f);
    [SerializeField]
    private float scaleUpTime = 0.33f;
    [SerializeField]
    private Interpolate.EaseType scaleDownEasing;
    [SerializeField]
    private Interpolate.EaseType scaleUpEasing;
    private Vector2 origScale = new Vector2();
    private Vector2 targetScale = new Vector2();
    private GameObject player;
    private Scale scaleEffect;
    private EaseParams scaleXParams;
    private EaseParams scaleYParams;
    private Interpolate.Function easingFunction;
    private float activeEaseDuration;
    /// <summary>
    /// Starts as Idle, the enum's first value, so nothing animates before the first hit.
    /// </summary>
    private State state;
    private PlayerCollision playerCollision;
    private void Awake()
    {
        // The search starts at the parent and goes upward; if no PlayerCollision is found, no hit
        // subscription is made and the shield never animates.
        playerCollision = base.transform.parent.GetComponentInParent<PlayerCollision>();
        scaleEffect = GetComponent<Scale>();
        scaleXParams = new EaseParams();
        scaleYParams = new EaseParams();
    }
    private void Start()
    {
        // The scale-up phase returns to this value, captured once here.
        origScale = transform.localScale;
        player = transform.parent.gameObject;
    }
    private void OnEnable()
    {
        if (playerCollision != null)
        {
            playerCollision.OnPlayerHit += PopShield;
        }
    }
    private void OnDisable()
    {
        if (playerCollision != null)
        {
            playerCollision.OnPlayerHit -= PopShield;
        }
    }
    private void Update()
    {
        switch (state)
        {
            case State.ScaleDown:
                UpdateScale();
                // The phase changes only when both axes equal the target exactly; the scale-up
                // ease then starts from the current scale.
                if (transform.localScale.x == targetScale.x)
                {
                    if (transform.localScale.y == targetScale.y)
                    {
                        targetScale = origScale;
                        activeEaseDuration = scaleUpTime;
                        easingFunction = Interpolate.Ease(scaleUpEasing);
                        state = State.ScaleUp;
                        RefreshScaleParams();
                    }
                }
                break;
            case State.ScaleUp:
                UpdateScale();
                if (transform.localScale.x == targetScale.x)
                {
                    if (transform.localScale.y == targetScale.y)
                    {
                        state = State.Idle;
                    }
                }
                break;
            case State.Idle:
            default:
                break;
        }
    }
    /// <summary>
    /// Advances elapsed time per axis, evaluates the current easing function for each, and leaves z
    /// unchanged.
    /// </summary>
    private void UpdateScale()
    {
        UpdateScaleX();
        UpdateScaleY();
        float x = easingFunction(scaleXParams);
        float y = easingFunction(scaleYParams);
        transform.localScale = new Vector3(x, y, transform.localScale.z);
    }
    private void UpdateScaleX()
    {
        if (targetScale.x == transform.localScale.x)
        {
            return;
        }
        scaleXParams.Elapsed += Time.deltaTime;
    }
    private void UpdateScaleY()
    {
        if (targetScale.y == transform.localScale.y)
        {
            return;
        }
        scaleYParams.Elapsed += Time.deltaTime;
    }
    /// <summary>
    /// Restarts each axis from its current scale toward targetScale over activeEaseDuration with an
    /// overshoot of 6.5; an axis already at its target is left as it was.
    /// </summary>
    private void RefreshScaleParams()
    {
        RefreshScaleXParams();
        RefreshScaleYParams();
    }
    private void RefreshScaleXParams()
    {
        if (targetScale.x == transform.localScale.x)
        {
            return;
        }
        scaleXParams.StartValue = transform.localScale.x;
        scaleXParams.EndValue = targetScale.x;
        scaleXParams.Duration = activeEaseDuration;
        scaleXParams.Elapsed = 0f;
        scaleXParams.Overshoot = 6.5f;
    }
    private void RefreshScaleYParams()
    {
        if (targetScale.y == transform.localScale.y)
        {
            return;
        }
        scaleYParams.StartValue = transform.localScale.y;
        scaleYParams.EndValue = targetScale.y;
        scaleYParams.Duration = activeEaseDuration;
        scaleYParams.Elapsed = 0f;
        scaleYParams.Overshoot = 6.5f;
    }
    /// <summary>
    /// A hit during an animation restarts the shrink from whatever scale the shield has at that
    /// moment.
    /// </summary>
    private void PopShield()
    {
        targetScale = scaleDownTo;
        activeEaseDuration = scaleDownTime;
        easingFunction = Interpolate.Ease(scaleDownEasing);
        state = State.ScaleDown;
        RefreshScaleParams();
    }

    private enum State
    {
        Idle,
        ScaleDown,
        ScaleUp
    }
}
