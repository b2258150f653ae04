/*
 * Menu option that lets the player pick one text value from a carousel. Awake finds the child
 * Carousel and copies the inspector strings into a list; OnStart deactivates the carousel and adds
 * one entry per string, and AddString appends new ones later. While enabled it relays the
 * carousel's update event through OnCarouselUpdated, Value returns the current entry's text, and
 * FindItem steps right until the wanted text is current.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using InControl;

public class StringCarouselMenuOption : BasicMenuOption
{
    private Carousel carousel;

    [SerializeField]
    private string[] strings;
    private List<string> stringList;
    
    #region Delegate
    public StringCarouselMenuOptionAction OnCarouselUpdated;
    
    public delegate void StringCarouselMenuOptionAction();
    #endregion

    #region Init
    protected override void Awake()
    {
        Transform carouselTransform = transform.FindChild("Carousel");
        if (carouselTransform != null)
        {
            this.carousel = carouselTransform.GetComponent<Carousel>();
        }

        // The copy lets AddString grow the list without changing the serialized array.
        this.stringList = new List<string>(strings);
        base.Awake();
    }

    protected override void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps the relay active only while the
        // object is enabled.
        this.carousel.OnCarouselUpdated += HandleCarouselUpdate;
    }

    protected override void OnDisable()
    {
        this.carousel.OnCarouselUpdated -= HandleCarouselUpdate;
    }

    protected override void OnStart()
    {
        base.OnStart();
        if (this.carousel != null)
        {
            this.carousel.Deactivate();
        }

        PopulateItemRefs();
    }
    #endregion

    #region Helper
    public void Reset()
    {
        // Needs at least one string; the first one is the reset target.
        carousel.SwitchToItem(this.stringList[0]);
    }
    
    public void AddString(string newString)
    {
        // Duplicates are ignored, which keeps each text unique so FindItem and Value can identify
        // an entry by its text.
        if(this.stringList.Contains(newString))
        {
            return;
        }

        stringList.Add(newString);
        CarouselItemRef newItemRef = new CarouselItemRef();
        newItemRef.text = newString;
        this.carousel.AddItem(newItemRef);
        this.carousel.RefreshCurrentItem();
    }

    private void PopulateItemRefs()
    {
        int numStrings = this.stringList.Count;
        for (int i = 0; i < numStrings; i++)
        {
            CarouselItemRef newItemRef = new CarouselItemRef();
            newItemRef.text = stringList[i];
            
            this.carousel.AddItem(newItemRef);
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

    public override void Activate()
    {
        // The carousel is only switched on if this option has focus, while Deactivate switches it
        // off unconditionally.
        if(this.IsFocused)
        {
            this.carousel.Activate();
        }
        base.Activate();
    }

    
    public override void Deactivate()
    {
        this.carousel.Deactivate();
        base.Deactivate();
    }
    #endregion

    #region Finding
    public void FindItem(string item)
    {
        if (this.carousel != null)
        {
            string initial = this.carousel.CurrentItemRef.text;
            if (initial == item)
            {
                return;
            }

            // If the wanted text never appears, the loop ends only when the starting text is
            // current again, leaving the carousel where it began.
            do
            {
                this.carousel.CycleRight();
            }
            while(this.carousel.CurrentItemRef.text != item && this.carousel.CurrentItemRef.text != initial);
        }
    }
    #endregion

    private void HandleCarouselUpdate()
    {
        if(OnCarouselUpdated != null)
        {
            OnCarouselUpdated();
        }
    }

    #region Properties
    public string Value
    {
        get
        {
            if (this.carousel != null)
            {
                return this.carousel.CurrentItemRef.text;
            }
            else
            {
                return string.Empty;
            }
        }
    }
    #endregion
}
