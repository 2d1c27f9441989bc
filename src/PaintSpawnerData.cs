/*
 * Holds paint spawner settings: a vapor effect, raycast and step distances, a vapor spawn delay
 * range (3 to 6 by default) and a respawn delay.
 */
using UnityEngine;

public class PaintSpawnerData : ScriptableObject
{
	public GameObject VaporEffect;

	public float RaycastDist = 2f;
	public float StepDist = 1f;

	public float VaporSpawnMinDelay = 3f;
	public float VaporSpawnMaxDelay = 6f;
	public float RespawnDelay = 4f;
}
