/*
 * Holds geyser settings: paired trunk and base-liquid prefabs (deadly or antiwater versus water),
 * a height cap, a deploy speed, a loop sound and an explosion feedback.
 */
using UnityEngine;

public class GeyserData : ScriptableObject
{
	public GameObject PrefabDeadlyTrunc;
	public GameObject PrefabWaterTrunc;

	public GameObject PrefabAntiwaterBaseLiquid;
	public GameObject PrefabWaterBaseLiquid;

	public float GeyserMaxHeight = 100f;
	public float DeploySpeed = 30f;

	public SoundEffect SoundLoop;

	public Feedback ExplosionFeedback;
}
