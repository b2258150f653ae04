/*
 * Swings its object about the z axis around the angle it had on wake, following a sine of elapsed
 * time, by up to angle degrees either way.
 */
using UnityEngine;

public class BabySack : MonoBehaviour {
    [SerializeField] float angle = 7.5f;
    [SerializeField] float period = 0.66f;

    float time;
    float startAngle;

	void Awake () { 
        startAngle = this.transform.eulerAngles.z;
	}

	void Start () {}
    
	void Update () {
        time += Time.deltaTime;

        // Time is divided by period, so one full swing takes 2π × period seconds, about 4.15 s at
        // 0.66.
        float value = Mathf.Sin(time / period);

        this.transform.eulerAngles = 
            new Vector3(
                this.transform.eulerAngles.x,
                this.transform.eulerAngles.y,
                startAngle + (value * angle)
            );
	}
}
