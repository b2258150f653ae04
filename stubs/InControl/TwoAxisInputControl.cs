// Stand-in for InControl's TwoAxisInputControl (InControl can't be had here): a stick or d-pad: X, Y and the four directions as one-axis controls.
using UnityEngine;

namespace InControl {
	public class TwoAxisInputControl {
		float x;
		float y;
		bool state;
		bool lastState;

		internal TwoAxisInputControl() {
			Up = new OneAxisInputControl();
			Down = new OneAxisInputControl();
			Left = new OneAxisInputControl();
			Right = new OneAxisInputControl();
		}

		public float X { get { return x; } }

		public float Y { get { return y; } }

		public Vector2 Vector { get { return new Vector2(x, y); } }

		public OneAxisInputControl Up { get; private set; }

		public OneAxisInputControl Down { get; private set; }

		public OneAxisInputControl Left { get; private set; }

		public OneAxisInputControl Right { get; private set; }

		public bool IsPressed { get { return state; } }

		public bool WasPressed { get { return state && !lastState; } }

		public bool WasReleased { get { return !state && lastState; } }

		/// <summary>
		/// Here the control counts as pressed when either axis is not 0, and X and Y are kept as
		/// given; the library's class can first shape them with its dead-zone settings.
		/// </summary>
		internal void Commit(float newX, float newY) {
			x = newX;
			y = newY;
			lastState = state;
			state = x != 0f || y != 0f;
			Up.Commit(y > 0f ? y : 0f);
			Down.Commit(y < 0f ? -y : 0f);
			Left.Commit(x < 0f ? -x : 0f);
			Right.Commit(x > 0f ? x : 0f);
		}

		internal void ClearState() {
			x = y = 0f;
			state = lastState = false;
			Up.ClearState();
			Down.ClearState();
			Left.ClearState();
			Right.ClearState();
		}
	}
}
