/*
 * Builds the custom-rules, new-fave, edit-fave, faves, save-slot, sector/stage select and party
 * menus under the MenuManager, and a faves and a saves context on every panel. Build loads the
 * rule groups and the names of "rule" unlocks from text assets into static fields, then creates
 * each menu through AddMenu. AddMenu runs a content callback (RuleMenu's grids, StageSelectContent
 * or PartyContent) before FinishMenu attaches the menu's components. Build must run before the
 * other helpers, because they read the static fields it sets.
 */
using System.Collections.Generic;
using UnityEngine;

// MainMenuScene's custom-rules, faves, stage/sector select and party menus.
public static partial class MainMenuScene {
	/// <summary>
	/// Implements the partial hook MainMenuScene.Build calls, passing both managers on to
	/// RuleMenus.Build.
	/// </summary>
	static partial void AddRuleMenus(GameObject menuManager, GameObject panelManager) {
		RuleMenus.Build(menuManager, panelManager);
	}

	/// <summary>
	/// The static fields are set by Build and read by the helpers it calls, so the helpers only
	/// work after Build has run.
	/// </summary>
	private static class RuleMenus {
		/// <summary>
		/// Used for fades, scale-ins and the carousel slide, so they all share one duration.
		/// </summary>
		private const float FadeTime = 0.16f;

		/// <summary>
		/// Parent of every menu AddMenu creates.
		/// </summary>
		private static GameObject menuManager;
		private static List<RuleGroupData> ruleGroups;
		/// <summary>
		/// Kept in file order with duplicates; a rule's position here decides from which grid on it
		/// appears.
		/// </summary>
		private static List<string> ruleUnlocks;

		public static void Build(GameObject manager, GameObject panelManager) {
			menuManager = manager;
			// If the asset is missing, Resources.Load returns null and reading .text throws, so
			// the scene build stops here.
			ruleGroups = RuleDataContainer.Load(((TextAsset)Resources.Load("Data/rules")).text).ruleGroups;
			ruleUnlocks = new List<string>();
			foreach (UnlockCriteriaData unlock in UnlockCriteriaContainer.Load(((TextAsset)Resources.Load("Data/unlocks")).text).data) {
				if (unlock.Type == "rule") {
					ruleUnlocks.Add(unlock.Name);
				}
			}

			// The only rule menu with a Play row (play = true); Faves sits on its third prompt.
			RuleMenu<CustomMenu>("CustomMenu", "custom", Prompt.Faves, false, true);
			// faves and saves are kept so each panel's fave slot can reference the menu it serves.
			FavesMenu faves = AddMenu<FavesMenu>("FavesMenu", "faves", Panel.State.Panel, Prompt.None, Prompt.None, null);
			SavesMenu saves = AddMenu<SavesMenu>("SavesMenu", "save to which fave?", Panel.State.Panel, Prompt.None, Prompt.None, null);
			RuleMenu<CreateFaveMenu>("CreateFaveMenu", "new fave", Prompt.Save, false, false);
			// Title is null because edit mode adds four per-slot titles inside the content
			// instead.
			RuleMenu<EditFaveMenu>("EditFaveMenu", null, Prompt.Save, true, false);
			AddMenu<StageSelectMenu>("StageSelectMenu", "pick a sector", Panel.State.Divider, Prompt.None, Prompt.None, StageSelectContent);
			SliderMenuOption[] sliders = null;
			// The callback runs synchronously inside AddMenu, so sliders is filled before the Set
			// chain reads it; the array order is rounds, time, respawns.
			AddMenu<PartyMenu>("PartyMenu", "party", Panel.State.Divider, Prompt.None, Prompt.None, menu => sliders = PartyContent(menu))
				.Set("pointSlider", sliders[0]).Set("timeSlider", sliders[1]).Set("respawnSlider", sliders[2]);

			// Panels come in hierarchy order, so panel i becomes fave i + 1.
			Panel[] panels = panelManager.GetComponentsInChildren<Panel>();
			for (int i = 0; i < panels.Length; i++) {
				// Each slot gets a FavesMenu context (favesMenu set, savesMenu null) and a
				// SavesMenu context (the reverse); the arrays are label and message pairs.
				FaveSlot(panels[i].gameObject, "FavesMenu", i, faves, null,
					new[] { "create", "CreateFave" }, new[] { "play", "StartFaveGame", "edit", "EditFave", "erase", "EraseFave" });
				FaveSlot(panels[i].gameObject, "SavesMenu", i, null, saves,
					new[] { "save here", "SaveFave" }, new[] { "overwrite", "OverwriteFave" });
			}
		}

