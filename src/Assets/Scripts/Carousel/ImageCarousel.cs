/*
 * Non-wrapping carousel of item objects under a CarouselItems container. It shows one focused
 * item, unfocused neighbours, a row of dots marking the position, and left and right triangles
 * shown only when there is more to scroll to. A cycle animates the scales of the items around the
 * current one, swaps the active dot, toggles the triangles at the ends and slides the whole
 * container by moveOffset through its Move component. Cycling is refused at either end and while
 * the container is still moving.
 */
using UnityEngine;

public class ImageCarousel : Carousel
{
	/// <summary>
	/// Index of the focused item in carouselItems, kept separately from the base list index; set to
	/// 0 in Awake.
	/// </summary>
	protected int activeItemIndex = -1;
	
	private CarouselItem currentItem;
	
	[SerializeField]
	protected Vector2 moveOffset = Vector2.zero;
	
	protected Transform itemContainer;
	protected CarouselItem[] carouselItems;
	private Move moveScript;
	
	[SerializeField]
	private GameObject carouselDotPrefab = null;
	
	[SerializeField]
	private float dotOffset = 40f;

	protected CarouselDot[] carouselDots;
	
	private Transform dotContainer;
	
	protected GameObject leftTri;
	protected GameObject rightTri;
	
	private Scale leftTriScale;
	private Scale rightTriScale;
	
	protected override void Awake()
	{
		itemContainer = transform.FindChild("CarouselItems");
		if(itemContainer != null)
		{
			// A subclass can fill carouselItems before calling base Awake; the children are
			// collected only when the field is still null.
			if(carouselItems == null)
			{
				carouselItems = itemContainer.GetComponentsInChildren<CarouselItem>();
			}
			moveScript = itemContainer.GetComponent<Move>();
		}
		
		dotContainer = transform.FindChild("MarkerDots");
		
		activeItemIndex = 0;
		
		leftTri = FindHelper.FindChildAsGameObject(transform, "LeftTri");
		leftTriScale = leftTri.GetComponent<Scale>();
		
		rightTri = FindHelper.FindChildAsGameObject(transform, "RightTri");
		rightTriScale = rightTri.GetComponent<Scale>();
		
		if(carouselItems != null && carouselItems.Length > 0)
		{
			PopulateCarouselDots();
		}
		
		base.Awake();
	}
	
	protected void PopulateCarouselDots()
	{
		// Destroys dots from an earlier call, so the method can be rerun when carouselItems
		// changes.
		if(carouselDots != null)
		{
			for(int i = 0; i < carouselDots.Length; ++i)
			{
				Destroy(carouselDots[i].gameObject);
			}
			
			carouselDots = null;
		}
		
		int numDots = carouselItems.Length;
		// Centres the row on x zero: five dots 40 apart start at -80 and end at 80.
		float xx = -(numDots - 1) * (dotOffset * 0.5f);
	
		carouselDots = new CarouselDot[numDots];
		
		for(int i = 0; i < numDots; ++i)
		{
			GameObject carouselDotInst = (GameObject)GameObject.Instantiate(carouselDotPrefab, new Vector3(xx, dotContainer.position.y, 0f), dotContainer.rotation);
			CarouselDot dot = carouselDotInst.GetComponent<CarouselDot>();
			carouselDotInst.name = "CarouselDot" + i;
			carouselDotInst.transform.parent = dotContainer;
			// x and y scale start at zero, so new dots start invisible.
			carouselDotInst.transform.localScale = new Vector3(0, 0, carouselDotInst.transform.localScale.z);
			
			if(i == activeItemIndex)
			{
				dot.Activate();
			}
			else
			{
				dot.Deactivate();
			}
			
			carouselDots[i] = dot;
			
			xx += dotOffset;
		}
	}
	
