using UnityEngine;

// Prefabs more than one scene loads: the popups (Prefabs/UI/Popups/...) and the managers (Prefabs/Managers/...).
public static class Prefabs {
	public static void Register() {
		Engine.RegisterPrefab("Prefabs/UI/Popups/BasicPopup", BasicPopup);
		Engine.RegisterPrefab("Prefabs/UI/Popups/PopupOption", () => PopupOption<PopupOption>("PopupOption"));
		Engine.RegisterPrefab("Prefabs/UI/Popups/PopupAimToggle", () => {
			GameObject go = PopupOption<PopupAimToggle>("PopupAimToggle");
			Make.Text("AimLabel", go).transform.localPosition = new Vector3(120f, 0f, 0f);
			return go;
		});
		// InControl's manager object (the stand-in InputManager is static and needs no component); scenes look it up by name.
		Engine.RegisterPrefab("Prefabs/Managers/InputManager", () => new GameObject("InputManager"));
		Engine.RegisterPrefab("Prefabs/Managers/PlayerAudioManager", PlayerAudioManager);
	}

	// A popup panel sliding up from below the screen: player-coloured background, player icon, text, option list and cursor.
	private static GameObject BasicPopup() {
		GameObject popup = Make.Obj("BasicPopup");
		Make.Sprite("Background", popup, "popupBackground");
		tk2dSpriteAnimator icon = Make.Sprite("Icon", popup, "PlayerIcon_Circle").gameObject.AddComponent<tk2dSpriteAnimator>();
		icon.transform.localPosition = new Vector3(0f, 120f, 0f);
		Make.Text("Text", popup).transform.localPosition = new Vector3(0f, 60f, 0f);
		Make.Obj("Options", popup, 0f, -20f);
		GameObject cursor = Make.Sprite("Cursor", popup, "cursor").gameObject;
		Make.Add<Move>(cursor);
		Make.Add<Rotate>(cursor);
		Make.Add<MenuCursor>(cursor).Set("positionOffset", new Vector2(-90f, 0f)).Set("easeType", Interpolate.EaseType.EaseOutCubic);
		Make.Add<Move>(popup);
		Make.Add<AudioSource>(popup).Set("clip", Assets.Clip("popupSlide", 0.3f)).Set("playOnAwake", false);
		Make.Add<BasicPopup>(popup).Set("optionOffset", -30f).Set("icon", icon)
			.Set("offscreenPosition", new Vector2(0f, -800f)).Set("onscreenPosition", Vector2.zero).Set("transitionTime", 0.33f)
			.Set("enterEaseType", Interpolate.EaseType.EaseOutBack).Set("exitEaseType", Interpolate.EaseType.EaseInCubic)
			.Set("mixerGroup", Assets.Group("SFX"));
		return popup;
	}

	private static GameObject PopupOption<T>(string name) where T : PopupOption {
		GameObject go = Make.Text(name, null).gameObject;
		Make.Add<T>(go);
		return go;
	}

	// Per-player shuffled note, shot, death and match-win sounds (three blank clips each).
	private static GameObject PlayerAudioManager() {
		GameObject go = Make.Obj("PlayerAudioManager");
		PlayerAudioManager m = Make.Add<PlayerAudioManager>(go);
		foreach (string kind in new[] { "note", "shoot", "death", "matchWin" }) {
			for (int p = 0; p < 4; p++) {
				m.Set(kind + "SFX" + p, new System.Collections.Generic.List<AudioClip>(Assets.Clips(kind + p + "_", 3, 0.5f)));
			}
		}
		return go;
	}
}