		// A menu under the MenuManager: its title, its content, then FinishMenu. Back pops every one of them.
		private static T AddMenu<T>(string name, string title, Panel.State state, Prompt action3, Prompt action4, System.Action<GameObject> content) where T : Menu {
			// Requires menuManager, which Build sets first.
			GameObject go = Make.Obj(name, menuManager);
			if (title != null) {
				// With no durations given, Appear slides the title 60 units and fades it over 0.16
				// s.
				Appear(Make.Text("Title", go, title).gameObject, 0f, 60f).transform.localPosition = new Vector3(0f, 300f, 0f);
			}
			if (content != null) {
				content(go);
			}
			// Every menu built here gets Back as its second prompt.
			T menu = FinishMenu<T>(go, state, Prompt.Back, action3, action4);
			if (state == Panel.State.Panel) {
				// finishes entering after the panels have opened, so the focused panel's options activate (as PresetMenu)
				menu.GetComponent<TransitionManager>().Set("enterDelay", 0.5f);
			}
			return menu;
		}

		// Custom, create-fave and edit-fave: the unpossible prompt, the focused rule's info and one grid of rule toggles per
		// number of rule unlocks (MenuOptions0..N); rows: mandatory-group alternatives, rules open from the start, unlocked rules.
		private static void RuleMenu<T>(string name, string title, Prompt action3, bool edit, bool play) where T : Menu {
			// Rule menus always use the Divider panel state and Reset as the fourth prompt.
			AddMenu<T>(name, title, Panel.State.Divider, action3, Prompt.Reset, menu => {
				if (edit) {
					// One title per fave slot, all at the same spot.
					for (int i = 0; i < 4; i++) {
						Appear(Make.Text("Title" + i, menu, "edit fave " + (i + 1)).gameObject, 0f, 60f).transform.localPosition = new Vector3(0f, 300f, 0f);
					}
				}
				// the prompt's transitions sit one level down, out of the menu's own
				GameObject prompt = Make.Obj("UnpossiblePrompt", menu, 0f, -300f);
				GameObject shown = Make.Obj("Prompt", prompt);
				Appear(Make.Text("Text", shown, "unpossible!").gameObject, 0f, 0f, fade: FadeTime);
				Make.Add<TransitionManager>(shown);
				// One prompt and, below, one RuleInfo are shared by every toggle of every grid in
				// the menu.
				UnpossiblePrompt unpossible = Make.Add<UnpossiblePrompt>(prompt);

				GameObject info = Make.Obj("RuleInfo", menu, 0f, -200f);
				Appear(Make.Sprite("Icon", info).gameObject, 0f, 0f, fade: FadeTime).transform.localPosition = new Vector3(-300f, 0f, 0f);
				Appear(Make.Text("RuleName", info).gameObject, 0f, 0f, fade: FadeTime);
				Appear(Make.Text("Description", info).gameObject, 0f, 0f, fade: FadeTime).transform.localPosition = new Vector3(0f, -40f, 0f);
				Make.Add<TransitionManager>(info);
				RuleInfo ruleInfo = Make.Add<RuleInfo>(info);

				// The loop runs inclusively, so there are Count + 1 grids: with 3 rule unlocks it
				// builds MenuOptions0 to MenuOptions3.
				for (int unlocks = 0; unlocks <= ruleUnlocks.Count; unlocks++) {
					GameObject options = Make.Obj("MenuOptions" + unlocks, menu, -360f, 180f);
					List<GameObject> rows = new List<GameObject> { Make.Obj("Row0", options), Make.Obj("Row1", options, 0f, -120f) };
					// Row2 holds the unlocked locked rules, so grid 0 has no Row2.
					if (unlocks > 0) {
						rows.Add(Make.Obj("Row2", options, 0f, -240f));
					}
					foreach (RuleGroupData group in ruleGroups) {
						// In a mandatory group, rule 0 is the default, so only the alternatives
						// from index 1 get toggles.
						for (int i = group.IsMandatory ? 1 : 0; i < group.rules.Count; i++) {
							RuleData rule = group.rules[i];
							int unlock = ruleUnlocks.IndexOf(rule.Signal);
							// A locked rule appears only if its unlock is among the first
							// `unlocks` names. Example: in grid 2 a rule at index 1 shows and one
							// at index 2 does not. A locked rule with no unlock (-1) never shows.
							if (rule.Locked && (unlock < 0 || unlock >= unlocks)) {
								continue;
							}
							// Mandatory alternatives go to Row0 even when locked. Other rules go
							// to Row2 if locked, otherwise Row1.
							GameObject row = group.IsMandatory ? rows[0] : rule.Locked ? rows[2] : rows[1];
							GameObject toggle = Make.Sprite(rule.Signal, row).gameObject;
							// The toggle is the row's newest child, so the third toggle sits at x
							// = 300.
							toggle.transform.localPosition = new Vector3(150f * toggle.transform.GetSiblingIndex(), 0f, 0f);
							GameObject solution = Make.Obj("UnpossibleSolutionIcon", toggle, 0f, 50f);
							Appear(Make.Sprite("Icon", solution, "unpossibleSolution").gameObject, 0f, 0f, fade: FadeTime);
							Make.Add<TransitionManager>(solution);
							FinishOption<RuleToggle>(toggle).Set("ruleSignal", rule.Signal).Set("unpossiblePrompt", unpossible).Set("ruleInfo", ruleInfo)
								.Set("defaultRuleSignal", group.IsMandatory ? group.rules[0].Signal : string.Empty);
						}
					}
					if (play) {
						// The Play row follows the last rule row: with Row0 to Row2 it becomes
						// Row3 at y = -360.
						GameObject row = Make.Obj("Row" + rows.Count, options, 0f, -120f * rows.Count);
						FinishOption<BasicMenuOption>(Make.Text("Play", row, "play").gameObject, "StartCustomGame");
					}
					// the grid's cursor (last child) follows the focused toggle
					GameObject cursor = Make.Sprite("Cursor", options, "cursor").gameObject;
					Make.Add<Move>(cursor);
					Make.Add<Rotate>(cursor);
					// Sits 50 units below the focused toggle.
					Make.Add<MenuCursor>(cursor).Set("positionOffset", new Vector2(0f, -50f)).Set("easeType", Interpolate.EaseType.EaseOutCubic);
					Make.Add<TransitionManager>(options);
					Make.Add<MenuOptionManager2D>(options).Set("playerSounds", Sounds);
					Make.Add<RefreshCustomRuleset>(options);
					Make.Add<ResetRuleToggles>(options);
					if (edit) {
						Make.Add<PretoggleRuleIcons>(options);
					}
					// Every grid is left inactive here.
					options.SetActive(false);
				}
			});
		}

