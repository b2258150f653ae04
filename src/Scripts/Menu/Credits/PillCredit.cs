using UnityEngine;

public class PillCredit : CreditBehaviour {
    [SerializeField] Color[] colors;

    tk2dSprite[] sprites;

    protected override void Awake() {
        sprites = GetComponentsInChildren<tk2dSprite>();

        base.Awake();
    }

    /// <summary>
    /// Only a null from the data triggers this, since the field defaults to an empty string. The
    /// title then moves to the vertical centre.
    /// </summary>
    protected override void Start() {
        if(subtitleString == null) {
            title.transform.localPosition = new Vector3(0.0f, 0.0f, title.transform.localPosition.z);
        }

        base.Start();
    }

    /// <summary>
    /// Left empty so pills never hook the base in/out handlers and never mirror their exit.
    /// </summary>
    protected override void OnEnable() {}

    /// <summary>
    /// The value indexes colors directly and must fall within that array. A missing typeIndex gives
    /// 0.
    /// </summary>
    public override int TypeIndex {
        set {
            typeIndex = value;

            for(int i = 0; i < sprites.Length; i++) {
                sprites[i].color = colors[typeIndex];
            }
        }
    }

    /// <summary>
    /// A positive value shifts the on-screen target right and mirrors the off-screen x, so the pill
    /// enters from the right. Otherwise the pill is placed at its off-screen position.
    /// </summary>
    public float OnScreenX {
        set {
            for(int i = 0; i < transitions.Length; i++) {
                transitions[i].WorldOnScreenPosition += new Vector2(value, 0.0f);

                if(value > 0.0f) {
                    transitions[i].WorldOffScreenPosition = new Vector2(transitions[i].WorldOffScreenPosition.x * -1.0f, transitions[i].WorldOffScreenPosition.y);
                }
                else {
                    transform.position = transitions[i].WorldOffScreenPosition;
                }
            }
        }
    }
}
