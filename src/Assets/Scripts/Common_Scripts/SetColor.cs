using UnityEngine;

/// <summary>
/// Applies one color to whichever of tk2dSprite and tk2dTextMesh sit on this object; either may be
/// missing.
/// </summary>
public class SetColor : MonoBehaviour
{
    private tk2dSprite sprite;
    private tk2dTextMesh textMesh;

    private void Awake()
    {
        sprite = GetComponent<tk2dSprite>();
        textMesh = GetComponent<tk2dTextMesh>();
    }

    /// <summary>
    /// Changes the color of this object's tk2dTextMesh if it has one.
    /// </summary>
    /// <param name="c">The new color.</param>
    private void ChangeTextColor(Color c)
    {
        if (textMesh == null)
        {
            return;
        }

        textMesh.color = c;
    }

    /// <summary>
    /// Changes the color of this object's tk2dSprite if it has one.
    /// </summary>
    /// <param name="c">The new color.</param>
    private void ChangeSpriteColor(Color c)
    {
        if (sprite == null)
        {
            return;
        }

        sprite.color = c;
    }

    /// <summary>
    /// Updates all tk2dTextMesh and tk2dSprite components on this object with the specified color.
    /// </summary>
    /// <param name="c">The new color.</param>
    public void ChangeColor(Color c)
    {
        // Order does not matter, because each helper returns without effect when its component was
        // not found in Awake.
        ChangeTextColor(c);
        ChangeSpriteColor(c);
    }
}
