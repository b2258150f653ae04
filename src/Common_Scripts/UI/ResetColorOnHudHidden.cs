/*
 * Records the object's starting sprite or text color in Awake and restores it through SetColor
 * whenever the assigned PlayerHUD raises OnHudHidden. The HUD setter subscribes at once, and
 * OnEnable and OnDisable add and remove the same handler.
 */
using UnityEngine;

public class ResetColorOnHudHidden : MonoBehaviour
{
    public PlayerHUD HUD
    {
        set
        {
            playerHud = value;
            // Subscribing here covers a HUD assigned after OnEnable has already run and found no
            // HUD to subscribe to.
            if (playerHud != null)
            {
                playerHud.OnHudHidden += ResetColor;
            }
        }
    }

    private PlayerHUD playerHud;
    private SetColor colorSetter;
    private Color origColor = Color.white;

    private void Awake()
    {
        tk2dSprite sprite = GetComponent<tk2dSprite>();
        tk2dTextMesh textMesh = GetComponent<tk2dTextMesh>();
        if (sprite != null)
        {
            origColor = sprite.color;
        }
        else
        {
            origColor = textMesh.color;
        }

        colorSetter = GetComponent<SetColor>();
    }

    private void OnEnable()
    {
        if (playerHud != null)
        {
            playerHud.OnHudHidden += ResetColor;
        }
    }

    private void OnDisable()
    {
        if (playerHud != null)
        {
            playerHud.OnHudHidden -= ResetColor;
        }
    }

    private void ResetColor()
    {
        colorSetter.ChangeColor(origColor);
    }
}
