/*
 * Checks how the game picks its language and which texts follow from it. TitleThenPause runs the
 * whole program on scripted console input, captures what it prints and splits that output into one
 * part per "show" command. LanguageSources changes the system language, the Steam language and the
 * override in turn, checking the result after each step. MissingId checks a lookup through a
 * forced language and through an id that has no entry.
 */
using System;
using System.IO;
using CysaTra.PlatformSpecific.Steam;
using UnityEngine;
using Xunit;

public class LanguageTests
{
	[Fact]
	public void TheTitleAndThePauseMenuInEnglishThenInFrench()
	{
		// Each language gets a fresh directory, and the expected title and Resume texts are passed
		// on to TitleThenPause.
		GameRun.Start(typeof(LanguageTests), nameof(TitleThenPause), GameRun.NewDir(), "english", "Press Start", "Resume");
		GameRun.Start(typeof(LanguageTests), nameof(TitleThenPause), GameRun.NewDir(), "french", "Appuyez sur Start", "Reprendre");
	}

	// The language the player's Steam client reports (STEAM_LANGUAGE); the title shows, then the game starts into
	// the first level (intro skipped) and pauses.
	static void TitleThenPause(string dir, string language, string title, string resume)
	{
		GameRun.Folders(dir);
		ManagedSteam.Steam.Language = language;
		// The real writer is kept so the finally block can restore it even if Main throws.
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			// The two "show" commands dump the title screen first and the paused A1 second.
			Console.SetIn(new StringReader("wait 30\nshow\npress Return\nwait 110\npress Return\nwait 700\npress Escape\nwait 10\nshow\n"));
			Program.Main(new string[0]);
		}
		finally
		{
			Console.SetOut(console);
		}
		// Part 0 is what was printed before the first dump, so part 1 holds the title and part 2
		// holds the pause menu.
		string[] shown = output.ToString().Split("scene: ");
		Assert.Contains("text: " + title + "\n", shown[1]);
		Assert.StartsWith("A1", shown[2]);
		Assert.Contains("text: " + resume + "\n", shown[2]);
	}

	[Fact]
	public void LanguageIsTheOverrideElseSteamsElseTheSystemsElseEnglish()
	{
		GameRun.Start(typeof(LanguageTests), nameof(LanguageSources));
	}

	static void LanguageSources()
	{
		GameRun.Folders(GameRun.NewDir());
		Application.systemLanguage = SystemLanguage.German;
		Assert.Equal(GameLanguages.German, LanguageMgr.GetLangEnum());
		// An unknown system language falls back to English.
		Application.systemLanguage = SystemLanguage.Unknown;
		Assert.Equal(GameLanguages.English, LanguageMgr.GetLangEnum());
		ManagedSteam.Steam.Language = "french";
		// The Steam language only decides once a SteamCore has been initialized; from then on it
		// beats the system language.
		new GameObject("Steam").AddComponent<SteamCore>().Initialize();
		Assert.Equal(GameLanguages.French, LanguageMgr.GetLangEnum());
		LanguageMgr.SetOverrideLanguage(GameLanguages.Italian);
		Assert.Equal(GameLanguages.Italian, LanguageMgr.GetLangEnum());
	}

	[Fact]
	public void AMissingIdComesBackAsItIs()
	{
		GameRun.Start(typeof(LanguageTests), nameof(MissingId));
	}

	static void MissingId()
	{
		GameRun.Folders(GameRun.NewDir());
		LanguageMgr.SetOverrideLanguage(GameLanguages.French);
		Assert.Equal("Continuer", LanguageMgr.GetStringById("Buttons.Continue"));
		// An id with no entry comes back unchanged instead of empty.
		Assert.Equal("Buttons.NoSuchButton", new LocalizedString { id = "Buttons.NoSuchButton" }.GetString());
	}
}
