/*
 * Holds this player's numeric ID and finds its spawn point by the object name "PlayerSpawn"
 * followed by the ID; ID 2, for example, looks up "PlayerSpawn2". The ID is -1 unless it is set in
 * the inspector or through AssignPlayerID.
 */
using UnityEngine;

public class PlayerData : MonoBehaviour
{
	#region CACHED VARIABLES
	[SerializeField] int playerId = -1;
	Transform spawnPoint;
	#endregion
	
	#region CACHING
	void Start ()
	{
		RefreshSpawnPoint();
	}
	#endregion
	
	#region PROPERTIES
	public int PlayerID
	{
		get { return playerId; }
	}
	
	public Transform SpawnPoint
	{
		get
		{
			// The lookup is lazy, so if no matching object exists the field stays null and the
			// search is repeated on every access.
			if (spawnPoint == null)
			{
				RefreshSpawnPoint();
			}
			return spawnPoint;
		}
	}
	#endregion
	
	#region INTERFACE
	public void RefreshSpawnPoint ()
	{
		GameObject startPoint = GameObject.Find("PlayerSpawn" + playerId);
		if (startPoint != null)
		{
			spawnPoint = startPoint.transform;
		}
	}
	
	/// <summary>
	/// Changing the ID does not clear the cached spawn point, so RefreshSpawnPoint must be called
	/// to match the new ID.
	/// </summary>
	public void AssignPlayerID (int newId)
	{
		playerId = newId;
	}
	#endregion
}
