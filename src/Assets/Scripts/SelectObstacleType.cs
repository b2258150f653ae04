using UnityEngine;

// The look of a wall for the current wall rule ("deadly walls" / "bounce walls"); ships pick their
// response to walls from the same rule (HandleObstacleHit.CollisionResponse).
public class SelectObstacleType : MonoBehaviour {
	[SerializeField] private string[] spriteNames;	// indexed by C.ObstacleType
	[SerializeField] private Color[] colors;		// indexed by C.ObstacleType

	private tk2dSprite sprite;
	private C.ObstacleType obstacleType = C.ObstacleType.Deadly;

	private void Awake() {
		sprite = GetComponent<tk2dSprite>();
	}

	private void RefreshSprite() {
		if (sprite == null || spriteNames == null || spriteNames.Length == 0) {
			return;
		}

		int index = (int)obstacleType;
		if (index < 0 || index >= spriteNames.Length) {
			Debug.LogError("Invalid Obstacle Sprite");
			return;
		}

		sprite.SetSprite(spriteNames[index]);
	}

	private void RefreshColor() {
		if (sprite == null || colors == null || colors.Length == 0) {
			return;
		}

		int index = (int)obstacleType;
		if (index < 0 || index >= colors.Length) {
			Debug.LogError("Invalid Obstacle Color");
			return;
		}

		sprite.color = colors[index];
	}

	public C.ObstacleType ObstacleType {
		set {
			obstacleType = value;
			if (sprite == null) {
				sprite = GetComponent<tk2dSprite>();
			}
			RefreshSprite();
			RefreshColor();
		}
	}
}
