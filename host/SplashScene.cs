/*
 * Builds the splash screen: a SplashScreen root given three colours, a background sprite, and a
 * logo whose Transition drives its Move, Scale and Fade components.
 */
using UnityEngine;

// The first scene: the splash screen with its background and its transitioning logo.
public static class SplashScene {
	public const string Name = "SplashScene";

	public static void Build() {
		GameObject splash = Make.Obj("SplashScreen");
		Make.Add<SplashScreen>(splash).Set("colors", new Color[] { new Color(0.13f, 0.59f, 0.95f), new Color(0.91f, 0.12f, 0.39f), new Color(1f, 0.76f, 0.03f) });
		Make.Sprite("Background", splash, "splashBackground");
		GameObject logo = Make.Sprite("Logo", splash, "logo").gameObject;
		Make.Add<Move>(logo);
		Make.Add<Scale>(logo);
		Make.Add<Fade>(logo);
		// Move, scale and fade each take 0.5 seconds, with cubic ease-out on the way in and cubic
		// ease-in on the way out; the offscreen position is (0, -600).
		Make.Add<Transition>(logo).Set("offscreenPosition", new Vector2(0f, -600f)).Set("moveDuration", 0.5f)
			.Set("scaleDuration", 0.5f).Set("fadeDuration", 0.5f)
			.Set("moveInEaseType", Interpolate.EaseType.EaseOutCubic).Set("moveOutEaseType", Interpolate.EaseType.EaseInCubic)
			.Set("scaleInEaseType", Interpolate.EaseType.EaseOutCubic).Set("scaleOutEaseType", Interpolate.EaseType.EaseInCubic);
	}
}
