/*
 * Each frame sets the box collider to its starting size plus 15 divided by this object's local
 * scale on each axis, so the added margin stays 15 units once scaled.
 */
using UnityEngine;

public class UpdateObstacleColliderSize : MonoBehaviour {
	private BoxCollider2D boxCollider;
	private Vector2 origSize = new Vector2();

	private void Start() {
		this.boxCollider = this.GetComponent<BoxCollider2D>();
		this.origSize = this.boxCollider.size;
	}

	private void Update() {
		this.boxCollider.size = this.origSize + new Vector2(15f / this.transform.localScale.x, 15f / this.transform.localScale.y);
	}
}
