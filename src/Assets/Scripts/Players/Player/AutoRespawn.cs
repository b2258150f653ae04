/*
 * Respawns the player through PlayerSpawn about 0.33 seconds after PlayerDeath raises its death
 * event, and listens for that event only while enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PlayerData))]
public class AutoRespawn : MessageBehaviour {
	private PlayerData playerData;
	private PlayerSpawn playerSpawn;

	private void Awake() {
		this.playerData = this.GetComponent<PlayerData>();
		this.playerSpawn = this.GetComponent<PlayerSpawn>();
	}

	private void OnEnable() {
		this.GetComponent<PlayerDeath>().OnPlayerDeath += this.Respawn;
	}

	private void OnDisable() {
		this.GetComponent<PlayerDeath>().OnPlayerDeath -= this.Respawn;
	}

	private void Respawn() {
		this.StartCoroutine("QueueRespawn");		
	}

	private IEnumerator QueueRespawn() {
		float elapsed = 0f;
		float duration = 0.33f;

		// Frame time is only added after the first yield, so the spawn happens on the first frame
		// at or past 0.33 seconds.
		while(elapsed < duration) {
			yield return null;
			elapsed += Time.deltaTime;
		}

		this.playerSpawn.Spawn();
	}
}
