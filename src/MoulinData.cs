/*
 * Holds moulin settings as one asset: rail prefab, sprites for the empty, rollback and golden
 * states, angle steps for sound, angular velocities, motion factors, trail particles, sounds,
 * light colors, stop timing and a call feedback. Several values come in a normal and a golden or
 * rollback variant. These include angle step 20 versus 50, angular velocity 200 versus 500, and
 * explode count 4 versus 10.
 */
using UnityEngine;

public class MoulinData : ScriptableObject
{
	public GameObject RailPrefab;

	public Sprite EmptyMoulinSprite;

	public Sprite RollbackMoulinSprite;

	public int SoundAngleStep = 20;

	public int ExplodeCollectableCount = 4;

	public int AngularVelocity = 200;

	/// <summary>
	/// This stores a SpriteRenderer reference directly, not a prefab GameObject like RailPrefab.
	/// </summary>
	public SpriteRenderer Huble;

	public float degreesPerMeter = 10;

	public float KeepVelocityDelay = 0.2f;

	public float BulletFactor = 0.5f;

	public float DecelFactor = 2;

	[Header("Move")] public ParticleSystem MoveTrail;

	public ParticleSystem GoldenMoulinParticles;

	public Sprite GoldenMoulinSprite;

	public Sprite GoldenMoulinSprite_Frozen;

	public SoundEffect Sound_Creak;
	public SoundEffect Sound_Break;

	public SoundEffect Sound_RollbackCreak;
	public SoundEffect Sound_GoldenCreak;
	public SoundEffect Sound_GoldenLoop;

	public SoundEffect Sound_RoolbackWarning;

	public ShakeCameraParams ShakeCamParams = new ShakeCameraParams(0.5f, 0.2f, 0.25f, 0.02f);

	public Color HubleLightColor = Color.red;
	public Color HubleLightColorStop = Color.green;

	public float DotScaleDelay = 1f;

	public float MaxAngleTolerance = 10f;

	public float StopDuration = 2f;

	public int SoundAngleStep_Rollback = 50;

	public int CollectableCount = 50;

	public int ExplodeCollectableCount_Golden = 10;

	public int AngularVelocity_Golden = 500;

	/// <summary>
	/// This uses the same four arguments as SpawnerShakeParameters in CommonEnemyData.
	/// ShakeCamParams above matches that file's DeathShakeParameters.
	/// </summary>
	public ShakeCameraParams ShakeCamParams_Golden = new ShakeCameraParams(1, 5, 0.25f, 0.02f);

	public float CallDelay = 2.5f;

	public Feedback MoulinCall;
}
