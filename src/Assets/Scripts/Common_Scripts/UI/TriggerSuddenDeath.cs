using UnityEngine;
using UnityEngine.Audio;
using System.Collections;

public class TriggerSuddenDeath : MonoBehaviour
{
    [SerializeField]
    private AudioClip triggerSFX;
    [SerializeField]
    private AudioClip bgMusic;
    [SerializeField]
    private GameObject suddenDeathMessage;

    private AudioSource triggerSource;
    private AudioSource musicSource;
    [SerializeField]
    private AudioMixerGroup mixerGroup;

    private void Start()
    {
        // Using the "AddAudio" method here because that gives us access to
        // the AudioSource right away, so we aren't locked in to only using
        // clips assigned via the Inspector.

        triggerSource = Singleton<AudioHelper>.Instance.AddAudio(gameObject, 1f, false, triggerSFX);
        triggerSource.outputAudioMixerGroup = mixerGroup;

        musicSource = Singleton<AudioHelper>.Instance.AddAudio(gameObject, 1f, true, bgMusic);
        musicSource.outputAudioMixerGroup = mixerGroup;
    }

    /// <summary>
    /// Activates the "sudden death" message, plays a sound, and changes the music that is playing.
    /// </summary>
    public void TriggerSuddenDeathEffect()
    {
        // The message doubles as a guard: while it is active, repeated calls do nothing.
        if (suddenDeathMessage && !suddenDeathMessage.activeInHierarchy)
        {
            suddenDeathMessage.SetActive(true);
            musicSource.Stop();
            mixerGroup.audioMixer.SetFloat("SuddenDeathVol", 0);
            triggerSource.Play();
            // The coroutine is started by name, so renaming it stops it from starting. The delay
            // equals the sting's length, so the music follows the sting.
            StartCoroutine("QueueSuddenDeathMusic", triggerSFX.length);

            Singleton<AchievementManager>.Instance.OnSuddenDeath();
        }
    }

    /// <summary>
    /// Queues up the Sudden Death music after a delay.
    /// </summary>
    /// <param name="delay">Seconds to wait before the music starts.</param>
    private IEnumerator QueueSuddenDeathMusic(float delay)
    {
        float elapsed = 0;
        // Uses scaled deltaTime and yields before counting, so it waits at least one frame and
        // stalls while timeScale is zero.
        while (elapsed < delay)
        {
            yield return null;
            elapsed += Time.deltaTime;
        }

        musicSource.Play();
    }
}
