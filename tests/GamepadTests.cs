/*
 * Plays the game with a simulated gamepad to check what a disconnect does. Each test hands its run
 * to GameRun.Start with a new directory. Pad taps a named button, and StickRight measures how far
 * the player moves in 60 frames. The first run unplugs the pad during play and then plugs it back.
 * The second run unplugs the pad while the pause menu is open.
 */
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GamepadTests
{
	static void Pad(string action, int frames = 1)
	{
		Rewired.Pad.SetButton(action, true);
		Engine.Frames(frames);
		Rewired.Pad.SetButton(action, false);
		// The extra frame after the release lets the button's up state register before the next
		// input.
		Engine.Frames(1);
	}

	// Holds the left stick right for a second; answers how far the player went.
	static float StickRight()
	{
		float x = PlayerController.Instance.transform.position.x;
		Rewired.Pad.SetAxis("Horizontal", 1f);
		Engine.Frames(60);
		Rewired.Pad.SetAxis("Horizontal", 0f);
		return PlayerController.Instance.transform.position.x - x;
	}

	[Fact]
	public void UnpluggingShowsTheNoticeAndPausesPluggingBackGoesOn()
	{
		GameRun.Start(typeof(GamepadTests), nameof(PlayUnplugPlugBack), GameRun.NewDir());
	}

	// The pad starts the game from the title and moves the player; unplugged, the controller notice shows and
	// the game stands still; plugged back, its Action continues and the player moves again.
	static void PlayUnplugPlugBack(string dir)
	{
		GameRun.Folders(dir);
		Scenes.Register();
		Rewired.Pad.Plug();
		SceneManager.LoadScene(0);
		Engine.Frames(30);
		Pad("Action");
		Engine.Frames(110);
		Pad("Action");
		// The first Action leaves the title's opening and the second starts the game. The 700
		// frames let a new save's intro run through into A1.
		Engine.Frames(700);
		Assert.Equal("A1", SceneManager.GetActiveScene().name);
		Assert.True(StickRight() > 1f);

		Rewired.Pad.Unplug();
		Engine.Frames(5);
		UINotice notice = Object.FindObjectOfType<UINotice>();
		Assert.Equal(LanguageMgr.GetStringById("Consoles.ControllerDisconnected"), notice.NoticeText.text);
		Assert.True(GameData.IsTRCUILocked);
		float x = PlayerController.Instance.transform.position.x;
		Input.SetKey(KeyCode.RightArrow, true);
		Engine.Frames(60);
		Input.SetKey(KeyCode.RightArrow, false);
		// With a precision of 2, the positions must match to two decimal places, so any keyboard
		// movement while the notice is up fails the test.
		Assert.Equal(x, PlayerController.Instance.transform.position.x, 2);

		Rewired.Pad.Plug();
		Engine.Frames(5);
		Pad("Action");
		Engine.Frames(5);
		Assert.False(GameData.IsTRCUILocked);
		// Unity's overloaded == reports a destroyed object as null, so this checks that the notice
		// was removed.
		Assert.True(notice == null);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(StickRight() > 1f);
	}

	[Fact]
	public void UnpluggedInThePauseMenuItsContinueKeepsTheGamePausedAndTheMenuFocused()
	{
		GameRun.Start(typeof(GamepadTests), nameof(UnplugWhilePaused), GameRun.NewDir());
	}

	static void UnplugWhilePaused(string dir)
	{
		GameRun.Title(dir);
		SceneManager.LoadScene("A1");
		Rewired.Pad.Plug();
		Engine.Frames(300);
		GameRun.Press(KeyCode.Escape, 10);
		Rewired.Pad.Unplug();
		Engine.Frames(5);
		Rewired.Pad.Plug();
		Engine.Frames(5);
		// Replugging and pressing Action clears the notice. The game must still stay paused, with
		// time stopped and Resume still selected.
		Pad("Action");
		Engine.Frames(5);
		Assert.False(GameData.IsTRCUILocked);
		Assert.True(GameManager.Instance.Paused);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("Button_Resume", HUD.Instance.eventSystem.currentSelectedGameObject.name);
	}
}
