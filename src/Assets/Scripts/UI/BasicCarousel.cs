/*
 * Extends Carousel so that the item under the ActiveItem child shows the entry of items at the
 * base class's index, and so that this item and the sprites under Indicators dim or brighten when
 * the carousel is deactivated or activated. Child lookups run before base.Awake, and cycling moves
 * the index in the base before redrawing.
 */
using UnityEngine;

/// <summary>
/// Example carousel used for screen mode buttons
/// </summary>
public class BasicCarousel : Carousel
{
    private CarouselItem currentItem;
    private tk2dSprite[] indicators;

    protected override void Awake()
    {
        Transform t = transform.FindChild("ActiveItem");
        if(t != null) { currentItem = t.GetComponent<CarouselItem>(); }

        t = transform.FindChild("Indicators");
        if (t != null) { indicators = t.GetComponentsInChildren<tk2dSprite>(); }

        base.Awake();
    }

    public override void CycleLeft()
    {
        base.CycleLeft();
        RefreshCurrentItem();
    }

    public override void CycleRight()
    {
        base.CycleRight();
        RefreshCurrentItem();
    }

    public override void RefreshCurrentItem()
    {
        if(items == null) { return; }
        // An index outside 0..items.Count-1, such as -1, leaves the shown item as it was but still
        // runs the base refresh.
        if (currentItemIndex >= 0 && currentItemIndex < items.Count)
        {
            CarouselItemRef cir = items[currentItemIndex];
            currentItem.RefreshItem(cir);
        }

        base.RefreshCurrentItem();
    }

    public override void Activate()
    {
        base.Activate();
        if(currentItem == null) { return; }
        currentItem.Alpha = 1f;
        SetIndicatorAlpha(1f);
    }

    public override void Deactivate()
    {
        base.Deactivate();
        if(currentItem == null) { return; }
        currentItem.Alpha = 0.33f;
        SetIndicatorAlpha(0.33f);
    }

    /// <summary>
    /// Indicators already on screen get their sprite alpha changed now. Those still entering,
    /// exiting or off screen get their Transition's on-screen alpha changed instead, so the value
    /// applies when they arrive. Sprites without a Transition are left alone.
    /// </summary>
    private void SetIndicatorAlpha(float a)
    {
        if (indicators == null) { return; }
        for (int i = 0; i < indicators.Length; i++)
        {
            Transition tr = indicators[i].GetComponent<Transition>();
            if(tr != null && tr.IsOnScreen)
            {
                Color c = indicators[i].color;
                c.a = a;
                indicators[i].color = c;
            }
            else if (tr != null)
            {
                tr.OnScreenAlpha = a;
            }
        }
    }
}
