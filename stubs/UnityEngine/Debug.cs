// Stand-in for UnityEngine.Debug (Unity can't be had here): prints to the console; errors are also recorded in Engine.Errors.
using System;

namespace UnityEngine {
	public static class Debug {
		public static void Log(object message) => Console.WriteLine(Text(message));
		public static void LogWarning(object message) => Console.WriteLine("Warning: " + Text(message));
		public static void LogError(object message) {
			Engine.Errors.Add(Text(message));
			Console.WriteLine("Error: " + Text(message));
		}

		private static string Text(object message) => message == null ? "Null" : message.ToString();
	}
}
