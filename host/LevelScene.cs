// The setup of Level scenes (one small placeholder layout for every level): a floor and a left wall of paintable
// tiles, the start checkpoint, a splasher to rescue, the star meter, a checkpoint with its visual, a deadly zone
// above the path, the exit, and the six other splashers past it; then BuildCommon's GameManager (level bounds,
// GameGUI with the HUD, AudioManager, VictimeManager), camera and player. Objects are made inactive, set, then
// activated in an order that gives each Awake and Start what it reads.
using System.Collections.Generic;
using UnityEngine;

public static class LevelScene
{
	public const float Width = 120f, Height = 40f;
	public const float StartX = 8f, SplasherX = 20f, CheckpointX = 40f, DeadlyX = 70f, ExitX = 100f;

	// The cannons GameManager.OptimizeLevel looks up by name in these levels; they idle out of the player's way.
	static readonly Dictionary<string, int[]> canons = new Dictionary<string, int[]>
	{
		{ "A1", new[] { 14, 15, 16, 17, 18, 19, 20, 34, 37 } },
		{ "A3", new[] { 30, 31, 33, 42, 43, 44 } },
		{ "B4", new[] { 11, 12, 13, 14, 18, 21, 22, 24, 39, 40, 41, 42, 43, 44 } }
	};

	public static void Build()
	{
		for (float x = 1f; x < Width; x += 2f)
			Tile(x, 1f);
		for (float y = 3f; y < Height; y += 2f)
			Tile(1f, y);

		List<Checkpoint> checkPoints = new List<Checkpoint> { Zone<Checkpoint>("Checkpoint_Start", StartX, 4f, 6f, 6f), Zone<Checkpoint>("Checkpoint", CheckpointX, 4f, 4f, 6f) };
		checkPoints[0].visual = false;
		Zone("Deadly", GameManager.TAG_DEADLY, DeadlyX, 9f, 6f, 2f);
		Zone("Exit", "Untagged", ExitX, 5f, 2f, 6f).AddComponent<Exit>();
		StarFill(CheckpointX - 10f, 16f);
		int[] names;
		if (canons.TryGetValue(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, out names))
			for (int i = 0; i < names.Length; i++)
				Canon("LD_PaintCanon (" + names[i] + ")", 10f + 4f * i, Height - 4f);

		foreach (GameObject go in made)
			go.SetActive(true);
		made.Clear();

		// The first and the last (golden, which opens the level's time attack) are on the path, the others past the exit.
		List<Splasher> splashers = new List<Splasher> { Splasher(SplasherX) };
		for (int i = 1; i < VictimeManager.SplasherCount - 1; i++)
			splashers.Add(Splasher(ExitX + 4f + 2f * i));
		splashers.Add(Splasher(DeadlyX + 8f));
		BuildCommon(new Bounds(new Vector3(Width / 2f, Height / 2f), new Vector3(Width, Height, 10f)), checkPoints, splashers, Vector3.zero);
	}

	/// <summary>
	/// Makes and activates the GameManager (the level bounds, GameGUI with the HUD, AudioManager, VictimeManager
	/// with <paramref name="splashers"/>), the camera, then the player at <paramref name="playerStart"/> (it moves
	/// to the first checkpoint when there is one); the splashers are activated last. The level's other objects
	/// must be active before: GameManager's Awake makes the tiles' overlays.
	/// </summary>
	public static GameManager BuildCommon(Bounds level, List<Checkpoint> checkPoints, List<Splasher> splashers, Vector3 playerStart)
	{
		GameObject gm = Inactive("GameManager");
		gm.layer = LayerMask.NameToLayer("Ignore Raycast");
		gm.transform.position = level.center;
		BoxCollider bounds = gm.AddComponent<BoxCollider>();
		bounds.isTrigger = true;
		bounds.size = level.size;
		gm.AddComponent<GameGUI>().autoHudAppear = true;
		GameManager manager = gm.AddComponent<GameManager>();
		manager.gameData = GameAssets.Data;
		manager.checkPoints = checkPoints;
		gm.AddComponent<AudioManager>().levelMusic = LevelAssets.Music;
		gm.AddComponent<VictimeManager>().splashers = splashers;
		gm.SetActive(true);

		GameObject cam = Inactive("PlayerCamera");
		cam.AddComponent<Camera>();
		cam.AddComponent<Animator>();
		cam.AddComponent<CameraShaker>();
		cam.AddComponent<UnityStandardAssets.ImageEffects.BloomOptimized>();
		cam.AddComponent<UnityStandardAssets.ImageEffects.Antialiasing>();
		cam.AddComponent<PlayerCamera>();
		cam.SetActive(true);
		Player(playerStart).SetActive(true);

		foreach (Splasher s in splashers)
			s.gameObject.SetActive(true);
		made.Clear();
		return manager;
	}

