/*
 * Holds two tunable egg values, a detection radius and a life count, as a serialized asset.
 */
using UnityEngine;

public class EggData : ScriptableObject
{
	public float DetectionRadius = 20f;

	public int Life = 4;
}
