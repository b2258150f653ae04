using UnityEngine;

/// <summary>
/// Manages and activates party boxes and breaking each of their corners
/// </summary>
public class ManagePartyBoxes : ManagePartyRuleObject 
{	
	// Container for references to each box's burst behaviors
	BurstAndFall[] boxBreaks = null;
	
	/// <summary>
	/// Attempt to fix a tk2d problem that removes references to these objects on replay
	/// will probably be obviated in the next tk2d release
	/// </summary>
	private void OnEnable()
	{
		this.boxBreaks = null;
	}
	
	/// <summary>
	/// Sets the correct party boxes to active
	/// </summary>
	/// <param name='numRules'>
	/// Num rules.
	/// </param>
	public override void SetPartyRuleObjectGroupActive(int numRules)
	{
		base.SetPartyRuleObjectGroupActive(numRules);
		if(activePartyObjectGroup != null)
		{
			// Refreshed whenever a group is picked, so the breaks act on that group's children.
			this.boxBreaks = activePartyObjectGroup.GetComponentsInChildren<BurstAndFall>();
		}
	}
	
	/// <summary>
	/// Breaks the box with a specified index, box zero is the first box that would be broken
	/// <param name='index'>
	/// the box at this number
	/// </param>
	/// </summary>
	public void BreakBox(int index)
	{
		// Each box owns two BurstAndFall entries, so the box count is half the array length. For
		// example, 8 entries give boxes 0 to 3, and any higher index is ignored.
		if(index < this.boxBreaks.Length / 2)
		{
			// Box n uses entries 2n and 2n+1, so the pairing follows the order in which
			// GetComponentsInChildren returned them.
			int iTopLeft = index * 2;
			int iBottomRight = iTopLeft + 1;
				
			boxBreaks[iTopLeft].Activate();
			boxBreaks[iBottomRight].Activate();
		}
	}
}
