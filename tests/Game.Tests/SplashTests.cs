/*
 * Checks that the splash tints its background with one of the SplashScreen's own colours and loads
 * the main menu about four seconds in. A SceneLoading handler records when MainMenuScene loads,
 * and it is removed in finally.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SplashTests {
	[Fact]
	public void SplashPicksAnInspectorColourAndLoadsTheMainMenuAfterEnterWaitAndExit() {
		float loadedAt = -1f;
		System.Action<string> onLoad = name => { if (name == "MainMenuScene") loadedAt = Time.time; };
		Engine.SceneLoading += onLoad;
		try {
			Play.Start();
			SplashScreen splash = Object.FindObjectOfType<SplashScreen>();
			Color[] colors = (Color[])splash.Get("colors");
			Color bg = GameObject.Find("SplashScreen/Background").GetComponent<tk2dSprite>().color;
			Assert.Contains(bg, colors);
			Play.Wait(3.9f);
			Assert.Equal(-1f, loadedAt);
			Assert.Equal("SplashScene", Engine.ActiveScene);
			Play.Wait(0.5f);
			// Nothing loads by 3.9 s. By 4.4 s the load has happened, between 4 and 4.2 s.
			Assert.InRange(loadedAt, 4f, 4.2f);
			Assert.Equal("MainMenuScene", Engine.ActiveScene);
			Play.NoErrors();
		} finally {
			Engine.SceneLoading -= onLoad;
		}
	}
}
