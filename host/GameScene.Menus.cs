using UnityEngine;

// GameScene's in-game menu contents and ship effects.
public static partial class GameScene {
}
