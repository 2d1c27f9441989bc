// The platform SDK's demo scene (ConsoleSDKDemo): one object holding the demo component, which starts the
// platform layer itself.
using UnityEngine;

public static class DemoScene
{
	public static void Build()
	{
		new GameObject("ConsoleSDKDemo").AddComponent<ConsoleSDKDemo>();
	}
}
