using UnityEngine;

public class ShipCredit : CreditBehaviour {
    [SerializeField] Color[] shipColors;
    [SerializeField] string[] iconSprites;
    [SerializeField] Color[] trailColors;

    tk2dSprite shipSprite;
    tk2dSprite shipIcon;
    tk2dSprite shipTrail;
    tk2dSprite babySack;

    /// <summary>
    /// Children are found before base.Awake. The baby sack starts hidden until ShowBabySack turns
    /// it on.
    /// </summary>
    protected override void Awake() {
        shipSprite = FindHelper.FindComponentInChild<tk2dSprite>(this.transform, "Ship");
        shipIcon = FindHelper.FindComponentInChild<tk2dSprite>(shipSprite.transform, "Icon");
        shipTrail = FindHelper.FindComponentInChild<tk2dSprite>(shipSprite.transform, "Trail");
        babySack = FindHelper.FindComponentInChild<tk2dSprite>(shipSprite.transform, "BabySack");
        babySack.gameObject.SetActive(false);

        base.Awake();
    }

    public void ShowBabySack() {
        babySack.gameObject.SetActive(true);
    }

    /// <summary>
    /// The same index reads three parallel arrays, which must each be long enough for every
    /// typeIndex used.
    /// </summary>
    public override int TypeIndex {
        set {
            typeIndex = value;
            shipSprite.color = shipColors[typeIndex];
            shipIcon.SetSprite(iconSprites[typeIndex]);
            shipTrail.color = trailColors[typeIndex];
        }
    }
}
