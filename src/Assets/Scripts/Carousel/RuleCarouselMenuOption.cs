/*
 * Expandable menu option whose content holds a FancyCarousel listing every rule from RuleManager,
 * used to toggle rule exemptions. On start the carousel is found inside content, deactivated and
 * filled, then content is hidden until the option expands. Selecting the active item exempts its
 * rule if it is not yet exempt and is allowed to be, removes the exemption if it is, and otherwise
 * sends UndoItemSelection with the rule name.
 */
using UnityEngine;
using InControl;

public class RuleCarouselMenuOption : ExpandableMenuOption
{
	private FancyCarousel carousel;

	protected override void OnStart()
	{
		base.OnStart();
		// Find the carousel component.
		Transform carouselTransform = this.content.transform.FindChild("FancyCarousel");
		if (carouselTransform != null)
		{
			this.carousel = carouselTransform.GetComponent<FancyCarousel>();
			this.carousel.Deactivate();
		}

		PopulateItemRefs();

		this.content.SetActive(false);
	}


	#region Focus

	public override void Focus()
	{
		base.Focus();
		if (this.carousel != null)
		{
			this.carousel.Activate();
		}
	}

	public override void Unfocus()
	{
		base.Unfocus();

		if (this.carousel != null)
		{
			this.carousel.Deactivate();
		}
	}
	#endregion

	#region Selection
	protected override void Select(int playerId)
	{
		// Selection does nothing while the content is collapsed, so a select press only acts on
		// the expanded list.
		if (!this.content.activeInHierarchy)
		{
			return;
		}

		RuleManager ruleManager = Singleton<RuleManager>.Instance;
		// Rules are matched by the item's text, which PopulateItemRefs sets to the rule name.
		ExemptionCarouselItem selectedItem = (ExemptionCarouselItem)this.carousel.ActiveItem;

		// Attempt to add a new exemption
		if (!ruleManager.IsRuleExempt(selectedItem.Text))
		{
			if (ruleManager.CanRuleBeExempt(selectedItem.Text))
			{
				ruleManager.ExemptRule(selectedItem.Text);
			}
			else
			{	// If we can't exempt it, refresh the selection.
				Messenger.SendToListeners(new Message(gameObject, "UndoItemSelection", selectedItem.Text));
			}
		}
		else
		{	// Remove an exemption
			ruleManager.UnexemptRule(selectedItem.Text);
		}
	}

	#endregion

	#region Helpers

	// Create item refs for the carousel
	private void PopulateItemRefs()
	{
		RuleManager ruleManager = Singleton<RuleManager>.Instance;

		int numRules = ruleManager.NumRules;
		for (int i = 0; i < numRules; i++)
		{
			RuleData rule = ruleManager.GetRule(i);
			
			CarouselItemRef newItemRef = new CarouselItemRef();
			newItemRef.backgroundSprite = "empty";
			newItemRef.foregroundSprite = "ruleIconBulletKill";
			newItemRef.foregroundAnimation = rule.Icon;
			newItemRef.text = rule.Name;
			
			this.carousel.AddItem(newItemRef);
		}
		
		this.carousel.RefreshItemList();
		this.carousel.PopulateCarouselItems();
		this.carousel.RefreshCurrentItem();
	}
	#endregion
}
