/*
 * Gives a player ship a wrap-around playfield by keeping eight dummy copies offset by 1440
 * horizontally and 1080 vertically in every direction, so the part of the ship past one edge shows
 * at the opposite edge. The dummies are built when this player's ID drops in, or through
 * RefreshDummies. After that, every Update snaps them to the rigidbody and mirrors rotation,
 * scale, visibility, alpha and trail colour. Shield and thrust events from the real ship are
 * forwarded to all dummies. When a portal reports that one of this player's dummies has left it
 * inside the central 1440 by 1080 area, the ship's parent is moved onto that dummy.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(tk2dSprite))]
public class ScreenWrap : MonoBehaviour
{
    /// <summary>
    /// Eight dummy transforms placed clockwise: index 0 is to the right, 2 below, 4 to the left and
    /// 6 above, with the diagonals in between. Null until CreateDummyPlayers runs, which Update and
    /// most handlers check first.
    /// </summary>
    private Transform[] dummyPlayers;
    private ThrustEffect thrustEffect;
    private tk2dSprite sprite;
    private Transform icon;
    private Transform iconLight;
    private Rigidbody2D rigidbody;
    private PlayerShield shield;
    /// <summary>
    /// Scene object named Game; when it is absent portals stays null, and OnEnable and OnDisable
    /// skip both the drop-in and the portal subscriptions.
    /// </summary>
    private GameObject game;
    private ScreenwrapPortal[] portals;
    private PlayerData data;
    /// <summary>
    /// Every child lookup here is dereferenced directly, so Icon, IconLight and Shield must exist
    /// or Awake throws.
    /// </summary>
    private void Awake()
    {
        icon = transform.FindChild("Icon");
        iconLight = icon.FindChild("IconLight");
        thrustEffect = GetComponentInChildren<ThrustEffect>();
        sprite = GetComponent<tk2dSprite>();
        // The body is searched from this object upward, so it may sit on the parent that Warp
        // moves.
        rigidbody = GetComponentInParent<Rigidbody2D>();
        shield = transform.FindChild("Shield").GetComponent<PlayerShield>();
        game = GameObject.Find("Game");
        if (game != null)
        {
            portals = FindHelper.FindComponentsInChildren<ScreenwrapPortal>(game.transform);
        }
        data = GetComponent<PlayerData>();
    }
    /// <summary>
    /// Each subscription here is undone one for one in OnDisable, so a disabled component stops
    /// forwarding to its dummies.
    /// </summary>
    private void OnEnable()
    {
        shield.OnShieldShown += ShowDummyShields;
        shield.OnShieldHidden += HideDummyShields;
        thrustEffect.OnThrustEffectActivated += ActivateDummyThrusts;
        thrustEffect.OnThrustEffectDeactivated += DeactivateDummyThrusts;
        if (game != null)
        {
            PlayerDropIn playerDropIn = game.GetComponent<PlayerDropIn>();
            if (playerDropIn != null)
            {
                playerDropIn.OnSpecificPlayerDropIn += HandlePlayerDropIn;
            }
            for (int i = 0; i < portals.Length; i++)
            {
                portals[i].OnPortalExit += Warp;
            }
        }
    }
    private void OnDisable()
    {
        shield.OnShieldShown -= ShowDummyShields;
        shield.OnShieldHidden -= HideDummyShields;
        thrustEffect.OnThrustEffectActivated -= ActivateDummyThrusts;
        thrustEffect.OnThrustEffectDeactivated -= DeactivateDummyThrusts;
        if (game != null)
        {
            PlayerDropIn playerDropIn = game.GetComponent<PlayerDropIn>();
            if (playerDropIn != null)
            {
                playerDropIn.OnSpecificPlayerDropIn -= HandlePlayerDropIn;
            }
            for (int i = 0; i < portals.Length; i++)
            {
                portals[i].OnPortalExit -= Warp;
            }
        }
    }
    private void Update()
    {
        if (dummyPlayers == null)
        {
            return;
        }
        PositionDummyPlayers();
    }
    private void HandlePlayerDropIn(int playerId)
    {
        // The drop-in event carries any player's ID; only the matching one builds this ship's
        // dummies.
        if (playerId == GetComponent<PlayerData>().PlayerID)
        {
            CreateDummyPlayers();
        }
    }
    /// <summary>
    /// Builds dummies only if none exist yet, then places them at once rather than waiting for the
    /// next Update.
    /// </summary>
    public void RefreshDummies()
    {
        if (dummyPlayers == null)
        {
            CreateDummyPlayers();
        }
        PositionDummyPlayers();
    }
    /// <summary>
    /// Instantiates eight dummies from the Resources prefab, one per neighbouring offset, and
    /// copies the player's current look onto each: sprite colour, trail and trail colour, the clips
    /// playing on the light and dark icons, and the dark icon colour. Each dummy's collision and
    /// death components point back at this player, and its death uses the explosion prefab whose
    /// path ends in this player's ID.
    /// </summary>
    public void CreateDummyPlayers()
    {
        dummyPlayers = new Transform[8];
        GameObject dummyPlayerPrefab = (GameObject)Resources.Load("Prefabs/Players/DummyPlayer");
        GameObject dummyExplosionPrefab = (GameObject)Resources.Load("Prefabs/PlayerExplosion" + GetComponent<PlayerData>().PlayerID.ToString());
        Transform originalIcon = transform.FindChild("Icon");
        Transform originalDarkIcon = originalIcon.FindChild("IconDark");
        Color originalColor = GetComponent<tk2dSprite>().color;
        for (int i = 0; i < 8; i++)
        {
            Vector3 newPos = transform.position;
            // Example: a ship at (100, 50) gets copy 1 at (1540, -1030) and copy 5 at (-1340,
            // 1130).
            switch (i)
            {
                case 0:
                    newPos.x = transform.position.x + 1440f;
                    newPos.y = transform.position.y;
                    break;
                case 1:
                    newPos.x = transform.position.x + 1440f;
                    newPos.y = transform.position.y - 1080f;
                    break;
                case 2:
                    newPos.x = transform.position.x;
                    newPos.y = transform.position.y - 1080f;
                    break;
                case 3:
                    newPos.x = transform.position.x - 1440f;
                    newPos.y = transform.position.y - 1080f;
                    break;
                case 4:
                    newPos.x = transform.position.x - 1440f;
                    newPos.y = transform.position.y;
                    break;
                case 5:
                    newPos.x = transform.position.x - 1440f;
                    newPos.y = transform.position.y + 1080f;
                    break;
                case 6:
                    newPos.x = transform.position.x;
                    newPos.y = transform.position.y + 1080f;
                    break;
                case 7:
                    newPos.x = transform.position.x + 1440f;
                    newPos.y = transform.position.y + 1080f;
                    break;
            }
            var dummyPlayer = Instantiate<GameObject>(dummyPlayerPrefab, newPos, Quaternion.identity);
            dummyPlayer.name = "DummyPlayer" + GetComponent<PlayerData>().PlayerID.ToString();
            dummyPlayers[i] = dummyPlayer.transform;
            dummyPlayer.GetComponentInChildren<tk2dSprite>().color = originalColor;
            Transform dummyBehavior = dummyPlayer.transform.FindChild("DummyBehavior");
            Transform dummyIcon = dummyBehavior.FindChild("Icon");
            Transform dummyLightIcon = dummyIcon.FindChild("IconLight");
            Transform dummyDarkIcon = dummyIcon.FindChild("IconDark");
            var spriteAnimator = iconLight.GetComponent<tk2dSpriteAnimator>();
            var desiredDarkIcon = originalDarkIcon.GetComponent<tk2dSpriteAnimator>();
            var dummyThrust = dummyPlayer.GetComponentInChildren<ThrustEffect>();
            // Destroy, reassign, create must run in this order so the recreated dummy trail uses
            // the player's trail setting.
            dummyThrust.DestroyTrail();
            dummyThrust.trail = thrustEffect.trail;
            dummyThrust.CreateTrail();
            dummyLightIcon.GetComponent<tk2dSpriteAnimator>().Play(spriteAnimator.CurrentClip.name);
            dummyDarkIcon.GetComponent<tk2dSpriteAnimator>().Play(desiredDarkIcon.GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
            dummyDarkIcon.GetComponent<tk2dSprite>().color = originalDarkIcon.GetComponent<tk2dSprite>().color;
            dummyIcon.gameObject.SetActive(false);
            dummyPlayer.GetComponent<DummyCollision>().PlayerObject = gameObject;
            dummyPlayer.GetComponentInChildren<DummyDeath>().Player = gameObject;
            dummyPlayer.GetComponentInChildren<DummyDeath>().Explosion = dummyExplosionPrefab;
            // The shield object stays active with its renderer hidden, so MakeShieldVisible only
            // has to toggle the renderer when the player's shield appears.
            Transform shield = dummyBehavior.FindChild("Shield");
            shield.gameObject.SetActive(true);
            shield.GetComponent<MeshRenderer>().enabled = false;
            dummyIcon.gameObject.SetActive(true);
            var thrustColor = thrustEffect.transform.FindChild("Trail").GetComponent<tk2dSprite>().color;
            var dummySpritingTrail = dummyBehavior.FindChild("TrailContainer").FindChild("Trail").GetComponent<tk2dSprite>();
            dummySpritingTrail.color = thrustColor;
        }
    }
    /// <summary>
    /// Runs every Update once dummies exist. Positions come from the rigidbody's 2D position, so
    /// each dummy's z becomes 0; the eight offsets repeat the layout used at creation.
    /// </summary>
    private void PositionDummyPlayers()
    {
        Vector3 newPos = rigidbody.position;
        newPos.x = rigidbody.position.x + 1440f;
        newPos.y = rigidbody.position.y;
        dummyPlayers[0].position = newPos;
        newPos.x = rigidbody.position.x + 1440f;
        newPos.y = rigidbody.position.y - 1080f;
        dummyPlayers[1].position = newPos;
        newPos.x = rigidbody.position.x;
        newPos.y = rigidbody.position.y - 1080f;
        dummyPlayers[2].position = newPos;
        newPos.x = rigidbody.position.x - 1440f;
        newPos.y = rigidbody.position.y - 1080f;
        dummyPlayers[3].position = newPos;
        newPos.x = rigidbody.position.x - 1440f;
        newPos.y = rigidbody.position.y;
        dummyPlayers[4].position = newPos;
        newPos.x = rigidbody.position.x - 1440f;
        newPos.y = rigidbody.position.y + 1080f;
        dummyPlayers[5].position = newPos;
        newPos.x = rigidbody.position.x;
        newPos.y = rigidbody.position.y + 1080f;
        dummyPlayers[6].position = newPos;
        newPos.x = rigidbody.position.x + 1440f;
        newPos.y = rigidbody.position.y + 1080f;
        dummyPlayers[7].position = newPos;
        // The player's trail material is read once per call; only when the player has a Trail
        // child is its colour copied to each dummy's trail below.
        Transform thrustTrail = thrustEffect.transform.FindChild("Trail");
        Material material = null;
        if (thrustTrail != null)
        {
            material = thrustTrail.GetComponent<TrailRenderer>().material;
        }
        for (int i = 0; i < 8; i++)
        {
            Transform dummyBehavior = dummyPlayers[i].transform.FindChild("DummyBehavior");
            Transform dummyIcon = dummyBehavior.FindChild("Icon");
            Transform dummyLightIcon = dummyIcon.FindChild("IconLight");
            dummyBehavior.localScale = transform.localScale;
            dummyLightIcon.localScale = iconLight.localScale;
            dummyBehavior.GetComponent<MeshRenderer>().enabled = GetComponent<MeshRenderer>().enabled;
            // Icon visibility follows whether the player's icon is active in the hierarchy, not
            // just its own flag.
            dummyIcon.gameObject.SetActive(icon.gameObject.activeInHierarchy);
            dummyPlayers[i].rotation = transform.rotation;
            var dummySprite = dummyBehavior.GetComponent<tk2dSprite>();
            // The dummy sprite scale folds in the player's local scale: sprite scale (1, 1, 1)
            // with local scale (0.5, 0.5, 1) gives (0.5, 0.5, 1).
            dummySprite.scale = new Vector3(sprite.scale.x * transform.localScale.x, sprite.scale.y * transform.localScale.y, sprite.scale.z * transform.localScale.z);
            var playerShield = transform.FindChild("Shield");
            // The dummy shield likewise gets the player's shield scale multiplied by the player's
            // local scale.
            dummyBehavior.FindChild("Shield").localScale = new Vector3(playerShield.localScale.x * transform.localScale.x, playerShield.localScale.y * transform.localScale.y, playerShield.localScale.z * transform.localScale.z);
            // Only alpha is copied, so fades carry over while the dummy keeps the colour set at
            // creation.
            var color = dummySprite.color;
            color.a = sprite.color.a;
            dummySprite.color = color;
            if (material != null)
            {
                var thrustContainer = dummyBehavior.FindChild("TrailContainer");
                if (thrustContainer != null)
                {
                    var thrust = thrustContainer.FindChild("Trail");
                    if (thrust != null)
                    {
                        var trail = thrustContainer.FindChild("Trail").gameObject;
                        var trailRenderer = trail.GetComponent<TrailRenderer>();
                        var trailMaterial = trailRenderer.material;
                        trailMaterial.SetColor("_Color", material.color);
                    }
                }
            }
        }
    }
    private void ShowDummyShields()
    {
        MakeShieldVisible(true);
    }
    private void HideDummyShields()
    {
        MakeShieldVisible(false);
    }
    /// <summary>
    /// Toggles only each dummy's shield renderer and skips null slots; before the dummies exist it
    /// does nothing.
    /// </summary>
    private void MakeShieldVisible(bool isVisible)
    {
        if (dummyPlayers != null)
        {
            for (int i = 0; i < dummyPlayers.Length; i++)
            {
                if (dummyPlayers[i] == null)
                {
                    continue;
                }
                var dummyBehavior = dummyPlayers[i].transform.FindChild("DummyBehavior");
                var dummyShield = dummyBehavior.FindChild("Shield");
                dummyShield.GetComponent<MeshRenderer>().enabled = isVisible;
            }
        }
    }
    private void ActivateDummyThrusts()
    {
        MakeThrustActive(true);
    }
    private void DeactivateDummyThrusts()
    {
        MakeThrustActive(false);
    }
    /// <summary>
    /// Calls Activate or Deactivate on the ThrustEffect under each dummy's TrailContainer; does
    /// nothing before the dummies exist.
    /// </summary>
    private void MakeThrustActive(bool isActive)
    {
        if (dummyPlayers == null)
        {
            return;
        }
        for (int i = 0; i < dummyPlayers.Length; i++)
        {
            var dummyBehavior = dummyPlayers[i].transform.FindChild("DummyBehavior");
            var dummyThrust = dummyBehavior.FindChild("TrailContainer");
            if (isActive)
            {
                var thrustEffect = dummyThrust.GetComponent<ThrustEffect>();
                thrustEffect.Activate();
            }
            else
            {
                var thrustEffect = dummyThrust.GetComponent<ThrustEffect>();
                thrustEffect.Deactivate();
            }
        }
    }
    /// <summary>
    /// Receives portal exits from every dummy; the name check keeps only this player's dummies,
    /// whose names end in the player ID. Dummy collision is paused before the move, and the trail
    /// is destroyed before and recreated after it. The parent is what moves, carrying the whole
    /// ship to the dummy's spot, and later Updates reposition the dummies from the rigidbody.
    /// </summary>
    private void Warp(GameObject go)
    {
        if (go.name.Contains(data.PlayerID.ToString()))
        {
            DisableDummyCollision();
            thrustEffect.DestroyTrail();
            transform.parent.position = go.transform.position;
            thrustEffect.CreateTrail();
        }
    }
    /// <summary>
    /// Switches off both the dummy script and the collider on all eight dummies, then starts the
    /// coroutine by name to turn them back on.
    /// </summary>
    private void DisableDummyCollision()
    {
        if (dummyPlayers == null)
        {
            return;
        }
        for (int i = 0; i < dummyPlayers.Length; i++)
        {
            dummyPlayers[i].GetComponent<DummyCollision>().enabled = false;
            dummyPlayers[i].GetComponent<PolygonCollider2D>().enabled = false;
        }
        StartCoroutine("RestartDummyCollision");
    }
    /// <summary>
    /// Waits until at least 0.08 seconds of frame time have passed (five frames at 60 frames per
    /// second, since 4/60 is still short), then re-enables each dummy's collision script and
    /// collider.
    /// </summary>
    private IEnumerator RestartDummyCollision()
    {
        var elapsed = 0f;
        while (elapsed < 0.08f)
        {
            yield return null;
            elapsed += Time.deltaTime;
        }
        for (int i = 0; i < dummyPlayers.Length; i++)
        {
            dummyPlayers[i].GetComponent<DummyCollision>().enabled = true;
            dummyPlayers[i].GetComponent<PolygonCollider2D>().enabled = true;
        }
    }
}
