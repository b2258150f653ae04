using UnityEngine;

// GameScene's ships and what they load: the ship builder, the bullet prefab and pool, the screen-wrap dummy,
// the player explosions and the player trails.
public static partial class GameScene {
	// Layers (the game's collision matrix): ships, their wrap dummies, and the bullets' seek ranges, which only see ships
	// (a seek range touching a dummy would count as the bullet hitting it: BulletCollision hears its body's triggers).
	public const int ShipLayer = 12;
	public const int DummyLayer = 13;
	public const int SeekLayer = 14;
	public const string BulletPath = "Prefabs/Game/Bullet";
	public const string DummyPath = "Prefabs/Players/DummyPlayer";
	public const string TrailPath = "Prefabs/Players/Trails/";
	public static readonly string[] TrailNames = { "GreenTrail", "YellowTrail", "OrangeTrail", "RedTrail" };

	private static void RegisterShipPrefabs() {
		for (int layer = 0; layer < 32; layer++) {
			if (layer != ShipLayer) {
				Physics2D.IgnoreLayerCollision(SeekLayer, layer);
			}
		}
		Engine.RegisterPrefab(BulletPath, BuildBullet);
		Engine.RegisterPrefab(DummyPath, BuildDummy);
		for (int i = 0; i < 4; i++) {
			int id = i;
			Engine.RegisterPrefab("Prefabs/PlayerExplosion" + id, () => Explosion("PlayerExplosion" + id, 0.66f));
			Engine.RegisterPrefab(TrailPath + TrailNames[id], () => BuildTrail(id));
		}
	}

