// Stand-in for UnityEngine.LayerMask (Unity can't be had here): layer names from a fixed table (Unity's built-in layers, then the game's).
using System;

namespace UnityEngine {
	public struct LayerMask {
		static readonly string[] names = new string[32];

		static LayerMask() {
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			// BulletCollision: a bullet still owned by player N is on "Bullet<N>".
			for (int i = 0; i < 4; i++) names[8 + i] = "Bullet" + i;
		}

		public static int NameToLayer(string layerName) => layerName == null ? -1 : Array.IndexOf(names, layerName);
	}
}
