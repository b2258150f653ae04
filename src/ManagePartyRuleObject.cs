using UnityEngine;

/// <summary>
/// Manages any group of objects that should be shown during the PartyPrep state
/// </summary>
public class ManagePartyRuleObject : MonoBehaviour
{	
	public delegate void PartyObjectManagerAction();
	
	// Fires when the currently active group has been shown
	public PartyObjectManagerAction OnActiveGroupShown;
	
	// Fires when the currently active group has been hidden
	public PartyObjectManagerAction OnActiveGroupHidden;
	
	// Container for our object groups
	protected Transform[] partyRuleObjectGroups;

	// Currently active party rule group show/hide controller
	protected TransitionManager activePartyObjectGroup;
	
	/// <summary>
	/// populate partyRuleObjectGroups with each object group the game expects
	/// to send to PartyPrep
	/// </summary>
	protected void Awake()
	{				
		// Each direct child is one object group, and child order decides which rule count selects
		// which group.
		partyRuleObjectGroups = new Transform[transform.childCount];
		for(int i = 0; i < transform.childCount; ++i)
		{
			partyRuleObjectGroups[i] = transform.GetChild(i);
		}
	}
	
	/// <summary>
	/// Sets the party rule object group active.
	/// </summary>
	/// <param name='numRules'>
	/// the number of rules, which selects the object group to set active, as expected from the Wheel state
	/// </param>
	public virtual void SetPartyRuleObjectGroupActive(int numRules)
	{		
		// Four rules select the first child; for example, 6 rules select child 2. Counts outside
		// the child range leave the previous active group in place.
		int ind = numRules - 4;		
		if(ind >= 0 && ind < partyRuleObjectGroups.Length)
		{		
			Transform partyRuleObjectGroup = partyRuleObjectGroups[ind];		
			partyRuleObjectGroup.gameObject.SetActive(true);			
			// Only the chosen group is activated here; FinishHiding deactivates it again.
			activePartyObjectGroup = partyRuleObjectGroup.GetComponent<TransitionManager>();
		}
	}
	
	/// <summary>
	/// Shows the currently active part rule object group
	/// </summary>
	public void Show()
	{		
		if(activePartyObjectGroup != null)
		{
			activePartyObjectGroup.StartEnter();
			// FinishShowing detaches this handler, so it runs once per Show call.
			activePartyObjectGroup.OnComplete += FinishShowing;
		}
	}
	
	/// <summary>
	/// Simply call StartEnter on the transition manager
	/// the transition manager should be on one of the child elements
	/// reasonable as are all implementations of this class
	/// </summary>
	/// <param name='index'>
	/// Index.
	/// </param>
	public void Show(int index)
	{
		// An index past the group's TransitionManagers is ignored, so callers may step through
		// more indices than there are entries.
		if(activePartyObjectGroup != null && index < activePartyObjectGroup.TransitionManagers.Count)
		{
			activePartyObjectGroup.TransitionManagers[index].StartEnter();		
		}
	}
	
	/// <summary>
	/// Function executed when we are complete showing
	/// </summary>
	private void FinishShowing()
	{	
		// Detach before raising so that a later transition completing does not call this handler
		// again.
		activePartyObjectGroup.OnComplete -= FinishShowing;
		
		if(OnActiveGroupShown != null)
		{
			OnActiveGroupShown();
		}		
	}
	
	/// <summary>
	/// Hide the current object group
	/// </summary>
	public void Hide()
	{	
		if(this.activePartyObjectGroup != null)
		{
			activePartyObjectGroup.StartExit();
			activePartyObjectGroup.OnComplete += FinishHiding;
		}
	}

	/// <summary>
	/// Fires when the hide animation is finished
	/// </summary>
	private void FinishHiding()
	{
		if(activePartyObjectGroup != null)
		{
			activePartyObjectGroup.OnComplete -= FinishHiding;
			// The group is deactivated before OnActiveGroupHidden is raised, so listeners already
			// see it inactive.
			activePartyObjectGroup.gameObject.SetActive(false);
			
			if(OnActiveGroupHidden != null)
			{
				OnActiveGroupHidden();
			}
		}
	}
}
