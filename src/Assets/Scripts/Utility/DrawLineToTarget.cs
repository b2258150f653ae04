/*
 * Draws a two-point line from this object toward a target, covering distancePercentage of the
 * distance and lying in this object's z plane. Each frame it first decides whether the line is
 * visible, and only then computes the endpoints.
 */
using UnityEngine;

public class DrawLineToTarget : MonoBehaviour {
	[SerializeField]
	private GameObject target;
	[SerializeField]
	private float distancePercentage = 1f;
	
	private LineRenderer line;
	private bool isHidden;

	private void Start() {
		this.line = this.GetComponent<LineRenderer>();
	}

	/// <summary>
	/// Enabling the object clears any earlier Hide.
	/// </summary>
	private void OnEnable() {
		this.isHidden = false;
	}

	private void Update() {
		this.UpdateLineState();

		if(this.line.enabled) {
			Vector3 shootFromPosition = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z);
			// The target's z is replaced with this object's z, so the line stays flat in this
			// object's plane.
			Vector3 targetPosition = new Vector3(this.target.transform.position.x, this.target.transform.position.y, this.transform.position.z);
			Vector3 diffPosition = targetPosition - shootFromPosition;

			float distance = diffPosition.magnitude;
			// With distancePercentage 0.5 and a target 10 units away, the end point is 5 units
			// along the direction to the target.
			Vector3 shootTowardsPosition = shootFromPosition + diffPosition.normalized * (distance * this.distancePercentage);

			this.line.SetPosition(0, shootFromPosition);
			this.line.SetPosition(1, shootTowardsPosition);
		}
	}

	private void UpdateLineState() {
		if(this.isHidden) {
			this.line.SetVertexCount(0);
			this.line.enabled = false;
		} else if(this.target == null || !this.target.activeInHierarchy || (this.target.transform.childCount > 0 && ((this.target.GetComponentInChildren<PlayerGhost>() != null && this.target.GetComponentInChildren<PlayerGhost>().IsActive) || (this.target.GetComponentInChildren<MeshRenderer>() != null && !this.target.GetComponentInChildren<MeshRenderer>().enabled)))) {
			this.line.SetVertexCount(0);
			this.line.enabled = false;
		} else if(!this.transform.parent.GetComponentInChildren<MeshRenderer>().enabled) {
			this.line.SetVertexCount(0);
			this.line.enabled = false;
		} else if(!this.line.enabled) {
			this.line.SetVertexCount(2);
			this.line.enabled = true;
		}
	}

	public void Hide() {
		this.isHidden = true;
	}

	public void Show() {
		this.isHidden = false;
	}

	public GameObject Target {
		get { return this.target; }
		set { this.target = value; }
	}
}
