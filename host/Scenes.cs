// The host's scene registry: each scene the code loads is registered here by build index and name with the
// setup that creates its objects in code. Later work adds the game's scenes and assets.
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene(0, "Title", null);
	}
}
