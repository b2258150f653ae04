/*
 * Hides the player when it dies, is cleared or finishes falling into a hole, and Show undoes each
 * of those steps. Hiding disables the renderer, scales x and y to zero while keeping z,
 * deactivates the child named "Icon", and disables the collider and input so the player can
 * neither be hit nor steered. The "Icon" child is looked up once in Awake, so it has to exist by
 * then.
 */
using UnityEngine;

public class HidePlayer : MonoBehaviour 
{
	private GameObject icon;

	#region INITIALIZATION
	void Awake ()
	{
		icon = transform.FindChild("Icon").gameObject;
	}
	#endregion

	#region EVENT REGISTRATION
	void OnEnable ()
	{
		GetComponent<PlayerDeath>().OnPlayerDeath += Hide;
		GetComponent<PlayerDeath>().OnPlayerClear += Hide;
		GetComponent<FallIntoHole>().OnFallComplete += Hide;
	}

	void OnDisable ()
	{
		GetComponent<PlayerDeath>().OnPlayerDeath -= Hide;
		GetComponent<PlayerDeath>().OnPlayerClear -= Hide;
		GetComponent<FallIntoHole>().OnFallComplete -= Hide;
	}
	#endregion

	#region INTERFACE
	public void Hide ()
	{
		MakeInvisible();
		DisableComponents();
	}

	public void Show ()
	{
		MakeVisible();
		EnableComponents();
	}
	#endregion

	#region HELPER METHODS
	void MakeVisible ()
	{
		GetComponent<Renderer>().enabled = true;
		// Only x and y are restored, to 1, so any other base scale on this object is lost after a
		// hide and show.
		transform.localScale = new Vector3(1.0f, 1.0f, transform.localScale.z);
		icon.SetActive(true);
	}
	
	void MakeInvisible ()
	{
		GetComponent<Renderer>().enabled = false;
		transform.localScale = new Vector3(0.0f, 0.0f, transform.localScale.z);
		icon.SetActive(false);
	}

	void EnableComponents ()
	{
		// re-enable colliders, input
		GetComponentInParent<PolygonCollider2D>().enabled = true;
		GetComponent<PlayerInput>().enabled = true;
	}
	
	void DisableComponents ()
	{
		// disable colliders, input
		GetComponentInParent<PolygonCollider2D>().enabled = false;
		GetComponent<PlayerInput>().enabled = false;
	}
	#endregion
}
