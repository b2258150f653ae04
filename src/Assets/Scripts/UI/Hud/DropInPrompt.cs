using UnityEngine;

public class DropInPrompt : MonoBehaviour {
	
	Transition transition;

	// Use this for initialization
	void Start () {
	
	}
	
	
	// Update is called once per frame
	void Update () {
	
	}
}
