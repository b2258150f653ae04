/*
 * Runs the splash screen. On wake it tints the child sprite with a random entry from colors. It
 * then plays the child Transition in, waits three seconds after the enter completes, and plays it
 * out. When the exit completes it starts loading the main menu scene asynchronously, and each
 * completion handler removes itself first.
 */
using UnityEngine;

public class SplashScreen : MonoBehaviour
{
    [SerializeField]
    private Color[] colors;

    private tk2dSprite bg;
    private Transition transition;

    private GameObject mainMenuContainer;

    private void Awake()
    {
        bg = GetComponentInChildren<tk2dSprite>();
        // The integer Random.Range excludes its upper bound, so any index of colors can be picked;
        // colors must not be empty.
        bg.color = colors[Random.Range(0, colors.Length)];

        transition = GetComponentInChildren<Transition>();
    }

    private void Start()
    {
        transition.StartEnter();
        transition.OnComplete += Hide;
    }

    private void Hide(Transition t)
    {
        t.OnComplete -= Hide;

        StartCoroutine("HideAfterDelay", 3.0f);
    }

    private System.Collections.IEnumerator HideAfterDelay(float delay)
    {
        float elapsed = 0f;
        while (elapsed < delay)
        {
            yield return null;
            elapsed += Time.deltaTime;
        }

        transition.StartExit();
        transition.OnComplete += Unload;
    }

    private void Unload(Transition t)
    {
        transition.OnComplete -= Unload;
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("MainMenuScene");
    }
}
