/*
 * Empty marker component; its Start and Update do nothing.
 */
using UnityEngine;

public class UnpossibleIcon: MonoBehaviour {
	public UnpossibleIcon() {}

	private void Start () {}

	private void Update () {}
}
