/*
 * A message that also carries one float, exposed as Float.
 */
using System;
using UnityEngine;

public class FloatMessage : Message
{
	public FloatMessage (GameObject s, String n, String v, float f) : base(s, n, v)
	{
		Float = f;
	}
	
	public float Float { get; set; }
}
