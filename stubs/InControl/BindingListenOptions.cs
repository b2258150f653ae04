// Stand-in for InControl's BindingListenOptions (InControl can't be had here): how PlayerAction.ListenForBinding picks up a new binding.
using System;

namespace InControl {
	public class BindingListenOptions {
		public bool IncludeControllers = true;
		public bool IncludeKeys = true;
		// No mouse exists here; kept for the callers that set it.
		public bool IncludeMouseButtons = false;
		public bool IncludeModifiersAsFirstClassKeys = false;
		// 0 = unlimited; otherwise the oldest bindings go to make room for the new one.
		public uint MaxAllowedBindings = 0;
		// false: a binding another action of the set (or this one) already has is rejected and listening goes on.
		public bool AllowDuplicateBindingsPerSet = false;
		// Offered each binding found; false rejects it (listening goes on unless the callback stops it).
		public Func<PlayerAction, BindingSource, bool> OnBindingFound = null;
		public Action<PlayerAction, BindingSource> OnBindingAdded = null;
	}
}
