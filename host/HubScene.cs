// The setup of the "Hub" scene (one small placeholder layout): a floor between walls with the start checkpoint;
// from left to right the secretary's desk and her bell, a door per level (a boss unlock over each boss door),
// the credits vortex, the speedrun vortexes and the equilibrium zone, and behind a wall the credits room, the
// credits vortex's destination. The GameManager, camera, player and HUD are a level's (LevelScene.BuildCommon);
// the hub's objects are activated after them, so that the HUD has made the hub HUD before the doors start.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class HubScene
{
	public const float Width = 260f, Height = 40f;
	public const float StartX = 12f, BellX = 6f, FirstDoorX = 20f, DoorSpacing = 6f, CreditsX = 156f, SpeedrunX = 170f, CreditsRoomX = 240f;
	public static readonly int[] BossUnlockCounts = { 5, 45, 90 };

	static readonly List<GameObject> made = new List<GameObject>();

	public static void Build()
	{
		Solid("Floor", Width / 2f, 1f, Width, 2f);
		Solid("WallLeft", -1f, Height / 2f, 2f, Height);
		Solid("WallCredits", CreditsRoomX - 15f, Height / 2f, 2f, Height);
		Solid("WallRight", Width + 1f, Height / 2f, 2f, Height);
		Checkpoint start = Zone("Checkpoint_Start", StartX, 4f, 4f, 6f).AddComponent<Checkpoint>();
		start.visual = false;
		start.toTrigger = new GameObject[0];
		start.noResetActors = new GameActor[0];
		Activate();

		LevelScene.BuildCommon(new Bounds(new Vector3(Width / 2f, Height / 2f), new Vector3(Width, Height, 10f)),
			new List<Checkpoint> { start }, new List<Splasher>(), new Vector3(StartX, 2f, 0f));
		// The camera's effect clips: the vortex effect is half way (the screen hidden) after 0.5 s, finished after 1 s,
		// then the layer goes back to no effect.
		Animator effects = PlayerCamera.Instance.GetComponent<Animator>();
		effects.SetStateClip("Vortex", LevelAssets.Clip("Vortex", 1f, Vortex(VortexEffectState.Half, 0.5f), Vortex(VortexEffectState.Finish, 1f),
			new AnimationEvent { functionName = "StopEffect", time = 1f }));
		effects.SetStateClip("VortexOnlyIn", LevelAssets.Clip("VortexOnlyIn", 0.5f, Vortex(VortexEffectState.Half, 0.5f)));

		GameObject go = Inactive("Hub");
		Hub hub = go.AddComponent<Hub>();
		SetCameraTarget camTarget = go.AddComponent<SetCameraTarget>();
		camTarget.autoTimer = 2f;

		HubSecretaire secretaire = Secretaire(2f);
		GameObject bell = Zone("Bell", BellX, 3f, 1f, 2f);
		bell.AddComponent<Animator>();
		bell.AddComponent<HubBell>().secretaire = secretaire;

		List<LevelMetaData> levels = GameAssets.Data.LevelMetaDataList;
		hub.doors = new Door[levels.Count];
		List<BossUnlock> unlocks = new List<BossUnlock>();
		for (int i = 0; i < levels.Count; i++)
		{
			hub.doors[i] = MakeDoor(levels[i], FirstDoorX + DoorSpacing * i, i % 2 == 0 ? Vector3.right : Vector3.left);
			if (levels[i].SceneName.EndsWith("_Boss"))
				unlocks.Add(MakeUnlock(BossUnlockCounts[unlocks.Count], FirstDoorX + DoorSpacing * i));
		}
		hub.bossUnlocks = unlocks.ToArray();

		CreditsVortex credits = Zone("CreditsVortex", CreditsX, 4f, 2f, 2f).AddComponent<CreditsVortex>();
		credits.toTrigger = new GameObject[0];
		credits.destination = Inactive("CreditsDestination", CreditsRoomX, 3f).transform;

		hub.speedrunVortexes = new SpeedrunVortex[3];
		for (int i = 0; i < hub.speedrunVortexes.Length; i++)
		{
			SpeedrunVortex vortex = Zone("SpeedrunVortex" + i, SpeedrunX + 10f * i, 4f, 2f, 2f).AddComponent<SpeedrunVortex>();
			vortex.toTrigger = new GameObject[0];
			vortex.speedrunMode = GameMode.SpeedrunSelfish + i;
			vortex.offset_ScorePanel = Vector3.up;
			hub.speedrunVortexes[i] = vortex;
		}
		hub.equilibriumZone = Zone("EquilibriumZone", SpeedrunX + 40f, 4f, 4f, 6f).AddComponent<PlayerDetectZone>();
		hub.equilibriumZone.toTrigger = new GameObject[0];
		Activate();
	}

	// A door on the floor: its trigger, its animator, the seven LEDs, the medal, the Action button, the "new" sign,
	// the lamp, the chains and the two texts (txt2 shows the level's number and name once finished).
	static Door MakeDoor(LevelMetaData level, float x, Vector3 panelOffset)
	{
		GameObject go = Zone("Door_" + level.SceneName, x, 2f, 2f, 4f);
		go.GetComponent<BoxCollider>().center = Vector3.up * 2f;
		go.AddComponent<Animator>();
		Door door = go.AddComponent<Door>();
		door.levelMetaData = level;
		door.offset_ScorePanel = panelOffset;
		door.leds = new SpriteRenderer[VictimeManager.SplasherCount];
		for (int i = 0; i < door.leds.Length; i++)
			door.leds[i] = Renderer(go, "Led" + i);
		door.medal = Renderer(go, "Medal");
		door.medal.gameObject.AddComponent<Animator>();
		door.button = Renderer(go, "Button");
		door.newTxt = GameAssets.Child(go, "New");
		door.txt1 = GameAssets.Child(go, "Txt1").AddComponent<TextMesh>();
		door.txt2 = GameAssets.Child(go, "Txt2").AddComponent<TextMesh>();
		door.chains = GameAssets.Child(go, "Chains");
		door.lamp = GameAssets.Child(go, "Lamp").AddComponent<Animator>();
		door.toReskin = new SpriteRenderer[0];
		door.completeParticles = GameAssets.Child(go, "CompleteParticles").AddComponent<ParticleSystem>();
		return door;
	}

	// A boss unlock over a boss door: its count and the creature whose animation plays when it unlocks.
	static BossUnlock MakeUnlock(int count, float x)
	{
		GameObject creature = Inactive("BossCreature", x, 12f);
		creature.AddComponent<Animator>();
		Animate animate = creature.AddComponent<Animate>();
		animate.animSets = new[] { new AnimationSet { toAnimate = creature, anim = "Unlock", startAnim = "Locked" } };
		return new BossUnlock { count = count, toTrigger = animate, countText = GameAssets.Child(creature, "Count").AddComponent<TextMesh>() };
	}

	// The secretary's desk: her animator, the desk and the end-of-game sprites, and the speech bubble's text.
	static HubSecretaire Secretaire(float x)
	{
		GameObject go = Inactive("Secretaire", x, 2f);
		go.AddComponent<Animator>();
		HubSecretaire secretaire = go.AddComponent<HubSecretaire>();
		Renderer(go, "GoomSecretaire_bureau");
		Renderer(go, "GoomSecretaire");
		secretaire.replacement = Renderer(go, "Replacement");
		secretaire.vacations = Renderer(go, "Vacations");
		GameObject buble = GameAssets.Child(go, "Buble");
		buble.AddComponent<Canvas>();
		secretaire.buble = buble.AddComponent<Animator>();
		secretaire.bubleText = GameAssets.Child(buble, "Text").AddComponent<Text>();
		secretaire.standardStrings = Texts("Completion", "SpeedrunRank", "SpeedrunFriend", "SpeedrunLeader", "Quote", "Greeting", "Complete", "TryMode", "Angry");
		secretaire.timeAttackStrings = Texts("LevelRank", "LevelFriend", "LevelLeader");
		secretaire.speedrunStrings = Texts("RunLuck", "RunGo");
		secretaire.soundLoop = HubAssets.Sound("SecretaireLoop");
		secretaire.soundTalks = HubAssets.Sound("SecretaireTalks");
		secretaire.soundPoop = HubAssets.Sound("SecretairePoop");
		secretaire.soundAngry = HubAssets.Sound("SecretaireAngry");
		return secretaire;
	}

	static LocalizedString[] Texts(params string[] entries)
	{
		LocalizedString[] texts = new LocalizedString[entries.Length];
		for (int i = 0; i < entries.Length; i++)
			texts[i] = HubAssets.Text(entries[i]);
		return texts;
	}

	static AnimationEvent Vortex(VortexEffectState state, float time)
	{
		return new AnimationEvent { functionName = "SetVoretxEffectState", intParameter = (int)state, time = time };
	}

	static SpriteRenderer Renderer(GameObject parent, string name)
	{
		SpriteRenderer sprite = GameAssets.Child(parent, name).AddComponent<SpriteRenderer>();
		sprite.sprite = GameAssets.BlankSprite;
		return sprite;
	}

	// A wall or floor: a box on the collision layer.
	static void Solid(string name, float x, float y, float width, float height)
	{
		GameObject go = new GameObject(name);
		go.layer = LayerMask.NameToLayer("Collision");
		go.transform.position = new Vector3(x, y, 0f);
		go.AddComponent<BoxCollider>().size = new Vector3(width, height, 1f);
	}

	static GameObject Zone(string name, float x, float y, float width, float height)
	{
		GameObject go = Inactive(name, x, y);
		go.layer = LayerMask.NameToLayer("PlayerZone");
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(width, height, 10f);
		return go;
	}

	static GameObject Inactive(string name, float x = 0f, float y = 0f)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.transform.position = new Vector3(x, y, 0f);
		made.Add(go);
		return go;
	}

	static void Activate()
	{
		foreach (GameObject go in made)
			go.SetActive(true);
		made.Clear();
	}
}
