/*
 * Drives the pause menu inside a level with the keyboard and a plugged-in gamepad. Level shows the
 * title and then loads a level; Press and Stick give one frame of input and then leave ten frames
 * for the menu to react. Some tests chain several runs on one directory, so a later run checks
 * what an earlier run saved. Mixer reads the exposed parameters of the audio mixer, which is how
 * the volumes are checked.
 */
using System;
using System.IO;
using CysaTra.Inputs;
using ManagedSteam;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PauseTests
{
	static OptionsData Options => GameData.Instance.CurrentPlayerData.Options;
	/// <summary>
	/// The name of the UI element the event system has selected, used to follow menu navigation.
	/// </summary>
	static string Selected => HUD.Instance.eventSystem.currentSelectedGameObject.name;

	// Then the level is loaded and plays until control is given, in that mode; a gamepad is plugged in.
	static PauseHUD Level(string dir, string scene, string mode = "Standard")
	{
		GameRun.Title(dir);
		SceneManager.LoadScene(scene);
		Pad.Plug();
		// 300 frames let the level give control to the player; only then is the mode set, so the
		// level first starts in the default mode.
		Engine.Frames(300);
		GameManager.Mode = Enum.Parse<GameMode>(mode);
		return UnityEngine.Object.FindObjectOfType<PauseHUD>();
	}

	static void Press(KeyCode key)
	{
		Input.SetKey(key, true);
		Engine.Frames(1);
		Input.SetKey(key, false);
		Engine.Frames(10);
	}

	// The gamepad's stick, Y up, for one frame.
	static void Stick(float x, float y)
	{
		Pad.SetAxis(0, x);
		Pad.SetAxis(1, y);
		Engine.Frames(1);
		Pad.SetAxis(0, 0f);
		Pad.SetAxis(1, 0f);
		Engine.Frames(10);
	}

	static float Mixer(string name)
	{
		GameAssets.Mixer.GetFloat(name, out float value);
		return value;
	}

	[Fact]
	public void PauseInALevelLowerTheMusicInTheOptionsThenRestartTheLevel()
	{
		string dir = GameRun.NewDir();
		GameRun.Start(typeof(PauseTests), nameof(LowerTheMusicThenRestart), dir);
		// The next start in the same directory must read back the lowered music: SFX at 0 and
		// music at -12.
		GameRun.Start(typeof(PauseTests), nameof(NextStartVolumes), dir, 0f, -12f);
	}

	static void LowerTheMusicThenRestart(string dir)
	{
		Level(dir, "A1");
		GameManager level = GameManager.Instance;
		Press(KeyCode.Escape);
		Assert.True(level.Paused);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("Paused", GameAssets.Mixer.currentSnapshot.name);
		Assert.Equal("Button_Resume", Selected);

		// Down to Options, open it, then one step down reaches the music slider.
		Stick(0f, -1f);
		Press(KeyCode.Return);
		Stick(0f, -1f);
		Assert.Equal("Slider_Music", Selected);
		// Three steps left give 0.7, and the mixer follows at once, before the options are closed.
		for (int i = 0; i < 3; i++)
			Stick(-1f, 0f);
		Assert.Equal(0.7f, Options.musicVolume, 3);
		Assert.Equal(-12f, Mixer("MusicVolume"), 3);
		Press(KeyCode.Backspace);
		Assert.Equal("Button_Options", Selected);

		Stick(0f, -1f);
		Press(KeyCode.Return);
		// The confirmation opens on No, so one step up selects Yes.
		Assert.Equal("Restart the level?\n", UIConfirmation.Instance.messageText.text);
		Assert.Equal("Button_No", Selected);
		Stick(0f, 1f);
		Press(KeyCode.Return);
		Engine.Frames(60);
		Assert.Equal("A1", SceneManager.GetActiveScene().name);
		// A new GameManager shows that the level was reloaded; the pause is cleared but the
		// lowered music stays.
		Assert.NotSame(level, GameManager.Instance);
		Assert.False(GameManager.Instance.Paused);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(-12f, Mixer("MusicVolume"), 3);
	}

	static void NextStartVolumes(string dir, float sfx, float music)
	{
		// Only the title runs, so these volumes can come only from what this start loaded.
		GameRun.Title(dir);
		Assert.Equal(sfx, Mixer("SFXVolume"), 3);
		Assert.Equal(music, Mixer("MusicVolume"), 3);
	}

	// Each pause action asks its confirmation; Yes ends as UIConfirmation says (a scene, or the program quits).
	[Theory]
	[InlineData("Action_RestartLevel", "Standard", "B1")]
	[InlineData("Action_InkorpHall", "Standard", "Hub")]
	[InlineData("Action_ExitGame", "Standard", null)]
	[InlineData("Action_StopRunning", "SpeedrunAny", "Hub")]
	[InlineData("Action_RestartRun", "SpeedrunFull", "A1")]
	[InlineData("Action_RestartLevel", "SpeedrunFull", "B1")]
	public void ConfirmedPauseActionEndsAsTheCodeSays(string action, string mode, string scene)
	{
		// A null scene means that Yes should make the program quit.
		GameRun.Start(typeof(PauseTests), nameof(ConfirmYes), GameRun.NewDir(), action, mode, scene);
	}

	static void ConfirmYes(string dir, string action, string mode, string scene)
	{
		PauseHUD pause = Level(dir, "B1", mode);
		Press(KeyCode.Escape);
		GameManager level = GameManager.Instance;
		Assert.True(level.Paused);
		// Calls the action by name, as its button would.
		pause.SendMessage(action);
		Assert.True(HUD.WaitingConfirmation);
		UIConfirmation.Instance.Action_YES();
		Engine.Frames(60);
		// When quitting, the scene stays B1; in every other case a new GameManager must exist,
		// even when B1 itself is reloaded.
		Assert.Equal(scene == null, Engine.QuitRequested);
		Assert.Equal(scene ?? "B1", SceneManager.GetActiveScene().name);
		Assert.True(scene == null || level != GameManager.Instance);
		// Replaying the first run level while the first level is not finished keeps its progress.
		Assert.Equal(action == "Action_RestartLevel" && mode == "SpeedrunFull", ChronoHUD.DontResetInFirstLevel);
	}

	[Fact]
	public void NoGivesThePauseMenuBackAndExitToTitleLoadsTheTitle()
	{
		GameRun.Start(typeof(PauseTests), nameof(NoThenExitToTitle), GameRun.NewDir());
	}

	static void NoThenExitToTitle(string dir)
	{
		PauseHUD pause = Level(dir, "B1");
		Press(KeyCode.Escape);
		pause.Action_ExitGame();
		UIConfirmation.Instance.Action_NO();
		Engine.Frames(2);
		Assert.False(HUD.WaitingConfirmation);
		Assert.True(pause.panel.IsActive);
		// The title confirmation is asked for directly, not through a pause button.
		UIConfirmation.Instance.Ask(ConfirmationAction.ExitToTitle);
		UIConfirmation.Instance.Action_YES();
		Engine.Frames(60);
		Assert.Equal("Title", SceneManager.GetActiveScene().name);
	}

	// Closing the options saves only when something changed: the player save, and the display settings in the
	// PlayerPrefs autosave; the next start applies the volumes and reads the rest back.
	[Fact]
	public void OptionsAreSavedOnCloseAndAppliedOnTheNextStart()
	{
		string dir = GameRun.NewDir();
		GameRun.Start(typeof(PauseTests), nameof(ChangeOptions), dir);
		GameRun.Start(typeof(PauseTests), nameof(NextStartVolumes), dir, -20f, 0f);
		GameRun.Start(typeof(PauseTests), nameof(NextStartOptions), dir);
	}

	static void ChangeOptions(string dir)
	{
		PauseHUD pause = Level(dir, "A1");
		Press(KeyCode.Escape);
		string save = Path.Combine(Steam.CloudFolder, "SplasherAutoSaveSave1");
		// With the save deleted, whether the file exists after closing shows whether a save
		// happened.
		File.Delete(save);
		pause.Action_Options();
		UIOptions options = UIOptions.Instance;
		options.Action_Close();
		Engine.Frames(5);
		Assert.False(File.Exists(save));

		pause.Action_Options();
		options.sfxSlider.value = 0.5f;
		options.toggle_fullscreen.isOn = true;
		options.toggle_postProcess.isOn = false;
		options.toggle_hideSplits.isOn = true;
		options.wasdToggle.isOn = true;
		// One step left in the resolution list gives 1600 wide; like the SFX at 0.5 (-20), it
		// applies before the options close.
		options.ActionResolution_Left();
		Assert.Equal(-20f, Mixer("SFXVolume"), 3);
		Assert.Equal(1600, Screen.width);
		Assert.True(Screen.fullScreen);
		Assert.True(InputGamePadMgr.ForceWASD);
		options.Action_Close();
		Engine.Frames(5);
		Assert.True(File.Exists(save));
	}

	static void NextStartOptions(string dir)
	{
		GameRun.Title(dir);
		Assert.Equal(1600, Options.ResolutionWidth);
		Assert.True(Options.Fullscreen);
		Assert.False(Options.postProcess);
		Assert.True(Options.hideSplits);
		Assert.True(Options.forceWASD);
	}
}
