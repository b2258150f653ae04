/*
 * On enable, shows the first four children only for enabled players. It then stretches each
 * child's first tk2dSprite to fill a 1440/NumPlayers-wide slot and places the active children side
 * by side from x = -720. ReadjustChildren animates the same layout over a delay instead, running a
 * width coroutine and a position coroutine at once. Both read GameData when called, so they use
 * whichever players are enabled at that moment.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AdjustTransformForActivePlayers : MonoBehaviour {

	private Transform[] children;
	private tk2dSprite[] sprites;


	void Awake() {
		children = new Transform[transform.childCount];
		sprites = new tk2dSprite[transform.childCount];
		for(int i = 0; i < transform.childCount; ++i) {
			children[i] = transform.GetChild(i);
			sprites[i] = children[i].GetComponentInChildren<tk2dSprite>();
		}
	}

	void OnEnable() {
		SetActiveStatusForChildren();
		// Widths must be set before repositioning, since RepositionChildren spaces children by the
		// sprites' current bounds.
		AdjustWidthOfChildren();
		RepositionChildren();
	}

	private void SetActiveStatusForChildren() {
		for(int i = 0; i < 4; ++i) {
			GameObject child = children[i].gameObject;
			if(GameData.Instance.IsPlayerEnabled(i)) {
				children[i].gameObject.SetActive(true);
			}
			else {
				children[i].gameObject.SetActive(false);
			}
		}
	}

	private void AdjustWidthOfChildren() {
		for(int i = 0; i < sprites.Length; ++i) {
			tk2dSprite sprite = sprites[i];
			// Bounds width divided by scale.x is the sprite's unscaled width. For example unscaled
			// 100 with two players gives scale.x 7.2 and a 720-wide sprite. Sprites of hidden
			// children are resized too.
			float currentValue = sprite.GetBounds().size.x / sprite.scale.x;
			sprite.scale = new Vector3(1440.0f / GameData.Instance.NumPlayers / currentValue, sprite.scale.y, sprite.scale.z);
		}
	}

	private IEnumerator ReadjustWidthOfChildren(float delay) {
		Vector3[] originalScales = new Vector3[sprites.Length];
		Vector3[] targetScales = new Vector3[sprites.Length];

		// Determine target scale
		for(int i = 0; i < sprites.Length; ++i) {
			tk2dSprite sprite = sprites[i];
			float currentValue = sprite.GetBounds().size.x / sprite.scale.x;
			originalScales[i] = sprite.scale;
			// Sprite i is tied to player i; disabled players keep their current scale.
			if(GameData.Instance.IsPlayerEnabled(i)) {
				targetScales[i] = new Vector3(1440.0f / GameData.Instance.NumPlayers / currentValue, originalScales[i].y, originalScales[i].z);
			}
			else {
				targetScales[i] = new Vector3(originalScales[i].x, originalScales[i].y, originalScales[i].z);
			}
		}

		float elapsed = 0.0f;
		while(elapsed < delay) {
			for(int i = 0; i < sprites.Length; ++i) {
				// x is interpolated linearly from the original to the target scale. With a delay
				// of zero the loop is skipped and the snap below sets the targets directly.
				float time = elapsed / delay;
				tk2dSprite sprite = sprites[i];
				sprite.scale = new Vector3(time * (targetScales[i].x - originalScales[i].x) + originalScales[i].x, targetScales[i].y, targetScales[i].z);
			}
			yield return null;
			elapsed += Time.deltaTime;
		}
		
		
		// Snap to target scale
		for(int i = 0; i < sprites.Length; ++i) {
			sprites[i].scale = targetScales[i];
		}
	}

	private void RepositionChildren() {
		int index = 0;
		for(int i = 0; i < children.Length; ++i) {
			if(children[i].gameObject.activeInHierarchy) {
				tk2dSprite sprite = sprites[i];
				float currentValue = sprite.GetBounds().size.x / sprite.scale.x;
				float width = sprite.GetBounds().size.x;
				// Uses the scaled bounds, so with two 720-wide sprites the active children sit at
				// -360 and 360.
				float targetX = -720.0f + width / 2.0f + sprite.GetBounds().size.x * index;
				++index;
				children[i].localPosition = new Vector3(targetX, children[i].localPosition.y, children[i].localPosition.z);
			}
		}
	}

	private IEnumerator RepositionChildren(float delay) {
		int index = 0;
		Vector3[] originalPos = new Vector3[sprites.Length];
		float[] targetX = new float[sprites.Length];

		// Determine target positions
		for(int i = 0; i < children.Length; ++i) {
			originalPos[i] = children[i].localPosition;
			if(GameData.Instance.IsPlayerEnabled(i)) {
				tk2dSprite sprite = sprites[i];
				float currentValue = sprite.GetBounds().size.x / sprite.scale.x;
				float width = 1440.0f / GameData.Instance.NumPlayers;
				// Only enabled players take a slot, so index counts enabled players rather than
				// children.
				targetX[i] = -720.0f + width / 2.0f + width * index++;
			}
		}

		float elapsed = 0.0f;
		// Gradually adjust position
		while(elapsed < delay) {
			for(int i = 0; i < children.Length; ++i) {
				if(GameData.Instance.IsPlayerEnabled(i)) {
					float time = elapsed / delay;
					tk2dSprite sprite = sprites[i];
					children[i].localPosition = new Vector3(time * (targetX[i] - originalPos[i].x) + originalPos[i].x, originalPos[i].y, originalPos[i].z);
				}
				else if(children[i].gameObject.activeInHierarchy) {
					// Children still active for disabled players keep their x and y but sit one
					// unit further along z. That offset is set from the original each frame, so it
					// does not accumulate, and it remains after the snap.
					children[i].localPosition = new Vector3(originalPos[i].x, originalPos[i].y, originalPos[i].z + 1.0f);
				}
			}
			yield return null;
			elapsed += Time.deltaTime;
		}

		// Snap to target
		for(int i = 0; i < children.Length; ++i) {
			if(GameData.Instance.IsPlayerEnabled(i)) {
				children[i].localPosition = new Vector3(targetX[i], children[i].localPosition.y, children[i].localPosition.z);
			}
		}
	}

	public void ReadjustChildren(float delay) {
		// Both coroutines run over the same delay, so the width and position changes finish
		// together.
		StartCoroutine(ReadjustWidthOfChildren(delay));
		StartCoroutine(RepositionChildren(delay));
	}
}