	// The player: box and rigidbody on the root, the sprite (animator, capsule) with its backpack, gun pivot
	// and reward position, the sauce machine and the trail.
	static GameObject Player(Vector3 position)
	{
		GameObject player = Inactive("Player");
		player.tag = GameManager.TAG_PLAYER;
		player.layer = LayerMask.NameToLayer(GameManager.TAG_PLAYER);
		player.transform.position = position;
		player.AddComponent<Rigidbody>().isKinematic = true;
		BoxCollider box = player.AddComponent<BoxCollider>();
		box.center = new Vector3(0f, 1.5f, 0f);
		box.size = new Vector3(1.5f, 3f, 1f);
		player.AddComponent<SauceMachine>();
		player.AddComponent<PlayerTrail>();
		GameAssets.Child(player, "PlayerParticleTrail").AddComponent<ParticleSystem>();

		GameObject sprite = GameAssets.Child(player, "PlayerSprite");
		sprite.AddComponent<SpriteRenderer>().sprite = GameAssets.BlankSprite;
		sprite.AddComponent<Animator>();
		CapsuleCollider capsule = sprite.AddComponent<CapsuleCollider>();
		capsule.center = box.center;
		capsule.radius = 0.75f;
		capsule.height = 3f;
		GameAssets.Child(sprite, "RewardPosition").transform.localPosition = Vector3.up * 4f;
		GameObject backpack = GameAssets.Child(GameAssets.Child(sprite, "Backpack"), "BackpackAnim");
		backpack.AddComponent<Animator>();
		backpack.AddComponent<Rigidbody>().isKinematic = true;
		backpack.AddComponent<BoxCollider>().enabled = false;
		GameAssets.Child(backpack, "Sprite").AddComponent<SpriteRenderer>();
		GameAssets.Child(backpack, "GunPivot").transform.localPosition = Vector3.up * 1.5f;

		player.AddComponent<PlayerController>().CD = LevelAssets.Controller;
		return player;
	}

	// A paintable tile: 32 px, 2 units, tagged Basic on the tile collision layer.
	static void Tile(float x, float y)
	{
		GameObject tile = new GameObject("Tile");
		tile.tag = GameManager.TAG_BASIC;
		tile.layer = LayerMask.NameToLayer("Tile_Collision");
		tile.transform.position = new Vector3(x, y, 0f);
		tile.AddComponent<SpriteRenderer>().sprite = LevelAssets.TileSprite;
		tile.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
	}

	static GameObject Zone(string name, string tag, float x, float y, float width, float height)
	{
		GameObject zone = Inactive(name);
		zone.tag = tag;
		zone.transform.position = new Vector3(x, y, 0f);
		BoxCollider box = zone.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(width, height, 10f);
		return zone;
	}

	static T Zone<T>(string name, float x, float y, float width, float height) where T : PlayerDetectZone
	{
		GameObject zone = Zone(name, "Untagged", x, y, width, height);
		zone.layer = LayerMask.NameToLayer("PlayerZone");
		T t = zone.AddComponent<T>();
		t.toTrigger = new GameObject[0];
		if (t is Checkpoint c)
			c.noResetActors = new GameActor[0];
		return t;
	}

