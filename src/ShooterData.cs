/*
 * Holds shooter tuning as one asset: cannon and announce prefabs, move speeds, shot timing and
 * projectile values, aim accuracy, life, collectables, sounds, gallop feedback, void offsets and a
 * minimum player distance.
 */
using UnityEngine;

public class ShooterData : ScriptableObject
{
	public GameObject PrefabCanon;
	public ParticleSystem PrefabAnounce;

	public float MoveSpeed = 10f;
	public float MoveSpeed_Idle = 5f;

	/// <summary>
	/// LockDelay and ShootDelay are two separate timings, 0.2 and 0.25 by default.
	/// </summary>
	public float LockDelay = 0.2f;
	public float ShootDelay = 0.25f;
	public float ProjectileVelocity = 45f;
	public float ProjectileOffset = 3f;

	public float AimAccuracy = 0.15f;

	public int Life = 10;

	public int CollectableCount = 6;

	public SoundEffect SoundEffect_Detect;
	public SoundEffect SoundEffect_Attack;

	public Feedback Feedback_Gallop;
	public Feedback Feedback_GallopPaint;

	public float VoidDetectionOffset = 4;
	public float VoidDetectionOffset_Idle = 4;

	public float PlayerMinDistance = 15f;
}
