/*
 * Registers the two radial popup prefabs by resource path. Each builder makes the shared frame
 * with RadialPopup<T>, then adds its tabs with Tab under the frame's Tabs child. RadialPopup adds
 * the T component last, once the cursor, the CurrentJam label and the TransitionManager exist, and
 * hands it the cursor's icon animator. jamType 0 marks the game-change popup and 1 the sector
 * popup.
 */
using UnityEngine;

// The pause menu's radial popups (Prefabs/UI/Popups/GameChangePopup and SectorSelectPopup): a cursor turned by
// MenuLeft/MenuRight (or a stick) over tabs laid out around a circle, 45° apart counter-clockwise from the top.
public static partial class GameScene {
	/// <summary>
	/// Indexed by preset number; used by the preset tabs' labels and by CurrentJam.
	/// </summary>
	public static readonly string[] PresetStrings = { "zoom", "sync", "void", "fade" };
	public static readonly string[] SectorStrings = { "sector 0", "sector 1", "sector 2", "sector 3" };

	private static void RegisterPopups() {
		Engine.RegisterPrefab("Prefabs/UI/Popups/GameChangePopup", () => {
			GameObject popup = RadialPopup<RadialPopup>("GameChangePopup", "current jam: ", 0);
			GameObject tabs = popup.transform.FindChild("Tabs").gameObject;
			for (int i = 0; i < 4; i++) {
				// Preset tabs at 0°, 45°, 90° and 135°, then party at 180°, chaos at 225° and
				// custom at 270°, which leaves 315° empty.
				Tab(tabs, "Preset" + i, i * 45f, C.GameAction.ChangeToPreset, i, PresetStrings[i]);
			}
			// Tabs without an index pass -1 as their action value.
			Tab(tabs, "Party", 180f, C.GameAction.ChangeToParty, -1, "party");
			Tab(tabs, "Chaos", 225f, C.GameAction.ChangeToChaos, -1, "chaos");
			Tab(tabs, "Custom", 270f, C.GameAction.ReturnToCustom, -1, "custom");
			return popup;
		});
		Engine.RegisterPrefab("Prefabs/UI/Popups/SectorSelectPopup", () => {
			GameObject popup = RadialPopup<SectorSelectPopup>("SectorSelectPopup", "current sector: ", 1);
			GameObject tabs = popup.transform.FindChild("Tabs").gameObject;
			// Random takes 0°, and sectors 0-3 follow at 45° to 180°, all with the ChangeToSector
			// action.
			Tab(tabs, "Random", 0f, C.GameAction.ChangeToSector, -1, "random");
			for (int i = 0; i < 4; i++) {
				Tab(tabs, "Sector" + i, (i + 1) * 45f, C.GameAction.ChangeToSector, i, SectorStrings[i]);
			}
			return popup;
		});
	}

	private static GameObject RadialPopup<T>(string name, string jamString, int jamType) where T : RadialPopup {
		GameObject popup = Make.Obj(name);
		Make.Add<Move>(popup);
		Make.Add<AudioSource>(popup).playOnAwake = false;
		Make.Sprite("Background", popup, "radialBackground");
		// Only the sector popup gets the small Icon.
		if (typeof(T) == typeof(SectorSelectPopup)) {
			Make.Add<Scale>(Make.Sprite("Icon", popup, "smallRandom").gameObject).PauseImmune = true;
		}
		GameObject tabs = Make.Obj("Tabs", popup);
		Make.Add<Scale>(tabs).PauseImmune = true;
		Make.Add<Transition>(tabs).Set("scaleDuration", 0.16f).Set("scaleInEaseType", Interpolate.EaseType.EaseOutBack)
			.Set("scaleOutEaseType", Interpolate.EaseType.EaseInBack);

		GameObject cursor = Make.Obj("RadialCursor", popup);
		Make.Sprite("Cursor", cursor, "radialCursor");
		tk2dSpriteAnimator icon = Make.Add<tk2dSpriteAnimator>(Make.Sprite("Icon", cursor, "playerIcon").gameObject);
		Make.Add<Rotate>(cursor);
		Make.Add<RadialCursor>(cursor);

		tk2dTextMesh jam = Make.Text("CurrentJam", popup);
		jam.transform.localPosition = new Vector3(0f, -300f, 0f);
		GameObject asterisk = Make.Obj("Asterisk", jam.gameObject);
		Make.Sprite("Background", asterisk, "asterisk");
		// Five colours for the CurrentJam label.
		Color[] colors = { C.Green, C.Yellow, C.Orange, C.Red, Color.white };
		Make.Add<CurrentJam>(jam.gameObject).Set("jamType", jamType).Set("currentJamString", jamString).Set("presetStrings", PresetStrings)
			.Set("partyString", "party").Set("chaosString", "chaos").Set("customString", "custom").Set("faveString", "fave")
			.Set("sectorStrings", SectorStrings).Set("randomSectorString", "random").Set("colors", colors);

		Make.Add<TransitionManager>(popup);
		// The popup rises from 1200 below to the centre.
		Make.Add<T>(popup).Set("icon", icon).Set("offscreenPosition", new Vector2(0f, -1200f)).Set("onscreenPosition", Vector2.zero)
			.Set("enterEaseType", Interpolate.EaseType.EaseOutBack).Set("exitEaseType", Interpolate.EaseType.EaseInBack).Set("mixerGroup", Assets.Group("SFX"));
		return popup;
	}

	private static void Tab(GameObject tabs, string name, float angle, C.GameAction action, int value, string label) {
		GameObject tab = Make.Obj(name, tabs);
		tab.transform.localEulerAngles = new Vector3(0f, 0f, angle);
		Make.Sprite("Background", tab, "radialWedge");
		// Content sits 200 along the tab's rotated up axis and the hidden asterisk sits 260 along
		// it, so each label lands on the outer part of its wedge.
		GameObject content = Make.Obj("Content", tab, 0f, 200f);
		Make.Text("Label", content, label);
		GameObject asterisk = Make.Obj("Asterisk", tab, 0f, 260f);
		Make.Sprite("Background", asterisk, "asterisk");
		asterisk.SetActive(false);
		Make.Add<Scale>(tab);
		Make.Add<PopupTab>(tab).Set("action", action).Set("actionValue", value).Set("idleScale", Vector2.one)
			.Set("focusScale", new Vector2(1.2f, 1.2f)).Set("hiddenScale", Vector2.zero);
	}
}
