/*
 * Shakes a box in three rounds that grow more intense, then splits it into two halves and raises
 * OnBreak. StartShake resets the round counter and calls QueueShake. QueueShake waits in a
 * coroutine before ShakeBox sets up and activates the Shake component. The first round subscribes
 * QueueShake to OnShakeFinished, so each finished shake queues the next round, and the third round
 * swaps that handler for Break. Each Shake state switch plays the shake clip at a random pitch
 * from a pool of eight audio sources.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;

public class MysteryBox : MonoBehaviour
{
	public delegate void MysteryBoxAction();
	public MysteryBoxAction OnBreak;
	
	private Shake shake;
	
	/// <summary>
	/// Round index read by both QueueShake and ShakeBox; ShakeBox increments it after each
	/// activation, so it runs 0, 1, 2, 3.
	/// </summary>
	private int shakeCounter;
	
	private Transform leftHalf;
	private Transform rightHalf;
	
	[SerializeField]
	private AudioClip shakeClip;
	[SerializeField]
	private AudioMixerGroup mixerGroup;
	private AudioSource[] shakeSources;
	private int soundCounter;

	public MysteryBox()
	{
	}

	void Awake()
	{
		shake = GetComponent<Shake>();
		
		leftHalf = transform.FindChild("LeftHalf");
		rightHalf = transform.FindChild("RightHalf");
		
		// Eight sources are used in rotation so that shake clips triggered close together can
		// overlap.
		shakeSources = new AudioSource[8];
		for (int i = 0; i < shakeSources.Length; i++)
		{
			AudioSource source = Singleton<AudioHelper>.Instance.AddAudio(gameObject, 0.25f, false, shakeClip);
			source.outputAudioMixerGroup = mixerGroup;
			shakeSources[i] = source;
		}
	}
	
	void Start()
	{
		shake.Direction = new Vector2(1.0f, 0.0f);
	}
	
	void OnEnable()
	{
		shake.OnStateSwitch += PlaySound;
	}
	
	void OnDisable()
	{
		shake.OnStateSwitch -= PlaySound;
	}
	
	public void StartShake()
	{
		shakeCounter = 0;
		QueueShake();
	}
	
	private void ShakeBox()
	{
		shake.ShakeOffset = 20.0f;
		shake.Duration = 0.16f;
		
		// Round 0 does one shake and hooks QueueShake so the next round follows. Round 1 does two
		// shakes with QueueShake still hooked. Round 2 does four shakes at half the duration and
		// replaces the finish handler with Break.
		switch (shakeCounter)
		{
		case 0:
			shake.NumShakes = 1;
			shake.OnShakeFinished += QueueShake;
			break;
		case 1:
			shake.NumShakes = 2;
			break;
		case 2:
			shake.OnShakeFinished -= QueueShake;
			shake.OnShakeFinished += Break;
			shake.Duration = 0.08f;
			shake.NumShakes = 4;
			break;		
		}
		
		shake.Activate();
		
		// The counter is incremented after activation, so when this round finishes QueueShake
		// already sees the next round: after round 0 the counter is 1, which gives a 0.66 s wait
		// before round 1.
		++shakeCounter;
	}
	
	protected void QueueShake()
	{
		// Delay before the next round, chosen by the counter: 0.66 s before rounds 0 and 1, 1.0 s
		// before the final round. Any other value starts nothing.
		switch (shakeCounter)
		{
		case 0:
			StartCoroutine(ShakeBoxAfterDelay(0.66f));
			break;
		case 1:
			StartCoroutine(ShakeBoxAfterDelay(0.66f));
			break;
		case 2:
			StartCoroutine(ShakeBoxAfterDelay(1.0f));
			break;
		}
	}
	
	private IEnumerator ShakeBoxAfterDelay(float delay)
	{
		float elapsed = 0.0f;
		// Adds up Time.deltaTime one frame at a time. Because the yield comes first, at least one
		// frame passes even when the delay is zero.
		while (elapsed < delay)
		{
			yield return null;
			elapsed += Time.deltaTime;
		}
		
		ShakeBox();
	}
	
	private void PlaySound()
	{
		shakeSources[soundCounter].pitch = Random.Range(0.75f, 2.5f);
		shakeSources[soundCounter++].Play();
		// Wraps back to the first source after the eighth has played.
		if (soundCounter >= shakeSources.Length)
		{
			soundCounter = 0;
		}
	}
	
	private void Break()
	{
		// Unhooked first so Break runs only once per shake sequence.
		shake.OnShakeFinished -= Break;
		leftHalf.GetComponent<BurstAndFall>().Activate();
		rightHalf.GetComponent<BurstAndFall>().Activate();
		
		if (OnBreak != null)
		{
			OnBreak();
		}
	}
}
