// Scene 0, the title: the objects and components that the code needs in it.
using UnityEngine;

public static class TitleScene
{
	public static void Build()
	{
	}
}
