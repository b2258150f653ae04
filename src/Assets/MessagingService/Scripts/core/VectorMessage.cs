/*
 * A message that also carries a 2D vector, set at construction.
 */
using UnityEngine;
using System;

public class VectorMessage : Message
{
	public VectorMessage (GameObject s, String n, String v, Vector2 vec) : base (s, n, v)
	{
		Vector = vec;
	}

	public Vector2 Vector { get; set; }
}
