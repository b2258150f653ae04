using UnityEngine;

/* Moves the menu options sideways when more than a given number of children are active
 */

public class OffsetBasedOnRuleNumber: MonoBehaviour {
	[SerializeField]
	private float xOffset;
	[SerializeField]
	private int numChildrenToOffsetAfter = 6;
	private Vector3 startPos = Vector3.zero;

	private void Awake() {
		// Captured once, so each enable offsets from the original spot instead of stacking
		// offsets.
		startPos = transform.localPosition;
	}

	private void OnEnable() {
		int numActiveChildren = 0;
		for(int i=0; i<transform.childCount; i++) {
			if(transform.GetChild(i).gameObject.activeInHierarchy) {
				numActiveChildren++;
			}
		}
		// Strictly greater: with the default of 6, a seventh active child triggers the shift.
		if(numActiveChildren > numChildrenToOffsetAfter) {
			transform.localPosition = startPos + new Vector3(xOffset, 0f, 0f);
		}
	}
}
