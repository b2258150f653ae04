/*
 * Fills child RuleIcons from GameData's ruleset when enabled and on each "RefreshMatchData"
 * message. Rule i goes to icon i, and icons beyond the rule count are hidden.
 */
using System.Collections.Generic;

using UnityEngine;

public class ShowAppliedRules : ListenerBehaviour {

    //Private Fields
    //--------------
    private RuleIcon[] ruleIcons;

    //Unity: Awake	
    //-------
    void Awake(){
        ruleIcons = transform.GetComponentsInChildren <RuleIcon>();
    }

    //Unity: OnEnable	
    //-------
    protected override void OnEnable(){  		
        // Every icon is shown first, and RefreshRuleIcons then hides the spares.
        for (int i = 0; i < ruleIcons.Length; i++) {
            ruleIcons[i].gameObject.SetActive (true);
        }

        RefreshRuleIcons ();

        base.OnEnable ();    
    }

    protected override void AddListeners(){
        listeners.Add (new Listener ("RefreshMatchData", gameObject, "HandleMessage"));
    }

    //Handling Event Messages
    //-----------------
    public void HandleMessage(Message m){
        if (m.MessageName == "RefreshMatchData") {
            RefreshRuleIcons ();
        }
    }

    //RefreshRuleIcons
    //---------------------
    void RefreshRuleIcons(){
        List<RuleData> rules = Singleton <GameData>.Instance.Ruleset;

        // A null ruleset leaves every icon active, as OnEnable set them.
        if (rules == null){
            return;
        }
        int rc = rules.Count;
        for (int i = 0; i < rc; i++) {
            ruleIcons [i].Anim = rules [i].Icon;
            ruleIcons [i].Text = rules [i].Name;
            ruleIcons [i].gameObject.SetActive (true);
        }

        //Clean out the spares
        for (int i = rc; i < ruleIcons.Length; i++) {
            ruleIcons [i].gameObject.SetActive (false);
        }
    }
}
