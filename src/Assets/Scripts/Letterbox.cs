/*
 * Sets this sprite's sorting order to 6 on wake, placing it above sprites with lower orders.
 */
using UnityEngine;

public class Letterbox : MonoBehaviour {

	private tk2dSprite sprite;

	private void Awake() {
		sprite = GetComponent<tk2dSprite>();
		sprite.SortingOrder = 6;
	}
}