	public override void CycleRight()
	{
		if(moveScript.IsActive)
		{
			return;
		}
		
		if(activeItemIndex >= carouselItems.Length-1)
		{
			return;
		}
		
		ImageCarouselItem leftItem = null;
		ImageCarouselItem currentItem = null;
		ImageCarouselItem rightItem = null;
		ImageCarouselItem newOuterItem = null;
		
		base.CycleRight();
		
		// hide left item
		if(activeItemIndex > 0)
		{
			leftItem = (ImageCarouselItem)carouselItems[activeItemIndex-1];
			leftItem.Hide();
		}
		
		currentItem = (ImageCarouselItem)carouselItems[activeItemIndex];
		currentItem.Unfocus();
		
		rightItem = (ImageCarouselItem)carouselItems[activeItemIndex+1];
		rightItem.Focus();
		
		// The item two steps right, if there is one, grows to its unfocused size after a short
		// delay.
		if(activeItemIndex < carouselItems.Length-2)
		{
			newOuterItem = (ImageCarouselItem)carouselItems[activeItemIndex+2];
			newOuterItem.ShowIdle();
		}
		
		// Leaving the first item reveals the left triangle; reaching the last item hides the right
		// one.
		if(activeItemIndex == 0)
		{
			ShowLeftTri();
		}
		
		carouselDots[activeItemIndex].Deactivate();
		carouselDots[++activeItemIndex].Activate();
		
		if(activeItemIndex == carouselItems.Length-1)
		{
			HideRightTri();
		}
		
		// The container slides left by moveOffset from where it is now: x 0 with an offset of
		// (300, 0) targets -300.
		moveScript.TargetPos = (Vector2)itemContainer.position - moveOffset;
		moveScript.Activate();
	}
	
	/// <summary>
	/// Mirror of CycleRight: refused at index 0. Hides the outer right item, focuses the left one,
	/// idles the item two to the left and slides the container right.
	/// </summary>
	public override void CycleLeft()
	{
		if(moveScript.IsActive)
		{
			return;
		}
		
		if(activeItemIndex <= 0)
		{
			return;
		}
		
		ImageCarouselItem rightItem = null;
		ImageCarouselItem currentItem = null;
		ImageCarouselItem leftItem = null;
		ImageCarouselItem newOuterItem = null;
		
		base.CycleLeft();
		
		// hide right item
		if(activeItemIndex < carouselItems.Length-1)
		{
			rightItem = (ImageCarouselItem)carouselItems[activeItemIndex+1];
			rightItem.Hide();
		}
		
		currentItem = (ImageCarouselItem)carouselItems[activeItemIndex];
		currentItem.Unfocus();
		
		leftItem = (ImageCarouselItem)carouselItems[activeItemIndex-1];
		leftItem.Focus();
		
		if(activeItemIndex > 1)
		{
			newOuterItem = (ImageCarouselItem)carouselItems[activeItemIndex-2];
			newOuterItem.ShowIdle();
		}
		
		if(activeItemIndex == carouselItems.Length-1)
		{
			ShowRightTri();
		}
		
		carouselDots[activeItemIndex].Deactivate();
		carouselDots[--activeItemIndex].Activate();
		
		if(activeItemIndex == 0)
		{
			HideLeftTri();
		}
		
		moveScript.TargetPos = (Vector2)itemContainer.position + moveOffset;
		moveScript.Activate();
	}

	/// <summary>
	/// Cancels running scale animations and queued idle coroutines on every item; the cast requires
	/// every item to be an ImageCarouselItem.
	/// </summary>
	public override void Deactivate()
	{
		for(int i = 0; i < carouselItems.Length; ++i)
		{
			((ImageCarouselItem)carouselItems[i]).StopScale();
		}
		
		base.Deactivate();
	}

	/// <summary>
	/// Snaps the left triangle to zero scale with no animation.
	/// </summary>
	protected void ForceHideLeftTri()
	{
		leftTri.transform.localScale = Vector3.zero;
	}
	
	private void HideLeftTri() 
	{
		// EaseInBack is used for shrinking the triangles and EaseOutBack for growing them.
		leftTriScale.EaseType = Interpolate.EaseType.EaseInBack;
		leftTriScale.TargetScale = Vector2.zero;
		leftTriScale.Activate();
	}
	
	private void ShowLeftTri()
	{
		leftTriScale.EaseType = Interpolate.EaseType.EaseOutBack;
		leftTriScale.TargetScale = Vector2.one;
		leftTriScale.Activate();
	}
	
	private void HideRightTri() 
	{
		rightTriScale.EaseType = Interpolate.EaseType.EaseInBack;
		rightTriScale.TargetScale = Vector2.zero;
		rightTriScale.Activate();
	}
	
	private void ShowRightTri()
	{
		rightTriScale.EaseType = Interpolate.EaseType.EaseOutBack;
		rightTriScale.TargetScale = Vector2.one;
		rightTriScale.Activate();
	}
}
