// Stand-in for UnityEngine.MeshRenderer (Unity can't be had here): a Renderer (tk2d sprites and text meshes draw through one).
namespace UnityEngine {
	public class MeshRenderer : Renderer { }
}