		// A fave slot's context on a panel (shown while the named menu is current): slot icon, the fave's rule icons, and
		// the options for an empty slot and for a saved one (name, message pairs).
		private static void FaveSlot(GameObject panel, string menuName, int index, FavesMenu faves, SavesMenu saves, string[] emptyOptions, string[] fullOptions) {
			GameObject context = Make.Obj(menuName, panel);
			// Panel index 0 is titled "fave 1".
			Make.Add<PanelData>(context).Set("panelTitle", "fave " + (index + 1)).Set("panelIndex", index);

			GameObject icon = Make.Obj("PanelIcon", context);
			Make.Sprite("EmptyIndicator", icon, "faveEmpty").color = new Color(0.93f, 0.3f, 0.5f);
			Make.Text("Text", icon, (index + 1).ToString());
			Make.Add<FaveSlotIcon>(icon).Set("favesMenu", faves).Set("savesMenu", saves);

			GameObject rules = Make.Obj("FaveRules", context, 0f, 100f);
			GameObject holder = Make.Obj("Icons", rules);
			// Eight rule icon slots stacked 50 units apart.
			for (int i = 0; i < 8; i++) {
				Make.Sprite("Rule" + i, holder).transform.localPosition = new Vector3(0f, -50f * i, 0f);
			}
			Appear(holder, 0f, 0f, scale: FadeTime);
			Make.Add<TransitionManager>(rules);
			Make.Add<FaveRules>(rules).Set("favesMenu", faves).Set("savesMenu", saves);

			GameObject menu = Make.Obj("Menu", context, 0f, -200f);
			foreach (string[] list in new[] { emptyOptions, fullOptions }) {
				// The lists are compared by reference, so the empty-slot list gets the
				// EmptyMenuOptionManager name.
				GameObject options = Options(menu, list == emptyOptions ? "EmptyMenuOptionManager" : "MenuOptionManager", 0f, 0f);
				for (int i = 0; i < list.Length; i += 2) {
					// Only the object name is capitalised; the shown text stays lowercase. An
					// empty label would make list[i][0] throw.
					GameObject option = Make.Text(char.ToUpper(list[i][0]) + list[i].Substring(1), options, list[i]).gameObject;
					// i steps by 2, so the options sit 70 apart: 0, -70, -140.
					option.transform.localPosition = new Vector3(0f, -35f * i, 0f);
					FinishOption<BasicMenuOption>(option, list[i + 1]);
				}
				// Without its own TransitionManager, the list has no fading cursor of its own.
				FinishOptions(options, -60f, transition: false);
			}
			Make.Add<FavesPanelMenu>(menu).Set("favesMenu", faves).Set("savesMenu", saves);
			// Starts inactive like the preset contexts.
			context.SetActive(false);
		}

