/*
 * Fades a tk2dTextMesh's alpha from its value at enable time to targetAlpha over duration seconds,
 * using the chosen Interpolate easing. It commits the mesh each frame and disables itself when
 * done, so re-enabling restarts the fade from the current alpha.
 */
using UnityEngine;

public class FadeTo : MonoBehaviour 
{
    public float duration = 0.66f;
    public Interpolate.EaseType easeType;
    public float targetAlpha;

    private float elapsed;
    private EaseParams easeParams;
    private tk2dTextMesh textMesh;
    private Interpolate.Function easingFunction;

	// Unity Functions
	void Awake() 
    {
        easeParams = new EaseParams();
        textMesh = GetComponent<tk2dTextMesh>();
        // The easing function is chosen once here, so changing easeType later has no effect.
        easingFunction = Interpolate.Ease(easeType);
	}

    void OnEnable()
    {
        Reset();
    }

    void Reset()
    {
        elapsed = 0;
        easeParams.StartValue = textMesh.color.a;
        easeParams.EndValue = targetAlpha;
        easeParams.Elapsed = elapsed;
        easeParams.Duration = duration;
    }

	void Update() 
    {
        elapsed += Time.deltaTime;
        easeParams.Elapsed = elapsed;

        float a = easingFunction(easeParams);

        Color color = textMesh.color;
        color.a = a;
        textMesh.color = color;
        textMesh.Commit();

        if (elapsed >= duration)
            this.enabled = false;
	}
}
