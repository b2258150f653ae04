/*
 * Declares a component whose Start and Update bodies are empty.
 */
using UnityEngine;

public class Pulse : MonoBehaviour {
	void Start () {
	
	}
	
	void Update () {
	
	}
}
