// Stand-in for UnityEngine.Time (Unity can't be had here): frame timing of the stand-in engine's fixed 1/60 s frames.
using System;

namespace UnityEngine {
	public static class Time {
		private static float scale = 1f;

		public static float deltaTime => Engine.inFixedStep ? Engine.FixedStep : Engine.deltaTime;
		public static float unscaledDeltaTime => Engine.Frame > 0 ? Engine.FixedStep : 0f;
		public static float time => (float)Engine.time;
		public static float unscaledTime => (float)Engine.unscaledTime;
		public static float realtimeSinceStartup => (float)Engine.unscaledTime;
		public static int frameCount => Engine.Frame;
		public static float timeScale {
			get => scale;
			set => scale = Math.Max(0f, value);
		}
	}
}
