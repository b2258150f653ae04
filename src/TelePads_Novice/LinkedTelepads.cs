/*
 * Pairs the Telepad components on the first two children so each names the other as its partner,
 * and gives both the same travel time. The pads are found in Awake and linked in Start.
 */
using UnityEngine;

public class LinkedTelepads : MonoBehaviour {

	private const int NumTelepads = 2;

	private Telepad telepadA;
	private Telepad telepadB;
	[SerializeField] float travelTime = 0.048f;

	void Awake () {
		if (telepadA == null) {
			Transform child = transform.GetChild(0);
			if (child != null) {
				telepadA = child.GetComponent<Telepad>();
			}
		}

		if (telepadB == null) {
			Transform child = transform.GetChild(1);
			if (child != null) {
				telepadB = child.GetComponent<Telepad>();
			}
		}

	}

	void Start () {
		this.telepadA.partnerPad = this.telepadB;
		this.telepadB.partnerPad = this.telepadA;

		this.telepadA.TravelTime = telepadB.TravelTime = travelTime;
	}

}