	// One ship, as the player scripts find it (usable by any scene; lobby: parent = the quad, name = "Player"):
	//   <name> (tag "Player", layer ShipLayer): Rigidbody2D, PolygonCollider2D (off until spawned), AudioSource, PlayerCollision, HandlePlayerHit,
	//     HandleObstacleHit
	//   PlayerBehavior: tk2dSprite (ship colour), PlayerData/PlayerConfig (playerId), PlayerInput, PlayerRotate, PlayerThrust,
	//     ShootBullet (bulletPool), ShotCharge, ChangeColor, Reload, Scale, ScaleTo (off), PlayerDeath, ShowDeathEffect
	//     ("Prefabs/PlayerExplosion<id>"), CheckForIndirectKill, PlayerSpawn, PlayerGhost, TimedRespawn (off), HidePlayer,
	//     ManagePlayerTrail (trail prefab), HandleBulletHit, ScreenWrap, ManagePlayerRules and every rule component it
	//     switches (SyncThrust, ConstantFade, MakeVisibleOnShot, ManageSyncSpeed, SyncShoot, ShowSyncMarker, FallIntoHole,
	//     SpawnHole, PlayerGravityPull, DropPlayerClones, AdrenalineBoost, CreateReflectorWall, CreatePointInStickyLine,
	//     SplatEffect — all off, as ManagePlayerRules.Reset leaves them)
	//     children: Icon (IconLight, IconDark: tk2dSprite + tk2dSpriteAnimator "PlayerIcon_<shape>"; RefillEffect),
	//     Shield (tk2dSprite hidden, PlayerShield), BulletSpawn (tk2dSprite, animator, Scale, BulletSpawn; child SyncMarker),
	//     TrailContainer (ThrustEffect, Scale; children SyncMarker, Trail = TrailRenderer + tk2dSprite),
	//     AdrenalineShotFlare (tk2dSprite, Scale), RespawnTimer (inactive FillableTimer; child Fill)
	// The thrust flame driver, squash, shield pop and the like are effects (GameScene.Menus.cs AddEffects).
	public static GameObject BuildShip(GameObject parent, int playerId, ObjectPooler bulletPool, string name = null) {
		GameObject ship = Make.Obj(name ?? "Player" + playerId, parent);
		ship.tag = "Player";
		ship.layer = ShipLayer;
		Make.Add<Rigidbody2D>(ship);
		// off until PlayerSpawn.Spawn (hidden ships waiting at the origin must not bump into each other)
		PolygonCollider2D hull = Make.Add<PolygonCollider2D>(ship);
		hull.points = new Vector2[] { new Vector2(-20f, -24f), new Vector2(20f, -24f), new Vector2(0f, 28f) };
		hull.enabled = false;
		Make.Add<AudioSource>(ship).playOnAwake = false;
		Make.Add<PlayerCollision>(ship);
		Make.Add<HandlePlayerHit>(ship).Set("smallKnockbackClip", Assets.Clip("smallKnockback", 0.2f)).Set("knockbackClip", Assets.Clip("knockback", 0.3f));
		Make.Add<HandleObstacleHit>(ship).Set("bounceClip", Assets.Clip("wallBounce", 0.2f));

		GameObject body = Make.Obj("PlayerBehavior", ship);
		tk2dSprite sprite = Make.Add<tk2dSprite>(body);
		sprite.SetSprite("playerShip");
		sprite.color = C.PlayerColors[playerId];
		// the ship is scaled in by PlayerSpawn and hidden until then
		body.transform.localScale = new Vector3(0f, 0f, 1f);
		body.GetComponent<MeshRenderer>().enabled = false;

		GameObject icon = Make.Obj("Icon", body);
		IconPart(icon, "IconLight", playerId, Color.white);
		IconPart(icon, "IconDark", playerId, C.PlayerSecondaryColors[playerId]);
		Make.Sprite("RefillEffect", icon, "refillEffect");

		tk2dSprite shield = Make.Sprite("Shield", body, "playerShield");
		shield.color = C.PlayerSecondaryColors[playerId];
		shield.GetComponent<MeshRenderer>().enabled = false;
		Make.Add<PlayerShield>(shield.gameObject);

		GameObject spawn = Make.Obj("BulletSpawn", body, 0f, 28f);
		Make.Add<tk2dSprite>(spawn).scale = new Vector3(24f, 24f, 1f);
		spawn.GetComponent<MeshRenderer>().enabled = false;
		Make.Add<tk2dSpriteAnimator>(spawn);
		Make.Add<Scale>(spawn).Set("duration", 0.16f).Set("EaseType", Interpolate.EaseType.EaseOutBack);
		Make.Add<BulletSpawn>(spawn).Set("colors", new Color[] { C.PlayerColors[playerId], C.PlayerSecondaryColors[playerId] });
		spawn.transform.localScale = Vector3.zero;
		Make.Sprite("SyncMarker", spawn, "syncMarker").gameObject.SetActive(false);

		GameObject thrust = Make.Obj("TrailContainer", body, 0f, -24f);
		Make.Add<Scale>(thrust);
		Make.Sprite("SyncMarker", thrust, "syncMarker");
		Trail(thrust, playerId);
		Make.Add<ThrustEffect>(thrust).Set("trailPrefabs", TrailNames).Set("trail", Resources.Load(TrailPath + TrailNames[playerId]));

		Make.Add<Scale>(Make.Sprite("AdrenalineShotFlare", body, "adrenalineFlare").gameObject);

		GameObject timer = Make.Obj("RespawnTimer", body, 0f, 60f);
		Make.Sprite("Fill", timer, "respawnFill").color = C.PlayerColors[playerId];
		Make.Add<FillableTimer>(timer).Set("duration", 3f);
		timer.SetActive(false);

		Make.Add<PlayerData>(body).Set("playerId", playerId);
		Make.Add<PlayerConfig>(body).Set("playerId", playerId);
		Make.Add<PlayerInput>(body);
		Make.Add<PlayerRotate>(body).Set("maxRotationSpeed", 300f);
		Make.Add<PlayerThrust>(body);
		Make.Add<Scale>(body);
		Make.Add<ScaleTo>(body).Set("targetScale", Vector2.one).Set("easeType", Interpolate.EaseType.EaseOutBack).enabled = false;
		Make.Add<ChangeColor>(body);
		Make.Add<ShotCharge>(body).Set("kickbackColor", Color.white);
		Make.Add<Reload>(body);
		Make.Add<ShootBullet>(body).Set("bulletPool", bulletPool).Set("mixerGroup", Assets.Group("SFX"));
		Make.Add<CheckForIndirectKill>(body);
		Make.Add<ShowDeathEffect>(body).Set("explosionPrefabPath", "Prefabs/PlayerExplosion" + playerId);
		Make.Add<FallIntoHole>(body).enabled = false;
		Make.Add<PlayerDeath>(body).Set("mixerGroup", Assets.Group("SFX"));
		Make.Add<PlayerSpawn>(body);
		Make.Add<PlayerGhost>(body).Set("ghostColor", new Color(1f, 1f, 1f, 0.33f));
		Make.Add<TimedRespawn>(body).enabled = false;
		Make.Add<HidePlayer>(body);
		Make.Add<ManagePlayerTrail>(body).Set("trail", Resources.Load(TrailPath + TrailNames[playerId]));
		Make.Add<HandleBulletHit>(body).Set("knockbackClip", Assets.Clip("bulletKnockback", 0.3f));
		Make.Add<ScreenWrap>(body);
		Make.Add<SyncThrust>(body).enabled = false;
		Make.Add<ConstantFade>(body).enabled = false;
		Make.Add<MakeVisibleOnShot>(body).enabled = false;
		Make.Add<ManageSyncSpeed>(body).enabled = false;
		Make.Add<SyncShoot>(body).enabled = false;
		Make.Add<ShowSyncMarker>(body).enabled = false;
		Make.Add<SpawnHole>(body).enabled = false;
		Make.Add<PlayerGravityPull>(body).enabled = false;
		Make.Add<DropPlayerClones>(body).enabled = false;
		Make.Add<AdrenalineBoost>(body).enabled = false;
		Make.Add<CreateReflectorWall>(body).enabled = false;
		Make.Add<CreatePointInStickyLine>(body).enabled = false;
		Make.Add<SplatEffect>(body).enabled = false;
		Make.Add<ManagePlayerRules>(body);
		return ship;
	}

