/*
 * Drives the title screen from scripted input and checks how the auto-save is created, read back
 * and replaced when spoilt. Each test passes the name of one static scenario method to
 * GameRun.Start, with a per-test temp folder and the Steam flag. Scenarios call Run, which sets
 * the folders and Steam before handing the script to Program.Main. Tests that call Start more than
 * once reuse the same folder, so a later scenario finds the earlier one's save.
 */
using System;
using System.IO;
using System.Text;
using CysaTra.Save;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TitleTests : IDisposable
{
	// Return skips the opening, then (once the title animation opens it) starts the game.
	const string StartGame = "wait 30\npress Return\nwait 110\npress Return\n";

	/// <summary>
	/// A new Guid per test instance keeps tests from sharing saves; Dispose deletes it with all its
	/// contents.
	/// </summary>
	readonly string dir = Path.Combine(Path.GetTempPath(), "title-" + Guid.NewGuid().ToString("N"));

	public void Dispose()
	{
		Directory.Delete(dir, true);
	}

	void Start(string steps, bool steamOff = false)
	{
		GameRun.Start(typeof(TitleTests), steps, dir, steamOff);
	}

	static void Settings(string dir, bool steamOff)
	{
		GameRun.Folders(dir);
		ManagedSteam.Steam.Off = steamOff;
	}

	static void Run(string dir, bool steamOff, string lines)
	{
		Settings(dir, steamOff);
		// The script replaces standard input before Main runs, so the game reads its wait/press
		// steps from it.
		Console.SetIn(new StringReader(lines));
		Program.Main(new string[0]);
	}

	static string SavePath(string dir, bool steamOff)
	{
		// With Steam off the save is a local file. Otherwise it is the first cloud file whose name
		// ends in AutoSaveSave1, and if there is none, [0] throws.
		return steamOff
			? Path.Combine(dir, "Documents", "My Games", DataStore.GameName, "AutoSave", "Save1", "save.dat")
			: Directory.GetFiles(Path.Combine(dir, "cloud"), "*AutoSaveSave1")[0];
	}

	static LevelData FirstLevel => GameData.Instance.GetLevelData(Hub.SceneName_FirstLevel);

	[Fact]
	public void ReturnTwiceOnANewSavePlaysTheIntroThenLoadsTheFirstLevel()
	{
		Start(nameof(IntroThenFirstLevel));
	}

	static void IntroThenFirstLevel(string dir, bool steamOff)
	{
		Run(dir, steamOff, StartGame + "wait 100\n");
		Assert.Equal("Title", SceneManager.GetActiveScene().name);
		Assert.True(GameObject.Find("IntroScene").activeSelf);
		Engine.Frames(600);
		Assert.Equal(Hub.SceneName_FirstLevel, SceneManager.GetActiveScene().name);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void NewSaveIsWrittenAndReadBackOnTheNextStart(bool steamOff)
	{
		Start(nameof(NewSaveWithFirstLevelFinished), steamOff);
		Start(nameof(SaveReadIntoTheHub), steamOff);
	}

	static void NewSaveWithFirstLevelFinished(string dir, bool steamOff)
	{
		GameRun.Title(dir, steamOff);
		// The save's first four bytes hold the data version as an Int32.
		Assert.Equal(GameData.Instance.version, BitConverter.ToInt32(File.ReadAllBytes(SavePath(dir, steamOff)), 0));
		FirstLevel.State = HubDoorState.Finished;
		GameData.Instance.SavePlayerData();
		Engine.Shutdown();
	}

	static void SaveReadIntoTheHub(string dir, bool steamOff)
	{
		Run(dir, steamOff, StartGame + "wait 100\n");
		Assert.Equal(HubDoorState.Finished, FirstLevel.State);
		Assert.Equal(Hub.SceneName_Hub, SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void SaveOfAnotherVersionOrUnreadableIsReplacedByANewOne()
	{
		// A fresh save with the first level Finished is written before each spoilt one, so each
		// replacement starts from a known save.
		Start(nameof(NewSaveWithFirstLevelFinished));
		Start(nameof(SaveOfAnotherVersion));
		Start(nameof(NewSaveWithFirstLevelFinished));
		Start(nameof(UnreadableSave));
	}

	static void SaveOfAnotherVersion(string dir, bool steamOff)
	{
		// Adds one to the stored version, so 5 becomes 6 and no longer matches.
		Replaced(dir, 0, BitConverter.GetBytes(BitConverter.ToInt32(File.ReadAllBytes(SavePath(dir, false)), 0) + 1));
	}

	static void UnreadableSave(string dir, bool steamOff)
	{
		Replaced(dir, 8, Encoding.UTF8.GetBytes("!!!!"));
	}

	// The save is spoilt at byte `at`; the start writes a new one in its place, and Escape then quits.
	static void Replaced(string dir, int at, byte[] bytes)
	{
		string path = SavePath(dir, false);
		byte[] save = File.ReadAllBytes(path);
		Array.Copy(bytes, 0, save, at, bytes.Length);
		File.WriteAllBytes(path, save);
		Run(dir, false, "wait 30\npress Escape\nwait 10\n");
		Assert.True(Engine.QuitRequested);
		// Locked, not Finished, shows the spoilt save's progress was not loaded.
		Assert.Equal(HubDoorState.Locked, FirstLevel.State);
		Assert.Equal(GameData.Instance.version, BitConverter.ToInt32(File.ReadAllBytes(path), 0));
	}
}
