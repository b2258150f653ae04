/*
 * Destroys its own GameObject on the first frame the sibling ParticleSystem is not playing.
 */
using UnityEngine;

public class AutoDestroyParticleSystem : MonoBehaviour {

	ParticleSystem particles;


	void Start()
	{	
		particles = this.GetComponent<ParticleSystem>();
	}
	

	void Update()
	{	
		if ( ! particles.isPlaying )
		{
			Destroy(this.gameObject);
		}
	}
}
