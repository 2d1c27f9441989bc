/*
 * Holds the three mucus prefabs (bouncy, sticky and deadly), a bounce speed cap and an explosion
 * particle prefab.
 */
using UnityEngine;

public class MucusData : ScriptableObject
{
	public GameObject PrefabBouncyMucus;
	public GameObject PrefabStickyMucus;
	public GameObject PrefabDeadlyMucus;

	public float MucusBounceMaxSpeed = 20f;
	public GameObject ParticlesMucusExplode;
}