		// The sector carousel (random + unlocked sectors) and the secret stage carousel, from one item and one dot prefab.
		private static void StageSelectContent(GameObject menu) {
			// Built once and shared as the item prefab of both carousels; the dot prefab below is
			// shared the same way.
			GameObject item = Engine.BuildAsset(() => {
				GameObject go = Make.Obj("CarouselItem");
				GameObject image = Make.Obj("Image", go);
				Make.Sprite("BackgroundSprite", image);
				Make.Sprite("ForegroundSprite", image);
				Make.Text("Text", go).transform.localPosition = new Vector3(0f, -160f, 0f);
				Appear(go, 0f, 0f, scale: FadeTime);
				Make.Add<ImageCarouselItem>(go).Set("unfocusedScale", new Vector2(0.6f, 0.6f))
					.Set("easeInType", Interpolate.EaseType.EaseOutBack).Set("easeOutType", Interpolate.EaseType.EaseInCubic);
				return go;
			});
			GameObject dot = Engine.BuildAsset(() => {
				GameObject go = Make.Obj("CarouselDot");
				Make.Sprite("Foreground", go, "carouselDot");
				Appear(go, 0f, 0f, scale: FadeTime);
				Make.Add<CarouselDot>(go).Set("idleColor", new Color(1f, 1f, 1f, 0.33f));
				return go;
			});
			Carousel<SectorCarousel>(menu, "SectorCarousel", item, dot, "sectorIconBackground");
			// The stage carousel starts hidden behind the sector carousel.
			Carousel<StageSelectCarousel>(menu, "StageCarousel", item, dot, "stageThumbnailBackground").SetActive(false);
		}

