/// <summary>
/// Game-state manager for festival demo games (C.GameType.FestivalDemo): the standard flow. Sits on "Game" beside ManageGameState;
/// SelectGameStateManager keeps it disabled and hands on ManageGameState.
/// </summary>
public class ManageFestivalDemoGameState : ManageGameState {
}