	private static void IconPart(GameObject icon, string name, int playerId, Color color) {
		tk2dSprite part = Make.Sprite(name, icon, "playerIcon");
		part.color = color;
		Make.Add<tk2dSpriteAnimator>(part.gameObject).Set("defaultClipName", "PlayerIcon_" + C.PlayerIcons[playerId]);
	}

	private static GameObject Trail(GameObject parent, int playerId) {
		GameObject trail = Make.Obj("Trail", parent);
		TrailRenderer line = Make.Add<TrailRenderer>(trail);
		line.time = 0.33f;
		line.startWidth = 16f;
		line.material.SetColor("_Color", C.PlayerColors[playerId]);
		line.enabled = false;
		Make.Add<tk2dSprite>(trail).color = C.PlayerColors[playerId];
		trail.GetComponent<MeshRenderer>().enabled = false;
		return trail;
	}

	// Prefabs/Players/Trails/<name>: the trail a ship leaves, in its player's colour.
	private static GameObject BuildTrail(int playerId) {
		GameObject trail = Trail(null, playerId);
		trail.name = TrailNames[playerId];
		Make.Add<MatchPlayerAlpha>(trail);
		return trail;
	}

	// An explosion that plays once and removes itself.
	private static GameObject Explosion(string name, float seconds) {
		GameObject boom = Make.Obj(name);
		ParticleSystem particles = Make.Add<ParticleSystem>(boom);
		particles.loop = false;
		particles.duration = seconds;
		particles.startLifetime = 0f;
		Make.Add<AutoDestroyParticleSystem>(boom);
		return boom;
	}

