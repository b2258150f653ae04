// Stand-in for the UnityEngine.UI namespace (Unity can't be had here): src/ imports it in five files but uses none of its types;
// a namespace exists for another assembly only through a type in it, hence the empty internal holder.
namespace UnityEngine.UI {
	internal static class NamespaceHolder { }
}
