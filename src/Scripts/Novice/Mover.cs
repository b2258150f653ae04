/*
 * Drives a train of cars back and forth between the StartPoint and EndPoint children. Awake
 * measures the travel angle and has MoverTrain build the cars. Start applies the match rules,
 * centers the train at the start and aims it at the end. When the TransitionManager completes,
 * Activate waits startDelay and starts the Move script. Each arrival flips the destination, waits
 * restTime and moves again, raising OnRest and OnMoveStart along the way.
 */
using UnityEngine;
using System.Collections;

public class Mover : MonoBehaviour {

	public delegate void MoverAction ();
	public MoverAction OnRest;
	public MoverAction OnMoveStart;

	[SerializeField] ushort numCars = 3;
	[SerializeField] float startDelay = 0.0f;
	public float travelTime = 0.66f;
	public float restTime = 0.66f;
	[SerializeField] Interpolate.EaseType easeType;

	Transform startPoint;
	Transform endPoint;
	Transform trainContainer;
	Transform destination;
	MoverTrain moverTrain;
	Move moveScript;
	TransitionManager transition;
	float travelAngle;

	Vector2 destinationPosition = Vector2.zero;
	
	void Awake () {
		startPoint = transform.FindChild("StartPoint");
		endPoint = transform.FindChild("EndPoint");
		trainContainer = transform.FindChild("TrainContainer");
		moverTrain = GetComponentInChildren<MoverTrain>();
		moveScript = GetComponentInChildren<Move>();
		transition = GetComponentInChildren<TransitionManager>();

		CalcTravelAngle();
		moverTrain.Generate(numCars, travelAngle, trainContainer);
	}

	void Start () {
		GetComponent<ManageMoverRules>().EnableActiveRules();
		this.InitPosition();
		SetDestination(endPoint);
	}

	void OnEnable () {
		moveScript.OnMoveFinish += HandleArrival;
		transition.OnComplete += Activate;
	}

	void OnDisable () {
		moveScript.OnMoveFinish -= HandleArrival;
	}

	void InitPosition () {
		// Find the middle of the cars.
		Vector3 newPosition = startPoint.position;
		// The container holds the train's center, so it sits half the train plus half a gap past
		// StartPoint along the travel line: three 10-wide cars with 1-unit gaps give 16 + 0.5 =
		// 16.5.
		Vector3 car1ToCarCDist = new Vector3(moverTrain.HalfLength + moverTrain.CarHalfOffset, 0, 0);
		car1ToCarCDist = (Quaternion.AngleAxis(travelAngle, Vector3.forward) * car1ToCarCDist);
		newPosition += car1ToCarCDist;
		
		trainContainer.position = newPosition;
	}

	void CalcTravelAngle () {
		Vector3 travelDirection = endPoint.position - startPoint.position;
    	// The cross product's z equals travelDirection.y, which supplies the sign that
    	// Vector3.Angle drops: a straight-down direction gives 90, which is then flipped to -90.
    	Vector3 perpendicular = Vector3.Cross(Vector3.right, travelDirection);
    	
    	travelAngle = Vector3.Angle(Vector3.right, travelDirection);

    	if (perpendicular.z < 0) {
        	travelAngle = -travelAngle;
		}
	}

	void Activate () {
		transition.OnComplete -= Activate;
		StartCoroutine("DelayStart");
	}

	void HandleArrival () {
		ReverseDestination();
		StartRest();
	}

	void ReverseDestination () {
		if (destination == endPoint) {
			SetDestination(startPoint);
		} else {
			SetDestination(endPoint);
		}
	}

	void SetDestination (Transform newDestination) {

		Vector3 car1ToCarCDist = Vector3.zero;
		destination = newDestination;
		destinationPosition = destination.position;


		// The stop point is pulled back by the same half-train offset on the side facing away from
		// the destination, so the leading end of the train, not its center, arrives near the
		// point.
		if (newDestination == startPoint) { // we're moving towards the startPoint.
			car1ToCarCDist = new Vector3(moverTrain.HalfLength + moverTrain.CarHalfOffset, 0, 0);
		} else { // we're moving towards the endPoint.
			car1ToCarCDist = new Vector3(-(moverTrain.HalfLength + moverTrain.CarHalfOffset), 0, 0);
		} 

		car1ToCarCDist = (Quaternion.AngleAxis(travelAngle, Vector3.forward) * car1ToCarCDist);
		destinationPosition += (Vector2)car1ToCarCDist;
	}

	void StartMove () {
		moveScript.TargetPos = destinationPosition;
		moveScript.EaseType = easeType;
		moveScript.duration = travelTime;
		moveScript.Activate();
		if (OnMoveStart != null) { OnMoveStart(); }
	}

	IEnumerator DelayStart () {
		float elapsed = 0;
		// With a zero startDelay the loop never runs, so StartMove happens in the same frame as
		// Activate.
		while (elapsed < startDelay) {
			yield return null;
			elapsed += Time.deltaTime;
		}
		StartMove();
	}

	void StartRest () {
		StartCoroutine("Rest");
		if (OnRest != null) { OnRest(); }
	}

	IEnumerator Rest () {
		float elapsed = 0;
		while (elapsed < restTime) {
			yield return null;
			elapsed += Time.deltaTime;
		}
		StartMove();

	}
}
