/*
 * Endless carousel that shows the entry list across a fixed row of item objects. The slot at
 * activeItemIndex is at full alpha and the rest are at 0.33. Each cycle slides every slot by
 * moveOffset. When a slot's move finishes past an edge, it is moved to the opposite end and
 * refilled with the entry three places from the current one, so the row seems to wrap.
 * RefreshItemList pads the list to at least the slot count, and PopulateCarouselItems writes
 * entries into the slots around the current index.
 */
using UnityEngine;
using System.Collections.Generic;

public class FancyCarousel : Carousel
{
	/// <summary>
	/// Slot index shown at full alpha; it starts at the fourth slot.
	/// </summary>
	private int activeItemIndex = 3;
	
	private CarouselItemRef[] navigationItems;
	private CarouselItem[] carouselItems;
	
	private Move moveScript;
	
	private float moveOffset = 279.5f;
	
	/// <summary>
	/// How many copies of the entry list RefreshItemList made. Above 1, the same ref can sit in
	/// several slots.
	/// </summary>
	private int numRepetitions = 1;
	
	protected override void Awake()
	{
		Transform t = transform.FindChild("CarouselItems");
		if(t != null)
		{
			carouselItems = t.GetComponentsInChildren<CarouselItem>();
			moveScript = t.GetComponent<Move>();
		}
		
		base.Awake();
	}
	
	protected override void OnStart()
	{
		if(carouselItems != null)
		{
			for(int i = 0; i < carouselItems.Length; ++i)
			{
				carouselItems[i].Index = i;
				carouselItems[i].Alpha = 0.33f;
			}
			
			carouselItems[activeItemIndex].Alpha = 1.0f;
		}
	
		base.OnStart();
	}
	
	protected override void AddListeners()
	{
		listeners.Add(new Listener("MoveFinished", gameObject, "HandleMessage"));
		listeners.Add(new Listener("UndoItemSelection", gameObject, "HandleMessage"));
		listeners.Add(new Listener("ResetToDefaults", gameObject, "HandleMessage"));
	}
	
