// The GameData asset and its sub-assets, made in code with blank placeholders for art.
using UnityEngine;

public static class GameAssets
{
	public static GameData Data;

	public static void Build()
	{
		Data = ScriptableObject.CreateInstance<GameData>();
	}
}
