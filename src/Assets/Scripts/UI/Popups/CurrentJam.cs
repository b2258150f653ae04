/*
 * Keeps a label showing either the game or the sector currently chosen in the enclosing
 * RadialPopup, depending on jamType. Refresh runs on every enable. It rebuilds the text as
 * currentJamString followed by the label for the choice, then moves the optional Asterisk child to
 * the right of the text and tints its Background sprite. The label arrays and colors are both
 * indexed by the popup's SelectedPanel, so they need an entry for every panel index the popup can
 * report.
 */
using UnityEngine;

public class CurrentJam : MonoBehaviour {

	private tk2dTextMesh text;
	private GameData gameData;

	private enum JamType {
		Game,
		Sector
	}
	[SerializeField]
	private JamType jamType;

	[SerializeField]
	private string currentJamString;

	[SerializeField]
	private string faveString = string.Empty;
	[SerializeField]
	private string[] presetStrings;
	[SerializeField]
	private string partyString = string.Empty;
	[SerializeField]
	private string customString = string.Empty;
	[SerializeField]
	private string chaosString = string.Empty;

	[SerializeField]
	private string[] sectorStrings;
	[SerializeField]
	private string randomSectorString = string.Empty;

	[SerializeField]
	private Color[] colors;

	private RadialPopup popup;

	private Transform asterisk;
	private tk2dSprite asteriskBackground;

	private void Awake() {
		this.text = this.GetComponent<tk2dTextMesh>();
		this.asterisk = this.transform.FindChild("Asterisk");
		this.popup = this.GetComponentInParent<RadialPopup>();
		if (this.asterisk != null) {
			this.asteriskBackground = this.asterisk.FindChild("Background").GetComponent<tk2dSprite>();
		}
		this.gameData = Singleton<GameData>.Instance;
	}

	private void OnEnable() {
		this.Refresh();
	}

	public void Refresh() {
		this.RefreshCurrentJamString();
		this.RefreshAsterisk();
	}

	/// <summary>
	/// Refreshes the current jam game or sector string.
	/// </summary>
	private void RefreshCurrentJamString() {
		string s = this.currentJamString;
		switch (this.jamType) {
		case JamType.Game:
			s += this.GetGameString();
			break;
		case JamType.Sector:
			s += GetSectorString();
			break;
		}
		this.text.text = s;
	}

	/// <summary>
	/// Returns the string describing the selected game type and variant.
	/// </summary>
	private string GetGameString() {
		string gameString = string.Empty;
		switch (this.popup.GameType) {
		case C.GameType.Preset:
			gameString = this.presetStrings[this.popup.SelectedPanel];
			break;
		case C.GameType.Party:
			gameString = this.partyString;
			break;
		case C.GameType.Chaos:
			gameString = this.chaosString;
			break;
		case C.GameType.Custom:
			gameString = this.customString;
			break;
		case C.GameType.Fave:
			// Faves are numbered from one on screen: SelectedPanel 2 yields faveString followed by
			// " 3".
			gameString = this.faveString + " " + (this.popup.SelectedPanel + 1).ToString();
			break;
		}
		return gameString;
	}

	/// <summary>
	/// Returns the sector string describing the selected sector type.
	/// </summary>
	private string GetSectorString() {
		string sectorString = string.Empty;
		// A SelectedPanel of -1 stands for a random sector and shows randomSectorString instead of
		// indexing sectorStrings.
		if (this.popup.SelectedPanel == -1) {
			sectorString = this.randomSectorString;
		}
		else {
			sectorString = this.sectorStrings[this.popup.SelectedPanel].ToString();
		}
		return sectorString;
	}

	private void RefreshAsterisk() {
		if (this.asterisk == null) {
			return;
		}
		// Extents are half the estimated text width, so the asterisk goes 20 units beyond that
		// half-width from the local origin; for text 200 wide, x becomes 120.
		Bounds b = this.text.GetEstimatedMeshBoundsForString(this.text.text);
		this.asterisk.localPosition = new Vector3(b.extents.x + 20f, this.asterisk.localPosition.y, this.asterisk.localPosition.z);
		switch (this.jamType) {
		case JamType.Game:
			this.asteriskBackground.color = this.GetGameAsteriskColor();
			break;
		case JamType.Sector:
			this.asteriskBackground.color = this.GetSectorAsteriskColor();
			break;
		}
	}

	private Color GetGameAsteriskColor() {
		Color c = Color.white;
		switch (this.popup.GameType) {
		case C.GameType.Preset:
			c = this.colors[this.popup.SelectedPanel];
			break;
		default:
			// Every game type except Preset shares the last color in the array.
			c = this.colors[this.colors.Length - 1];
			break;
		}
		return c;
	}

	private Color GetSectorAsteriskColor() {
		Color c = Color.white;
		if (this.popup.SelectedPanel >= 0) {
			c = this.colors[this.popup.SelectedPanel];
		}
		else {
			// Negative panel values, such as -1 for a random sector, take the last color.
			c = this.colors[this.colors.Length - 1];
		}
		return c;
	}
}
