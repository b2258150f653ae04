/*
 * Menu option that plays a tk2d animation for each focus state. Focusing plays focusAnim on a
 * white sprite; unfocusing restores the original tint and plays idleAnim. Without an animator,
 * neither call does anything, including the base focus change.
 */
using UnityEngine;

public class AnimatedMenuOption  : MainMenuOption
{
    private tk2dSpriteAnimator anim;
    private Color origColor = Color.white;
    [SerializeField]
    private string focusAnim = string.Empty;
    [SerializeField]
    private string idleAnim = string.Empty;

    protected override void Awake()
    {
        anim = GetComponent<tk2dSpriteAnimator>();

        base.Awake();

        // Read after base.Awake so the original tint can be restored on unfocus.
        origColor = sprite.color;
    }

    public override void Focus()
    {
        if (anim != null)
        {
            anim.Stop();
            base.Focus();

            // Color.white also resets alpha to 1, overriding the alpha that base.Focus applied.
            sprite.color = Color.white;
            anim.Play(focusAnim);
        }
    }

    public override void Unfocus()
    {
        if (anim != null)
        {
            anim.Stop();
            base.Unfocus();

            sprite.color = origColor;
            anim.Play(idleAnim);
        }
    }
}