	static void Canon(string name, float x, float y)
	{
		GameObject canon = Inactive(name);
		canon.transform.position = new Vector3(x, y, 0f);
		canon.AddComponent<Animator>();
		PaintCanon paintCanon = canon.AddComponent<PaintCanon>();
		paintCanon.activeDistance = 1f;
		paintCanon.point = GameAssets.Child(canon, "Point").AddComponent<SpriteRenderer>();
		GameObject zone = GameAssets.Child(canon, "SphereActiveZone");
		zone.AddComponent<SphereCollider>().isTrigger = true;
		zone.AddComponent<PlayerDetectZone>().toTrigger = new GameObject[0];
	}

	// The star meter that Exit's achievement check reads: its bar starts before the meter reads it, so the meter
	// is added last; the switch inside it and the aiming radius that stars are shot at.
	static void StarFill(float x, float y)
	{
		GameObject meter = new GameObject("StarFillTrigger");
		meter.transform.position = new Vector3(x, y, 0f);
		SpriteRenderer look = meter.AddComponent<SpriteRenderer>();
		look.sprite = GameAssets.BlankSprite;
		look.sharedMaterial = new Material();
		meter.AddComponent<PulsingColor>();
		GameObject bar = GameAssets.Child(meter, "Bar");
		bar.AddComponent<SpriteRenderer>().sprite = GameAssets.BlankSprite;
		bar.AddComponent<LifeBar>();
		GameAssets.Child(meter, "ScoreTxt").AddComponent<TextMesh>();
		GameObject radius = GameAssets.Child(meter, "AimingRadius");
		radius.tag = GameManager.TAG_STARFILLTRIGGER;
		radius.layer = LayerMask.NameToLayer("AimingAssist");
		SphereCollider sphere = radius.AddComponent<SphereCollider>();
		sphere.isTrigger = true;
		sphere.radius = 2f;
		GameObject box = Inactive("Switch");
		box.transform.parent = meter.transform;
		box.transform.localPosition = Vector3.zero;
		box.AddComponent<SpriteRenderer>().sprite = GameAssets.BlankSprite;
		box.AddComponent<ElectronicTrigger>().toTrigger = new GameObject[0];
		meter.AddComponent<StarFillTrigger>();
	}

	// A splasher standing on the floor: body and collider on the root, its aiming assist, icon, backpack with
	// the rocket trail's anchor, and letter; its "Collect" clip takes off and sends the letter to the HUD.
	static Splasher Splasher(float x)
	{
		GameObject go = Inactive("LD_Splasher");
		go.tag = GameManager.TAG_SPLASHER;
		go.layer = LayerMask.NameToLayer("Splashers");
		go.transform.position = new Vector3(x, 2f, 0f);
		go.AddComponent<Rigidbody>();
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = new Vector3(0f, 1.25f, 0f);
		box.size = new Vector3(1.5f, 2.5f, 1f);
		go.AddComponent<SpriteRenderer>().sprite = GameAssets.BlankSprite;
		go.AddComponent<Animator>().SetStateClip("Collect", LevelAssets.Clip("Collect", 1f,
			new AnimationEvent { functionName = "TakeOff", time = 0.3f }, new AnimationEvent { functionName = "DetachLetter", time = 0.5f }));
		GameObject assist = GameAssets.Child(go, "AimingAssist");
		assist.layer = LayerMask.NameToLayer("AimingAssist");
		BoxCollider assistBox = assist.AddComponent<BoxCollider>();
		assistBox.isTrigger = true;
		assistBox.center = box.center;
		assistBox.size = box.size;
		GameAssets.Child(go, "Icon").AddComponent<Animator>();
		GameObject backpack = GameAssets.Child(go, "BackpackParent");
		GameAssets.Child(backpack, "RocketTrailAnchor");
		GameObject backpackAnim = GameAssets.Child(backpack, "Backpack");
		backpackAnim.AddComponent<SpriteRenderer>();
		backpackAnim.AddComponent<Animator>();
		GameAssets.Child(go, "Letter").AddComponent<TextMesh>();
		return go.AddComponent<Splasher>();
	}

	static readonly List<GameObject> made = new List<GameObject>();

	// An inactive object, set up before its scripts wake; Build activates the level's ones before BuildCommon.
	public static GameObject Inactive(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		made.Add(go);
		return go;
	}
}
