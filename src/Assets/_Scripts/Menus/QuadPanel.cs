/*
 * Grows the attached panel to unit scale or shrinks it to zero by retargeting and restarting its
 * Scale component.
 */
using UnityEngine;

public class QuadPanel : MonoBehaviour {
    Scale scaleScript;

    void Awake() {
        scaleScript = GetComponent<Scale>();
    }

    public void Show() {
        scaleScript.TargetScale = new Vector2(1, 1);
        scaleScript.Activate();
    }

    public void Hide() {
        scaleScript.TargetScale = Vector2.zero;
        scaleScript.Activate();
    }
}
