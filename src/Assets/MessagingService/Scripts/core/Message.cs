/*
 * Base message holding its sending object, the name that selects listeners, and an optional string
 * value.
 */
using System;
using UnityEngine;

public class Message
{
	public Message (GameObject s, String n, String v = "")
	{
		MessageSource = s;
		MessageName = n;
		MessageValue = v;
	}

	public GameObject MessageSource { get; set; }

	public String MessageName { get; set; }

	public String MessageValue { get; set; }

	
}
