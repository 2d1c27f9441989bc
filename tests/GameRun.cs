using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using ManagedSteam;
using UnityEngine;
using UnityEngine.SceneManagement;

// Each start of the program is a new process for the game's statics: the game, the stand-ins, the host and the
// tests are loaded afresh, and the test's step (a static method of the test class) runs in that copy.
public static class GameRun
{
	sealed class NewProcess : AssemblyLoadContext
	{
		protected override Assembly Load(AssemblyName name)
		{
			if (name.Name != "Game" && name.Name != "Stubs" && name.Name != "Host")
				return null;
			return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
		}
	}

	public static void Start(Type tests, string step, params object[] args)
	{
		Type copy = new NewProcess().LoadFromAssemblyPath(tests.Assembly.Location).GetType(tests.FullName);
		string home = Environment.GetEnvironmentVariable("HOME");
		try
		{
			copy.GetMethod(step, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, args);
		}
		catch (TargetInvocationException e)
		{
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
		finally
		{
			Environment.SetEnvironmentVariable("HOME", home);
		}
	}

	// Inside a new copy: the engine cleared, and the saves and the Steam cloud in the given folder. The local save
	// files go to My Games/ in the documents folder, which is HOME/Documents here.
	public static void Folders(string dir)
	{
		Engine.Reset();
		Directory.CreateDirectory(Path.Combine(dir, "Documents"));
		Environment.SetEnvironmentVariable("HOME", dir);
		Application.persistentDataPath = dir;
		Steam.CloudFolder = Path.Combine(dir, "cloud");
		Steam.Off = false;
	}

	// The program's start up to the title, which makes the game data (and the save), with the Steam client on or off.
	public static void Title(string dir, bool steamOff = false)
	{
		Folders(dir);
		Steam.Off = steamOff;
		Scenes.Register();
		SceneManager.LoadScene(0);
		Engine.Frames(30);
	}

	// The title makes the game data; the save then has A1 finished and A2 open, as after the first level, and the
	// changes of the test.
	public static void FirstLevelFinished(string dir, Action<GameData> save = null, bool steamOff = false)
	{
		Title(dir, steamOff);
		GameData.Instance.GetLevelData("A1").State = HubDoorState.Finished;
		GameData.Instance.GetLevelData("A2").State = HubDoorState.Unlocked;
		save?.Invoke(GameData.Instance);
	}

	// Then the hub is loaded and its title plays until control is given.
	public static void IntoTheHub(string dir, Action<GameData> save = null, bool steamOff = false)
	{
		FirstLevelFinished(dir, save, steamOff);
		SceneManager.LoadScene(Hub.SceneName_Hub);
		Engine.Frames(200);
	}

	// A key down for one frame, then as many frames as asked.
	public static void Press(KeyCode key, int thenFrames)
	{
		Input.SetKey(key, true);
		Engine.Frame();
		Input.SetKey(key, false);
		Engine.Frames(thenFrames);
	}

	public static string NewDir()
	{
		return Directory.CreateTempSubdirectory("game").FullName;
	}
}
