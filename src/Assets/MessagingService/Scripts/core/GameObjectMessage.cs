/*
 * A message that also carries a second GameObject besides its source.
 */
using UnityEngine;
using System;

public class GameObjectMessage : Message
{
	public GameObjectMessage (GameObject s, String n, String v, GameObject go) : base(s, n, v)
	{
		GameObj = go;
	}
	
	public GameObject GameObj { get; set; }
}
