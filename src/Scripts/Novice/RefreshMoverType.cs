/*
 * Applies an obstacle type to a whole mover: it colors the dots of every car connector and passes
 * the type on to each RefreshMoverCar. Cars and connectors are looked up lazily on the first
 * MoverType assignment, since MoverTrain creates them at runtime.
 */
using UnityEngine;
using System.Collections.Generic;

public class RefreshMoverType : MonoBehaviour {

	private C.ObstacleType moverType;
	private RefreshMoverCar[] moverCars;
	private tk2dSprite startPoint;
	private tk2dSprite endPoint;
	private List<tk2dSprite> carConnectorFgDots;
	private List<tk2dSprite> carConnectorBgDots;
	[SerializeField] Color[] primaryColors;
	[SerializeField] Color[] secondaryColors;

	void Awake () {
		startPoint = FindHelper.FindChild(transform, "StartPoint").GetComponentInChildren<tk2dSprite>();
		endPoint = FindHelper.FindChild(transform, "EndPoint").GetComponentInChildren<tk2dSprite>();
	}

	void InitMoverCars () {
		// no particular order.
		moverCars = GetComponentsInChildren<RefreshMoverCar>();		
	}

	void InitCarConnectorDots () {
		Transform trainContainer = FindHelper.FindChild(transform, "TrainContainer");
		Transform nextConnector = null;
		int carConnectorIndex = 0;

		carConnectorFgDots = new List<tk2dSprite>(); 
		carConnectorBgDots = new List<tk2dSprite>();

		do {
			// Probes CarConnector0, CarConnector1 and so on, the names MoverTrain gives its
			// connectors, and stops at the first missing index; a three-car train yields two
			// connectors.
			nextConnector = FindHelper.FindChild(trainContainer, "CarConnector" + carConnectorIndex); 
			if (nextConnector != null) {
				tk2dSprite sprite = FindHelper.FindComponentInChild<tk2dSprite>(nextConnector, "Foreground");
				if (sprite != null) {
					carConnectorFgDots.Add(sprite);
				}
				
				sprite = null;
				sprite = FindHelper.FindComponentInChild<tk2dSprite>(nextConnector, "Background");
				if (sprite != null) {
					carConnectorBgDots.Add(sprite);
				}
			}

			carConnectorIndex++;
		} while (nextConnector != null);
	}

	void RefreshColors () {
		int index = (int)moverType;
		// Only secondaryColors is range-checked, so primaryColors needs at least as many entries.
		if (index < 0 || index >= secondaryColors.Length) {
			Debug.LogError("Invalid Mover Indicator Color");
			return;
		}

		for (int i = 0; i < carConnectorFgDots.Count; i++) {
			carConnectorFgDots[i].color = primaryColors[index];
			// Both lists share index i, which relies on every connector contributing both a
			// Foreground and a Background sprite.
			carConnectorBgDots[i].color = secondaryColors[index];
		}
	}

	public C.ObstacleType MoverType {
		set { 
			this.moverType = value;
			if (moverCars == null) {
				InitMoverCars();
			}
			if (this.carConnectorFgDots == null) {
				InitCarConnectorDots();
			}
			this.RefreshColors();
			for (int i = 0; i < moverCars.Length; i++) {
				moverCars[i].MoverType = this.moverType;
			}

		}
	}

}
