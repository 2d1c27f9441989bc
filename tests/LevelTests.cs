using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelTests
{
	// Return skips the title's opening, then starts the game: on a new save the intro plays, then the first level.
	const string IntoFirstLevel = "wait 30\npress Return\nwait 110\npress Return\nwait 700\n";

	static void Run(string dir, string lines)
	{
		GameRun.Folders(dir);
		Console.SetIn(new StringReader(lines));
		Program.Main(new string[0]);
	}

	// The title initializes the game data as before any start; then the level is loaded by its name. A test may
	// register its own setup of a scene in between.
	static void Level(string dir, string scene, Action registerScenes = null)
	{
		GameRun.Folders(dir);
		Scenes.Register();
		registerScenes?.Invoke();
		SceneManager.LoadScene(0);
		Engine.Frames(20);
		SceneManager.LoadScene(scene);
		Engine.Frames(150);
		Assert.Equal(LockControlType.None, GameManager.LockControl);
	}

	static PlayerController Player => PlayerController.Instance;

	static void Hold(KeyCode key, int frames)
	{
		Input.SetKey(key, true);
		Engine.Frames(frames);
		Input.SetKey(key, false);
	}

	[Fact]
	public void FirstLevelPlayedToTheExitIsSavedFinishedAndTheHubLoads()
	{
		string dir = GameRun.NewDir();
		GameRun.Start(typeof(LevelTests), nameof(PlayFirstLevel), dir);
		GameRun.Start(typeof(LevelTests), nameof(StartAgain), dir);
	}

	// Into the first level, a jump, then on to the exit past the splasher and the checkpoint.
	static void PlayFirstLevel(string dir)
	{
		Run(dir, IntoFirstLevel + "press Space\nwait 240\nhold RightArrow 360\nwait 200\n");
		Assert.Equal(Hub.SceneName_Hub, SceneManager.GetActiveScene().name);
		FirstLevelFinished();
	}

	static void StartAgain(string dir)
	{
		Run(dir, "wait 30\n");
		FirstLevelFinished();
	}

	static void FirstLevelFinished()
	{
		LevelData first = GameData.Instance.GetLevelData("A1");
		Assert.Equal(HubDoorState.Finished, first.State);
		Assert.Equal(new[] { true, false, false, false, false, false, true }, first.RescuedSplashers);
		Assert.Equal(HubDoorState.Unlocked, GameData.Instance.GetLevelData("A2").State);
		Assert.Equal(HubDoorState.Locked, GameData.Instance.GetLevelData("A3").State);
	}

	[Fact]
	public void StickyShotPaintsTheWallTileAndHoldsThePlayerOnIt()
	{
		GameRun.Start(typeof(LevelTests), nameof(PaintTheWallAndClimbIt), GameRun.NewDir());
	}

	// Aiming up-left while walking to the left wall, the sticky shots paint a column of it; the player then
	// climbs the paint and stays on the wall once the keys are released.
	static void PaintTheWallAndClimbIt(string dir)
	{
		Level(dir, "B1");
		Collider wall = Physics.OverlapSphere(new Vector3(1f, 5f, 0f), 0.1f, GameManager.LM_COLLISIONS)[0];
		Assert.Equal(PaintType.None, GameManager.Instance.GetPaintType(new Vector3(1.5f, 5f, 0f), 1f, 1f));
		Input.SetKey(KeyCode.UpArrow, true);
		Input.SetKey(KeyCode.LeftArrow, true);
		Hold(KeyCode.C, 60);
		Assert.Equal(PaintType.StickyPaint, GameManager.Instance.GetPaintType(new Vector3(1.5f, 5f, 0f), 1f, 1f));
		SpriteRenderer overlay = wall.transform.GetChild(0).GetComponent<SpriteRenderer>();
		Assert.True(overlay.enabled);
		Assert.Contains((Color)(Color32)GameData.Instance.GetPaintColor(PaintType.StickyPaint), overlay.sprite.texture.GetPixels());

		Engine.Frames(60);
		Input.SetKey(KeyCode.UpArrow, false);
		Input.SetKey(KeyCode.LeftArrow, false);
		Engine.Frames(60);
		Assert.Equal(PlayerState.StuckToWall, Player.State);
		Assert.True(Player.transform.position.y > 6f);
	}

	[Fact]
	public void DeathInTheDeadlyZoneBringsThePlayerBackToTheCheckpoint()
	{
		GameRun.Start(typeof(LevelTests), nameof(DieAfterTheCheckpoint), GameRun.NewDir());
	}

	static void DieAfterTheCheckpoint(string dir)
	{
		Level(dir, "A2");
		Hold(KeyCode.RightArrow, 150);
		Engine.Frames(30);
		Assert.Equal(1, GameManager.Instance.CheckpointIndex);
		Assert.InRange(Player.transform.position.x, LevelScene.DeadlyX - 2f, LevelScene.DeadlyX + 2f);
		Hold(KeyCode.Space, 10);
		Engine.Frames(20);
		Assert.Equal(PlayerState.Dead, Player.State);
		Engine.Frames(150);
		Assert.Equal(PlayerState.Grounded, Player.State);
		Assert.Equal(GameManager.Instance.checkPoints[1].PlayerPosition, Player.transform.position);
	}

	[Fact]
	public void RescuedSplasherIsCountedOnTheHudAndItsStarsCollected()
	{
		GameRun.Start(typeof(LevelTests), nameof(RescueTheSplasher), GameRun.NewDir());
	}

	static void RescueTheSplasher(string dir)
	{
		Level(dir, "A2");
		Splasher splasher = GameManager.Instance.VictimManager.splashers[0];
		Animator icon = HUD.Instance.splasherIconsParent.transform.GetChild(0).GetComponent<Animator>();
		Hold(KeyCode.RightArrow, 50);
		Assert.True(splasher.Rescued);
		Assert.NotEqual("Validation", icon.CurrentState(0));
		Engine.Frames(300);
		Assert.Equal("Validation", icon.CurrentState(0));
		Assert.Equal(GameData.Instance.Splasherdata.CollectableCount, GameManager.Instance.StarManager.CurrentScore);
		Assert.False(GameManager.Instance.VictimManager.FullScore);
	}

	[Fact]
	public void RestingWallsOnEitherSideCrushNobody()
	{
		GameRun.Start(typeof(LevelTests), nameof(WalkIntoRestingWalls), GameRun.NewDir());
	}

	// Two moving walls at rest beside the player: walking into the right one, then the left one, kills nobody.
	static void WalkIntoRestingWalls(string dir)
	{
		Level(dir, "A1");
		Vector3 p = Player.transform.position;
		foreach (float side in new[] { -1.8f, 1.8f })
		{
			GameObject wall = new GameObject("MovingWall");
			wall.tag = GameManager.TAG_BASIC;
			wall.layer = LayerMask.NameToLayer("Tile_Collision");
			wall.transform.position = new Vector3(p.x + side, p.y + 3f, 0f);
			wall.AddComponent<BoxCollider>().size = new Vector3(2f, 6f, 1f);
			wall.AddComponent<MovingObject>();
		}
		Engine.Frames(5);
		foreach (KeyCode key in new[] { KeyCode.RightArrow, KeyCode.LeftArrow })
		{
			Input.SetKey(key, true);
			for (int f = 0; f < 40; f++)
			{
				Engine.Frame();
				Assert.True(Player.SpriteRenderer.enabled);
			}
			Input.SetKey(key, false);
		}
	}

	[Fact]
	public void WithoutAFirstCheckpointADeathBringsThePlayerBackToTheStart()
	{
		GameRun.Start(typeof(LevelTests), nameof(DieWithoutAFirstCheckpoint), GameRun.NewDir());
	}

	// A level whose first checkpoint slot is empty starts the player where he stands; a death brings him back there.
	static void DieWithoutAFirstCheckpoint(string dir)
	{
		Level(dir, "A1", () => Engine.RegisterScene(2, "A1", () =>
		{
			LevelScene.Build();
			GameManager.Instance.checkPoints[0].gameObject.SetActive(false);
			GameManager.Instance.checkPoints[0] = null;
			PlayerController.Instance.transform.position = new Vector3(LevelScene.StartX, 2f, 0f);
		}));
		Vector3 start = Player.transform.position;
		Hold(KeyCode.RightArrow, 30);
		Assert.True(Player.transform.position.x > start.x + 1f);
		Player.Die();
		Engine.Frames(300);
		Assert.Equal(PlayerState.Grounded, Player.State);
		Assert.Equal(start.x, Player.transform.position.x, 0.5f);
	}

	[Fact]
	public void TheCameraFollowsThePlayerAgainAfterAnInstantReturnToHim()
	{
		GameRun.Start(typeof(LevelTests), nameof(InstantReturnOfTheCamera), GameRun.NewDir());
	}

	// A return to the player with no transition: the camera then follows him as he walks.
	static void InstantReturnOfTheCamera(string dir)
	{
		Level(dir, "A1");
		PlayerCamera.Instance.TargetPlayerController(0f);
		Engine.Frames(5);
		Hold(KeyCode.RightArrow, 90);
		Engine.Frames(2);
		Assert.Equal(Player.transform.position.x, PlayerCamera.Instance.TargetPosition.x, 0.5f);
	}
}
