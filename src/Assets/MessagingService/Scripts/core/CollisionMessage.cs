/*
 * A message that also carries 2D collision data, set at construction.
 */
using UnityEngine;
using System;

public class CollisionMessage : Message
{
	public CollisionMessage(GameObject s, String n, String v, Collision2D c) : base (s,n,v)
	{
		TheCollision = c;
	}

	public Collision2D TheCollision {get;set;}
}
