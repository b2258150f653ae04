/*
 * Scoreboard marker that shows an empty or full animation and takes a player's colour. Pop grows
 * it to 1.28 with an overshoot over 0.33 s; once that tween stops, Update shrinks it back linearly
 * to 1 over 0.33 s.
 */
using UnityEngine;

public class PointMarker : MonoBehaviour {
	private readonly Vector2 DefaultScale = new Vector2(1.0f, 1.0f);
	private readonly Vector2 PopScale = new Vector2(1.28f, 1.28f);
	private const string AnimPrefix = "PointMarker";
	private const string EmptyAnim = "_Empty";
	private const string FullAnim = "_Full";

	private GameObject player;
	private Scale scaleScript;
	private tk2dSpriteAnimator anim;
	private bool isFull;
	private bool isPopping;
	private string color;

	void Awake() {
		anim = GetComponent<tk2dSpriteAnimator>();
		scaleScript = GetComponent<Scale>();
		GetComponent<tk2dSprite>().SortingOrder = 7;
	}

	void Update() {
		if (isPopping && !scaleScript.IsActive) {
			scaleScript.EaseType = Interpolate.EaseType.Linear;
			scaleScript.duration = 0.33f;
			scaleScript.TargetScale = DefaultScale;
            scaleScript.Activate();
			isPopping = false;
		}
	}

	private void RefreshAnim() {
		if (isFull) {
			// Plays "PointMarker_Full" or "PointMarker_Empty".
			anim.Play(AnimPrefix + FullAnim);
		} else {
			anim.Play(AnimPrefix + EmptyAnim);
		}
	}

	public bool IsFull {
		get {
			return isFull;
		}

		set {
			isFull = value;
			RefreshAnim();
		}
	}

	public void RefreshColor(int playerId) {
		// A playerId of -1 leaves the colour unchanged; any other ID indexes C.PlayerColors.
		if (playerId == -1) {
			return;
		}

		gameObject.GetComponent<tk2dSprite>().color = C.PlayerColors[playerId];
	}

	public void Pop() {
		isPopping = true;
		scaleScript.EaseType = Interpolate.EaseType.EaseOutBack;
		scaleScript.TargetScale = PopScale;
		scaleScript.duration = 0.33f;
		scaleScript.Activate();
	}

    public GameObject Player {
        set {
            player = value;
            // The player is also handed to ChangeColorOnPlayerDeath on this object.
            GetComponent<ChangeColorOnPlayerDeath>().Player = player;
        }
    }
}
