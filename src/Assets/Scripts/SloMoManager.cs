/*
 * Slows global game time in proportion to how many living registered players are thrusting.
 * AddPlayer subscribes to each player's thrust, death and spawn events, and RemovePlayer
 * unsubscribes them and rolls back its counts. Thrust starts and stops change the thrusting list,
 * while deaths and spawns adjust a dead-player counter. Each thrust change recomputes the target
 * scale and restarts ShiftTime, which eases Time.timeScale toward that target over timeShiftDelay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SloMoManager : MonoBehaviour
{
	//----------------
	//     Fields
	//----------------

	//Constants
	private const float DefaultTimeScale = 1.0f;
	
	
	//Member fields
	private float timeScaleDecrement;

	private List<GameObject> players;
	private List<GameObject> thrustingPlayers;
	
	private int deadPlayers;
	
	
	//Editor fields
	[SerializeField]
	private float minimumTimeScale = 0.5f;
	[SerializeField]
	private float timeShiftDelay = 0.66f;
	
	
	private float targetTimeScale = DefaultTimeScale;
	
	
	
	//----------------
	//    Methods
	//----------------

	void Awake()
	{
		this.players = new List<GameObject>();
		this.thrustingPlayers = new List<GameObject>();
	}
	
	
	
	public void AddPlayer(GameObject player)
	{
		PlayerThrust pt = player.GetComponentInChildren<PlayerThrust>();
		PlayerDeath pd = player.GetComponentInChildren<PlayerDeath>();
		PlayerSpawn ps = player.GetComponentInChildren<PlayerSpawn>();
		
		pt.OnSpecificThrustStart += AddThrustingPlayer;
		pt.OnSpecificThrustStop += RemoveThrustingPlayer;
		pd.OnSpecificPlayerDeath += HandlePlayerDeath;
		ps.OnPlayerSpawn += HandlePlayerSpawn;

		this.players.Add(player);
	}
	
	public void RemovePlayer(GameObject player)
	{
		PlayerThrust pt = player.GetComponentInChildren<PlayerThrust>();
		PlayerDeath pd = player.GetComponentInChildren<PlayerDeath>();
		PlayerSpawn ps = player.GetComponentInChildren<PlayerSpawn>();
		
		pt.OnSpecificThrustStart -= AddThrustingPlayer;
		pt.OnSpecificThrustStop -= RemoveThrustingPlayer;
		pd.OnSpecificPlayerDeath -= HandlePlayerDeath;
		ps.OnPlayerSpawn -= HandlePlayerSpawn;
		
		// A player whose renderer is hidden is counted as dead, so the counter is lowered to keep
		// it in step with the shrinking players list.
		if(!pd.GetComponent<Renderer>().enabled && this.deadPlayers > 0)
		{
			this.deadPlayers--;
		}
		this.players.Remove(player);
		RemoveThrustingPlayer(player);
	}
	
	private void AddThrustingPlayer(GameObject player)
	{
		// Stopping the running ramp first means the new one starts from the current
		// Time.timeScale.
		StopCoroutine("ShiftTime");
		
		this.thrustingPlayers.Add(player);
		CalculateTargetTimeScale();
		
		StartCoroutine("ShiftTime");
	}
	
	private void RemoveThrustingPlayer(GameObject player)
	{
		if(this.thrustingPlayers.Contains(player))
		{
			StopCoroutine("ShiftTime");
			
			this.thrustingPlayers.Remove(player);
			CalculateTargetTimeScale();
			
			StartCoroutine("ShiftTime");
		}
	}
	
	private void HandlePlayerDeath(GameObject player)
	{
		this.deadPlayers++;
		
		RemoveThrustingPlayer(player);
	}
	
	private void HandlePlayerSpawn()
	{
		if(this.deadPlayers > 0)
		{
			this.deadPlayers--;
		}
	}
	
	private void CalculateTargetTimeScale()
	{
		// The guard keeps the division below from dividing by zero when every player is dead.
		if(this.players.Count > 0 && this.deadPlayers != this.players.Count)
		{
			float totalDifference = DefaultTimeScale - this.minimumTimeScale;
			// Each living player gets an equal share of the slowdown. With minimum 0.5 and two
			// living players, the share is 0.25, so one thrusting player gives 0.75 and two give
			// 0.5.
			float timeScaleDelta = totalDifference / (this.players.Count - this.deadPlayers);
			this.targetTimeScale = DefaultTimeScale - (timeScaleDelta * this.thrustingPlayers.Count);
		}
		else
		{
			this.targetTimeScale = DefaultTimeScale;
		}
	}
	
	private IEnumerator ShiftTime()
	{
		float startTimeScale = Time.timeScale;
		float deltaTimeScale = startTimeScale - this.targetTimeScale;
		
		float elapsed = 0.0f;
		while(elapsed < this.timeShiftDelay)
		{
			Time.timeScale = startTimeScale - (deltaTimeScale * (elapsed / this.timeShiftDelay));
			yield return null;
			// Dividing by timeScale turns scaled frame time back into real time, so the ramp lasts
			// timeShiftDelay real seconds even while slowed.
			elapsed += (Time.deltaTime / Time.timeScale);
		}
		
		Time.timeScale = this.targetTimeScale;
	}
}
