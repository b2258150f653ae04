/*
 * Menu option that lets the player pick a whole number from a carousel of its text forms. On start
 * it finds the child Carousel, deactivates it and fills it with every value from minValue to
 * maxValue in steps of increment. Focus turns the carousel on and off, and Value parses the
 * current item's text back to an int, or gives -1 without a carousel.
 */
using InControl;
using UnityEngine;

public class IntCarouselMenuOption : BasicMenuOption
{
	private Carousel carousel;

	#region Fields
	[SerializeField]
	private int startValue        = 5;

	[SerializeField]
	private int minValue          = 1;

	[SerializeField]
	private int maxValue          = 10;

	[SerializeField]
	private int increment         = 1;
	#endregion

	protected override void OnStart()
	{
		base.OnStart();
		// Find the carousel component.
		Transform carouselTransform = transform.FindChild("Carousel");
		if (carouselTransform != null)
		{
			this.carousel = carouselTransform.GetComponent<Carousel>();
			this.carousel.Deactivate();
		}

		PopulateItemRefs();
	}

	public void Reset()
	{
		carousel.SwitchToItem(startValue.ToString());
	}

	#region Helpers
	private void PopulateItemRefs()
	{
		// With 1, 10 and 3 the items are 1, 4, 7 and 10; a startValue the steps never reach, such
		// as 5 here, sets no starting item.
		for (int i = minValue; i <= maxValue; i += increment)
		{
			CarouselItemRef newItemRef = new CarouselItemRef();
			newItemRef.text = i.ToString();

			this.carousel.AddItem(newItemRef);

			if (i == startValue)
			{
				this.carousel.SetStartingItem(newItemRef);
			}
		}

		this.carousel.RefreshCurrentItem();
	}
	#endregion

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

	#region Properties
	public int Value
	{
		get
		{
			if (this.carousel != null)
			{
				return int.Parse(this.carousel.CurrentItemRef.text);
			}
			else
			{
				return -1;
			}
		}
	}
	#endregion
}
