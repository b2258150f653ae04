using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game the way the host does, with its own save folder, and drives it by keys and time.
public static class Play {
	/// <summary>
	/// All tests share this static state and the engine's singletons, which is why parallel runs
	/// are turned off.
	/// </summary>
	public static string DataDir;

	public static void Start(string scene = Scenes.First) {
		Fresh();
		Scenes.Start(scene);
		// Anything logged while starting is dropped, so NoErrors only sees what comes after.
		Engine.Errors.Clear();
	}

	// A new, empty save folder (the last one goes) and the same random draws every run.
	public static void Fresh() {
		if (DataDir != null && Directory.Exists(DataDir)) {
			Directory.Delete(DataDir, true);
		}
		DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		// The game's save folder is taken from this variable.
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
		UnityEngine.Random.InitState(1);
	}

	public static void Key(KeyCode key, float seconds = 0f) {
		// Invariant culture keeps the decimal point: Key(W, 0.2f) sends "W 0.2" in any locale. 0
		// seconds is a tap.
		Program.Run(key + " " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
	}

	public static void Wait(float seconds) {
		Engine.Run(seconds);
	}

	public static void NoErrors() {
		Assert.Equal(new string[0], Engine.Errors.ToArray());
	}
}
