/*
 * Crossfades between the child SpriteRenderers used as backgrounds. Awake hides all of them and
 * shows the first. The first ChooseBackground call only adopts index 0. Each later call picks a
 * different random index and runs two alpha coroutines side by side, one fading the old sprite out
 * and one fading the new sprite in, over crossfadeDelay seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BackgroundManager : MonoBehaviour
{
    private SpriteRenderer[] backgrounds;
    /// <summary>
    /// -1 means no background has been adopted yet; nextBackground uses -1 to force a fresh random
    /// draw.
    /// </summary>
    private int currentBackground = -1;
    private int nextBackground = -1;

    [SerializeField]
    private float crossfadeDelay = 2f;

    private void Awake()
    {
        backgrounds = GetComponentsInChildren<SpriteRenderer>();
        HideAllBackgrounds();
        SetBackgroundAlpha(0, 1f);
    }

    public void ChooseBackground()
    {
        if (currentBackground == -1)
        {
            currentBackground = 0;
            SetBackgroundAlpha(currentBackground, 1f);
        }
        else
        {
            // Needs at least two backgrounds, because the loop keeps drawing until the index
            // differs from the current one.
            while ((nextBackground == -1) || (nextBackground == currentBackground))
            {
                nextBackground = Random.Range(0, backgrounds.Length);
            }
            CrossfadeBetweenBackgrounds();
        }
    }

    private void SetBackgroundAlpha(int index, float alpha)
    {
        SetBackgroundAlpha(backgrounds[index], alpha);
    }

    private void SetBackgroundAlpha(SpriteRenderer bg, float alpha)
    {
        Color color = bg.color;
        color.a = alpha;
        bg.color = color;
    }

    private void CrossfadeBetweenBackgrounds()
    {
        // The string form of StartCoroutine passes a single argument, so the sprite and the target
        // alpha are packed into one object array.
        StartCoroutine("FadeBackgroundToAlpha", new object[] { backgrounds[currentBackground], 0f });
        StartCoroutine("FadeBackgroundToAlpha", new object[] { backgrounds[nextBackground], 1f });
        currentBackground = nextBackground;
        nextBackground = -1;
    }

    private IEnumerator FadeBackgroundToAlpha(object[] args)
    {
        SpriteRenderer bg = (SpriteRenderer)args[0];
        float targetAlpha = (float)args[1];
        float deltaAlpha = bg.color.a - targetAlpha;
        float startAlpha = bg.color.a;
        float elapsed = 0f;

        while (elapsed < crossfadeDelay)
        {
            // This is a linear fade: fading from 0 to 1 with crossfadeDelay 2 gives deltaAlpha -1,
            // so at elapsed 1 the alpha is 0.5.
            float alpha = startAlpha - ((elapsed / crossfadeDelay) * deltaAlpha);
            SetBackgroundAlpha(bg, alpha);
            yield return null;
            elapsed += Time.deltaTime;
        }

        // The loop stops before elapsed reaches crossfadeDelay, so the exact target is set here.
        SetBackgroundAlpha(bg, targetAlpha);
    }

    private void HideAllBackgrounds()
    {
        for (int i = 0; i < backgrounds.Length; i += 1)
        {
            SetBackgroundAlpha(i, 0f);
        }
    }
}
