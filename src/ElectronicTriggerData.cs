/*
 * Holds the visuals, lock and key prefabs, and unlock timing and count for an electronic trigger,
 * as one asset whose initializers are only defaults.
 */
using UnityEngine;

public class ElectronicTriggerData : ScriptableObject
{
	public GameObject SmokeParticles;

	public Sprite DestroyedBoxSprite;
	public int DestroyedSortingOrder;

	public Animator Prefab_Lock;
	public Animator Prefab_Key;
	public GameObject Prefab_UnlockFeedback;

	public float ColorPulseSpeed = 3;

	public float UnlockDelay = 1;

	public float UnlockSpeed = 20f;

	public int UnlockCollectableCount = 3;
}