	/// <summary>
	/// MoveFinished is handled only when it comes from grandchildren (slots under the CarouselItems
	/// container). UndoItemSelection is handled only when it comes from this object's grandparent.
	/// </summary>
	public void HandleMessage(Message m)
	{
		Transform messageSource = m.MessageSource.transform;
		if(messageSource.parent.parent == transform)
		{
			if(m.MessageName == "MoveFinished")
			{
				// 838.5 is three times moveOffset and 1118 is four times it, so a slot that
				// reaches four steps right is moved to three steps left.
				if(messageSource.localPosition.x >= 1118f)
				{
					messageSource.localPosition = new Vector3(-838.5f, messageSource.localPosition.y, messageSource.localPosition.z);

					// The slot now on the far left shows the entry three before the current one,
					// with wrapping: with currentItemIndex 1 and nine refs, 1 - 3 = -2 becomes 7.
					int itemIndex = currentItemIndex - 3;
					if(itemIndex < 0)
					{
						itemIndex = items.Count + itemIndex;
					}
					
					CarouselItemRef itemRef = items[itemIndex];
					CarouselItem carouselItem = messageSource.GetComponent<CarouselItem>();
					
					carouselItem.RefreshItem(itemRef);
					// Select toggles, so it is called only when the slot's state disagrees with
					// the ref's flag, which brings them back in line.
					if(carouselItem.IsSelected != itemRef.isSelected)
					{
						carouselItem.Select();
					}
					
					ExemptionCarouselItem exemptionCarouselItem = messageSource.GetComponent<ExemptionCarouselItem>();
					if(exemptionCarouselItem != null)
					{
						exemptionCarouselItem.RefreshStrikethrough();
					}
				}
				else if(messageSource.localPosition.x <= -1118f)
				{
					messageSource.localPosition = new Vector3(838.5f, messageSource.localPosition.y, messageSource.localPosition.z);

					// Mirror case: with currentItemIndex 7 and nine refs, 7 + 3 = 10 becomes 1.
					int itemIndex = currentItemIndex + 3;
					if(itemIndex >= items.Count)
					{
						itemIndex -= items.Count;
					}
					
					CarouselItemRef itemRef = items[itemIndex];
					CarouselItem carouselItem = messageSource.GetComponent<CarouselItem>();
					carouselItem.RefreshItem(itemRef);
					if(carouselItem.IsSelected != itemRef.isSelected)
					{
						carouselItem.Select();
					}
					
					ExemptionCarouselItem exemptionCarouselItem = messageSource.GetComponent<ExemptionCarouselItem>();
					if(exemptionCarouselItem != null)
					{
						exemptionCarouselItem.RefreshStrikethrough();
					}
				}
			}
		}
		else if(m.MessageSource.transform == transform.parent.parent)
		{
			if(m.MessageName == "UndoItemSelection")
			{
				// Matches slots by displayed text, toggles them and writes the new state back to
				// the ref.
				for(int i = 0; i < carouselItems.Length; ++i)
				{
					if(carouselItems[i].Text == m.MessageValue)
					{
						carouselItems[i].Select();
						carouselItems[i].CurrentItemRef.isSelected = carouselItems[i].IsSelected;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Clears every ref's flag and toggles off each selected slot, leaving refs and slots in
	/// agreement.
	/// </summary>
	public void Reset()
	{
		for(int i = 0; i < items.Count; ++i)
		{
			items[i].isSelected = false;
		}
		
		for(int i = 0; i < carouselItems.Length; ++i)
		{
			if(carouselItems[i].IsSelected)
			{
				carouselItems[i].Select();
			}
		}
	}
	
	/// <summary>
	/// Example: three refs and seven slots raise numRepetitions to 3, giving nine refs in repeated
	/// order. Lists at least as long as the slot count are left alone.
	/// </summary>
	public void RefreshItemList()
	{
		if(items == null || items.Count <= 0)
		{
			return;
		}
		
		int itemCount = items.Count;
		int playerCount = carouselItems.Length;
		
		if(itemCount < playerCount)
		{
			while(numRepetitions * itemCount < playerCount)
			{
				++numRepetitions;
			}
		
			List<CarouselItemRef> newItems = new List<CarouselItemRef>();
			for(int i = 0; i < numRepetitions; ++i)
			{
				for(int j = 0; j < itemCount; ++j)
				{
					newItems.Add(items[j]);
				}
			}
			
			items.Clear();
			items = new List<CarouselItemRef>(newItems);
		}
	}
	
	/// <summary>
	/// Fills slots from activeItemIndex rightward with the current entry, then current+1 and so on,
	/// and then fills leftward from current-1 downward, wrapping both ways. With seven slots,
	/// activeItemIndex 3 and current 0 of nine, slots 3 to 6 show entries 0 to 3, and slots 2, 1
	/// and 0 show entries 8, 7 and 6.
	/// </summary>
	public void PopulateCarouselItems()
	{
		int itemInd = currentItemIndex;
		for(int i = activeItemIndex; i < carouselItems.Length; ++i)
		{
			CarouselItem item = carouselItems[i];
			CarouselItemRef itemRef = items[itemInd];
			
			item.RefreshItem(itemRef);
			
			++itemInd;
			if(itemInd >= items.Count)
			{
				itemInd = 0;
			}
		}
		
		itemInd = currentItemIndex - 1;
		if(itemInd < 0)
		{
			itemInd = items.Count - 1;
		}
		
		for(int i = activeItemIndex - 1; i >= 0; --i)
		{
			CarouselItem item = carouselItems[i];
			CarouselItemRef itemRef = items[itemInd];
			
			item.RefreshItem(itemRef);
			
			--itemInd;
			if(itemInd < 0)
			{
				itemInd = items.Count - 1;
			}
		}
	}
	
	/// <summary>
	/// With a repeated list the current ref may sit in several slots, so every slot holding it is
	/// toggled; otherwise only the active slot is toggled.
	/// </summary>
	protected override void Select(int playerId)
	{
		playerSounds.PlaySound(playerId);
		
		if(numRepetitions > 1)
		{
			for(int i = 0; i < items.Count; ++i)
			{
				if(i == currentItemIndex)
				{
					items[i].isSelected = !items[i].isSelected;
				}
			}
			
			for(int i = 0; i < carouselItems.Length; ++i)
			{
				if(carouselItems[i].CurrentItemRef == items[currentItemIndex])
				{
					carouselItems[i].Select();
				}
			}
		}
		else
		{
			items[currentItemIndex].isSelected = !items[currentItemIndex].isSelected;
			carouselItems[activeItemIndex].Select();
		}
		
		base.Select(playerId);
	}
	
	/// <summary>
	/// Ignored while the first slot's Move is still running, so steps cannot overlap. Steps the
	/// base index, moves the highlight one slot left with wrap (0 becomes 6 with seven slots) and
	/// slides every slot right by moveOffset.
	/// </summary>
	public override void CycleLeft()
	{
		if(carouselItems[0].GetComponent<Move>().IsActive)
		{
			return;
		}
		
		base.CycleLeft();
		
		if(--activeItemIndex < 0)
		{
			activeItemIndex = carouselItems.Length-1;
		}
		
		for(int i = 0; i < carouselItems.Length; ++i)
		{
			if(i == activeItemIndex)
			{
				carouselItems[i].Alpha = 1.0f;
			}
			else
			{
				carouselItems[i].Alpha = 0.33f;
			}
			
			carouselItems[i].SendMessage("MoveBy", new Vector2(moveOffset, 0f));
		}
	}
	
	/// <summary>
	/// Mirror of CycleLeft: the highlight moves one slot right with wrap, and the row slides left.
	/// </summary>
	public override void CycleRight()
	{
		if(carouselItems[0].GetComponent<Move>().IsActive)
		{
			return;
		}
		
		base.CycleRight();
		
		if(++activeItemIndex >= carouselItems.Length)
		{
			activeItemIndex = 0;
		}
		
		for(int i = 0; i < carouselItems.Length; ++i)
		{
			if(i == activeItemIndex)
			{
				carouselItems[i].Alpha = 1.0f;
			}
			else
			{
				carouselItems[i].Alpha = 0.33f;
			}
			
			carouselItems[i].SendMessage("MoveBy", new Vector2(-moveOffset, 0f));
		}
	}
	
	/// <summary>
	/// Slot at activeItemIndex, which shifts with every cycle.
	/// </summary>
	public CarouselItem ActiveItem { get { return carouselItems[activeItemIndex]; } }
}
