/*
 * Keeps this object at the world offset from positionParent captured in Awake, following it every
 * frame in x and y while keeping its own z.
 */
using UnityEngine;

public class ParentPosition : MonoBehaviour {

	[SerializeField] Transform positionParent;

	Vector2 positionOffset = Vector2.zero;

	void Awake () {
		positionOffset = this.transform.position - positionParent.position;
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 parentPosition = positionParent.position;
		Vector2 offsetPosition = parentPosition + (Vector3)positionOffset;
		transform.position = new Vector3(offsetPosition.x, offsetPosition.y, transform.position.z);
	}
}
