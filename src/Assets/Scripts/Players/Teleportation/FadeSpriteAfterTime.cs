/*
 * Fades a tk2d sprite toward targetAlpha at decayRate per second while active and raises it back
 * to full opacity while inactive. It applies the same alpha to a TrailContainer/Trail renderer's
 * material when one exists. The current game mode's round events drive activation: round start
 * activates, a won round fades back gradually, and an early match end snaps to opaque. A Teleport
 * on the same object deactivates on start and activates on finish. Because the game mode can
 * change, it moves its subscriptions from the previous mode to the new one, does nothing while
 * paused, and resets both alphas to 1 when disabled.
 */
using UnityEngine;

public class ConstantFade : MonoBehaviour {
	[SerializeField]
	private float decayRate = 1.5f;
	[SerializeField]
	private float targetAlpha;

	private ManageGameState gameState;
	private tk2dSprite sprite;
	private float alpha = 1f;
	private bool isActive;

	/// <summary>
	/// When no object named Game exists, gameState stays null and only Teleport events drive
	/// activation.
	/// </summary>
	private void Awake() {
		GameObject game = GameObject.Find("Game");
		if(game != null) {
			this.gameState = game.GetComponent<SelectGameStateManager>().GetSelectedStateManager();
		}

		this.sprite = this.GetComponent<tk2dSprite>();
	}

	private void OnEnable() {
		if(this.gameState != null){ 
			this.gameState.OnGameModeChanged += this.RefreshEventSubscriptions;

			if(this.gameState.CurrentGameMode != null) {
				this.gameState.CurrentGameMode.OnRoundStart += this.Activate;
				this.gameState.CurrentGameMode.OnRoundWon += this.GradualDeactivate;
				this.gameState.CurrentGameMode.OnEarlyMatchEnding += this.Deactivate;
			}
		}

		Teleport teleport = this.GetComponent<Teleport>();
		if(teleport != null) {
			teleport.OnTeleportStarted += this.Deactivate;
			teleport.OnTeleportFinished += this.Activate;
		}
	}

	private void OnDisable() {
		if(this.gameState != null) {
			this.gameState.OnGameModeChanged -= this.RefreshEventSubscriptions;

			if(this.gameState.CurrentGameMode != null) {
				this.gameState.CurrentGameMode.OnRoundStart -= this.Activate;
				this.gameState.CurrentGameMode.OnRoundWon -= this.GradualDeactivate;
				this.gameState.CurrentGameMode.OnEarlyMatchEnding -= this.Deactivate;
			}
		}

		Teleport teleport = this.GetComponent<Teleport>();
		if(teleport != null) {
			teleport.OnTeleportStarted -= this.Deactivate;
			teleport.OnTeleportFinished -= this.Activate;
		}

		Color color = this.sprite.color;
		color.a = 1f;
		this.sprite.color = color;

		Transform trailContainer = this.transform.FindChild("TrailContainer");

		if(trailContainer != null) {
			Transform trail = trailContainer.FindChild("Trail");

			if(trail != null) {
				GameObject trailObj = trailContainer.FindChild("Trail").gameObject;
				TrailRenderer renderer = trailObj.GetComponent<TrailRenderer>();
				Material mat = renderer.material;
				Color matColor = mat.GetColor("_Color");
				matColor.a = 1f;
				mat.SetColor("_Color", matColor);
			}
		}
	}

	/// <summary>
	/// Unhooks from PrevMode before hooking into the new mode, so handlers are not left on the old
	/// mode and no mode receives them twice.
	/// </summary>
	private void RefreshEventSubscriptions() {
		if(this.gameState.PrevMode != null) {
			this.gameState.PrevMode.OnRoundStart -= this.Activate;
			this.gameState.PrevMode.OnRoundWon -= this.GradualDeactivate;
			this.gameState.PrevMode.OnEarlyMatchEnding -= this.Deactivate;
		}

		if(this.gameState.CurrentGameMode != null) {
			this.gameState.CurrentGameMode.OnRoundStart += this.Activate;
			this.gameState.CurrentGameMode.OnRoundWon += this.GradualDeactivate;
			this.gameState.CurrentGameMode.OnEarlyMatchEnding += this.Deactivate;
		}
	}

	private void Update() {
		if(Singleton<PauseManager>.Instance.Paused) {
			return;
		}

		// Alpha is reread from the sprite each frame, so a fade continues from whatever value the
		// sprite currently has, including one set elsewhere.
		if(!this.isActive) {
			this.alpha = this.sprite.color.a;

			if(this.alpha < 1f) {
				this.UpdateDeactivatedAlpha();
				this.RefreshAlphaValues();
			}

			return;
		}

		this.alpha = this.sprite.color.a;

		// Once the alpha reaches 0, the sprite and trail stop being updated.
		if(this.alpha > 0f) {
			this.UpdateAlpha();
			this.RefreshAlphaValues();
		}
	}

	private void UpdateAlpha() {
		// With decayRate 1.5 at 60 frames per second, about 0.025 is removed per frame, so a fade
		// from 1 to a targetAlpha of 0 takes about 0.67 seconds.
		this.alpha -= this.decayRate * Time.deltaTime;

		// Clamps at targetAlpha so the fade stops there instead of overshooting.
		if(this.alpha < this.targetAlpha) {
			this.alpha = this.targetAlpha;
		}
	}

	private void UpdateDeactivatedAlpha() {
		// Rises at the same rate as it decays and stops at 1.
		this.alpha += this.decayRate * Time.deltaTime;

		if(this.alpha > 1f) {
			this.alpha = 1f;
		}
	}

	private void RefreshAlphaValues() {
		Color color = this.sprite.color;
		color.a = this.alpha;
		this.sprite.color = color;

		Transform trailContainer = this.transform.FindChild("TrailContainer");

		if(trailContainer != null) {
			Transform trail = trailContainer.FindChild("Trail");

			if(trail != null) {
				GameObject trailObj = trailContainer.FindChild("Trail").gameObject;
				TrailRenderer renderer = trailObj.GetComponent<TrailRenderer>();
				Material mat = renderer.material;
				Color matColor = mat.GetColor("_Color");
				matColor.a = this.alpha;
				mat.SetColor("_Color", matColor);
			}
		}
	}

	/// <summary>
	/// Leaves the current alpha unchanged, so Update raises it back to 1 gradually.
	/// </summary>
	public void GradualDeactivate() {
		if(this.sprite != null) {
			this.isActive = false;
		}
	}

	/// <summary>
	/// Unlike GradualDeactivate, this sets the sprite and trail fully opaque immediately.
	/// </summary>
	public void Deactivate() {
		if(this.sprite != null) {
			Color color = this.sprite.color;
			color.a = 1f;
			this.sprite.color = color;
			this.isActive = false;
		}

		Transform trailContainer = this.transform.FindChild("TrailContainer");

		if(trailContainer) {
			GameObject trailObj = trailContainer.FindChild("Trail").gameObject;
			TrailRenderer renderer = trailObj.GetComponent<TrailRenderer>();
			Material mat = renderer.material;
			Color matColor = mat.GetColor("_Color");
			matColor.a = 1f;
			mat.SetColor("_Color", matColor);
		}
	}

	public void Activate() {
		this.isActive = true;
	}
}
