using UnityEngine;

/// <summary>
/// Requires a Renderer on the same object.
/// </summary>
public class MaintainRelativeTextureScale : MonoBehaviour {

	private Material material;

	// Use this for initialization
	void Start () {

		// Renderer.material gives this renderer its own material instance, so edits to it leave
		// the shared material untouched.
		material = transform.GetComponent<Renderer>().material;
	}
	
	// Update is called once per frame
	void Update () {
	}
}
