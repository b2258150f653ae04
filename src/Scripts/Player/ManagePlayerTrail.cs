/*
 * Gives the player a fresh trail on spawn and removes it on death, clear or the end of a fall into
 * a hole. The serialized trail field holds the template, and the live copy is a child named
 * "Trail" so that DestroyTrail and other scripts can find it by name.
 */
using UnityEngine;

public class ManagePlayerTrail : MonoBehaviour 
{
	[SerializeField] GameObject trail;

	#region EVENT REGISTRATION
	void OnEnable ()
	{
		GetComponent<PlayerDeath>().OnPlayerDeath += DestroyTrail;
		GetComponent<PlayerDeath>().OnPlayerClear += DestroyTrail;
		GetComponent<FallIntoHole>().OnFallComplete += DestroyTrail;
		GetComponent<PlayerSpawn>().OnPlayerSpawn += CreateTrail;
	}
	
	void OnDisable ()
	{
		GetComponent<PlayerDeath>().OnPlayerDeath -= DestroyTrail;
		GetComponent<PlayerDeath>().OnPlayerClear -= DestroyTrail;
		GetComponent<FallIntoHole>().OnFallComplete -= DestroyTrail;
		GetComponent<PlayerSpawn>().OnPlayerSpawn -= CreateTrail;
	}
	#endregion

	#region INTERFACE
	public GameObject Trail
	{
		get { return trail; }
	}

	// creates a trail of appropriate colour
	public void CreateTrail ()
	{
		DestroyTrail();					// if we had an old trail hanging around... destroy it
		
		// Instantiate runs the copy's Awake before it is parented, so MatchPlayerAlpha finds no
		// parent sprite then, which is why RefreshParentSprite is called below.
		GameObject tr = (GameObject)Instantiate(trail);
		tr.transform.parent = transform;
		// The template's position is used as the offset relative to the player.
		tr.transform.localPosition = trail.transform.position;
		tr.name = "Trail";
		tr.GetComponent<MatchPlayerAlpha>().RefreshParentSprite();
	}
	
	public void DestroyTrail ()
	{
		var trail = transform.FindChild("Trail");
		if((bool)trail) Destroy(trail.gameObject);
	}
	#endregion
}
