// The host: does the engine host's part. Registers the scenes, loads scene 0 (or the one named by the first
// argument) and runs frames as told by the lines read from standard input:
//   press KEY          key down for one frame
//   hold KEY FRAMES    key down for FRAMES frames
//   wait FRAMES        FRAMES frames with no key
//   show               prints the active scene and the texts on screen
//   plug / unplug      plugs in / unplugs the gamepad (from the next frame)
//   pad ACTION [FRAMES] holds a gamepad action (Action, Back, Start, DPadY, ...) for one or FRAMES frames
//   stick X Y FRAMES   holds the gamepad's left stick at X, Y (-1..1) for FRAMES frames
using System;
using System.Globalization;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
	public static int Main(string[] args)
	{
		Scenes.Register();
		if (args.Length == 0)
			SceneManager.LoadScene(0);
		else if (int.TryParse(args[0], out int index))
			SceneManager.LoadScene(index);
		else
			SceneManager.LoadScene(args[0]);
		Engine.Frame();
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
			Run(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries));
		Engine.Shutdown();
		return 0;
	}

	static void Run(string[] words)
	{
		if (words.Length == 0)
			return;
		KeyCode key;
		int frames;
		float x, y;
		switch (words[0])
		{
			case "press" when words.Length == 2 && Enum.TryParse(words[1], true, out key):
				Hold(key, 1);
				break;
			case "hold" when words.Length == 3 && Enum.TryParse(words[1], true, out key) && int.TryParse(words[2], out frames):
				Hold(key, frames);
				break;
			case "wait" when words.Length == 2 && int.TryParse(words[1], out frames):
				Engine.Frames(frames);
				break;
			case "show":
				Show();
				break;
			case "plug":
				Pad.Plug();
				break;
			case "unplug":
				Pad.Unplug();
				break;
			case "pad" when words.Length == 2:
				HoldPad(words[1], 1);
				break;
			case "pad" when words.Length == 3 && int.TryParse(words[2], out frames):
				HoldPad(words[1], frames);
				break;
			case "stick" when words.Length == 4 && Number(words[1], out x) && Number(words[2], out y) && int.TryParse(words[3], out frames):
				Pad.SetAxis(0, x);
				Pad.SetAxis(1, y);
				Engine.Frames(frames);
				Pad.SetAxis(0, 0f);
				Pad.SetAxis(1, 0f);
				break;
			default:
				Console.WriteLine("? " + string.Join(" ", words));
				break;
		}
	}

	static void Hold(KeyCode key, int frames)
	{
		Input.SetKey(key, true);
		Engine.Frames(frames);
		Input.SetKey(key, false);
	}

	static bool Number(string word, out float value)
	{
		return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
	}

	static void HoldPad(string action, int frames)
	{
		try
		{
			Pad.SetButton(action, true);
		}
		catch (ArgumentException)
		{
			Console.WriteLine("? pad " + action);
			return;
		}
		Engine.Frames(frames);
		Pad.SetButton(action, false);
	}

	static void Show()
	{
		Scene scene = SceneManager.GetActiveScene();
		Console.WriteLine("scene: " + scene.name + " (" + scene.buildIndex + ")");
		foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
			if (t.isActiveAndEnabled && !string.IsNullOrEmpty(t.text))
				Console.WriteLine("text: " + t.text);
		foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType<TextMesh>())
			if (!string.IsNullOrEmpty(t.text))
				Console.WriteLine("text: " + t.text);
	}
}
