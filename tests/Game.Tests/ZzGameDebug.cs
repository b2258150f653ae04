using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

public class ZzGameDebug {
	[Fact]
	public void Dump() {
		Match.Start(rules: new[] { "zoom walls", "bounce bullet", "deadly walls", "shielded" });
		Match.ToRunning();
		StringBuilder sb = new StringBuilder();
		for (int f = 0; f < 30; f++) {
			Play.Wait(0.1f);
			sb.Append(f + " " + Match.StateName);
			for (int i = 0; i < 2; i++) sb.Append(" P" + i + " " + Match.Visible(i) + " " + Match.Ship(i).transform.position + " crashes " + StatTracker.Instance.GetStat(i, "Crashes"));
			foreach (Transform w in GameObject.FindObjectsOfType<Transform>().Where(t => t.name == "Wall" && t.gameObject.activeInHierarchy)) sb.Append(" wall " + w.position + " " + w.lossyScale + " " + w.GetComponent<BoxCollider2D>()?.size);
			sb.Append("\n");
		}
		sb.Append(string.Join("\n", Engine.Errors));
		Assert.Fail(sb.ToString());
	}
}
