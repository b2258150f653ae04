/*
 * Builds the cars and connectors of a mover train in a row centered on this object and rotated to
 * the travel angle. It also records the sizes Mover uses to position and stop the train. Car width
 * and gap are measured from the car prefab's sprite in Awake.
 */
using UnityEngine;

public class MoverTrain : MonoBehaviour {

	[SerializeField] GameObject moverCar;
	[SerializeField] GameObject carConnector;
	
	float carWidth;
	float carOffset;
	float carHalfWidth;
	float carHalfOffset;
	float length;

	[SerializeField]
	float carOffsetPercentage = 0.1f;
	[SerializeField]
	float transitionDelayOffset = 0.08f;

	void Awake () {
		InitCarDimensions();
	}

	void InitCarDimensions () {
		if (moverCar != null) {
			tk2dSprite baseSprite = moverCar.GetComponentInChildren<tk2dSprite>();
			carWidth = baseSprite.GetBounds().size.x;
			carHalfWidth = carWidth * 0.5f;

			// The gap applies the prefab's x scale and carOffsetPercentage on top of the measured
			// sprite width.
			carOffset = carWidth * moverCar.transform.localScale.x * carOffsetPercentage; 
			carHalfOffset = carOffset * 0.5f;
		}
	}

	public void Generate(int numCars, float angle, Transform trainContainer) {
		// The first car sits (n-1) steps left of center so the row is centered: three cars 10 wide
		// with a 1-unit gap land at -11, 0 and 11, with connectors at -5.5 and 5.5.
		Vector3 newCarPos = new Vector3(-((numCars-1) * (carHalfWidth + carHalfOffset)), 0, 0);
		Vector3 newConnectorPos = newCarPos + new Vector3(carHalfWidth + carHalfOffset, 0, 0);
		Vector3 widthIncrement = new Vector3(carWidth + carOffset, 0, 0);
		Mover parentMover = GetComponentInParent<Mover>();
		float transitionDelay = 0;

		// Calc car reposition with rotation.
		newCarPos = Quaternion.AngleAxis(angle, Vector3.forward) * newCarPos;
		// Calc offset reposition with rotation.
		newConnectorPos = Quaternion.AngleAxis(angle, Vector3.forward) * newConnectorPos;
		// Calc increment reposition with rotation.
		widthIncrement = Quaternion.AngleAxis(angle, Vector3.forward) * widthIncrement;

		for (int carIndex = 0; carIndex < numCars; carIndex++) {
			// Create moverCar.
			GameObject newCar = (GameObject)Instantiate(moverCar, transform.TransformPoint(newCarPos), moverCar.transform.rotation);
			newCar.name = "MoverCar" + carIndex;
			newCar.transform.Rotate(0, 0, angle);
			newCar.transform.parent = trainContainer;
			// This is assigned right after Instantiate, so each car's indicator manager has its
			// mover before its own Start runs.
			newCar.GetComponentInChildren<MoverIndicatorManager>().ParentMover = parentMover;

			//Add Transition delay.
			newCar.GetComponent<Transition>().EnterDelay = transitionDelay;

			// Add to newCarPos.
			newCarPos += widthIncrement;
			// length sums the cars and the gaps between them: n × carWidth + (n-1) × carOffset,
			// which is 32 in the example above.
			length += carWidth;

			// Add carConnector.
			if (carIndex < numCars - 1) {
				GameObject nextConnector = (GameObject)Instantiate(carConnector, transform.TransformPoint(newConnectorPos), carConnector.transform.rotation);
				nextConnector.name = "CarConnector" + carIndex;
				nextConnector.transform.parent = trainContainer;

				//Add Transition delay.
				nextConnector.GetComponent<Transition>().EnterDelay = transitionDelay + transitionDelayOffset * 0.5f;

				//Add to newConnectorPos. 
				newConnectorPos += widthIncrement;
				length += carOffset;
			}

			// TransitionOffset logic
			transitionDelay += transitionDelayOffset;
		}
	}

	public float CarWidth {
		get{ return carWidth; }
	}

	public float CarHalfOffset {
		get{
			return carHalfOffset;
		}
	}

	public float Length {
		get{ return length; }
	}

	public float HalfLength {
		get{ return length * 0.5f; }
	}
}
