/*
 * Holds a context's title, which Panel copies to its title text, and an index.
 */
using UnityEngine;

public class PanelData : MonoBehaviour {

	public string panelTitle 	= string.Empty;
	public int panelIndex 		= -1;
}
