/*
 * Turns horizontal stick or keyboard menu input into left and right steps through a list of
 * CarouselItemRef entries, and passes select presses to subclasses. Update handles input only
 * between Activate and Deactivate. With playerId -1, every device is polled, and the first one to
 * press select or start pushing sideways takes the frame; otherwise only the configured player is
 * read. CycleLeft and CycleRight wrap currentItemIndex, refresh currentItemRef and raise
 * OnCarouselUpdated. The canCycle flag limits a held push to a single step.
 */
using UnityEngine;
using System.Collections.Generic;
using InControl;

public class Carousel : ListenerBehaviour
{
	public delegate void CarouselAction();
	/// <summary>
	/// Raised after each successful cycle, once currentItemRef already points at the new entry.
	/// </summary>
	public CarouselAction OnCarouselUpdated;
	
	[SerializeField]
	protected int playerId = -1;
	
	protected CarouselItemRef currentItemRef = null;
	
	/// <summary>
	/// Cleared after one step and set again when horizontal input returns to zero, so a held stick
	/// cycles only once.
	/// </summary>
	private bool canCycle = true;
	protected bool isActive = false;
	
	protected int currentItemIndex = -1;
	
	private int numDevices;
	
	protected List<CarouselItemRef> items;
	
	/// <summary>
	/// Horizontal value from the previous frame in shared mode, used to spot the frame on which a
	/// push begins.
	/// </summary>
	private float lastInputX;
	
	private InputControl selectControl;
	
	[SerializeField]
	private bool usePlayerSoundsForCycle = true;
	
	[SerializeField]
	protected GenericPlayerSoundManager playerSounds;
	
	private DeviceManager deviceManager;
	
	protected virtual void Awake()
	{
		items = new List<CarouselItemRef>();
		deviceManager = Singleton<DeviceManager>.Instance;
	}
	
	protected override void OnStart()
	{
		lastInputX = 0f;
		// The device count is read once here, so the shared-mode scan in HandleInput never looks
		// past it.
		numDevices = Singleton<DeviceManager>.Instance.NumDevices;
		
		base.OnStart();
	}
	
	protected override void AddListeners()
	{
	}
	
	private void Update()
	{
		if(!isActive)
		{
			return;
		}
	
		HandleInput();
	}
	
	protected virtual void HandleInput()
	{
		if(playerId == -1)
		{
			float inputX = 0.0f;
			int inputPlayerId = -1;
			
			selectControl = null;
			// The scan stops at the first device that presses select, starts a push (zero last
			// frame, non-zero now) or keeps one held. inputX ends as the value of the last device
			// read.
			for(int i = 0; i < numDevices; ++i)
			{
				InputDevice device = deviceManager.GetDevice(i);
				if(device == null)
				{
					continue;
				}
				
				if(device.DeviceClass == InputDeviceClass.Keyboard)
				{
					PlayerActions actionSet = Singleton<PlayerConfigManager>.Instance.GetActionSet(i);
					if(actionSet.Select.WasPressed)
					{
						Select(i);
						break;
					}
				}
				else
				{
					selectControl = device.GetControl(Singleton<PlayerConfigManager>.Instance.GetInputControlType(i, C.InputActions.Select));

					if(selectControl && selectControl.WasPressed)
					{
						Select(i);
						break;
					}
				}
			
				// Example: lastInputX is 0 and device 2 reads -0.8, so player 2 handles this
				// frame. On the next frame lastInputX is -0.8, and the scan stops without another
				// step.
				inputX = GetInputX(i);
				if(lastInputX == 0.0f && inputX != 0.0f)
				{
					inputPlayerId = i;
					break;
				}
				else if(lastInputX != 0.0f && inputX != 0.0f)
				{
					break;
				}
			}
			
			if(inputPlayerId != -1)
			{
				HandleInputFromPlayer(inputPlayerId);
			}
			
			if(lastInputX != 0.0f && inputX == 0.0f)
			{
				canCycle = true;
			}
			
			lastInputX = inputX;
		}
		else
		{
			HandleInputFromPlayer(playerId);
		}
	}
	
