using UnityEngine;

/// <summary>
/// This class controls the shift grid sprite that shows under the player ship.
/// 
/// It hides when the player dies.
/// </summary>
public class PlayerShield : MonoBehaviour
{
	public delegate void PlayerShieldAction();
    public PlayerShieldAction OnShieldShown;
    public PlayerShieldAction OnShieldHidden;
	

	// Connections 
	private GameObject player;
	private PlayerSpawn playerSpawn;
	private PlayerDeath playerDeath;
	private MeshRenderer renderer;
	private tk2dSprite sprite;
	
	private bool isActive = false; // Specifically, the ship is not dying or undergoing STIC
	private Color originalColor = Color.white;



	private void Awake()
	{
		// Requires a parent object. The ship renderer, spawn and death components are all looked
		// up from that parent.
		player = transform.parent.gameObject;
		playerSpawn = player.GetComponentInChildren<PlayerSpawn>();
		playerDeath = player.GetComponentInChildren<PlayerDeath>();
		renderer = GetComponent<MeshRenderer>();
		sprite = GetComponent<tk2dSprite>();
        // Captured once so that Show can restore the original tint.
        originalColor = sprite.color;
	}
	
	private void OnDisable()
	{
        // Deactivate removes the handlers added in Activate, so spawn and respawn events cannot
        // show a disabled shield.
        Deactivate();
	}
	
	/// <summary>
	/// Subscribes this object to events that effect the visibility state of the shield also shows the shield.
	/// </summary>
	public void Activate()
	{
		// Each call adds another copy of every handler below, and one Deactivate removes only one
		// copy.
		isActive = true;
		
		// Start visible if the ship is visible
		if (player.GetComponent<MeshRenderer>().enabled) 
		{
			Show();
		}
		
		// Connect to events
		if (playerSpawn != null) 
		{
			playerSpawn.OnPlayerSpawn += Show;
		}
		
		if (playerDeath != null) 
		{
			playerDeath.OnPlayerDeath += Hide;
			playerDeath.OnPlayerClear += Hide;
		}
		
		if (player.GetComponentInChildren<FallIntoHole>() != null) 
		{
			player.GetComponentInChildren<FallIntoHole>().OnFallComplete += Hide;
		}
		
		if (player.GetComponentInChildren<TimedRespawn>() != null) 
		{
			player.GetComponentInChildren<TimedRespawn>().OnRespawn += Show;
		}
	}
	
	/// <summary>
	/// Unsubscribes the object from events that affect its visibility state and hides the shield.
	/// </summary>
	public void Deactivate()
	{
		if (playerSpawn != null) 
		{
			playerSpawn.OnPlayerSpawn -= Show;
		}
		
		if (playerDeath != null) 
		{
			playerDeath.OnPlayerDeath -= Hide;
			playerDeath.OnPlayerClear -= Hide;
		}
		
		// These lookups must find the same components that Activate subscribed to, or those
		// handlers stay attached.
		if (player.GetComponentInChildren<FallIntoHole>() != null) 
		{
			player.GetComponentInChildren<FallIntoHole>().OnFallComplete -= Hide;
		}
		
		if (player.GetComponentInChildren<TimedRespawn>() != null) 
		{
			player.GetComponentInChildren<TimedRespawn>().OnRespawn -= Show;
		}
		
		// Hiding before clearing isActive means OnShieldHidden is raised while IsActive is still
		// true.
		Hide();
		isActive = false;
	}
	
	/// <summary>
	/// Show the shield mesh.
	/// </summary>
	public void Show()
	{
	 	// Without a MeshRenderer, Show does nothing, and OnShieldShown is not raised.
	 	if (renderer != null) 
		{
	        renderer.enabled = true;
	        sprite.color = originalColor;
	        if (OnShieldShown != null) {
	            OnShieldShown();
	        }
	    }
	}
	
	/// <summary>
	/// Hide the shield mesh.
	/// </summary>
	public void Hide()
	{
	    renderer.enabled = false;
	    if (OnShieldHidden != null) {
	        OnShieldHidden();
	    }
	}
	
	/// <summary>
	/// Gets a value indicating whether the shield mesh is shown (visible).
	/// </summary>
	public bool IsShown
	{
		get { return renderer.enabled; }
	}
	
	/// <summary>
	/// Gets a value indicating whether the shield has been activated (specifically, because of the game is not in STIC or the player is not dying).
	/// </summary>
	public bool IsActive
	{
		get { return isActive; }
	}
}
