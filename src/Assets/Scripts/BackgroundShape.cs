/*
 * Moves a sprite shape at a fixed velocity and switches its GameObject off once it has drifted
 * fully outside a 1440 by 1080 area centred on the origin. Awake gathers the main sprite, the
 * non-shadow child sprites and the shadow sprites, so Color and ShadowColor can tint them
 * separately. hasEntered keeps a shape that starts outside the area alive until it first overlaps
 * it.
 */
using UnityEngine;

public class BackgroundShape : MonoBehaviour {

    tk2dSprite sprite;
    tk2dSprite[] childSprites;
    tk2dSprite[] shadows;
    Transform shadowContainer;

    Vector2 halfSize = Vector2.zero;
    Bounds bounds;
    Vector2 velocity = Vector2.zero;

    bool hasEntered;
    bool isActive;

    void Awake() {
        sprite = GetComponent<tk2dSprite>();
        // Sized for every child but one, so exactly one child may have "Shadow" in its name; that
        // child is skipped here and tinted only through ShadowColor.
        childSprites = new tk2dSprite[transform.childCount - 1];
        int j = 0;
        for (int i = 0; i < transform.childCount; i++) {
            Transform child = transform.GetChild(i);
            if (!child.name.Contains("Shadow")) {
                childSprites[j++] = child.GetComponent<tk2dSprite>();
            }
        }
        shadowContainer = FindHelper.FindChild(transform, "Shadows");
        shadows = FindHelper.FindComponentsInChildren<tk2dSprite>(shadowContainer);

        // These are unscaled bounds; RefreshBounds multiplies their extents by localScale to get
        // halfSize.
        bounds = sprite.GetUntrimmedBounds();
    }

    void Start() {
        RefreshBounds();
    }

    void OnEnable() {
        hasEntered = false;
    }

    void OnDisable() {
        hasEntered = false;
    }

    public void Update() {
        transform.position += (Vector3) velocity * Time.deltaTime;

        // The shape waits until some part overlaps the area and is deactivated only after that,
        // once it is entirely outside; otherwise a shape spawned beyond an edge would be switched
        // off on its first frame.
        if (hasEntered) {
            if (CheckIfOffscreen()) {
                Deactivate();
            }
        } else {
            if (CheckIfOnscreen()) {
                hasEntered = true;
            }
        }
    }

    bool CheckIfOffscreen() {
        bool isOffscreen = false;
        // True only when the whole shape lies beyond one edge. With halfSize.x 50, x = 780 gives
        // 730 > 720, so it is off; x = 760 gives 710, so it is still partly inside.
        if (transform.position.x - halfSize.x > 720f || 
            transform.position.x + halfSize.x < -720f || 
            transform.position.y - halfSize.y > 540f || 
            transform.position.y + halfSize.y < -540f) {
                isOffscreen = true;
        }
        return isOffscreen;
    }

    public void ForceOnscreen() {
        hasEntered = true;
    }

    bool CheckIfOnscreen() {
        bool isOnscreen = false;
        if (transform.position.x - halfSize.x < 720f) {
            if (transform.position.x + halfSize.x > -720f) {
                if (transform.position.y + halfSize.y > -540f) {
                    if (transform.position.y - halfSize.y < 540f) {
                        isOnscreen = true;
                    }
                }
            }
        }
        return isOnscreen;
    }

    void Deactivate() {
        gameObject.SetActive(false);
        hasEntered = false;
    }

    void RefreshBounds() {
        // Gives world-space half-extents for the area tests. It must be rerun whenever localScale
        // changes, which the Scale setter does.
        halfSize = new Vector2(bounds.extents.x * transform.localScale.x, bounds.extents.y * transform.localScale.y);
    }

    public void ShowShadow(bool show) {
        shadowContainer.gameObject.SetActive(show);
    }

    public Vector2 Scale {
        set {
            transform.localScale = new Vector3(value.x, value.y, transform.localScale.z);
            RefreshBounds();
        }
    }

    public Vector2 StartPosition {
        set {
            transform.position = new Vector3(value.x, value.y, transform.position.z);
        }
    }

    public Vector2 Velocity {
        set {
            velocity = value;
        }
    }

    public Color Color {
        set {
            if (sprite != null) {
                sprite.color = value;
            }
            if (childSprites != null) {
                for (int i = 0; i < childSprites.Length; i++) {
                    childSprites[i].color = value;
                }
            }
        }
    }

    public Color ShadowColor {
        set {
            if (shadows != null) {
                for (int i = 0; i < shadows.Length; i++) {
                    shadows[i].color = value;
                }
            }
        }
    }

    public bool IsActive {
        get {
            return isActive;
        }
    }
}
