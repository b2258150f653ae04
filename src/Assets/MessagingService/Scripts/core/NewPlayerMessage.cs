/*
 * A message that also carries an integer, exposed as PlayerGUID.
 */
using System;
using UnityEngine;

public class NewPlayerMessage : Message
{
	public NewPlayerMessage (GameObject s, String n, String v, int p) : base(s, n, v)
	{
		PlayerGUID = p;
	}
	
	public int PlayerGUID { get; set; }
}