	/// <summary>
	/// Keyboard gives -1 or 1 only on the frame MenuLeft or MenuRight is pressed. A pad gives the
	/// left stick x with a 0.5 dead zone and falls back to the right stick, so left 0.4 and right
	/// 0.7 give 0.7.
	/// </summary>
	private float GetInputX(int playerId)
	{
		float inputX = 0.0f;
		
		InputDevice device = deviceManager.GetDevice(playerId);
		if(device.DeviceClass == InputDeviceClass.Keyboard)
		{
			PlayerActions actionSet = Singleton<PlayerConfigManager>.Instance.GetActionSet(playerId);
			
			if(actionSet.MenuLeft.WasPressed)
			{
				inputX = -1f;
			}
			else if(actionSet.MenuRight.WasPressed)
			{
				inputX = 1f;
			}
		}
		else
		{	
			inputX = device.LeftStick.Vector.x;
			if(Mathf.Abs(inputX) <= 0.5f)
			{
				inputX = 0.0f;
			}
			
			if(inputX == 0f)
			{
				inputX = device.RightStick.Vector.x;
				if(Mathf.Abs(inputX) <= 0.5f)
				{
					inputX = 0.0f;
				}
			}
		}
		
		return inputX;
	}
	
	/// <summary>
	/// Steps once per push in the direction of the sign and plays the player's cycle sound when
	/// enabled, then checks that player's select button on keyboard or pad.
	/// </summary>
	private void HandleInputFromPlayer(int playerId)
	{
		float inputX = GetInputX(playerId);
		
		if(inputX < 0.0f)
		{
			if(canCycle)
			{
				CycleLeft();
				canCycle = false;
				if(usePlayerSoundsForCycle && playerId > -1 && playerSounds != null)
				{
					playerSounds.PlaySound(playerId);
				}
			}
		}
		else if(inputX > 0.0f)
		{
			if(canCycle)
			{
				CycleRight();
				canCycle = false;
				if(usePlayerSoundsForCycle && playerId > -1 && playerSounds != null)
				{
					playerSounds.PlaySound(playerId);
				}
			}
		}
		else
		{
			canCycle = true;
		}
		
		InputDevice device = deviceManager.GetDevice(playerId);
		if(device == null)
		{
			return;
		}
		if(device.DeviceClass == InputDeviceClass.Keyboard)
		{
			PlayerActions actionSet = Singleton<PlayerConfigManager>.Instance.GetActionSet(playerId);
			
			if(actionSet.Select.WasPressed)
			{
				Select(playerId);
			}
		}
		else
		{
			InputControl inputControl = null;
			
			inputControl = device.GetControl(Singleton<PlayerConfigManager>.Instance.GetInputControlType(playerId, C.InputActions.Select));

			if(inputControl && inputControl.WasPressed)
			{
				Select(playerId);
			}
		}
	}
	
	/// <summary>
	/// Hook for subclasses, called with the index of the device that pressed select.
	/// </summary>
	protected virtual void Select(int playerId)
	{		
	}
	
	/// <summary>
	/// Takes the first entry whose text matches; with no match the index is left unchanged. Does
	/// not raise OnCarouselUpdated.
	/// </summary>
	public void SwitchToItem(string text)
	{
		for(int i = 0; i < items.Count; ++i)
		{
			if(items[i].text == text)
			{
				currentItemIndex = i;
				break;
			}
		}
		
		currentItemRef = items[currentItemIndex];
		
		RefreshCurrentItem();
	}
	
	public virtual void CycleLeft()
	{
		if(items != null && items.Count > 0)
		{
			// Wraps: with five items, index 0 moves to 4.
			if(--currentItemIndex < 0)
			{
				currentItemIndex = items.Count - 1;
			}
			
			currentItemRef = items[currentItemIndex];
			
			if(null != OnCarouselUpdated)
			{
				OnCarouselUpdated();
			}
		}
	}
	
	public virtual void CycleRight()
	{
		if(items != null && items.Count > 0)
		{
			// Wraps: with five items, index 4 moves to 0.
			if(++currentItemIndex >= items.Count)
			{
				currentItemIndex = 0;
			}
		
			currentItemRef = items[currentItemIndex];

			if(null != OnCarouselUpdated)
			{
				OnCarouselUpdated();
			}
		}
	}
	
	public void AddItem(CarouselItemRef item)
	{
		items.Add(item);
		// The first item added becomes current.
		if(currentItemIndex == -1)
		{
			currentItemIndex = 0;
		}
	}
	
	public void SetStartingItem(CarouselItemRef item)
	{
		// Items not in the list are ignored. Only the index changes; currentItemRef catches up on
		// RefreshCurrentItem or the next cycle.
		if(items.Contains(item))
		{
			currentItemIndex = items.IndexOf(item);
		}
	}
	
	public virtual void RefreshCurrentItem()
	{
		currentItemRef = items[currentItemIndex];
	}
	
	public CarouselItemRef CurrentItemRef { get { return currentItemRef; } }
	
	public virtual void Activate()
	{
		isActive = true;
	}
	
	public virtual void Deactivate()
	{
		isActive = false;
	}
}
