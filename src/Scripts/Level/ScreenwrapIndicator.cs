/*
 * Activates the child screenwrap lines one after another, waiting delay seconds of frame time
 * before each, so with the default 0.66 the third line starts after about 1.98 s. Disabling stops
 * the sequence and resets every line.
 */
using UnityEngine;
using System.Collections;

public class ScreenwrapIndicator : MonoBehaviour {
	[SerializeField]
	private float delay = 0.66f;
	private ScreenwrapLine[] screenwrapLines;

	void Awake() {
		screenwrapLines = GetComponentsInChildren<ScreenwrapLine>();
	}
	
	void OnEnable() {
		StartCoroutine("ActivateLines");
	}

	void OnDisable() {
		StopCoroutine("ActivateLines");
		ResetLines();
	}

	IEnumerator ActivateLines() {
		int index = 0;
		while (index < screenwrapLines.Length) {
			float elapsed = 0f;
			while (elapsed < delay) {
				yield return null;
				elapsed += Time.deltaTime;
			}
			screenwrapLines[index].Activate();
			index++;
		}
	}
	void ResetLines() {
		for (int i = 0; i < screenwrapLines.Length; i++) {
			screenwrapLines[i].Reset();
		}
	}
}
