using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class ZzRulesProbe {
	static int errs;
	static void W(float s, string tag) {
		int n = Mathf.CeilToInt(s * 60);
		for (int k = 0; k < n; k++) {
			Engine.Step();
			if (Engine.Errors.Count > errs) {
				errs = Engine.Errors.Count;
				var bs = UnityEngine.Object.FindObjectsOfType<Bullet>().Select(b => b.name + " act=" + b.IsActive + "@" + b.transform.position + " op=" + (b.OriginalPlayer == null ? "null" : b.OriginalPlayer.name) + " p=" + (b.Player == null ? "null" : b.Player.name));
				Console.WriteLine("E " + tag + k + " " + string.Join(" | ", bs));
				var ds = UnityEngine.Object.FindObjectsOfType<DummyCollision>().Where(d => ((Vector2)d.transform.position).magnitude < 900).Select(d => d.name + "@" + d.transform.position + " of " + d.PlayerObject.name);
				Console.WriteLine("   dummies " + string.Join(",", ds));
			}
		}
	}
	static void Place(int id, float x, float y, float a) { var b = GameObject.Find("Game/Players/Player" + id).GetComponent<Rigidbody2D>(); b.position = new Vector2(x, y); b.rotation = a; }
	[Fact]
	public void Probe() {
		var m = typeof(MatchRulesTests).GetMethod("StartTestbed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
		m.Invoke(null, new object[] { 0, 0, new[] { "holes" } });
		Place(0, -200, 0, -90);
		Play.Key(KeyCode.E);
		W(1.6f, "a");
		Hole hole = GameObject.Find("Game/HolePool").GetComponentInChildren<Hole>();
		Place(1, hole.transform.position.x - 120f, 0f, 0f);
		W(0.3f, "b");
		Place(1, 0f, 300f, 90f);
		Place(0, 0f, 0f, -90f);
		Play.Key(KeyCode.E);
		W(0.8f, "c");
		Place(1, hole.transform.position.x, hole.transform.position.y, 0f);
		W(1f, "d");
		W(4f, "e");
	}
}
