/*
 * A MonoBehaviour whose Start and Update bodies are empty, so it does no work.
 */
using UnityEngine;

public class AddPoint : MonoBehaviour 
{
	void Start () 
    {
	}
	
	void Update () 
    {
	}
}
