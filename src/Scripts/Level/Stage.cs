/*
 * Marks a stage; hasScreenwrap is a per-stage flag that defaults to true.
 */
using UnityEngine;

public class Stage : MonoBehaviour {
	public bool hasScreenwrap = true;
}
