// The host's scene registry: each scene the code loads is registered here by build index and name with the
// setup that creates its objects in code; the GameData asset and its sub-assets are made first, as assets.
// Build order: 0 the title, 1 the hub, then the levels in LevelMetaDataList's order (the code loads the next
// level as the active scene's index + 1, and a level chosen in the hub as the hub's index + its number).
using UnityEngine;

public static class Scenes
{
	public static readonly string[] Levels =
	{
		"A1", "A2", "A3", "A4", "A5", "A_Boss",
		"B1", "B2", "B3", "B4", "B5", "B6", "B7", "B_Boss",
		"C1", "C2", "C3", "C4", "C5", "C6", "C7", "C_Boss"
	};

	public static void Register()
	{
		// The project's input axes that the menus read (the game counts left and down as positive).
		Input.DefineAxis("Horizontal_QW", new[] { KeyCode.LeftArrow, KeyCode.A }, new[] { KeyCode.RightArrow, KeyCode.D });
		Input.DefineAxis("Vertical_QW", new[] { KeyCode.DownArrow, KeyCode.S }, new[] { KeyCode.UpArrow, KeyCode.W });
		Input.DefineAxis("Horizontal", new[] { KeyCode.LeftArrow, KeyCode.Q }, new[] { KeyCode.RightArrow, KeyCode.D });
		Input.DefineAxis("Vertical", new[] { KeyCode.DownArrow, KeyCode.S }, new[] { KeyCode.UpArrow, KeyCode.Z });
		Engine.MakeAssets(GameAssets.Build);
		Engine.RegisterScene(0, "Title", TitleScene.Build);
		Engine.RegisterScene(1, Hub.SceneName_Hub, HubScene.Build);
		for (int i = 0; i < Levels.Length; i++)
			Engine.RegisterScene(2 + i, Levels[i], LevelScene.Build);
		Engine.RegisterScene(24, "ConsoleSDKDemo", DemoScene.Build);
	}
}
