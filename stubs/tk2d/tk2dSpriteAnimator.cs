// Stand-in for 2D Toolkit's tk2dSpriteAnimator (2D Toolkit can't be had here): plays clips of one shared library by name (a clip is made, looping, on first use); a clip plays for frameCount/fps seconds of game time, a Once clip then stops and calls AnimationCompleted.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour {
	private static readonly Dictionary<string, tk2dSpriteAnimationClip> library = new Dictionary<string, tk2dSpriteAnimationClip>();

	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
	public bool playAutomatically;
	// 2D Toolkit keeps the default clip's id in its library; clips here are names only.
	[SerializeField] private string defaultClipName;

	private tk2dSpriteAnimationClip currentClip;
	private bool playing;
	private float clipTime;

	// Before anything is played the sprite shows its default clip.
	public tk2dSpriteAnimationClip CurrentClip {
		get { return currentClip ?? GetClipByName(defaultClipName); }
	}

	public bool Playing {
		get { return playing; }
	}

	public bool IsPlaying(string name) {
		return playing && currentClip.name == name;
	}

	public tk2dSpriteAnimationClip GetClipByName(string name) {
		if (string.IsNullOrEmpty(name)) {
			return null;
		}
		tk2dSpriteAnimationClip clip;
		if (!library.TryGetValue(name, out clip)) {
			clip = new tk2dSpriteAnimationClip { name = name };
			library[name] = clip;
		}
		return clip;
	}

	public void Play(string name) {
		tk2dSpriteAnimationClip clip = GetClipByName(name);
		if (clip == null) {
			Debug.LogWarning("Unable to find clip named '" + name + "' in library");
			return;
		}
		Play(clip);
	}

	// Playing the clip that is already playing carries on with it.
	public void Play(tk2dSpriteAnimationClip clip) {
		if (clip == null || (playing && clip == currentClip)) {
			return;
		}
		currentClip = clip;
		clipTime = 0f;
		playing = true;
	}

	public void Stop() {
		playing = false;
	}

	private void Start() {
		if (playAutomatically && currentClip == null && !string.IsNullOrEmpty(defaultClipName)) {
			Play(defaultClipName);
		}
	}

	private void Update() {
		if (!playing) {
			return;
		}
		clipTime += Time.deltaTime;
		float length = currentClip.fps > 0f ? currentClip.frameCount / currentClip.fps : 0f;
		if (currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once) {
			if (clipTime >= length) {
				playing = false;
				if (AnimationCompleted != null) {
					AnimationCompleted(this, currentClip);
				}
			}
		} else if (length > 0f) {
			clipTime %= length;
		}
	}
}
