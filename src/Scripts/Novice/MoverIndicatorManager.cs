/*
 * Runs a car's row of indicator lights in step with its parent Mover. Before each move it wakes
 * the indicators one after another so they finish as the rest ends. When the mover starts, a
 * single lit light chases along the row. When the mover rests, the chase stops, all lights dim and
 * go back to sleep, and the next wake-up is queued. ParentMover must be assigned before Start,
 * because scheduling reads the mover's rest and travel times.
 */
using UnityEngine;
using System.Collections;

public class MoverIndicatorManager : MonoBehaviour {

	enum IndicatorState {
		Resting,
		Activating,
		Indicating,
		Deactivating
	}

	[SerializeField] float wakeTime = 0.33f; // How long it takes for all the indicators to activate/sleep.
	[SerializeField] float lightCyclesPerSecond = 2.0f; // The # of light cycles the indicators make per second.
	float lightCycleTime;

	MoverIndicator[] indicators;
	IndicatorState state;
	Mover parentMover;
	bool inReverse;
	int numActiveIndicators;
	int litIndicator;

	
	void Awake () {
		indicators = GetComponentsInChildren<MoverIndicator>();
	}

	void Start () {
		StartCoroutine("QueueActivation");
	}

	void OnEnable () {
		for (int i = 0; i < indicators.Length; i++) {
			indicators[i].OnActivationFinished += HandleIndicatorActivated;
		}
	}

	void HandleRest () {
		if (state == IndicatorState.Resting) {
			return;
		}

		StartCoroutine("QueueActivation");
		StopIndicating();
		StartCoroutine("Deactivate");
	}

	void HandleMoveStart () {
		StartIndicating();
	}

	void HandleIndicatorActivated () {
		numActiveIndicators++;
	}

	IEnumerator Activate () {
		// The wake time is split evenly: 0.33 over three indicators starts one every 0.11 seconds.
		// This assumes at least one indicator.
		float wakeDelay = this.wakeTime / indicators.Length;
		state = IndicatorState.Activating;
		for (int i = 0; i < indicators.Length; i++) {
			indicators[i].Activate();
			float elapsed = 0;
			while (elapsed < wakeDelay) {
				yield return null;
				elapsed += Time.deltaTime;
			}
		}

	}

	IEnumerator Deactivate () {
		float wakeDelay = this.wakeTime / indicators.Length;
		state = IndicatorState.Deactivating;
		for (int i = 0; i < indicators.Length; i++) {
			indicators[i].Deactivate();
			float elapsed = 0;
			while (elapsed < wakeDelay) {
				yield return null;
				elapsed += Time.deltaTime;
			}
		}
		state = IndicatorState.Resting;
	}

	void StartIndicating () {
		litIndicator = 0;
		state = IndicatorState.Indicating;
		indicators[litIndicator].Light();
		float travelCycles = parentMover.travelTime * this.lightCyclesPerSecond;
		// This reduces to 0.65 / lightCyclesPerSecond, so with 2 cycles per second one pass along
		// the row takes 0.325 seconds whatever the travel time.
		lightCycleTime = parentMover.travelTime * 0.65f / travelCycles;
		StartCoroutine("CycleLitIndicator");
	}

	void StopIndicating () {
		StopCoroutine("CycleLitIndicator");
		for (int i = 0; i < indicators.Length; i++) {
			indicators[i].Dim();
		}
	}

	IEnumerator QueueActivation () {
		// The wait is timed so activation ends as the rest ends: restTime 0.66, wakeTime 0.33 and
		// a 0.1 activation give a 0.23-second wait.
		float delay = parentMover.restTime - wakeTime - indicators[0].ActivationTime;

		float elapsed = 0;
		while (elapsed < delay) {
			yield return null;
			elapsed+= Time.deltaTime;
		}
		StartCoroutine("Activate");
	}

	IEnumerator CycleLitIndicator () {
		float cycleDelay = lightCycleTime / indicators.Length;
	
		float totalCycles = parentMover.travelTime * this.lightCyclesPerSecond;
		int numCycles = 0;;
		// totalCycles can be fractional while numCycles counts only full passes, so 0.66 × 2 =
		// 1.32 runs two passes before stopping.
		while (numCycles < totalCycles) {
			float elapsed = 0;
			while (elapsed < cycleDelay) {
				yield return null;
				elapsed += Time.deltaTime;
			}

			indicators[litIndicator].Dim();
			litIndicator++;
			if (litIndicator >= indicators.Length) {
				litIndicator = 0;
				if(++numCycles >= totalCycles) {
					break;
				}
			}
			indicators[litIndicator].Light();
		}
	}

	public Mover ParentMover {
		set{ 
			parentMover = value;
			parentMover.OnRest += HandleRest;
			parentMover.OnMoveStart += HandleMoveStart;
		}
	}

	public Color InidicatorColor {
		set{
			for (int i = 0; i < indicators.Length; i++) {
				indicators[i].dimColor = value;
			}

		}
	}

}
