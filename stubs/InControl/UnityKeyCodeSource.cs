// Stand-in for InControl's UnityKeyCodeSource (InControl can't be had here): a button that is 1 while any of its Unity keys is held.
using UnityEngine;

namespace InControl {
	public class UnityKeyCodeSource : InputControlSource {
		readonly KeyCode[] keyCodeList;

		public UnityKeyCodeSource(params KeyCode[] keyCodeList) {
			this.keyCodeList = keyCodeList;
		}

		public float GetValue(InputDevice inputDevice) {
			for (int i = 0; i < keyCodeList.Length; i++) {
				if (Input.GetKey(keyCodeList[i])) {
					return 1f;
				}
			}
			return 0f;
		}
	}
}
