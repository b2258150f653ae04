// Stand-in for UnityEngine.LineRenderer (Unity can't be had here): keeps its points and end colours (Unity 5 API: SetVertexCount, SetPosition, SetColors).
using System;

namespace UnityEngine {
	public class LineRenderer : Renderer {
		private Vector3[] m_Positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };
		private Color m_StartColor = Color.white;
		private Color m_EndColor = Color.white;

		public int positionCount => m_Positions.Length;
		public Color startColor => m_StartColor;
		public Color endColor => m_EndColor;

		public void SetVertexCount(int count) => Array.Resize(ref m_Positions, Math.Max(count, 0));

		public void SetPosition(int index, Vector3 position) {
			if (index < 0 || index >= m_Positions.Length) {
				Debug.LogError("LineRenderer.SetPosition index out of bounds!");
				return;
			}
			m_Positions[index] = position;
		}

		public Vector3 GetPosition(int index) => m_Positions[index];

		public void SetColors(Color start, Color end) {
			m_StartColor = start;
			m_EndColor = end;
		}
	}
}
