/*
 * A message that also carries one integer, exposed as Int.
 */
using System;
using UnityEngine;

public class IntMessage : Message
{
	public IntMessage (GameObject s, String n, String v, int i) : base(s, n, v)
	{
		Int = i;
	}

	public int Int { get; set; }
}
