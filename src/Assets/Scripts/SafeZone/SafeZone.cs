/*
 * Places a pooled marker at a player's position and grows its child "Image" sprite to full size,
 * tinted by that player's ID. Setting Player stores the player and picks the color at once, so
 * Player must be set before Spawn, which reads the player's position and then activates this
 * object and starts the scale animation.
 */
using UnityEngine;

public class SafeZone : MonoBehaviour {

	//----------------
	//     Fields
	//----------------

	//Member fields
	private tk2dSprite sprite;
	private Scale scaleScript;
	private GameObject currentPlayer;

	//Editor fields
	[SerializeField]
	private float spawnScaleDuration = 0.33f;
	[SerializeField]
	private Interpolate.EaseType spawnEaseType;
	[SerializeField]
	private Color[] colors; //Bind these colors to the player



	//----------------
	//    Methods
	//----------------

	void Awake () {
		this.sprite = FindHelper.FindComponentInChild<tk2dSprite>(this.transform, "Image");
		this.scaleScript = this.sprite.GetComponent<Scale>();
	}

	private void RefreshSpriteColor(Color newColor)
	{
		this.sprite.color = newColor;
	}

	public void Spawn()
	{
		//Move to the player's position, keeping the current z
		Vector3 newPosition = this.currentPlayer.transform.position;
		this.transform.position = new Vector3(newPosition.x, newPosition.y, this.transform.position.z);

		this.gameObject.SetActive(true);

		//Animate
		this.scaleScript.duration = this.spawnScaleDuration;
		this.scaleScript.EaseType = this.spawnEaseType;
		// The Scale component animates from the sprite's present scale to one; pooled instances
		// have that scale set to zero.
		this.scaleScript.TargetScale = Vector2.one;
		this.scaleScript.Activate();
	}

	//Lookup the correct color based on the parent
	private void SetColorFromCurrentPlayer()
	{
		if(this.currentPlayer != null)
		{
			int id = currentPlayer.GetComponentInChildren<PlayerData>().PlayerID;
			// IDs outside the colors array leave the sprite's current color unchanged; with three
			// colors, an ID of 3 keeps whatever color the sprite had.
			if(id >= 0 && id < colors.Length)	
			{
				this.sprite.color = colors[id];
			}
		}
	}

	public GameObject Player
	{
		get
		{
			return this.currentPlayer;
		}
		set
		{
			this.currentPlayer = value;
			this.SetColorFromCurrentPlayer();
		}
	}
}