	// Prefabs/Game/Bullet: what the bullet pool fills with.
	private static GameObject BuildBullet() {
		GameObject bullet = Make.Obj("Bullet");
		bullet.tag = "Bullet";
		bullet.layer = 20;
		Make.Add<Rigidbody2D>(bullet);
		Make.Add<CircleCollider2D>(bullet).radius = 10f;
		Make.Add<AudioSource>(bullet).playOnAwake = false;
		GameObject image = Make.Sprite("Image", bullet, "bullet").gameObject;
		image.GetComponent<MeshRenderer>().enabled = false;
		Make.Add<tk2dSpriteAnimator>(image);
		Make.Add<Scale>(image);
		Make.Add<SelectBulletType>(image).Set("colors", new Color[] { C.Red, C.Green });
		GameObject trails = Make.Obj("Trail", bullet);
		for (int i = 0; i < 3; i++) {
			GameObject piece = Make.Sprite("Trail" + i, trails, "bulletTrail").gameObject;
			piece.transform.localPosition = new Vector3(0f, -10f * (i + 1), 0f);
			piece.GetComponent<MeshRenderer>().enabled = false;
			Make.Add<tk2dSpriteAnimator>(piece);
			Make.Add<SelectBulletType>(piece).Set("colors", new Color[] { C.Red, C.Green });
		}
		GameObject marker = Make.Sprite("SyncMarker", bullet, "syncMarker").gameObject;
		Make.Add<Scale>(marker);
		GameObject spikes = Make.Obj("FlareSpikes", marker);
		for (int i = 0; i < 3; i++) {
			GameObject spike = Make.Sprite("Spike" + i, spikes, "flareSpike").gameObject;
			Make.Add<Scale>(spike);
			Make.Add<Move>(spike);
		}
		Make.Add<SyncBulletCollisionEffect>(marker).Set("flareSpikes", spikes.transform).Set("bulletImage", image.transform)
			.Set("syncMarkerSquashTarget", new Vector2(1.2f, 0.8f)).Set("syncMarkerStretchTarget", new Vector2(0.8f, 1.2f))
			.Set("flareSpikeExitVector", new Vector2(0f, 40f)).Set("bulletWobbleScale", Vector2.one);
		marker.SetActive(false);
		GameObject seek = Make.Obj("Seek", bullet);
		seek.layer = SeekLayer;
		CircleCollider2D range = Make.Add<CircleCollider2D>(seek);
		range.radius = 240f;
		range.isTrigger = true;
		Make.Add<BulletSeek>(seek);
		Make.Add<Bullet>(bullet);
		Make.Add<BulletCollision>(bullet).Set("explosion", Engine.BuildAsset(() => Explosion("BulletExplosion", 0.33f))).Set("clip", Assets.Clip("bulletHit", 0.2f));
		Make.Add<BulletGravityPull>(bullet);
		return bullet;
	}

	// Prefabs/Players/DummyPlayer: a screen-wrap copy of a ship (ScreenWrap makes eight per ship and fills in the rest).
	private static GameObject BuildDummy() {
		GameObject dummy = Make.Obj("DummyPlayer");
		dummy.tag = "Dummy";
		dummy.layer = DummyLayer;
		Make.Add<Rigidbody2D>(dummy).isKinematic = true;
		Make.Add<PolygonCollider2D>(dummy).points = new Vector2[] { new Vector2(-20f, -24f), new Vector2(20f, -24f), new Vector2(0f, 28f) };
		Make.Add<DummyCollision>(dummy);
		GameObject body = Make.Sprite("DummyBehavior", dummy, "playerShip").gameObject;
		body.GetComponent<MeshRenderer>().enabled = false;
		GameObject icon = Make.Obj("Icon", body);
		foreach (string part in new[] { "IconLight", "IconDark" }) {
			Make.Add<tk2dSpriteAnimator>(Make.Sprite(part, icon, "playerIcon").gameObject);
		}
		Make.Sprite("Shield", body, "playerShield").GetComponent<MeshRenderer>().enabled = false;
		GameObject thrust = Make.Obj("TrailContainer", body, 0f, -24f);
		Make.Add<Scale>(thrust);
		Make.Sprite("SyncMarker", thrust, "syncMarker");
		Trail(thrust, 0);
		Make.Add<ThrustEffect>(thrust);
		Make.Add<DummyDeath>(body);
		return dummy;
	}
}
