/*
 * Routes messages with a given name to a named method on an object.
 */
using UnityEngine;

public class Listener
{
	public string ListenFor;
	public GameObject ForwardToObject;
	public string ForwardToMethod;
	
	public Listener(string lf, GameObject fo, string fm)
	{
		ListenFor = lf;
		ForwardToObject = fo;
		ForwardToMethod = fm;
	}
}
