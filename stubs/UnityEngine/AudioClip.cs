// Stand-in for UnityEngine.AudioClip (Unity can't be had here): a named length of sound with no samples; the host makes clips with AudioClip.Create.
namespace UnityEngine {
	public sealed class AudioClip : Object {
		private AudioClip() { }

		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length => frequency > 0 ? (float)samples / frequency : 0f;

		/// <summary>
		/// stream is ignored in this stub, unlike Unity.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
	}
}
