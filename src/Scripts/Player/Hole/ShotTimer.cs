/*
 * Shows a player's shot readiness as a sprite whose scale drains when any of the four shoot events
 * fires and then refills over the reload time. Deplete eases the scale to 0 over 0.08 s, Fill then
 * eases it from 0 to 1 in fillingColor, and FinishFill sets fullColor and returns to Idle. It also
 * hands out fill sounds from a shuffled bag.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShotTimer : MonoBehaviour {
	private enum ShotTimerState {
		Idle = 0, Depleting, Exhausted, Filling
	}

	private const float DepleteTime = 0.08f;

	public int playerId = -1;
	public AudioClip[] fillSFX;
	public Color fillingColor = Color.white;
	[SerializeField] private Color fullColor = Color.white;

	public Interpolate.EaseType fillEaseType;
	public Interpolate.EaseType depleteEaseType;
	public AudioClip invalidSFX;

	private float rechargeTime = 0f;

	private EaseParams fillParams;
	private Interpolate.Function easingFunction;
	private ShotTimerState state = ShotTimerState.Idle;
	private List<AudioClip> rndFillSFX;
	private ShootBullet shootScript;
	private tk2dSprite sprite;

	void Awake() {
		shootScript = transform.parent.GetComponentInParent<ShootBullet>();
		sprite = GetComponent<tk2dSprite>();
	}

	void Start() {
		fillParams = new EaseParams();
		state = ShotTimerState.Idle;
		
		rndFillSFX = new List<AudioClip>();
		PopulateSFXList();
	}
	
	void OnEnable() {
		shootScript.OnShoot += Deplete;
		shootScript.OnCloneShoot += Deplete;
		shootScript.OnSyncMasterShoot += Deplete;
		shootScript.OnSyncDummyShoot += Deplete;
	}

	void OnDisable() {
		shootScript.OnShoot -= Deplete;
		shootScript.OnCloneShoot -= Deplete;
		shootScript.OnSyncMasterShoot -= Deplete;
		shootScript.OnSyncDummyShoot -= Deplete;
	}


	void Update() {
		if (Singleton<PauseManager>.Instance.Paused)
			return;
		
		switch (state) {
		case ShotTimerState.Idle:
		case ShotTimerState.Exhausted:
			break;
			
		case ShotTimerState.Depleting:
			UpdateFill();
			
			// Fill is called only from here, so a refill always follows a finished drain.
			if (fillParams.Elapsed >= fillParams.Duration)
				Fill();
			break;
		case ShotTimerState.Filling:
			UpdateFill();
			
			if (fillParams.Elapsed >= fillParams.Duration)
				FinishFill();
			break;
		}
		
	}
	
	void Shake(Vector3 power) {
		ScreenShake shake = transform.parent.GetComponent<ScreenShake>();
		shake.Shake(power);
	}
	
	void Fill() {
		if (state == ShotTimerState.Filling)
			return;
	
		Color c = fillingColor;
		c.a = sprite.color.a;
		sprite.color = c;

		Reload reload = transform.parent.GetComponentInParent<Reload>();
		if (reload != null) {
			// The drain time is taken off the reload time so that drain plus refill together match
			// it; a ReloadTime of 0.5 gives a 0.42 s refill. If no Reload is found, the previous
			// rechargeTime, initially 0, is reused.
			rechargeTime = reload.ReloadTime - DepleteTime;
		
		}
		
		fillParams.StartValue = 0f;
		fillParams.EndValue = 1f;
		fillParams.Elapsed = 0f;
		fillParams.Duration = rechargeTime;
		easingFunction = Interpolate.Ease(fillEaseType);
		state = ShotTimerState.Filling;
	}
	
	void UpdateFill() {
		// Dividing by timeScale makes progress follow unscaled time: at a timeScale of 0.5,
		// deltaTime is halved and this division restores it.
		fillParams.Elapsed += Time.deltaTime / Time.timeScale;
		float val = easingFunction(fillParams);
		// Both x and y take the eased value, and z becomes 0.
		transform.localScale = new Vector3(val, val);
	}
	
	void FinishFill() {
		state = ShotTimerState.Idle;
		// blow the colors out
		Color c = fullColor;
		c.a = sprite.color.a;
		sprite.color = c;
	}
	
	protected void Deplete() {
		// A shot during a drain does not restart it.
		if (state == ShotTimerState.Depleting)
			return;

		fillParams.StartValue = transform.localScale.x;
		fillParams.EndValue = 0f;
		fillParams.Elapsed = 0f;
		fillParams.Duration = DepleteTime;
		fillParams.Overshoot = 5f;
		easingFunction = Interpolate.Ease(depleteEaseType);
		state = ShotTimerState.Depleting;
	}
	
	void PopulateSFXList() {
		if (rndFillSFX.Count > 0)
			return;
		
		int n = fillSFX.Length;
		for (int i = 0; i < n; i++)
			rndFillSFX.Add(fillSFX[i]);
	}
	
	AudioClip PopRandomFillSFX() {
		// Each pick removes the clip, and the list is refilled only when empty, so every clip
		// comes up once before any repeats.
		int idx = Random.Range(0, rndFillSFX.Count);
		AudioClip clip = rndFillSFX[idx];
		rndFillSFX.Remove(clip);
		if (rndFillSFX.Count == 0)
			PopulateSFXList();
		return clip;
	}
	
	public AudioClip FillSFX {
		get { return PopRandomFillSFX(); }
	}
}
