// Stand-in for UnityEngine.Renderer (Unity can't be had here): draws nothing; keeps enabled, material and sorting state.
using System;

namespace UnityEngine {
	public class Renderer : Component {
		private bool m_Enabled = true;
		private Material m_Material;
		private string m_SortingLayerName = "Default";
		private int m_SortingOrder;
		[NonSerialized] private bool ownsMaterial;

		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value ?? "Default"; }
		public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }

		// The asset material, shared with every renderer that uses it.
		public Material sharedMaterial {
			get => m_Material;
			set { m_Material = value; ownsMaterial = false; }
		}

		// As in Unity: the first read gives this renderer its own copy of the shared material (a new white one when it has none).
		public Material material {
			get {
				if (!ownsMaterial || m_Material == null) {
					m_Material = m_Material == null ? new Material("Default-Material") : new Material(m_Material) { name = m_Material.name + " (Instance)" };
					ownsMaterial = true;
				}
				return m_Material;
			}
			set { m_Material = value; ownsMaterial = true; }
		}
	}
}
