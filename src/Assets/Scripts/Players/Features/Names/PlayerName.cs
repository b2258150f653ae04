/*
 * Shows one of a player's candidate names in a tk2d text mesh and steps through them when the
 * parent NameCarousel raises its cycle events. Start takes C.NamesPerPlayer names from the PopName
 * method of the object named Lobby and shows the first one. CurrentName returns whatever text is
 * currently shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerName : MonoBehaviour {
	private List<string> names;
	private tk2dTextMesh currentName;
	private NameCarousel nameCarousel;
	private int currentNameIndex = -1;

	private void Awake() {
		this.names = new List<string>();
		this.currentName = this.GetComponent<tk2dTextMesh>();
		this.nameCarousel = this.GetComponentInParent<NameCarousel>();
	}

	private void Start() {
		this.InitNames();
		this.currentNameIndex = 0;

		this.RefreshName();
	}

	/// <summary>
	/// Subscribes only while enabled; the carousel is found in Awake, so it must exist on a parent.
	/// </summary>
	private void OnEnable() {
		this.nameCarousel.OnCycleRight += this.CycleRight;
		this.nameCarousel.OnCycleLeft += this.CycleLeft;
	}

	private void OnDisable() {
		this.nameCarousel.OnCycleRight -= this.CycleRight;
		this.nameCarousel.OnCycleLeft -= this.CycleLeft;
	}

	private void InitNames() {
		if(this.names == null) {
			this.names = new List<string>();
		}

		GameObject lobbyObj = GameObject.Find("Lobby");
		Lobby lobby = lobbyObj.GetComponent<Lobby>();

		for(int i = 0; i < C.NamesPerPlayer; i++) {
			this.names.Add(lobby.PopName());
		}
	}

	/// <summary>
	/// Wraps around the ends: with three names, stepping left from index 0 goes to index 2.
	/// </summary>
	private void CycleLeft() {
		this.currentNameIndex--;

		if(this.currentNameIndex < 0) {
			this.currentNameIndex = this.names.Count - 1;
		}

		this.RefreshName();
	}

	private void CycleRight() {
		this.currentNameIndex++;

		if(this.currentNameIndex >= this.names.Count) {
			this.currentNameIndex = 0;
		}

		this.RefreshName();
	}

	private void RefreshName() {
		this.currentName.text = this.names[this.currentNameIndex];
		this.currentName.Commit();
	}

	public string CurrentName {
		get { return this.currentName.text; }
	}
}
