/*
 * Sets up a player's components for the current ruleset each time the selected game state manager
 * raises OnMatchStart. Reset first returns every rule-driven behaviour and collision response to
 * its default: deadly hits and bullets, no sync, stealth, holes, clones, reflectors or reverse
 * thrust. EnableActiveRules then turns on whatever each rule signal in GameData's ruleset calls
 * for. Collision handlers are reached on parent objects, and the other behaviours are on this
 * object.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(SyncThrust))]
[RequireComponent(typeof(ConstantFade))]
[RequireComponent(typeof(MakeVisibleOnShot))]
public class ManagePlayerRules : MonoBehaviour {

	private ManageGameState gameState;

	/// <summary>
	/// Without a Game object no manager is found, and the rules are never applied automatically.
	/// </summary>
	private void Awake() {
		GameObject gameObject = GameObject.Find("Game");
		if(gameObject != null) {
			gameState = gameObject.GetComponent<SelectGameStateManager>().GetSelectedStateManager();
		}
	}

	private void OnEnable() {
		if(gameState != null) {
			// OnMatchStart is raised on entering the StartMatch state, so the rules are set before
			// each match runs.
			gameState.OnMatchStart += EnableActiveRules;
		}
	}

	private void OnDisable() {
		if(gameState != null) {
			gameState.OnMatchStart -= EnableActiveRules;
		}
	}

	public void Reset() {
		GetComponent<ConstantFade>().enabled = false;
		GetComponent<MakeVisibleOnShot>().enabled = false;
		GetComponent<SyncThrust>().enabled = false;
		GetComponent<ManageSyncSpeed>().enabled = false;
		GetComponent<SyncShoot>().enabled = false;
		GetComponent<ShootBullet>().SyncShotsEnabled = false;
		GetComponent<ShootBullet>().BulletType = C.BulletType.Deadly;
		GetComponent<ShowSyncMarker>().enabled = false;
		GetComponent<FallIntoHole>().enabled = false;
		GetComponent<SpawnHole>().enabled = false;
		GetComponent<PlayerGravityPull>().enabled = false;
		GetComponent<DropPlayerClones>().enabled = false;
		GetComponent<AdrenalineBoost>().enabled = false;
		GetComponent<CreateReflectorWall>().enabled = false;
		GetComponent<CreatePointInStickyLine>().enabled = false;
		GetComponent<SplatEffect>().enabled = false;
		GetComponent<PlayerThrust>().ReverseThrust = false;
		// Stealth hides the refill effect, so Reset turns it back on.
		transform.FindChild("Icon").FindChild("RefillEffect").gameObject.SetActive(true);
		GetComponentInParent<HandlePlayerHit>().CollisionResponse = C.PlayerCollisionResponse.Die;
		GetComponentInParent<HandleBulletHit>().CollisionResponse = C.BulletCollisionResponse.Die;
		GetComponentInParent<HandleObstacleHit>().CollisionResponse = C.PlayerCollisionResponse.Die;
		ShowShield(false);
	}

	public void EnableActiveRules() {
		Reset();
		List<RuleData> ruleset = GameData.Instance.Ruleset;
		// Signals apply in order, so a later conflicting one, such as bounce bullets after deadly
		// bullets, wins; unknown signals change nothing.
		for(int i = 0; i < ruleset.Count; i++) {
			EnableRule(ruleset[i].Signal);
		}
	}

	public void EnableRule(string rule) {
		if(rule == "deadly bullet") {
			GetComponentInParent<HandleBulletHit>().CollisionResponse = C.BulletCollisionResponse.Die;
			GetComponent<ShootBullet>().BulletType = C.BulletType.Deadly;
		} else if(rule == "bounce bullet") {
			GetComponentInParent<HandleBulletHit>().CollisionResponse = C.BulletCollisionResponse.Knockback;
			GetComponent<ShootBullet>().BulletType = C.BulletType.Bouncy;
		} else if (rule == "sync thrust") {
			GetComponent<SyncThrust>().enabled = true;
			GetComponent<ShowSyncMarker>().enabled = true;
			GetComponent<ManageSyncSpeed>().enabled = true;
		} else if(rule == "sync shot") {
			GetComponent<SyncShoot>().enabled = true;
			GetComponent<ShootBullet>().SyncShotsEnabled = true;
		} else if(rule == "naked") {
			GetComponentInParent<HandlePlayerHit>().CollisionResponse = C.PlayerCollisionResponse.Die;
		} else if(rule == "shielded") {
			// Knockback on player hits goes with a visible shield, which Reset deactivates again.
			GetComponentInParent<HandlePlayerHit>().CollisionResponse = C.PlayerCollisionResponse.Knockback;
			ShowShield(true);
		} else if(rule == "stealth") {
			GetComponent<ConstantFade>().enabled = true;
			GetComponent<MakeVisibleOnShot>().enabled = true;
			// The refill effect is hidden while stealth is active.
			transform.FindChild("Icon").FindChild("RefillEffect").gameObject.SetActive(false);
		} else if(rule == "deadly walls") {
			GetComponentInParent<HandleObstacleHit>().CollisionResponse = C.PlayerCollisionResponse.Die;
		} else if(rule == "bounce walls") {
			GetComponentInParent<HandleObstacleHit>().CollisionResponse = C.PlayerCollisionResponse.Knockback;
		} else if(rule == "holes") {
			GetComponent<FallIntoHole>().enabled = true;
			GetComponent<SpawnHole>().enabled = true;
			GetComponent<PlayerGravityPull>().enabled = true;
		} else if(rule == "adrenaline shots") {
			GetComponent<AdrenalineBoost>().enabled = true;
		} else if(rule == "clones") {
			GetComponent<DropPlayerClones>().enabled = true;
		} else if(rule == "reflectors") {
			GetComponent<CreateReflectorWall>().enabled = true;
		} else if(rule == "sticky lines") {
			GetComponent<CreatePointInStickyLine>().enabled = true;
			GetComponent<SplatEffect>().enabled = true;
		} else if(rule == "reverse thrust") {
			GetComponent<PlayerThrust>().ReverseThrust = true;
		} 
	}

	/// <summary>
	/// Turns the three line children on or off together.
	/// </summary>
	private void ShowLines(bool show) {
		transform.FindChild("Line0").gameObject.SetActive(show);
		transform.FindChild("Line1").gameObject.SetActive(show);
		transform.FindChild("Line2").gameObject.SetActive(show);
	}

	private void ShowShield(bool show) {
		if(show) {
			GetComponentInChildren<PlayerShield>().Activate();
		} else {
			GetComponentInChildren<PlayerShield>().Deactivate();
		}
	}
}
