/*
 * Holds two serialized colors, one for filling and one for full.
 */
using UnityEngine;

public class ReloadIcon : MonoBehaviour
{
	[SerializeField] private Color fillingColor = Color.white;
	[SerializeField] private Color fullColor = Color.white;
}
