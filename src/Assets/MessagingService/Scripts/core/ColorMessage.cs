/*
 * A message that also carries a colour, set at construction.
 */
using System;
using UnityEngine;

public class ColorMessage : Message
{
	public ColorMessage (GameObject s, String n, String v, Color c) : base(s, n, v)
	{
		Col = c;
	}
	
	public Color Col { get; set; }
}
