// The setup of Hub scenes: the objects and components that the code needs in them.
using UnityEngine;

public static class HubScene
{
	public static void Build()
	{
	}
}
