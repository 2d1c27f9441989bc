// Stand-in for the engine's standard image effects used by the game's camera (bloom, antialiasing):
// components that can be enabled or disabled; no image is processed.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class BloomOptimized : MonoBehaviour
	{
	}

	public class Antialiasing : MonoBehaviour
	{
	}
}
