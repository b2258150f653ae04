/*
 * A message that also carries a 2D collider, set at construction.
 */
using UnityEngine;
using System;

public class ColliderMessage : Message
{
	public ColliderMessage (GameObject s, String n, String v, Collider2D c) : base (s, n, v)
	{
		TheCollider = c;
	}

	public Collider2D TheCollider { get; set; }
}
