/*
 * Menu option that shows focus through the alpha of its own tk2d text mesh and sprite. An optional
 * child named Description is shown while focused and hidden on unfocus, and also on selection when
 * hideDescription is set. When a Transition is attached, the alpha is also stored as its
 * OnScreenAlpha. An option that is off screen then stays invisible and takes the right alpha when
 * it comes on.
 */
using UnityEngine;

public class BasicMenuOption : MenuOption
{
    private const float DefaultFocusAlpha = 1f;
    /// <summary>
    /// An unfocused option is dimmed to about a third of full opacity.
    /// </summary>
    private const float DefaultUnfocusAlpha = 0.33f;

    [SerializeField]
    private bool hideDescription = true;

    protected tk2dTextMesh textMesh;
    protected tk2dSprite sprite;
    protected Transform description;

    public float focusAlpha = DefaultFocusAlpha;
    public float unfocusAlpha = DefaultUnfocusAlpha;

    protected override void Awake()
    {
        textMesh = GetComponent<tk2dTextMesh>();
        sprite = GetComponent<tk2dSprite>();
        description = transform.FindChild("Description");

        base.Awake();
    }

    public override void Focus()
    {
        base.Focus();

        SetTextAlpha(focusAlpha);
        SetSpriteAlpha(focusAlpha);

        if (description != null)
        {
            description.gameObject.SetActive(true);
        }
    }

    public override void Unfocus()
    {
        base.Unfocus();

        SetTextAlpha(unfocusAlpha);
        SetSpriteAlpha(unfocusAlpha);

        if (description != null)
        {
            description.gameObject.SetActive(false);
        }
    }

    protected override void Select(int playerId)
    {
        // The description is hidden before base.Select runs.
        if (description != null && hideDescription)
        {
            description.gameObject.SetActive(false);
        }

        base.Select(playerId);
    }

    protected void SetTextAlpha(float a)
    {
        if (textMesh == null) { return; }

        // With a Transition, the text shows the alpha only while on screen. Off screen it is
        // forced to 0 and the value is saved for later. For example, unfocusing off screen gives
        // text alpha 0 and OnScreenAlpha 0.33.
        Transition t = GetComponent<Transition>();
        if (t != null)
        {
            if (t.IsOnScreen)
            {
                Color col = textMesh.color;
                col.a = a;
                textMesh.color = col;
                t.OnScreenAlpha = a;
            }
            else
            {
                Color col = textMesh.color;
                col.a = 0f;
                textMesh.color = col;
                t.OnScreenAlpha = a;
            }
        }
        else
        {
            Color col = textMesh.color;
            col.a = a;
            textMesh.color = col;
        }
    }

    protected void SetSpriteAlpha(float a)
    {
        if (sprite == null) { return; }

        Transition t = GetComponent<Transition>();
        // The sprite defers to the Transition only when it has a positive fade duration. Off
        // screen, the sprite color is left as is and only OnScreenAlpha is recorded.
        if (t != null && t.FadeDuration > 0f)
        {
            if (t.IsOnScreen)
            {
                Color col = sprite.color;
                col.a = a;
                sprite.color = col;
            }
            else
            {
                t.OnScreenAlpha = a;
            }
        }
        else
        {
            Color col = sprite.color;
            col.a = a;
            sprite.color = col;
        }
    }
}
