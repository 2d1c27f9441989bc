using System;
using CysaTra.PlatformSpecific.Steam;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TimeAttackTests
{
	static GameData GD => GameData.Instance;

	// The hub after the first level, whose golden splasher was rescued.
	static void IntoTheHub(string dir, Action<GameData> save = null)
	{
		GameRun.IntoTheHub(dir, gd =>
		{
			gd.GetLevelData("A1").ActualRescuedSplashers[6] = true;
			save?.Invoke(gd);
		});
	}

	static void WalkTo(float x)
	{
		Input.SetKey(KeyCode.RightArrow, true);
		for (int i = 0; i < 1500 && PlayerController.Instance.transform.position.x < x; i++)
			Engine.Frame();
		Input.SetKey(KeyCode.RightArrow, false);
	}

	// In the hub, the right shoulder switches to time attack (A1's door shows its medal), then the player enters it.
	static void IntoTimeAttack(Medal medal)
	{
		GameRun.Press(KeyCode.RightAlt, 70);
		Assert.Equal(GameMode.TimeAttack, GameManager.Mode);
		Assert.Same(GD.GetMedalSprite(medal, false), Hub.Instance.doors[0].medal.sprite);
		WalkTo(HubScene.FirstDoorX - 3f);
		Engine.Frames(30);
		GameRun.Press(KeyCode.Space, 150);
		Assert.Equal("A1", SceneManager.GetActiveScene().name);
	}

	static string Chrono => ChronoHUD.Instance.chronoText.text;

	[Fact]
	public void TimeAttackRunOfALevelShowsItsTimeAndMedalAndKeepsTheBestTime()
	{
		string dir = GameRun.NewDir();
		GameRun.Start(typeof(TimeAttackTests), nameof(RaceTheFirstLevel), dir);
		GameRun.Start(typeof(TimeAttackTests), nameof(SplitAgainstTheBestAndRestart), dir);
	}

	// Ready, then Go: the timer runs. The run passes the checkpoint (its split taken), waits past 50 s and reaches
	// the exit: the panels show the time, the bronze medal and the rank on the level's leaderboard, where the new
	// best was submitted; the medal unlocks its achievement.
	static void RaceTheFirstLevel(string dir)
	{
		IntoTheHub(dir);
		IntoTimeAttack(Medal.None);
		Assert.Equal(ChronometerState.Off, ChronoHUD.State);
		Engine.Frames(200);
		Assert.Equal(ChronometerState.Running, ChronoHUD.State);
		Assert.StartsWith("00:0", Chrono);

		WalkTo(LevelScene.CheckpointX);
		Engine.Frames(10);
		float split = GD.CurrentLevelData.GetTimeAtCheckpoint(1);
		Assert.InRange(split, 0.5f, 10f);
		Engine.Frames(3000);
		WalkTo(LevelScene.ExitX);
		Engine.Frames(200);
		Assert.Equal(ChronometerState.Finished, ChronoHUD.State);
		float time = GD.CurrentLevelData.GetPersonalBest(GameMode.TimeAttack);
		Assert.InRange(time, 50f, 60f);
		Assert.Equal(split, GD.CurrentLevelData.GetPersonalBestAtCheckpoint(GameMode.TimeAttack, 1));
		Assert.True(UIEndRunPanel.Instance.IsActive);
		Assert.Equal(GameData.FloatTimeToString(time), UIEndRunPanel.Instance.timeText.text);
		Assert.True(UIEndRunPanel.Instance.newRecord.activeSelf);
		Assert.True(UIScorePanel.Instance.IsActive);
		Assert.Equal(GameData.FloatTimeToString(time), UIScorePanel.Instance.personalBestText.text);
		Assert.Same(GD.GetMedalSprite(Medal.Bronze, false), UIScorePanel.Instance.medalImages[0].sprite);
		Assert.Same(GD.GetMedalSprite(Medal.None, false), UIScorePanel.Instance.medalImages[1].sprite);
		Assert.Equal("1/1", UIScorePanel.Instance.rankText.text);
		Assert.True(SteamCore.instance.HasUnlockedAchievement("ACH36"));
	}

	// A new start reads the best time back from the save; the door shows its medal in time attack. In a new run the
	// split at the checkpoint is shown against the best's; LB+RB restarts the level at once, the timer at zero.
	static void SplitAgainstTheBestAndRestart(string dir)
	{
		IntoTheHub(dir);
		float best = GD.GetLevelData("A1").GetPersonalBestAtCheckpoint(GameMode.TimeAttack, 1);
		Assert.InRange(GD.GetLevelData("A1").GetPersonalBest(GameMode.TimeAttack), 50f, 60f);
		IntoTimeAttack(Medal.Bronze);
		Engine.Frames(230);
		WalkTo(LevelScene.CheckpointX);
		Engine.Frames(10);
		float delta = GD.CurrentLevelData.GetTimeAtCheckpoint(1) - best;
		TextMesh split = Array.Find(ChronoHUD.Instance.GetComponentsInChildren<TextMesh>(), t => t.text.StartsWith("PB "));
		Assert.Equal("PB +" + GameData.FloatTimeToString(delta), split.text);
		Assert.Equal(Color.red, split.color);

		Input.SetKey(KeyCode.LeftAlt, true);
		GameRun.Press(KeyCode.RightAlt, 0);
		Input.SetKey(KeyCode.LeftAlt, false);
		ChronoHUD before = ChronoHUD.Instance;
		Engine.Frames(30);
		Assert.False(before);
		Assert.Equal("A1", SceneManager.GetActiveScene().name);
		Assert.Equal("Ready?", Chrono);
		Assert.Equal(float.MaxValue, GD.CurrentLevelData.GetTimeAtCheckpoint(1));
	}

	// A1's best in time attack: 10 s at the checkpoint, 52 s at the end.
	static void Best52(GameData gd)
	{
		LevelData a1 = gd.GetLevelData("A1");
		a1.CheckpointCount = 3;
		a1.PersonalBestTimes = new float[LevelData.ModeCount * 3];
		Array.Fill(a1.PersonalBestTimes, float.MaxValue);
		a1.PersonalBestTimes[0] = 0f;
		a1.PersonalBestTimes[1] = 10f;
		a1.PersonalBestTimes[2] = 52f;
	}

	// A run under 50 s is invalid and a slower valid run is no record: the best stays. A split under 0.5 s makes a
	// run invalid too.
	[Fact]
	public void OnlyAValidFasterRunReplacesTheBest()
	{
		GameRun.Start(typeof(TimeAttackTests), nameof(RunAgainstTheBest), GameRun.NewDir(), 0);
		GameRun.Start(typeof(TimeAttackTests), nameof(RunAgainstTheBest), GameRun.NewDir(), 3000);
	}

	static void RunAgainstTheBest(string dir, int waitFrames)
	{
		IntoTheHub(dir, Best52);
		IntoTimeAttack(Medal.Bronze);
		Engine.Frames(200);
		WalkTo(LevelScene.CheckpointX);
		Engine.Frames(waitFrames);
		WalkTo(LevelScene.ExitX);
		Engine.Frames(100);
		float time = GD.CurrentLevelData.GetLevelTime();
		Assert.Equal(52f, GD.CurrentLevelData.GetPersonalBest(GameMode.TimeAttack));
		Assert.Equal(10f, GD.CurrentLevelData.GetPersonalBestAtCheckpoint(GameMode.TimeAttack, 1));
		Assert.False(UIEndRunPanel.Instance.newRecord.activeSelf);
		if (waitFrames == 0)
		{
			Assert.True(time < 50f);
			Assert.Equal("INVALID RUN", UIEndRunPanel.Instance.timeText.text);
			Assert.Equal("", UIEndRunPanel.Instance.timeDeltaText.text);
			LevelData level = new LevelData();
			level.SetCheckpointCount(2);
			level.ReinitCurrentTimes();
			level.SetTimeAtCheckpoint(1, 0.4f);
			level.SetLevelTime(60f);
			Assert.False(level.IsTimeAttackLegit());
		}
		else
		{
			Assert.Equal(GameData.FloatTimeToString(time), UIEndRunPanel.Instance.timeText.text);
			Assert.Equal("PB +" + GameData.FloatTimeToString(time - 52f), UIEndRunPanel.Instance.timeDeltaText.text);
		}
	}

	[Fact]
	public void SpeedrunFromTheSelfishVortexRunsItsTimerFromLevelToLevel()
	{
		GameRun.Start(typeof(TimeAttackTests), nameof(SelfishRun), GameRun.NewDir());
	}

	// The selfish vortex (open on any save) sets the mode, resets the speedrun progress and loads A1: Ready, Go, the
	// timer runs. At the exit the end panel offers to continue, into the next level, where the timer runs on.
	static void SelfishRun(string dir)
	{
		IntoTheHub(dir);
		WalkTo(HubScene.SpeedrunX);
		Engine.Frames(100);
		Assert.Equal("A1", SceneManager.GetActiveScene().name);
		Assert.Equal(GameMode.SpeedrunSelfish, GameManager.Mode);
		Assert.Equal(HubDoorState.Locked, GD.GetLevelData("A1").State);
		Assert.Equal(HubDoorState.Finished, GD.GetLevelData("A1").ActualState);
		Assert.Equal(ChronometerState.Off, ChronoHUD.State);
		Engine.Frames(200);
		Assert.Equal(ChronometerState.Running, ChronoHUD.State);

		WalkTo(LevelScene.ExitX);
		Engine.Frames(100);
		Assert.Equal(ChronometerState.Finished, ChronoHUD.State);
		Assert.True(UIEndRunPanel.Instance.IsActive);
		Assert.True(UIEndRunPanel.Instance.GetButton("Button_Continue").gameObject.activeInHierarchy);
		Assert.False(UIScorePanel.Instance.IsActive);
		string levelTime = Chrono;
		Assert.Equal(levelTime, UIEndRunPanel.Instance.timeText.text);
		GameRun.Press(KeyCode.Return, 150);
		Assert.Equal("A2", SceneManager.GetActiveScene().name);
		Assert.Equal(HubDoorState.Finished, GD.GetLevelData("A1").State);
		Assert.Equal(ChronometerState.Running, ChronoHUD.State);
		Assert.Equal(levelTime, Chrono);
		Engine.Frames(100);
		Assert.True(string.CompareOrdinal(Chrono, levelTime) > 0, Chrono);
	}

	// Any% and Full open once C_Boss is finished and every splasher rescued; Selfish is always open.
	[Fact]
	public void TheVortexesOpenOnTheirConditions()
	{
		GameRun.Start(typeof(TimeAttackTests), nameof(Vortexes), GameRun.NewDir(), false);
		GameRun.Start(typeof(TimeAttackTests), nameof(Vortexes), GameRun.NewDir(), true);
	}

	static void Vortexes(string dir, bool gameFinished)
	{
		IntoTheHub(dir, gameFinished ? Finished : null);
		SpeedrunVortex[] vortexes = Hub.Instance.speedrunVortexes;
		Assert.True(vortexes[0].gameObject.activeSelf);
		Assert.Equal(gameFinished, vortexes[1].gameObject.activeSelf);
		Assert.Equal(gameFinished, vortexes[2].gameObject.activeSelf);
	}

	static void Finished(GameData gd)
	{
		foreach (string level in Scenes.Levels)
		{
			gd.GetLevelData(level).ActualState = HubDoorState.Finished;
			Array.Fill(gd.GetLevelData(level).ActualRescuedSplashers, true);
		}
	}

	// At C_Boss the run ends: under 30 minutes it is invalid, no best is kept; back in the hub through the end panel,
	// the mode is standard again. A full run without every rescue can't continue.
	[Fact]
	public void SpeedrunEndsAtTheLastLevel()
	{
		GameRun.Start(typeof(TimeAttackTests), nameof(ToTheLastLevel), GameRun.NewDir(), GameMode.SpeedrunAny);
		GameRun.Start(typeof(TimeAttackTests), nameof(ToTheLastLevel), GameRun.NewDir(), GameMode.SpeedrunFull);
	}

	// As a vortex does, then straight to the last level.
	static void ToTheLastLevel(string dir, GameMode mode)
	{
		IntoTheHub(dir, Finished);
		GameManager.Mode = mode;
		GD.CurrentPlayerData.ReinitSpeedrunProgression();
		SceneManager.LoadScene(Hub.SceneName_LastLevel);
		Engine.Frames(250);
		Assert.Equal(ChronometerState.Running, ChronoHUD.State);
		WalkTo(LevelScene.ExitX);
		Engine.Frames(100);
		Assert.Equal(ChronometerState.Finished, ChronoHUD.State);
		Assert.True(UIEndRunPanel.Instance.IsActive);
		if (mode == GameMode.SpeedrunFull)
		{
			Assert.True(UINotEnoughMsg.Instance.IsActive);
			Assert.False(UIEndRunPanel.Instance.GetButton("Button_Continue").interactable);
			Assert.False(UIScorePanel.Instance.IsActive);
			return;
		}
		Assert.Equal("INVALID RUN", UIEndRunPanel.Instance.timeText.text);
		Assert.True(UIScorePanel.Instance.IsActive);
		Assert.Equal("--:--:--", UIScorePanel.Instance.personalBestText.text);
		Assert.Equal(float.MaxValue, GD.CurrentPlayerData.GetPersonalBestInSpeedrunMode(mode));

		// A click on the end panel's hub button, then Yes.
		UIEndRunPanel.Instance.GetButton("Button_InkorpHall").onClick.Invoke();
		Engine.Frames(10);
		GameRun.Press(KeyCode.UpArrow, 10);
		GameRun.Press(KeyCode.Return, 300);
		Assert.Equal(Hub.SceneName_Hub, SceneManager.GetActiveScene().name);
		Assert.Equal(GameMode.Standard, GameManager.Mode);
		Assert.Equal(Hub.Instance.speedrunVortexes[2].transform.position.x, PlayerController.Instance.transform.position.x, 1f);
	}
}
