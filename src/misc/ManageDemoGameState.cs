/// <summary>
/// Game-state manager for demo games (C.GameType.Demo): the standard flow. Sits on "Game" beside ManageGameState;
/// SelectGameStateManager keeps it disabled and hands on ManageGameState.
/// </summary>
public class ManageDemoGameState : ManageGameState {
}
