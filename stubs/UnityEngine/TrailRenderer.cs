// Stand-in for UnityEngine.TrailRenderer (Unity can't be had here): keeps its trail time and widths; there is no trail to draw.
namespace UnityEngine {
	public class TrailRenderer : Renderer {
		private float m_Time = 5f;
		private float m_StartWidth = 1f;
		private float m_EndWidth = 1f;

		public float time { get => m_Time; set => m_Time = value; }
		public float startWidth { get => m_StartWidth; set => m_StartWidth = value; }
		public float endWidth { get => m_EndWidth; set => m_EndWidth = value; }

		// Removes the trail's points; this stand-in records none.
		public void Clear() { }
	}
}
