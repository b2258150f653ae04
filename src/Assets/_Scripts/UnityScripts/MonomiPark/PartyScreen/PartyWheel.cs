/*
 * Turns the wedge chosen by the wheel into the game's ruleset. Wedges below index 4 load a preset
 * ruleset and raise OnPresetSelected; others load a chaos ruleset and raise
 * OnRandomRulesetSelected. The selection handler is hooked only while this component is enabled.
 */
using UnityEngine;

public class PartyWheel : MonoBehaviour {

	public delegate void PartyWheelAction();
	public delegate void RandomRuleAction(int numRules);
	public PartyWheelAction OnPresetSelected;
	public RandomRuleAction OnRandomRulesetSelected;

	private PartyWedgeManager wedges;
	private TransitionManager transition;
	private GameData gameData;
	private RuleManager rules;

	void Awake() {
		wedges = GetComponentInChildren<PartyWedgeManager>();
		transition = GetComponent<TransitionManager>();
		gameData = GameData.Instance;
		rules = RuleManager.Instance;
	}

	void OnEnable() {
		wedges.OnWedgeSelected += HandleWedgeSelected;
	}

	void OnDisable() {
		wedges.OnWedgeSelected -= HandleWedgeSelected;
	}

	public void StartSpin() {
		wedges.Spin();
	}

	public void Hide() {
		transition.StartExit();
	}

	private void HandleWedgeSelected(PartyWedge wedge) {
		if(wedge.IsPresetWedge) {
			gameData.Ruleset = rules.GetPresetRuleset(wedge.WedgeIndex);
			if(OnPresetSelected != null) { OnPresetSelected(); }

		}
		else {
			gameData.Ruleset = rules.GetChaosRuleset(wedge.WedgeIndex);
			// The handler receives the wedge index itself, which is 4 or more on this branch.
			if(OnRandomRulesetSelected != null) { OnRandomRulesetSelected(wedge.WedgeIndex); }
		}
	}

	public TransitionManager TransitionManager {
		get { return transition; }
	}
}
