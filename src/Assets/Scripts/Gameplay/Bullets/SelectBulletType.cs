/*
 * Chooses the tk2d animation and tint for a bullet from its BulletType and sync flag. Setting
 * BulletType replays the animation and reapplies the colour. Setting IsSyncBullet alone changes
 * nothing visible until BulletType is set again.
 */
using UnityEngine;

public class SelectBulletType : MonoBehaviour
{
    private static readonly string[] AnimSuffixes = { "Deadly", "Bouncy", "DeadlyHollow", "BouncyHollow" };
    private const string AnimPrefix = "Bullet_";

    [SerializeField] private Color[] colors;

    private tk2dSpriteAnimator anim;
    private tk2dSprite sprite;
    private C.BulletType bulletType;
    private bool isSyncBullet;

	// Unity Functions
	void Awake ()
    {
        anim = GetComponent<tk2dSpriteAnimator>();
        sprite = GetComponent<tk2dSprite>();
	}

	// Class Functions
	void RefreshAnim()
    {
        // The type value is offset by 2 for sync bullets. For example, type 1 as a sync bullet
        // gives index 3, which plays "Bullet_BouncyHollow".
        int animIndex = (int)bulletType;
        if (isSyncBullet)
        {
            animIndex += 2;
        }

        // An out-of-range index logs an error and leaves the current animation playing.
        if (animIndex < 0 || animIndex >= AnimSuffixes.Length)
        {
            Debug.LogError("Invalid Bullet Animation");
            return;
        }

        // If animator is not an instance, get its reference
        if (anim == null)
        {
            anim = GetComponent<tk2dSpriteAnimator>();
        }
        anim.Play(AnimPrefix + AnimSuffixes[animIndex]);
    }

    void RefreshColor()
    {
        // The colour depends only on the type, not on the sync flag.
        int colorIndex = (int)bulletType;

        if (colorIndex < 0 || colorIndex >= colors.Length)
        {
            Debug.LogError("Invalid Bullet Color");
            return;
        }

        sprite.color = colors[colorIndex];
    }

    // Get/Set Accessors

    public bool IsSyncBullet
    {
        set { isSyncBullet = value; }
    }

    public C.BulletType BulletType
    {
        get { return bulletType;  }
        set { bulletType = value;
              RefreshAnim();
              RefreshColor();
            }
    }
}
