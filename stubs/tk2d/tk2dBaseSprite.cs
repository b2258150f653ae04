// Stand-in for 2D Toolkit's tk2dBaseSprite (2D Toolkit can't be had here): a renderer, so state only — colour, scale, sorting order and the sprite, which is a name from one blank collection (ids assigned on first use).
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public abstract class tk2dBaseSprite : MonoBehaviour {
	private static readonly Dictionary<string, int> idsByName = new Dictionary<string, int>();
	private static readonly List<tk2dSpriteDefinition> definitions = new List<tk2dSpriteDefinition>();

	[SerializeField] private Color _color = Color.white;
	[SerializeField] private Vector3 _scale = Vector3.one;
	[SerializeField] private int _spriteId = -1;
	[SerializeField] private int _sortingOrder;

	public Color color {
		get { return _color; }
		set { _color = value; }
	}

	public Vector3 scale {
		get { return _scale; }
		set { _scale = value; }
	}

	public int spriteId {
		get { return _spriteId; }
		set { _spriteId = value; }
	}

	public int SortingOrder {
		get { return _sortingOrder; }
		set { _sortingOrder = value; }
	}

	public tk2dSpriteDefinition CurrentSprite {
		get { return _spriteId >= 0 && _spriteId < definitions.Count ? definitions[_spriteId] : null; }
	}

	public int GetSpriteIdByName(string name) {
		if (string.IsNullOrEmpty(name)) {
			return -1;
		}
		int id;
		if (!idsByName.TryGetValue(name, out id)) {
			id = definitions.Count;
			idsByName[name] = id;
			definitions.Add(new tk2dSpriteDefinition { name = name });
		}
		return id;
	}

	public bool SetSprite(string spriteName) {
		int id = GetSpriteIdByName(spriteName);
		if (id < 0) {
			Debug.LogError("SetSprite - Sprite not found in collection: " + spriteName);
			return false;
		}
		_spriteId = id;
		return true;
	}

	public void SetSprite(int newSpriteId) {
		_spriteId = newSpriteId;
	}

	// Blank art: every sprite is a unit square centred on its origin, sized by scale.
	public Bounds GetBounds() {
		return new Bounds(Vector3.zero, new Vector3(Mathf.Abs(_scale.x), Mathf.Abs(_scale.y), 0f));
	}

	public Bounds GetUntrimmedBounds() {
		return GetBounds();
	}
}
