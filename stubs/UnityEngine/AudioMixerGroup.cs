// Stand-in for UnityEngine.Audio.AudioMixerGroup (Unity can't be had here): a named group of a mixer; made by AudioMixer.AddGroup.
namespace UnityEngine.Audio {
	public class AudioMixerGroup : Object {
		internal AudioMixerGroup(AudioMixer mixer) { audioMixer = mixer; }

		public AudioMixer audioMixer { get; }
	}
}
