// Stand-in for 2D Toolkit's tk2dTextMesh (2D Toolkit can't be had here): a renderer, so state only — text, colour, maxChars, sorting order; bounds estimated from a fixed glyph size.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour {
	// Blank font: every glyph is one unit wide and one unit high.
	private const float GlyphSize = 1f;

	[SerializeField] private string _text = string.Empty;
	[SerializeField] private Color _color = Color.white;
	[SerializeField] private int _maxChars = 16;
	[SerializeField] private int _sortingOrder;

	public string text {
		get { return _text; }
		set { _text = value ?? string.Empty; }
	}

	public Color color {
		get { return _color; }
		set { _color = value; }
	}

	public int maxChars {
		get { return _maxChars; }
		set { _maxChars = value; }
	}

	public int SortingOrder {
		get { return _sortingOrder; }
		set { _sortingOrder = value; }
	}

	// Builds the mesh in 2D Toolkit; nothing is drawn here.
	public void Commit() {
	}

	public Bounds GetEstimatedMeshBoundsForString(string str) {
		string[] lines = (str ?? string.Empty).Split('\n');
		int longest = 0;
		foreach (string line in lines) {
			longest = Mathf.Max(longest, line.Length);
		}
		return new Bounds(Vector3.zero, new Vector3(longest * GlyphSize, lines.Length * GlyphSize, 0f));
	}
}
