/*
 * Handles two independent kinds of pause. An explicit pause, driven by Pause and Unpause, shows
 * the overlay and raises OnPause or OnResume. A timed pause only sends notifications and counts
 * down in Update. Both kinds send Paused or Resumed messages through a PauseNotifier found by name
 * in the scene, looked up again on most calls. Paused is true while either kind is active. Unpause
 * leaves the overlay showing, so callers hide it separately with ShowUnpause.
 */
using UnityEngine;

public class PauseManager : Singleton<PauseManager>
{
	public delegate void PauseAction();
	public PauseAction OnPause;
	public PauseAction OnResume;
	
	private bool paused = false;
	private PauseOverlay pauseOverlay;
	private PauseNotifier pauseNotifier;
	
	private float elapsed;
	private float delay;
	private bool timedPause;

	void Awake () {
		GameObject overlayMenu = GameObject.Find("PauseOverlay");
		
		if (overlayMenu != null) {
			pauseOverlay = overlayMenu.GetComponent<PauseOverlay>();
		}
	}

	//Pause game (also show pause overlay)
	public void Pause () {
		GameObject overlayMenu = GameObject.Find("PauseOverlay");
		if (overlayMenu != null) {
			pauseOverlay = overlayMenu.GetComponent<PauseOverlay>();
		}
		
		GameObject notifier = GameObject.Find ("PauseNotifier");
		if (notifier != null) {
			pauseNotifier = notifier.GetComponent<PauseNotifier>();
		}
		
		paused = true;
			if (pauseOverlay != null) {
				pauseOverlay.Show();
			}
			if (pauseNotifier != null) {
				pauseNotifier.NotifyPause();
			}
		if (OnPause != null) {
			OnPause();	
		}
	}

	//Hide the pause overlay
	public void ShowUnpause () {
		if (pauseOverlay != null) {
			pauseOverlay.Hide();
		}
	}
	
	//Unpause game
	public void Unpause () {
		// Only the explicit flag is cleared, so Paused stays true while a timed pause is still
		// running.
		paused = false;
		
		if (pauseNotifier != null) {
			pauseNotifier.NotifyResume();
		}

		if (OnResume != null) {
			OnResume();
		}
	}

	void Update () {
		// The countdown stops while an explicit pause is active and continues after Unpause. It
		// adds scaled Time.deltaTime, so at 60 fps a TimedPause(2) ends after about 120 frames.
		if (timedPause && !paused) {
			elapsed += Time.deltaTime;

			if (elapsed >= delay) {
				timedPause = false;
				
				GameObject notifier = GameObject.Find ("PauseNotifier");
				if (notifier != null) {
					pauseNotifier = notifier.GetComponent<PauseNotifier>();
				}
			
				if (pauseNotifier != null) {
					pauseNotifier.NotifyResume();
				}
			}
		}
	}

	/// <summary>
	/// Calling this again restarts the countdown from zero with the new duration.
	/// </summary>
	public void TimedPause (float duration) {
		elapsed = 0.0f;
		delay = duration;
		timedPause = true;
		
		GameObject notifier = GameObject.Find ("PauseNotifier");
		if (notifier != null) {
			pauseNotifier = notifier.GetComponent<PauseNotifier>();
		}
		
		if (pauseNotifier != null) {
			pauseNotifier.NotifyPause();
		}
	}

	//bool to see if game is paused currently
	public bool Paused {
		get {
			return paused || timedPause;
		}
	}

	public void RefreshControllingPlayer (int playerId) {
		// If no overlay is found now, the one cached earlier is used.
		GameObject overlayMenu = GameObject.Find("PauseOverlay");
		if (overlayMenu != null) {
			pauseOverlay = overlayMenu.GetComponent<PauseOverlay>();
		}
		
		pauseOverlay.RefreshControllingPlayer (playerId);
	}
}
