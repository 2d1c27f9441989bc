// The level scenes' sub-assets of the GameData asset and the player's data assets, with blank placeholders for
// art: the HUD prefab (HUDData), the prefabs the level code instantiates (overlay, paint bullets, stars, the
// checkpoint visual, the splasher's parts, the gun, trails, particles), the feedbacks' pools and the level music.
// The placeholder clips fire the animation events the level code waits for.
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class LevelAssets
{
	public static ControllerData Controller;
	public static MusicSet Music;
	public static Sprite TileSprite;
	public static GameObject Particles;

	public static void Fill(GameData gd)
	{
		TileSprite = Sprite.Create(GameAssets.Solid(GameManager.TILE_PIXEL_SIZE, GameManager.TILE_PIXEL_SIZE, new Color(0.5f, 0.5f, 0.5f)),
			new Rect(0, 0, GameManager.TILE_PIXEL_SIZE, GameManager.TILE_PIXEL_SIZE), new Vector2(0.5f, 0.5f), GameManager.PIXEL_TO_UNIT, 0, SpriteMeshType.FullRect);
		Particles = new GameObject("Particles");
		ParticleSystem particles = Particles.AddComponent<ParticleSystem>();
		Particles.AddComponent<MeshRenderer>();

		// The wall checks read paint in a 0.5-unit window on the wall's face, half of it on the tile: 32 pixels at
		// most, which never passes the class's threshold (more than 32), so the asset holds a lower one.
		gd.DetectionMinPxelCount = 16;
		gd.LiquiMaterial = new PhysicMaterial { name = "Liquid" };
		gd.ElectroMaterial = new PhysicMaterial { name = "Electro" };
		gd.doorMaterial = new PhysicMaterial { name = "Door" };
		gd.PrefabOverlay = new GameObject("Overlay");
		gd.PrefabOverlay.AddComponent<SpriteRenderer>();
		gd.PrefabPaintBullet = Bullet("PaintBullet");
		gd.PrefabPaintBullet_Antiwater = Bullet("PaintBullet_Antiwater");
		gd.CanonData.BulletTrail = gd.CanonData.BulletTrail_Antiwater = Trail("BulletTrail");

		// The feedbacks are pooled with particles, as the code that colours their particle system expects.
		List<FeedbackData.FeedbackPool> pools = new List<FeedbackData.FeedbackPool>();
		foreach (FieldInfo f in typeof(FeedbackData).GetFields())
			if (f.GetValue(gd.FeedbackData) is Feedback feedback)
			{
				feedback.particles = Particles;
				pools.Add(new FeedbackData.FeedbackPool { feedback = feedback, capacity = 4 });
			}
		gd.FeedbackData.pooledFeedbacks = pools.ToArray();
		gd.FeedbackData.RewardActivation = Particles;

		Essence star = new GameObject("Star").AddComponent<Essence>();
		star.spriteRenderer = star.gameObject.AddComponent<SpriteRenderer>();
		star.trail = star.gameObject.AddComponent<TrailRenderer>();
		star.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		star.particles = GameAssets.Child(star.gameObject, "Particles").AddComponent<ParticleSystem>();
		gd.CollectableData.PrefabCollectabe = gd.CollectableData.PrefabCollectabe_Power = star;

		// The checkpoint visual: its appearing clip rings and bursts into stars through the checkpoint.
		GameObject visual = new GameObject("CheckpointVisual");
		Animator visualAnim = visual.AddComponent<Animator>();
		visualAnim.SetStateClip("CheckpointAppear", Clip("CheckpointAppear", 1f, Parent("PlaySound", 0.1f), Parent("Explode", 0.5f)));
		visual.AddComponent<ParentExecuteFunction>();
		GameAssets.Child(visual, "Arrow").AddComponent<SpriteRenderer>();
		GameAssets.Child(GameAssets.Child(visual, "Text"), "PB_Text").AddComponent<TextMesh>();
		GameAssets.Child(visual, "Ball").transform.localPosition = Vector3.up * 3f;
		gd.CheckpointData.CheckpointVisual = visual;

		gd.CommonEnemyData.DeathPotato = new GameObject("DeathPotato").AddComponent<DeadPotato>();
		GameAssets.Child(gd.CommonEnemyData.DeathPotato.gameObject, "Particles").AddComponent<ParticleSystem>();
		gd.Splasherdata.RocketTrail = particles;
		gd.ElectronicTriggerData.SmokeParticles = Particles;
		SplasherLetterFeedback letter = new GameObject("Letter").AddComponent<SplasherLetterFeedback>();
		letter.gameObject.AddComponent<SpriteRenderer>();
		letter.gameObject.AddComponent<TrailRenderer>();
		GameAssets.Child(letter.gameObject, "Particles").AddComponent<ParticleSystem>();
		gd.Splasherdata.LetterFeedback = letter;

		Controller = ScriptableObject.CreateInstance<ControllerData>();
		Controller.name = "ControllerData";
		GameAssets.Blank(Controller, 1);
		// The asset's tuning: at the class's ground and air control (0.06) a step from standstill stays under the
		// 0.2 speed the controller snaps to zero, so the player could not start walking.
		Controller.GroundControl = 6f;
		Controller.AirControl = 3f;
		GameObject canon = new GameObject("Canon");
		canon.AddComponent<Animator>();
		canon.AddComponent<SpriteRenderer>();
		GameAssets.Child(canon, "Line").AddComponent<LineRenderer>();
		GameAssets.Child(canon, "Cross").AddComponent<SpriteRenderer>();
		Controller.CanonObject = canon;
		Controller.CanonParticles = Particles;
		Controller.Reticule = new GameObject("Reticule").AddComponent<Animator>();
		Controller.Trail = Trail("PlayerTrail");
		Controller.Trail.gameObject.AddComponent<Animator>();
		Controller.ParticlesPlayerScratch = Controller.ParticlesPlayerScratchPaint = Controller.ParticlesPlayerLandPaint = particles;
		Controller.ParticlesPlayerMucus = Controller.ParticlesWaterGeyser = Controller.ParticlesMucusSwim = particles;
		Controller.ParticlesDash = Controller.ParticlesWind = particles;

		Music = ScriptableObject.CreateInstance<MusicSet>();
		Music.name = "LevelMusic";
		Music.arena = Layer();
		Music.normal = new[] { Layer(), Layer() };
		Music.ambiance = new[] { Layer(), Layer() };

		gd.HUDData.pauseMenu = BuildPauseMenu();
		gd.HUDData.HUDPrefab = BuildHud(gd);
		PauseAssets.AddTo(gd.HUDData.HUDPrefab.gameObject, gd);
		TimeAttackAssets.Fill(gd);
	}

	/// <summary>
	/// The HUD prefab, with the children HUD reads: black screen, HUD camera, score, star particles, level title
	/// (its "ShowUp" clip ends the title), splasher icons, the canvas with the pause panel, the event system.
	/// </summary>
	public static HUD BuildHud(GameData gd)
	{
		GameObject root = new GameObject("HUD");
		HUD hud = root.AddComponent<HUD>();
		root.AddComponent<Animator>();
		hud.blackScreen = GameAssets.Child(root, "BlackScreen").AddComponent<SpriteRenderer>();
		hud.blackScreen.sprite = GameAssets.BlankSprite;
		hud.blackScreen.color = Color.black;
		GameObject cam = GameAssets.Child(root, "HUDCamera");
		cam.transform.localPosition = Vector3.back * 10f;
		hud.hudCamera = cam.AddComponent<Camera>();
		hud.hudCamera.orthographic = true;
		hud.hudCamera.orthographicSize = 15f;

		hud.dropCoins = Slide(GameAssets.Child(root, "DropCoins"), Vector3.down * 4f);
		hud.dropCoins.gameObject.AddComponent<Animator>();
		GameAssets.Child(hud.dropCoins.gameObject, "Coin");
		hud.score = GameAssets.Child(hud.dropCoins.gameObject, "Score").AddComponent<TextMesh>();
		hud.maxScoreParticles = GameAssets.Child(root, "MaxScoreParticles").AddComponent<ParticleSystem>();
		hud.maxScoreColor = Color.yellow;

		GameObject title = GameAssets.Child(root, "LevelName");
		hud.levelName = title.AddComponent<Animator>();
		title.AddComponent<ParentExecuteFunction>().parentObject = root;
		hud.levelName.SetStateClip("ShowUp", Clip("ShowUp", 3f, Parent("PlayTitleAppearSound", 0f), Parent("LevelTitleFinished", 2f)));
		GameAssets.Child(title, "Text").AddComponent<TextMesh>();
		GameObject titleAnim = new GameObject("TitleAnim");
		hud.titleAnim = titleAnim.AddComponent<Animator>();
		for (int i = 0; i < 4; i++)
			GameAssets.Child(titleAnim, "Part" + i);
		GameObject backpack = GameAssets.Child(GameAssets.Child(titleAnim, "Backpack"), "Sprite");
		backpack.AddComponent<SpriteRenderer>();
		GameAssets.Child(backpack, "Caps");
		hud.backpackSprites = new[] { GameAssets.BlankSprite, GameAssets.BlankSprite, GameAssets.BlankSprite, GameAssets.BlankSprite };
		hud.modeChangeAnim = new GameObject("ModeChange").AddComponent<Animator>();

		GameObject icon = new GameObject("SplasherIcon");
		Tween(icon, Vector3.down);
		icon.AddComponent<Animator>();
		GameAssets.Child(icon, "Sprite").AddComponent<SpriteRenderer>();
		hud.splasherIcon = icon.AddComponent<SplasherIcon>();
		hud.splasherIconsParent = Slide(GameAssets.Child(root, "SplasherIconsParent"), Vector3.down * 4f);
		hud.splasherIconsParent.transform.localPosition = new Vector3(0f, 16f, 10f);
		hud.splasherIconSprites = new Sprite[VictimeManager.SplasherCount];
		for (int i = 0; i < hud.splasherIconSprites.Length; i++)
			hud.splasherIconSprites[i] = GameAssets.BlankSprite;
		hud.arenaOverlay = GameAssets.Child(root, "ArenaOverlay");
		hud.eventSystem = GameAssets.Child(root, "EventSystem").AddComponent<EventSystem>();

		GameObject canvas = new GameObject("UICanvas");
		hud.canvasDescritor = canvas.AddComponent<UICanvasDescriptor>();
		hud.canvasDescritor.canvas = canvas.AddComponent<Canvas>();
		GameObject panel = GameAssets.Child(canvas, "PausePanel");
		hud.canvasDescritor.pausePanel = panel.AddComponent<UIPanelDescriptor>();
		List<Button> buttons = new List<Button>();
		foreach (string name in new[] { "Button_Resume", "Button_Options", "Button_RestartLevel", "Button_InkorpHall", "Button_StopRunning",
			"Button_TitleScreen", "Button_NewRun", "Button_ExitGame", "Button_Leaderboard", "Button_LevelSelection" })
			buttons.Add(GameAssets.Child(panel, name).AddComponent<Button>());
		hud.canvasDescritor.pausePanel.buttons = buttons.ToArray();
		GameAssets.Child(canvas, "EnoughMsg").AddComponent<UIEnoughMsg>();
		return hud;
	}

	static PauseHUD BuildPauseMenu()
	{
		PauseHUD pause = new GameObject("PauseMenu").AddComponent<PauseHUD>();
		pause.cheatTips = GameAssets.Child(pause.gameObject, "CheatTips").AddComponent<MeshRenderer>();
		pause.cheatTipsDemo = GameAssets.Child(pause.gameObject, "CheatTipsDemo").AddComponent<MeshRenderer>();
		return pause;
	}

	// A HUD element that slides by a relative offset over its first tween (the one the code drives).
	static AnimatedHUDElement Slide(GameObject go, Vector3 by)
	{
		Tween(go, by);
		return go.AddComponent<AnimatedHUDElement>();
	}

	static void Tween(GameObject go, Vector3 by)
	{
		HOTweenData data = new HOTweenData { autoPlay = false };
		data.propDatas.Add(new HOPropData { propName = "localPosition", isRelative = true, endValVector3 = by });
		go.AddComponent<HOTweenComponent>().tweenDatas.Add(data);
	}

	// A shot moves itself and finds tiles by raycast; it has no rigidbody (only a shot sent without gravity moves
	// one, and no caller sends one so), so the level-bounds trigger it flies in does not stop it.
	static PaintBullet Bullet(string name)
	{
		GameObject go = new GameObject(name);
		go.tag = GameManager.TAG_PAINT_BULLET;
		go.AddComponent<SpriteRenderer>();
		SphereCollider sphere = go.AddComponent<SphereCollider>();
		sphere.isTrigger = true;
		sphere.radius = 0.25f;
		return go.AddComponent<PaintBullet>();
	}

	static TrailRenderer Trail(string name)
	{
		TrailRenderer trail = new GameObject(name).AddComponent<TrailRenderer>();
		trail.sharedMaterial = new Material { name = name };
		return trail;
	}

	static AudioLayer Layer()
	{
		return new AudioLayer { clip = GameAssets.Silence, mixer = GameAssets.SfxGroup };
	}

	public static AnimationClip Clip(string name, float length, params AnimationEvent[] events)
	{
		AnimationClip clip = new AnimationClip { name = name, length = length, isLooping = false };
		foreach (AnimationEvent e in events)
			clip.AddEvent(e);
		return clip;
	}

	// An animation event that a ParentExecuteFunction on the animated object runs on its parent object.
	public static AnimationEvent Parent(string function, float time)
	{
		return new AnimationEvent { functionName = "ExecuteFunction", stringParameter = function, time = time };
	}
}
