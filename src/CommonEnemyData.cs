/*
 * Groups settings shared by several enemy kinds into one Unity ScriptableObject asset: hit and
 * spawn feedback, movement coefficients, prefabs for each spawnable enemy, impulses, delays, radii
 * and camera-shake presets. Unity serializes the public fields, so each initializer is only the
 * default for a newly created asset. Values saved in the asset replace these defaults. Nothing
 * here reads, clamps or checks the values; any range rules belong to the code that uses them.
 */
using UnityEngine;

public class CommonEnemyData : ScriptableObject
{
	public Feedback PaintFreeParticles;
	public Feedback GreatFeedback;
	public Feedback GenericPoof;

	public float StuckSpeedCoef = 0.3f;
	public float SlideSpeedCoef = 1.25f;
	public float AirSpeedCoef = 0.75f;
	/// <summary>
	/// There are two lerp coefficients, a general one and an air one, with defaults of 0.2 and 0.1.
	/// </summary>
	public float SpeedLerpCoef = 0.2f;
	public float AirSpeedLerpCoef = 0.1f;

	public GameObject PrefabGyrolight;

	public Goombase PrefabGoombase;
	public Fly PrefabFly;
	public FlyShooter PrefabFlyShooter;
	public FlyShooterWater PrefabFlyShooterWater;
	public Shooter PrefabShooter;
	public ShooterWater PrefabShooterWater;

	public Chicken PrefabChicken;

	public GameObject PrefabPlayerZone;

	public GameObject PrefabLifeBar;

	public float BounceImpulse = 40f;
	public float BulletBounceImpulse = 60f;
	public float UnstickImpulse = 10f;
	public float WindAcceleration = 110f;

	public float GeyserXSpeedLerp = 0.015f;

	public float BackToIdleDelay = 5f;
	public float AfterDetectDelay = 0.5f;
	public float IdleStandDelay = 2f;

	public float StickControlDelay = 1.5f;
	public float BounceControlDelay = 1f;

	public float ReBounceDelay = 0.1f;

	public float WaterRadius = 3f;

	/// <summary>
	/// Each new asset builds its own ShakeCameraParams from these four arguments, which follow that
	/// type's constructor order.
	/// </summary>
	public ShakeCameraParams DeathShakeParameters = new ShakeCameraParams(0.5f, 0.2f, 0.25f, 0.02f);

	public ShakeCameraParams SpawnerShakeParameters = new ShakeCameraParams(1, 5, 0.25f, 0.02f);

	public float SpawnerNoSpawnRadius = 4f;

	public float SpawnerInitialDelay = 2f;

	public float VortexEjectionSpeed = 20f;

	public Animator VortexAnimation;

	public DeadPotato DeathPotato;

	public Sprite[] BossBubonSprites;

	public ShakeCameraParams BubonShakeParams = new ShakeCameraParams(3f, 2.5f, 0.25f, 0.02f);

	public Feedback BossBubonCall;
}
