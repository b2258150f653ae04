/*
 * On enable, shows the first four children only for enabled players and spreads every active child
 * evenly across a 1440-unit span centred on x = 0. Each moved child's Transition, or each
 * Transition under its TransitionManager, then gets its on- and off-screen x set to the new world
 * x. Later transitions therefore keep the new layout.
 */
using UnityEngine;
using System.Collections.Generic;

public class AdjustPositionForActivePlayers : MonoBehaviour {

	private Transform[] children;
	private Vector2[] onscreenPositions;

	void Awake() {
		children = new Transform[transform.childCount];
		onscreenPositions = new Vector2[transform.childCount];
		for(int i = 0; i < transform.childCount; ++i) {
			children[i] = transform.GetChild(i);
			onscreenPositions[i] = children[i].position;
		}
	}

	void OnEnable() {
		// Activation must come first, because repositioning only lays out children that are active
		// in the hierarchy.
		SetActiveStatusForChildren();
		RepositionChildren();
	}

	private void SetActiveStatusForChildren() {
		// Child i stands for player i, so at least four children are expected.
		for(int i = 0; i < 4; ++i) {
			GameObject child = children[i].gameObject;
			if(GameData.Instance.IsPlayerEnabled(i)) {
				children[i].gameObject.SetActive(true);
			}
			else {
				children[i].gameObject.SetActive(false);
			}
		}
	}

	private void RepositionChildren() {
		int index = 0;
		for(int i = 0; i < children.Length; ++i) {
			if(children[i].gameObject.activeInHierarchy) {
				// With three players each slot is 480 wide, giving x = -480, 0 and 480 for the
				// active children in order.
				float width = 1440.0f / GameData.Instance.NumPlayers;
				float targetX = -720.0f + width / 2.0f + width * index;
				++index;
				children[i].localPosition = new Vector3(targetX, children[i].localPosition.y, children[i].localPosition.z);

				Transition transition = children[i].GetComponent<Transition>();
				if(transition != null) {
					// Only x is replaced; the stored y values are kept.
					transition.WorldOnScreenPosition = new Vector2(children[i].position.x, transition.WorldOnScreenPosition.y);
					transition.WorldOffScreenPosition = new Vector2(children[i].position.x, transition.WorldOffScreenPosition.y);
				}
				else {
					TransitionManager tm = children[i].GetComponent<TransitionManager>();
					if(tm != null) {
						List<Transition> childTransitions = tm.GetChildTransitions();
						for(int j = 0; j < childTransitions.Count; ++j) {
							childTransitions[j].WorldOnScreenPosition = new Vector2(childTransitions[j].transform.position.x, childTransitions[j].WorldOnScreenPosition.y);
							childTransitions[j].WorldOffScreenPosition = new Vector2(childTransitions[j].transform.position.x, childTransitions[j].WorldOffScreenPosition.y);
						}
					}
				}
			}
		}
	}
}
