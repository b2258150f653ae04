using UnityEngine;

// MainMenuScene's custom-rules, faves, stage/sector select and party menus.
public static partial class MainMenuScene {
}
