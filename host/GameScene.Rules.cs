using UnityEngine;

// GameScene's rule parts: stage contents and the prefabs the ships' rule components spawn.
public static partial class GameScene {
}
