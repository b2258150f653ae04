/*
 * An empty component: its constructor, Start and Update do nothing.
 */
using UnityEngine;

public class Letter : MonoBehaviour
{
	public Letter()
	{
	}

	void Start()
	{
	}

	void Update()
	{
	}
}
