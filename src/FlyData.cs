/*
 * Holds a fly's tunable movement speeds, direction noise, bounce, idle timing, life, collectable
 * count, sounds and reskin. It is stored as a serialized asset, and its initializers are defaults.
 */
using UnityEngine;

public class FlyData : ScriptableObject
{
	public float MoveSpeed = 18f;
	public float MoveSpeed_Idle = 5f;

	public float FlyBounceSpeed = 15f;

	public float DirectionLerpCoef = 0.1f;

	public float NoiseAngle = 40f;
	public float NoisePeriod = 0.7f;

	public float FlyBounceDuration = 0.5f;

	public float BackToIdleDelay = 4f;

	public int Life = 4;

	public int CollectableCount = 2;

	public SoundEffect SoundEffect_Detect;
	public SoundEffect SoundEffect_Attack;

	/// <summary>
	/// There are three void-detection offsets: one general, one for idle and one for
	/// FlyShooterWater. Their defaults are 6, 2 and 12.
	/// </summary>
	public float VoidDetectionOffset = 6;
	public float VoidDetectionOffset_Idle = 2;
	public float VoidDetectionOffset_FlyShooterWater = 12;

	public float IdleRadius = 6;

	public ReskinData FlyShooterWaterReskinData;
}