		private static GameObject Carousel<T>(GameObject menu, string name, GameObject item, GameObject dot, string background) where T : ImageCarousel {
			GameObject go = Make.Obj(name, menu);
			GameObject items = Make.Obj("CarouselItems", go);
			Make.Add<Move>(items).Set("duration", FadeTime).Set("EaseType", Interpolate.EaseType.EaseOutCubic);
			Make.Add<TransitionManager>(items);
			Make.Add<TransitionManager>(Make.Obj("MarkerDots", go, 0f, -240f));
			foreach (string tri in new[] { "LeftTri", "RightTri" }) {
				GameObject triangle = Make.Sprite(tri, go, "triangle").gameObject;
				// The arrows flank the focused item at ±260.
				triangle.transform.localPosition = new Vector3(tri == "LeftTri" ? -260f : 260f, 0f, 0f);
				Appear(triangle, 0f, 0f, scale: FadeTime);
			}
			Make.Add<TransitionManager>(go);
			// Items are spaced 400 units apart.
			Make.Add<T>(go).Set("carouselItemPrefab", item).Set("carouselDotPrefab", dot).Set("backgroundSpriteName", background)
				.Set("moveOffset", new Vector2(400f, 0f)).Set("playerSounds", Sounds);
			return go;
		}

		// Rounds-to-win, time-limit (minutes) and respawn sliders, the start option, and the party wheel.
		private static SliderMenuOption[] PartyContent(GameObject menu) {
			GameObject options = Options(menu, "MenuOptions", -300f, 180f);
			// The sliders are 70 units apart. Respawns may go to 0, while rounds and minutes start
			// at 1.
			SliderMenuOption[] sliders = {
				AddSliderOption(options, "RoundsToWin", "rounds to win", "rounds", 1f, 10f, 0f),
				AddSliderOption(options, "TimeLimit", "time limit", "minutes", 1f, 10f, -70f),
				AddSliderOption(options, "Respawns", "respawns", "lives", 0f, 10f, -140f)
			};
			// Start sits one more step down, at -210.
			FinishOption<BasicMenuOption>(OptionObject(options, "Start", "let's party", -210f), "StartPartyGame");
			FinishOptions(options, -60f);
			Wheel(menu).transform.localPosition = new Vector3(400f, 0f, 0f);
			// Build maps these by position to pointSlider, timeSlider and respawnSlider.
			return sliders;
		}

		// The party wheel: 8 wedges round a spinning hub, presets 0-3 between chaos rule counts 4-7 (what PartyPrep spins in a game).
		private static PartyWheel Wheel(GameObject parent) {
			GameObject wheel = Make.Obj("PartyWheel", parent);
			// A separate tick sound manager, shared by all eight wedges.
			GenericPlayerSoundManager ticks = Make.Add<GenericPlayerSoundManager>(Make.Obj("Ticks", wheel))
				.Set("playerClips", Assets.Clips("wheelTick", 4, 0.1f)).Set("mixerGroup", Assets.Group("SFX"));
			GameObject hub = Make.Obj("Wedges", wheel);
			Appear(hub, 0f, 0f, scale: 0.33f);
			Make.Add<Rotate>(hub);
			// Spin resistance ranges from 180 to 360.
			Make.Add<SpinAndStop>(hub).Set("minResistance", 180f).Set("maxResistance", 360f);
			for (int i = 0; i < 8; i++) {
				// Even steps take indices 0 to 3 and odd steps take 4 to 7: i = 0..7 gives 0, 4,
				// 1, 5, 2, 6, 3, 7, so the two kinds alternate.
				int index = i % 2 == 0 ? i / 2 : 4 + i / 2;
				GameObject wedge = Make.Obj("Wedge" + index, hub);
				// Each wedge is turned 45 degrees from the previous one; Wedge4 sits at 45
				// degrees.
				wedge.transform.localEulerAngles = new Vector3(0f, 0f, i * 45f);
				tk2dSprite background = Make.Sprite("Background", wedge, "partyWedge" + index);
				background.color = new Color(0.45f, 0.45f, 0.5f);
				Make.Add<ScaleYoyo>(wedge).Set("enterDuration", 0.16f).Set("exitDuration", 0.16f);
				Make.Add<PartyWedge>(wedge).Set("colorScript", Make.Add<ChangeColor>(background.gameObject)).Set("wedgeIndex", index)
					.Set("playerSounds", ticks).Set("focusColor", Color.white);
			}
			// Added after all wedges exist under the hub.
			Make.Add<PartyWedgeManager>(hub);
			Make.Add<TransitionManager>(wheel);
			// The caller positions the returned wheel's object.
			return Make.Add<PartyWheel>(wheel);
		}
	}
}
