/*
 * Plays the spawn-in visual for a bullet. Activate picks the animation and colour from the parent
 * ShootBullet's BulletType, shows or hides the SyncMarker child, and grows the sprite from zero
 * scale through the Scale component. When scaling finishes, or at once if the duration is zero or
 * less, OnScaleFinish hides the sprite and raises OnBulletSpawn. The isActive flag lets only the
 * first finish after Activate through.
 */
using UnityEngine;

public class BulletSpawn : MonoBehaviour
{
    // Private Variables
    private bool isActive;

    // Private Components
    private Scale scaleScript;
    private tk2dSprite sprite;
    private GameObject syncMarker;

    // Actions
    public delegate void BulletSpawnAction();
    public event BulletSpawnAction OnBulletSpawn;
    private float scaleDelay;

    [SerializeField] Color[] colors;

	// Unity Functions
	void Awake() 
    {
        scaleScript = GetComponent<Scale>();
        // Every spawn grows to full unit scale.
        scaleScript.TargetScale = new Vector2(1.0f, 1.0f);

        sprite = GetComponent<tk2dSprite>();

        syncMarker = transform.FindChild("SyncMarker").gameObject;

        // Caches the full duration so DelayDelta can shorten it relative to the original.
        scaleDelay = scaleScript.duration;
	}

    public void Activate(bool isSyncBullet)
    {
        // A duration of zero or less skips the animation, marker and scaling, and fires the spawn
        // event immediately.
        if (scaleScript.duration <= 0.0f)
        {
            isActive = true;
            OnScaleFinish();
            return;
        }

        C.BulletType bt = GetComponentInParent<ShootBullet>().BulletType;
        switch (bt)
        {
            case C.BulletType.Bouncy:
            {
                GetComponent<tk2dSpriteAnimator>().Play("DummyBullet_Bouncy");
                // colors[1] is used for Bouncy and colors[0] for every other type, so the array
                // needs at least two entries.
                sprite.color = colors[1];
                break;
            }
            default:
            {
                GetComponent<tk2dSpriteAnimator>().Play("DummyBullet_Deadly");
                sprite.color = colors[0];
                break;
            }
        }

        if (isSyncBullet)
        {
            syncMarker.SetActive(true);
        }
        else
        {
            syncMarker.SetActive(false);
        }

        isActive = true;
        transform.localScale = Vector2.zero;
        GetComponent<MeshRenderer>().enabled = true;
        // A handler is added on every Activate; the isActive check makes any extra call after the
        // first return early.
        scaleScript.OnScaleFinish += OnScaleFinish;
        scaleScript.Activate();
    }

    public void OnScaleFinish()
    {
        if (!isActive)
            return;
        isActive = false;

        Hide();

        if (OnBulletSpawn != null)
            OnBulletSpawn();
    }

    /// <summary>
    /// Stops any running scale and collapses the sprite, so a pending finish does nothing.
    /// </summary>
    public void Reset()
    {
        isActive = false;
        scaleScript.Deactivate();
        transform.localScale = Vector2.zero;
    }

    public void Hide()
    {
        GetComponent<MeshRenderer>().enabled = false;
    }

    public float HalfSize
    {
        // Half of extents.x, which is a quarter of the sprite's bounds width.
        get { return sprite.GetBounds().extents.x * 0.5f; }
    }

    public bool IsActive
    {
        get { return isActive; }
    }

    public float DelayDelta
    {
        // With a cached duration of 0.5: a value of 0.2 gives 0.3, a value of 0.7 clamps to 0, and
        // a value of -0.1 clamps back to 0.5.
        set { scaleScript.duration = Mathf.Clamp(scaleDelay - value, 0.0f, scaleDelay); }
    }
}
