// The setup of Level scenes: the objects and components that the code needs in them.
using UnityEngine;

public static class LevelScene
{
	public static void Build()
	{
	}
}
