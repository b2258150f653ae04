using UnityEngine;
using System.Collections;

/// <summary>
/// Party prep is a state in which the game can add random rules on start up.
/// This is start-up only, other party rule UP events like taunts or item pickups
/// are different.
/// </summary>
public class PartyPrep : InGameMenu 
{	
	// Party Wheel Reference
	[SerializeField]
	private PartyWheel partyWheel;
	
	// Ref to the animation that breaks party boxes
	[SerializeField]
	private ManagePartyBoxes partyBoxManager;
	
	// Ref to the announcement
	[SerializeField]
	private ManagePartyRuleObject partyRuleInfoManager;
		
	// delay between each box breaking
	[SerializeField]
	private float boxBreakDelay = 0.16f;
	
	// local tracker for num rule boxes to wheel's direction
	private int numRules = -1;
	
	/// <summary>
	/// Wire events to the state
	/// </summary>
	private void OnEnable()
	{		
		// A preset choice hides the menu directly; a random ruleset runs the box sequence first.
		partyWheel.OnPresetSelected += Hide;
		partyWheel.OnRandomRulesetSelected += QueuePartyBoxes;
		
		// Hiding the box group marks the end of the random-rule sequence, and that in turn hides
		// this menu.
		this.partyBoxManager.OnActiveGroupHidden += Hide;
	}
	
	/// <summary>
	/// Release events
	/// </summary>
	private void OnDisable()
	{
		partyWheel.OnRandomRulesetSelected -= QueuePartyBoxes;
		partyWheel.OnPresetSelected -= Hide;
		
		this.partyBoxManager.OnActiveGroupHidden -= Hide;
	}
	
	/// <summary>
	/// Triggers the wheel to spin
	/// </summary>
	protected override void FinishShowing()
	{	
		partyWheel.StartSpin();
		base.FinishShowing();//must work on the base after it sets the activetransitionmanager
	}
	
	/// <summary>
	/// Sets up the party box bar to show the correct boxes after the wheel hides itself
	/// </summary>
	/// <param name='numBoxes'>
	/// Number rule boxes to show.
	/// </param>
	private void QueuePartyBoxes(int numBoxes)
	{	
		// Both managers must pick their groups first, because Show, Show(index) and BreakBox act
		// only on the active group.
		partyBoxManager.SetPartyRuleObjectGroupActive(numBoxes);
		partyRuleInfoManager.SetPartyRuleObjectGroupActive(numBoxes);
		
		// Subscribe before Hide so the end of the wheel's exit is caught; ShowPartyBoxes detaches
		// this handler again.
		this.partyWheel.TransitionManager.OnComplete += this.ShowPartyBoxes;		
		this.partyWheel.Hide();
		
		// Sets how many break steps BreakBoxes runs; BreakBox and Show(index) ignore indices
		// beyond what their group holds.
		numRules = numBoxes;
	}
	
	/// <summary>
	/// Fires when the party wheel is completely hidden
	/// </summary>
	private void ShowPartyBoxes()
	{
		this.partyWheel.TransitionManager.OnComplete -= this.ShowPartyBoxes;				
		this.partyBoxManager.OnActiveGroupShown += QueueBoxBreaks;		
		this.partyBoxManager.Show();		
	}
	
	/// <summary>
	/// Callback when the boxes are finished showing on the client
	/// </summary>
	private void QueueBoxBreaks()
	{	
		this.partyBoxManager.OnActiveGroupShown -= QueueBoxBreaks;
		// The coroutines are started by name, so renaming any of these methods means updating the
		// strings too.
		StartCoroutine("StartBoxBreaks");
	}
	
	/// <summary>
	/// Cool our heels for the portion of the box transition that we don't want to show before we start breaking the boxes
	/// </summary>
	/// <returns>
	/// nothing
	/// </returns>
	private IEnumerator StartBoxBreaks()
	{	
		// the box description shows about 1/3 of the way through the box transition
		float elapsed = 0.0f;
		// Time is added after each yield, so at least one frame passes even for a zero wait.
		while(elapsed < 0.66f)
		{
			yield return null;			
			elapsed += Time.deltaTime;
		}
		
		StartCoroutine("BreakBoxes");
	}
	
	/// <summary>
	/// Break the boxes, on an interval, one at a time
	/// we don't know how many we are breaking, but we do
	/// have a reference to the manager and we can break accordingly
	/// </summary>
	/// <returns>
	/// A coroutine.
	/// </returns>
	private IEnumerator BreakBoxes()
	{					
		// one at a time, break each box and show the description
		for(int i = 0; i < numRules; ++i)
		{
			partyBoxManager.BreakBox(i);
			partyRuleInfoManager.Show(i);

			float elapsed = 0.0f;
			// With the default 0.16 and 5 rules, the last box breaks about 0.64 seconds after the
			// first.
			while(elapsed < boxBreakDelay)
			{
				yield return null;			
				elapsed += Time.deltaTime;
			}		
		}
		
		StartCoroutine("QueueHide");
	}
	
	/// <summary>
	/// Cool our heels for a moment then hide the indicator and party boxes
	/// </summary>
	/// <returns>
	/// nothing
	/// </returns>
	private IEnumerator QueueHide()
	{
		// after three seconds, animate everything off
		float elapsed = 0.0f;
		while(elapsed < 3.0f)
		{
			yield return null;			
			elapsed += Time.deltaTime;
		}
		
		// Hiding the box manager raises OnActiveGroupHidden, which this menu wired to Hide in
		// OnEnable.
		partyBoxManager.Hide();
		partyRuleInfoManager.Hide();
	}
}
