// Stand-in for UnityEngine.Resources and UnityEngine.TextAsset (Unity can't be had here): Resources/<path>.xml|.txt|.json beside the program, or prefabs registered with Engine.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public static class Resources {
		private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object => Load(path) as T;
		public static Object Load(string path) {
			if (cache.TryGetValue(path, out Object found)) return found;
			Object asset = null;
			if (Engine.prefabs.TryGetValue(path, out Func<GameObject> build)) {
				asset = Engine.BuildAsset(build);
			} else if (Engine.assets.TryGetValue(path, out Func<Object> load)) {
				asset = load();
			} else {
				// Only these three extensions are tried here; Unity also treats .bytes, .csv,
				// .html and some other files in Resources as TextAsset.
				foreach (string ext in new[] { ".xml", ".txt", ".json" }) {
					string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
					if (File.Exists(file)) {
						asset = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
						break;
					}
				}
			}
			if (!(asset is null)) cache[path] = asset;
			return asset;
		}

		internal static void ClearCache() => cache.Clear();
	}

	public class TextAsset : Object {
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
		public override string ToString() => text;
	}
}
