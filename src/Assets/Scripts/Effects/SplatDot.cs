/*
 * The setters only store values. Activate resets the clock at full alpha, and each active,
 * unpaused Update moves, damps and fades the dot until elapsed reaches lifetime, when it
 * deactivates its own GameObject.
 */
using UnityEngine;

// One drop of a SplatEffect: flies off, slows down and fades out over its lifetime, then puts itself back in the pool
public class SplatDot : MonoBehaviour
{
    private tk2dSprite sprite;
    private Color spriteColor = Color.white;
    private Vector2 velocity = Vector2.zero;
    private float lifetime;
    private float elapsed;
    private bool isActive;

    private void Awake()
    {
        sprite = GetComponent<tk2dSprite>();
    }

    private void Update()
    {
        if (!isActive || Singleton<PauseManager>.Instance.Paused)
        {
            return;
        }

        elapsed += Time.deltaTime;

        // A lifetime of 0 ends the dot on its first active frame.
        if (elapsed >= lifetime)
        {
            Deactivate();
            return;
        }

        transform.position += new Vector3(velocity.x, velocity.y, 0f) * Time.deltaTime;
        // Raising the factor to deltaTime keeps the damping per second the same at any frame rate.
        velocity *= Mathf.Pow(C.Friction, Time.deltaTime);

        // Alpha falls linearly: halfway through the lifetime it is half of spriteColor's alpha.
        RefreshAlpha(1f - elapsed / lifetime);
    }

    public void Activate()
    {
        elapsed = 0f;
        isActive = true;
        RefreshAlpha(1f);
    }

    private void Deactivate()
    {
        isActive = false;
        gameObject.SetActive(false);
    }

    private void RefreshAlpha(float alpha)
    {
        // SpriteColor can be set before Awake has run, so the sprite is fetched here too.
        if (sprite == null)
        {
            sprite = GetComponent<tk2dSprite>();
        }

        if (sprite != null)
        {
            Color color = spriteColor;
            color.a = spriteColor.a * alpha;
            sprite.color = color;
        }
    }

    public Color SpriteColor
    {
        set
        {
            spriteColor = value;
            RefreshAlpha(1f);
        }
    }

    public Vector2 Velocity
    {
        set { velocity = value; }
    }

    public float Lifetime
    {
        set { lifetime = value; }
    }
}
