/*
 * A ScriptableObject asset holding the player controller's tuning: ground, air, wall, ceiling,
 * geyser, bounce and wind movement values, jump impulses and timing windows, camera and shake
 * settings, shooting rates, idle timers, and references to prefabs, sprites, reskins, particle
 * systems, sounds and a death feedback. It has only serialized fields with editor defaults, and
 * values saved in the asset override these initializers.
 */
using UnityEngine;

public class ControllerData : ScriptableObject
{
    #region Variables
    public float WalkSpeed = 4f;
    public float RunSpeed = 18f;
    public float SprintFactor = 1.4f;
    public float StuckSpeed = 14f;
    public float AirLossPerSecond = 16f;
    /// <summary>
    /// Stored as a negative number, unlike the other speeds; because Unity's Y axis points up, a
    /// negative vertical value means downward. The same sign convention applies to
    /// MaxFallSpeedPlus, CeilingJumpImpulse and LeaveCeilingImpulseY.
    /// </summary>
    public float MaxFallSpeed = -40f;
    public float MaxHorizontalSpeed = 30f;
    public float AirAddSpeed = 6f;
    public float AirAddSpeed_Bounce = 9f;
    public float EnterStickFactor = 3f;
    /// <summary>
    /// Header only groups the fields below under a caption in the Inspector and has no effect at
    /// runtime.
    /// </summary>
    [Header("Fall manual acceleration")]
    public float FallAccelSpeed = 40f;
    public float MaxFallSpeedPlus = -30f;
    public float FallAccelDelay = 0.5f;

    public float JoystickMinimum = 0.1f;
    public float GroundControl = 0.06f;
    public float GroundControlStop = 6f;

    public float StickControl = 10f;

    public float AirControl = 0.06f;
    public float AirControlWind = 3f;
    public float AirControlDelay = 0.08f;

    public float SprintAcceleration = 1f;

    public float JumpImpulse = 16f;
    public float JumpHoldImpulse = 40f;

    public float JumpImpulseX = 10f;
    public float WallJumpImpulse = 18f;
    public float WallJumpImpulse_Dash = 25f;
    public float WallJumpImpulseX = 15f;
    public float WallJumpHoldImpulseX = 30f;

    public float JumpHoldDelay = 0.25f;
    public float JumpNoGroundDelay = 0.1f;

    public float CeilingJumpImpulse = -5f;
    public float CeilingJumpImpulseXRatio = 0.2f;

    public float GroundMargin = 1.5f;
    public float WallMargin = 0.2f;
    public float CeilingOffset = 1.4f;

    public float GeyserClimbSpeed = 20f;
    public float GeyserOutImpulse = 25f;

    public float AirLossPerSecond_Geyser = 16f;
    public float AirControl_Geyser = 2f;

    public float BounceGroundImpulseX = 8f;
    public float BounceGroundImpulseY = 37f;
    public float BounceWallImpulseX = 25f;
    public float BounceWallImpulseY = 37f;

    public float BounceXAssistMaxSpeed = 10f;

    public float BounceCtrlDelay = 0.5f;

    public float BounceGroundAssistJoyAngle = 110;

    public float MaxAirSpeedWind = 40f;
    public float MaxGroundSpeedWind = 25f;
    public float GroundControlWind = 4f;

    public float WindSpeed = 90f;
    public float WindSpeedClampDelay = 0.5f;

    public float CameraDefaultOffset = 5.0f;
    public float CameraDefaultTransitionSpeed = 5.0f;
    public float CameraResponsiveness = 4.0f;

    /// <summary>
    /// In constructor order these are Duration 0.8, Amplitude 1, Period 0.25 and DistanceMultiplier
    /// -0.05; the death shake below uses a positive multiplier of 0.02.
    /// </summary>
    public ShakeCameraParams PowerShakeParameters = new ShakeCameraParams(0.8f, 1f, 0.25f, -0.05f);
    public ShakeCameraParams DeathShakeParameters = new ShakeCameraParams(0.5f, 0.3f, 0.25f, 0.02f);

    public float KeepTargetDelay = 1f;
    public int TargetMaxAngle = 40;

    public float GunLineScaleFactor = 0.2f;

    public float DeathDelay = 2f;

    public float MovingParentSpeedFactor = 0.5f;
    public float MovingParentMaxSpeedAdd = 10f;

    public float CeilingHitFactor = 10f;

    public float NoStickDelay = 0.1f;
    public float NoStickDelay_Short = 0.05f;

    public float NoShootDelay = 0.2f;

    public float WallRemInputDelay = 0.2f;

    public float FireDelayMin = 0.1f;
    public float BulletVelocity = 50f;
    public float ProjectileAnchor = 1.5f;

    /// <summary>
    /// Together these form a 0.025 to 0.2 delay range, so StarShootMinDelay should stay at or below
    /// StarShootMaxDelay.
    /// </summary>
    public float StarShootMinDelay = 0.025f;
    public float StarShootMaxDelay = 0.2f;

    public float StarShootDelayDecrease = 0.01f;

    /// <summary>
    /// Opaque white in RGB with alpha 0.1, which is 10% opacity.
    /// </summary>
    public Color TrailAirColor = new Color(1, 1, 1, 0.1f);

    public float LeaveWallImpulseY = 20f;
    public float LeaveCeilingImpulseY = -10f;

    /// <summary>
    /// These two values bound a 6 to 11 range, so idleMinDelay should stay at or below
    /// idleMaxDelay.
    /// </summary>
    public float idleMinDelay = 6f;
    public float idleMaxDelay = 11f;
    public float sonicDelay = 15f;

    public GameObject CanonObject;
    public GameObject CanonParticles;

    public Sprite WaterCaps;
    public Sprite StickyCaps;
    public Sprite BouncyCaps;

    public ReskinData PowerGetReskin_Sticky;
    public ReskinData PowerGetReskin_Bouncy;

    public ParticleSystem ParticlesPlayerScratch;
    public ParticleSystem ParticlesPlayerScratchPaint;
    public ParticleSystem ParticlesPlayerLandPaint;
    public ParticleSystem ParticlesPlayerMucus;
    public ParticleSystem ParticlesWaterGeyser;
    public ParticleSystem ParticlesMucusSwim;
    public ParticleSystem ParticlesDash;
    public ParticleSystem ParticlesWind;
    public TrailRenderer Trail;

    public Animator Reticule;

    public SoundEffect JumpSound;
    public SoundEffect BounceSound;

    public Feedback DeathFeedback;
    #endregion
}
