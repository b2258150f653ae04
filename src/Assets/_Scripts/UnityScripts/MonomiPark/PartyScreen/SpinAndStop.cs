/*
 * Spins the object clockwise at a random speed, and the speed drops by a random resistance each
 * second. Once the speed falls to 5 degrees per second the spin stops and OnSpinStop is raised.
 */
using UnityEngine;

public class SpinAndStop : MonoBehaviour {

	public delegate void SpinAction();
	public SpinAction OnSpinStop;

	[SerializeField]
	private float minSpinSpeed = 360.0f;
	[SerializeField]
	private float maxSpinSpeed = 720.0f;
	[SerializeField]
	private float minResistance = 25.0f;
	[SerializeField]
	private float maxResistance = 100.0f;

	private float spinSpeed;
	private float resistance;
	private bool isActive = false;

	void Update() {
		if(!isActive) { return; }
		transform.Rotate(0.0f, 0.0f, -spinSpeed * Time.deltaTime);
		spinSpeed -= resistance * Time.deltaTime;

		// For example 540 deg/s against 60 resistance runs about 8.9 s and turns about 2430
		// degrees.
		if(spinSpeed <= 5.0f) {
			spinSpeed = 0.0f;
			isActive = false;
			if(OnSpinStop != null) { OnSpinStop.Invoke(); }
		}
	}

	public void Activate() {
		spinSpeed = Random.Range(minSpinSpeed, maxSpinSpeed);
		resistance = Random.Range(minResistance, maxResistance);
		isActive = true;
	}
}
