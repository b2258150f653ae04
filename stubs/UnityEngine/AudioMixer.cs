// Stand-in for UnityEngine.Audio.AudioMixer (Unity can't be had here): exposed float parameters and the current snapshot; no mixing. The host builds it (new AudioMixer(name), DeclareFloat, AddGroup, AddSnapshot).
using System.Collections.Generic;

namespace UnityEngine.Audio {
	public class AudioMixer : Object {
		private readonly Dictionary<string, float> defaults = new Dictionary<string, float>();
		private readonly Dictionary<string, float> values = new Dictionary<string, float>();
		private readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
		private readonly List<AudioMixerSnapshot> snapshots = new List<AudioMixerSnapshot>();

		// Stand-in only (Unity mixers are assets made in the editor).
		public AudioMixer(string name) { this.name = name; }

		// Stand-in only: an exposed parameter and its value before any SetFloat.
		public void DeclareFloat(string name, float defaultValue) => defaults[name] = defaultValue;
		// Stand-in only: a group routed to this mixer.
		public AudioMixerGroup AddGroup(string name) {
			var group = new AudioMixerGroup(this) { name = name };
			groups.Add(group);
			return group;
		}
		// Stand-in only: a snapshot; the first one added is the current one.
		public AudioMixerSnapshot AddSnapshot(string name) {
			var snapshot = new AudioMixerSnapshot(this) { name = name };
			snapshots.Add(snapshot);
			if (CurrentSnapshot == null) CurrentSnapshot = snapshot;
			return snapshot;
		}
		// Stand-in only: the snapshot last transitioned to, and that transition's time.
		public AudioMixerSnapshot CurrentSnapshot { get; internal set; }
		public float TransitionTime { get; internal set; }

		public bool SetFloat(string name, float value) {
			values[name] = value;
			return true;
		}

		// False for a parameter that was neither declared nor set.
		public bool GetFloat(string name, out float value) =>
			values.TryGetValue(name, out value) || defaults.TryGetValue(name, out value);

		public AudioMixerSnapshot FindSnapshot(string name) => snapshots.Find(s => s.name == name);
	}
}
