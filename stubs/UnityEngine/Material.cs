// Stand-in for UnityEngine.Material (Unity can't be had here): named colour properties only; color is "_Color" (white when new).
using System.Collections.Generic;

namespace UnityEngine {
	public class Material : Object {
		private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

		// Stand-in only (Unity makes materials from a Shader): a material whose "_Color" is white.
		public Material(string name) {
			this.name = name;
			colors["_Color"] = Color.white;
		}

		public Material(Material source) {
			name = source.name;
			foreach (KeyValuePair<string, Color> p in source.colors) colors[p.Key] = p.Value;
		}

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

		public Color GetColor(string name) {
			if (colors.TryGetValue(name, out Color c)) return c;
			Debug.LogError("Material '" + this.name + "' doesn't have a color property '" + name + "'");
			return new Color(0f, 0f, 0f, 0f);
		}

		public void SetColor(string name, Color value) => colors[name] = value;
	}
}
