/*
 * Lets players who are not yet playing join a running game mode by pressing their Select button
 * while the HUD's drop-in prompts are shown. On a press it picks a random name that no enabled
 * player has, queues the player in GameData, activates their player object and rules, and shows
 * their HUD. It then tells the current game mode, and raises the general drop-in event followed by
 * the player-specific one.
 */
using UnityEngine;

public class PlayerDropIn : MonoBehaviour {
	public delegate void DropInAction();
	public DropInAction OnPlayerDropIn;

	public delegate void SpecificDropInAction(int playerId);
	public SpecificDropInAction OnSpecificPlayerDropIn;

	private GameData gameData;
	private ManageGameState gameState;
	private GameHUD gameHud;
	private GameObject[] players;

	private void Awake() {
		this.gameData = Singleton<GameData>.Instance;
		this.gameHud = this.GetComponentInChildren<GameHUD>();
		this.gameState = this.GetComponent<SelectGameStateManager>().GetSelectedStateManager();

		// Expects a child named Players with at least four children, one for each player id from 0
		// to 3.
		Transform playersContainer = this.transform.FindChild("Players");
		this.players = new GameObject[4];
		for(int i = 0; i < 4; i++) {
			this.players[i] = playersContainer.GetChild(i).gameObject;
		}
	}

	private void Update() {
		// Once all four slots are filled, no one is left to drop in.
		if(this.gameData.NumPlayers == 4) {
			return;
		}

		for(int i = 0; i < 4; i++) {
			// Skips slots that are already playing or queued, and skips every slot until a game
			// mode exists.
			if(this.gameState.CurrentGameMode == null || this.gameData.IsPlayerEnabled(i) || this.gameData.IsPlayerQueued(i)) {
				continue;
			}

			InControl.InputDevice device = Singleton<DeviceManager>.Instance.GetDevice(i);
			InControl.InputControlType action1 = Singleton<PlayerConfigManager>.Instance.GetInputControlType(i, C.InputActions.Select);

			if(device != null && device.GetControl(action1).WasPressed && this.gameHud.DropInPromptsShown) {
				string name = this.GetUnusedPlayerName();
				this.gameData.QueuePlayerToAdd(i);
				this.gameData.AddPlayerName(i, name);
				this.players[i].SetActive(true);
				this.players[i].GetComponentInChildren<ManagePlayerRules>().EnableActiveRules();
				this.gameHud.ShowPlayerHud(i);
				this.gameState.CurrentGameMode.HandlePlayerDropIn(i);

				if(this.OnPlayerDropIn != null) {
					this.OnPlayerDropIn();
				}

				if(this.OnSpecificPlayerDropIn != null) {
					this.OnSpecificPlayerDropIn(i);
				}
			}
		}
	}

	private string GetUnusedPlayerName() {
		string[] names = C.Names;
		string name = string.Empty;

		// Keeps drawing at random until it gets a name that no enabled player already holds.
		do {
			int rand = Random.Range(0, names.Length);
			name = names[rand];

			for(int i = 0; i < 4; i++) {
				if(this.gameData.IsPlayerEnabled(i) && this.gameData.GetPlayerName(i) == name) {
					name = string.Empty;
					break;
				}
			}
		} while(name == string.Empty);

		return name;
	}
}
