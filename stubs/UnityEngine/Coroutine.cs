// Stand-in for UnityEngine.Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame, AsyncOperation (Unity can't be had here).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class YieldInstruction { }

	// A running coroutine: a stack of enumerators (yielding an IEnumerator nests it) and what it waits for; advanced by Engine.
	public sealed class Coroutine : YieldInstruction {
		internal readonly MonoBehaviour owner;
		internal readonly string methodName;
		internal readonly IEnumerator routine;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingFor;
		internal int waitFrame;
		internal double waitUntil;
		internal bool done;
		internal List<Coroutine> waiters;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
			stack.Push(routine);
		}
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction {
		public bool isDone { get; internal set; }
		public float progress => isDone ? 1f : 0f;
	}
}
