using UnityEngine;

/// <summary>
/// Bursts the confetti particle systems under this object.
/// </summary>
public class Confetti : MonoBehaviour {
	public void Burst() {
		ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < particles.Length; i++) {
			particles[i].Play();
		}
	}
}
