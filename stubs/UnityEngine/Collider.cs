// Stand-in for UnityEngine.Collider (Unity can't be had here): the 3D collider type, named by one OnTriggerStay(Collider) in src; there is no 3D physics here.
namespace UnityEngine {
	public class Collider : Component { }
}
