/*
 * Paints the sibling LineRenderer in one solid color, used as both start and end color.
 */
using UnityEngine;

public class ChangeLineColor : MonoBehaviour {

	LineRenderer line;

	void Awake () {
		line = GetComponent<LineRenderer>();
	}

	public void SetLineColor (Color color) {
		line.SetColors(color, color);
	}
}
