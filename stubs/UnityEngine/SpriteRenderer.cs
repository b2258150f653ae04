// Stand-in for UnityEngine.SpriteRenderer (Unity can't be had here): a Renderer with a tint colour.
namespace UnityEngine {
	public class SpriteRenderer : Renderer {
		private Color m_Color = Color.white;

		public Color color { get => m_Color; set => m_Color = value; }
	}
}
