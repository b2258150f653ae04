/*
 * Destroys its GameObject once accumulated frame time reaches decayRate seconds, one second by
 * default.
 */
using UnityEngine;

public class BulletDecay : MonoBehaviour
{
    [SerializeField] private float decayRate = 1.0f;
    private float elapsed;

	// Unity Functions
	void Update ()
    {
        elapsed += Time.deltaTime;
        if (elapsed >= decayRate)
            Destroy(gameObject);
	}
}
