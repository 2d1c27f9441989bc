using System;
using System.IO;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class HubTests
{
	static GameData GD => GameData.Instance;

	static void IntoTheHub(string dir, Action<GameData> save = null)
	{
		GameRun.IntoTheHub(dir, save);
		Assert.Equal(LockControlType.None, GameManager.LockControl);
	}

	static Door DoorOf(string scene) => Array.Find(Hub.Instance.doors, d => d.levelMetaData.SceneName == scene);

	// Walks right and lets the player stop in front of the door.
	static void WalkTo(Door door)
	{
		Input.SetKey(KeyCode.RightArrow, true);
		for (int i = 0; i < 600 && PlayerController.Instance.transform.position.x < door.transform.position.x - 3f; i++)
			Engine.Frame();
		Input.SetKey(KeyCode.RightArrow, false);
		Engine.Frames(30);
		Assert.Same(door, Door.PlayerInFront);
	}

	// The gamepad's stick for one frame.
	static void Stick(float x, float y)
	{
		Pad.SetAxis(0, x);
		Pad.SetAxis(1, y);
		Engine.Frame();
		Pad.SetAxis(0, 0f);
		Pad.SetAxis(1, 0f);
		Engine.Frames(10);
	}

	[Fact]
	public void FromTheTitleIntoTheHubThroughAnOpenDoorIntoItsLevel()
	{
		string dir = GameRun.NewDir();
		GameRun.Start(typeof(HubTests), nameof(SaveWithFirstLevelFinished), dir);
		GameRun.Start(typeof(HubTests), nameof(IntoTheSecondLevel), dir);
	}

	static void SaveWithFirstLevelFinished(string dir)
	{
		GameRun.FirstLevelFinished(dir);
		GD.SavePlayerData();
		Engine.Shutdown();
	}

	// Return twice starts the game into the hub; right to the second door, and Action opens it.
	static void IntoTheSecondLevel(string dir)
	{
		GameRun.Folders(dir);
		Console.SetIn(new StringReader("wait 30\npress Return\nwait 110\npress Return\nwait 300\nhold RightArrow 36\nwait 30\npress Space\nwait 150\n"));
		Program.Main(new string[0]);
		Assert.Equal("A2", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void ALockedDoorStaysShut()
	{
		GameRun.Start(typeof(HubTests), nameof(ActionAtTheThirdDoor), GameRun.NewDir());
	}

	static void ActionAtTheThirdDoor(string dir)
	{
		IntoTheHub(dir);
		Door door = DoorOf("A3");
		WalkTo(door);
		Assert.False(door.button.enabled);
		GameRun.Press(KeyCode.Space, 150);
		Assert.Equal(Hub.SceneName_Hub, SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void ShouldersSwitchTheModeAndTheDoorsFollow()
	{
		GameRun.Start(typeof(HubTests), nameof(SwitchToTimeAttackAndBack), GameRun.NewDir());
	}

	// In time attack a door opens once its level's golden splasher is rescued: near A1 (rescued) the score panel
	// shows, near A2 (not rescued) the mode's description; the LEDs show in standard mode only.
	static void SwitchToTimeAttackAndBack(string dir)
	{
		IntoTheHub(dir, gd => gd.GetLevelData("A1").ActualRescuedSplashers[6] = true);
		Door a1 = DoorOf("A1"), a2 = DoorOf("A2");
		GameRun.Press(KeyCode.RightAlt, 70);
		Assert.Equal(GameMode.TimeAttack, GameManager.Mode);
		Assert.False(a1.leds[0].enabled);
		WalkTo(a1);
		Assert.False(a1.Locked);
		Assert.True(UIScorePanel.Instance.IsActive);
		Assert.False(UIModeDescription.Instance.IsActive);
		WalkTo(a2);
		Assert.True(a2.Locked);
		Assert.False(UIScorePanel.Instance.IsActive);
		Assert.True(UIModeDescription.Instance.IsActive);
		Assert.Equal(LanguageMgr.GetStringById("Hub.DescTimeAttack"), UIModeDescription.Instance.modeDesc.text);

		GameRun.Press(KeyCode.LeftAlt, 70);
		Assert.Equal(GameMode.Standard, GameManager.Mode);
		Assert.True(a1.leds[0].enabled);
		Assert.False(a2.Locked);
		Assert.False(UIModeDescription.Instance.IsActive);
	}

	[Fact]
	public void TheLevelSelectionShowsTheCompletionAndLoadsTheChosenLevel()
	{
		GameRun.Start(typeof(HubTests), nameof(ChooseALevelInThePauseMenu), GameRun.NewDir());
	}

	// The completion counts the rescued splashers and the medals' values over every splasher and 100 more: 35 rescued
	// in A1..A5 and a gold medal in A1 make 38 / 254, 14%. The level selection lists the levels (the closed ones
	// unnamed) and loads the chosen one.
	static void ChooseALevelInThePauseMenu(string dir)
	{
		IntoTheHub(dir, gd =>
		{
			for (int i = 0; i < 5; i++)
			{
				LevelData level = gd.GetLevelData(Scenes.Levels[i]);
				level.State = HubDoorState.Finished;
				for (int j = 0; j < VictimeManager.SplasherCount; j++)
					level.ActualRescuedSplashers[j] = true;
			}
			LevelData a1 = gd.GetLevelData("A1");
			a1.CheckpointCount = 1;
			a1.PersonalBestTimes = new float[LevelData.ModeCount];
			a1.PersonalBestTimes[0] = 12f;
		});
		Pad.Plug();
		GameRun.Press(KeyCode.Escape, 10);
		for (int i = 0; i < 5; i++)
			Stick(0f, -1f);
		Assert.Equal("Button_LevelSelection", HUD.Instance.eventSystem.currentSelectedGameObject.name);
		GameRun.Press(KeyCode.Return, 10);
		Assert.Equal("You have completed 14% of the game.", UILevelSelection.Instance.completionText.text);
		LevelSelectionButton a3 = UILevelSelection.Instance.levelButtons.GetChild(2).GetComponent<LevelSelectionButton>();
		Assert.Equal("03", a3.levelNumber.text);
		Assert.Equal(GD.LevelMetaDataList[2].LevelName.GetString(), a3.levelName.text);
		Assert.Equal("??????????", UILevelSelection.Instance.levelButtons.GetChild(5).GetComponent<LevelSelectionButton>().levelName.text);

		Stick(0f, 1f);
		Assert.Same(a3.gameObject, HUD.Instance.eventSystem.currentSelectedGameObject);
		GameRun.Press(KeyCode.Return, 120);
		Assert.Equal("A3", SceneManager.GetActiveScene().name);
	}
}
