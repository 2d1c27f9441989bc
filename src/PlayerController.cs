/*
 * Drives the player character each frame. Update probes walls, ceiling and ground with sphere
 * casts, reads stick and button input, turns it into a velocity, moves the transform and applies
 * gravity. LateUpdate then places the gun, particles and animation, carries momentum off moving
 * parents and refreshes the cached box points that every probe starts from. The State property is
 * the hub: each transition runs exit work for the old state and entry work for the new one, and
 * the collision checks, jump logic, trigger callbacks and coroutines all change behaviour by
 * assigning it. Timed windows such as coyote jumps, bounce control and auto-stick run as
 * coroutines started by name so they can be restarted; death stops every coroutine and ManualReset
 * starts them again.
 */
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CysaTra.Inputs;
using System.IO;

/// <summary>
/// Movement modes; the State setter does exit and entry work per mode. Swimming has no case in the
/// setter; CheckGround only refrains from switching a swimming player to Grounded.
/// </summary>
public enum PlayerState
{
    Grounded,
    Jumping,
    Falling,
    StuckToWall,
    StuckToCeiling,
    Dead,
    WallBouncing,
    GroundBouncing,
    OnGeyser,
    Swimming
}

/// <summary>
/// Where the jump trail sits on the collision box. UpdateParticles and Feedback_PlayJump map Bottom
/// to the top middle point, TopStuck to CeilingOffset above it, Left and Right to the side middles,
/// Middle to the centre, and Top to the bottom middle.
/// </summary>
public enum TrailAnchor
{
    Bottom = 0,
    Top,
    Left,
    Right,
    TopStuck,
    Middle
}

/// <summary>
/// Reason horizontal movement is held. Moulin is recomputed every frame in UpdateInputParameters;
/// InDoor zeroes velocity while stuck to a ceiling; None leaves movement free.
/// </summary>
public enum PositionFreezeType
{
    InDoor,
    Moulin,
    None
}

/// <summary>
/// Singleton player actor; Awake points Instance at itself and registers it for checkpoint
/// callbacks.
/// </summary>
public class PlayerController : GameActor, CheckpointListener
{
    public static PlayerController Instance;

    /// <summary>
    /// ControllerData shared with the SauceMachine in Awake; the speeds, delays, impulses and
    /// margins used throughout are read from it.
    /// </summary>
    public ControllerData CD;

    private CapsuleCollider _capsule;

    /// <summary>
    /// Main collision box; its bounds feed the cached corner points and size every probe cast.
    /// </summary>
    private BoxCollider box;

    /// <summary>
    /// Cached world points on the box bounds, refreshed by UpdateBoxCoordinates after every
    /// Position call and again in LateUpdate. Only x and y are written, so z stays at its initial
    /// zero.
    /// </summary>
    private Vector3 _boxTopLeft;

    private Vector3 _boxTopRight;

    private Vector3 _boxBottomRight;

    private Vector3 _boxBottomLeft;

    private Vector3 _boxMiddleLeft;

    private Vector3 _boxMiddleTop;

    private Vector3 _boxMiddleRight;

    private Vector3 _boxMiddleBottom;

    /// <summary>
    /// Backing field of State; assign through the property so exit and entry work runs.
    /// </summary>
    private PlayerState _state;

    /// <summary>
    /// Respawn position and facing used when no checkpoint has been reached; OnCheckpoint
    /// overwrites both.
    /// </summary>
    private Vector3 initialPosition;

    private Vector3 initialDirection;

    private Checkpoint lastCheckpoint;

    private SpriteRenderer _spriteRenderer;

    // Representing full body animations
    private Animator animator;

    // Representing rigged body parts
    private Animator backpackAnimator;

    private Transform _rewardTransform;

    private Rigidbody _body;

    private GameObject trail;

    private PlayerTrail trailPool;

    private TrailAnchor _trailAnchor;

    /// <summary>
    /// Velocity in units per second; UpdateTransform scales it by deltaTime and the sprint factor
    /// to move the player.
    /// </summary>
    private Vector3 _velocity;

    /// <summary>
    /// Sign of the current wind zone's right axis, so +1 or -1.
    /// </summary>
    private float windDirection;

    private Collider _windZone;
    /// <summary>
    /// Set while inside a NoWind trigger; it stops new wind zones from being taken until that
    /// trigger is left.
    /// </summary>
    private bool noWindZone;
    
    /// <summary>
    /// Collider last confirmed as ground by CheckGround; null while airborne.
    /// </summary>
    private Collider groundCollider;

    private Collider wallCollider;

    private Collider ceilingCollider;

    private DeadPotato _deathPotato;

    /// <summary>
    /// Liquid or chaser trigger that killed the player; Dead entry uses it to place the splash and
    /// the dead potato at its surface.
    /// </summary>
    private Collider killedByLiquid;

    /// <summary>
    /// Short auto-stick windows set by coroutines. While either is set, input no longer changes
    /// lastDirection, and stuck movement keeps its current direction instead of following the
    /// stick.
    /// </summary>
    private bool autoStickCorner;
    private bool autoStickVoid;

    /// <summary>
    /// Height of the last frame that moved upward, written in LateUpdate. Crossable platforms whose
    /// top lies above it are ignored on landing, so the player lands on them only from above. Zero
    /// counts as unset.
    /// </summary>
    private float lastNoGroundY;

    private Vector2 lastParentXY;

    private Transform lastParent;

    /// <summary>
    /// OnWall value captured when entering Jumping: 1 after leaving a wall on the left, -1 for a
    /// wall on the right, 0 when no wall was touched.
    /// </summary>
    private int jumpOrientation;

    /// <summary>
    /// True after a wall jump until the next fall ends; enables the extra horizontal hold push and
    /// the input nudge in UpdateInputParameters.
    /// </summary>
    private bool wallJumping;

    /// <summary>
    /// Jump input is honoured only while this is true. It is re-armed only when Action is released
    /// while something can be jumped from, so a held button never chains jumps.
    /// </summary>
    private bool canPressJump;

    /// <summary>
    /// 0 while no hold has run out. When a jump hold ends it becomes 2 if touching a wall but not
    /// ground, else 1; releasing the button resets it.
    /// </summary>
    private int pressForWallJump;

    /// <summary>
    /// Seconds since entering Jumping, which caps the hold boost at JumpHoldDelay.
    /// </summary>
    private float jumpElapsedTime;

    /// <summary>
    /// Seconds the stick has agreed with the facing while airborne; divided by AirControlDelay it
    /// fades air steering in.
    /// </summary>
    private float airElapsedTime;

    /// <summary>
    /// Extra horizontal target speed in the air, set from the facing on take-off or bounce and
    /// flipped by a mid-air U-turn.
    /// </summary>
    private float airAddSpeed;

    /// <summary>
    /// Seconds since the air bonus last restarted; the bonus ramps in over one second of it.
    /// </summary>
    private float airSpeedElapsedTime;

    /// <summary>
    /// Seconds spent in Falling; AccelerateFall waits until it passes FallAccelDelay.
    /// </summary>
    private float fallElapsedTime;

    /// <summary>
    /// Side of the touched wall: 1 when it is on the left, -1 on the right, 0 with none.
    /// Multiplying a speed by it points away from the wall.
    /// </summary>
    private short _onWall;

    /// <summary>
    /// Whether the upper and lower ends of the current wall carry sticky paint, or are backed by a
    /// ceiling or ground. Stuck movement along the wall only goes toward a supported end.
    /// </summary>
    private bool wallTopStick;

    private bool wallBottomStick;

    /// <summary>
    /// Wall object's position at the last check, used to see whether the wall moves toward or away
    /// from the player.
    /// </summary>
    private Vector3 prevWallObjPos;

    /// <summary>
    /// Support flags for the left and right ends of the ceiling the player hangs from.
    /// </summary>
    private bool ceilingLeftStick;

    private bool ceilingRightStick;

    /// <summary>
    /// Collider blamed for a crush or a deadly surface; non-null changes how the backpack is
    /// handled on death and is passed to an achievement check.
    /// </summary>
    private Collider crusher;

    private Vector2 leftJoystickAxis;

    /// <summary>
    /// Input signs from the previous frame, compared with the current ones to decide whether input
    /// is steady enough to sprint.
    /// </summary>
    private Vector2 oldLeftJoyDir;

    /// <summary>
    /// Unsigned angle in degrees between the stick and straight up: 0 for up, 90 for sideways, 180
    /// for down. The paint assists use it to recognise a downward aim.
    /// </summary>
    private float leftJoystickAngle;

    private Vector2 leftJoystickSign;

    /// <summary>
    /// Delay before the next star shot. It shrinks with each star shot and returns to
    /// StarShootMaxDelay whenever a normal shot fires or no shot button is held; it also sets how
    /// many stars a shot spends.
    /// </summary>
    private float shootSarsDelay;

    /// <summary>
    /// While set, jumping is ignored and the sticky button is not treated as a shot. LateUpdate
    /// clears it once Back is released, unless the player stands in front of a door in a loaded
    /// hub.
    /// </summary>
    private bool freezeJump;

    private Animator _gunObject;

    private SpriteRenderer canonSprite;

    private LineRenderer gunLine;

    private SpriteRenderer gunCross;

    /// <summary>
    /// End point of the aim line, along the gun's right axis toward the target and at most 10 units
    /// from the gun.
    /// </summary>
    private Vector3 gunLineDestination;

    private Transform gunPivot;

    private SauceMachine _machine;

    /// <summary>
    /// Point CD.ProjectileAnchor units from the gun along the aim, where the gun shot effect
    /// spawns.
    /// </summary>
    private Vector3 gunProjectileAnchor;

    /// <summary>
    /// Normalised aim used by the gun, the aim ray and the wall paint assists; see UpdateAiming.
    /// </summary>
    private Vector3 aimDirection;

    /// <summary>
    /// Facing memory: x is the last horizontal input sign and y the last vertical one, both kept
    /// when the stick is released.
    /// </summary>
    private Vector2 lastDirection;

    /// <summary>
    /// Collider currently locked by aim assist, or null.
    /// </summary>
    private Collider aimingAssistCollider;

    /// <summary>
    /// True for KeepTargetDelay after the aim ray last saw the target, so a brief miss does not
    /// drop it.
    /// </summary>
    private bool keepTarget;

    private Collider currentGeyser;

    /// <summary>
    /// Starting phase of the summit bob; -π/2 makes the bob begin at its lowest point.
    /// </summary>
    private float geyserCycleStart;

    /// <summary>
    /// True when the player entered the geyser from below and is being carried up; leaving then
    /// launches a jump instead of a fall.
    /// </summary>
    private bool geyserfromBottom;

    private bool _cheatFly;

    private bool _cheatInvincible;

    private Animator reticule;

    private ParticleSystem wind_particles;

    private ParticleSystem.EmissionModule wind_particles_em;

    private GameObject audioListener;

    private AudioSource audioSource;

    /// <summary>
    /// Set while controls are locked, so the first unlocked frame skips the targeting update.
    /// </summary>
    private bool dontUpdateTargeting;

    /// <summary>
    /// Position at the previous LateUpdate, compared with the current one to record rising frames.
    /// </summary>
    private Vector3 lastPosition;
    /// <summary>
    /// Scratch vector for Position; its z is never written, so the player is always placed at z =
    /// 0.
    /// </summary>
    private Vector3 _position;

    private bool uturnedOnce;
    /// <summary>
    /// Horizontal speed limit while wind pushes. It eases toward a ground limit or is fixed to the
    /// air limit, and is reset to RunSpeed whenever the normal clamp applies.
    /// </summary>
    private float speedClampWind;
    /// <summary>
    /// Time spent moving against the wind since sticky contact; the wind pushes again only when it
    /// reaches noWindInfluenceDelay.
    /// </summary>
    private float noWindInfluenceElapsed;
    /// <summary>
    /// 0.1 seconds; also reused as the stick dead zone in cheat flight, as a wall push-off distance
    /// on a bouncy ceiling and as extra lifetime for spawned particles.
    /// </summary>
    private const float noWindInfluenceDelay = 0.1f;

    /// <summary>
    /// Shared scratch hit written by several probe casts; later code in the same check reads
    /// whichever cast wrote it last.
    /// </summary>
    private RaycastHit hitInfos;
    private float groundY;

    private RaycastHit upHit;

    /// <summary>
    /// Seconds left in which the last fired paint type still counts as a held button for wall
    /// assists; see RemanentInput.
    /// </summary>
    private float remanentElapsed;

    /// <summary>
    /// Per-side probe results for the wall, ceiling and ground checks. After CheckWall the two
    /// middle slots hold whichever of the middle, top or bottom probes on that side hit.
    /// </summary>
    private RaycastHit left_topHit;
    private RaycastHit left_middleHit;
    private RaycastHit left_bottomHit;
    private RaycastHit right_topHit;
    private RaycastHit right_middleHit;
    private RaycastHit right_bottomHit;
    private RaycastHit topHit;
    private RaycastHit bottomHit;
    private RaycastHit leftHit;
    private RaycastHit middleHit;
    private RaycastHit rightHit;
    /// <summary>
    /// Default hit that nothing writes, handed out by ResetRaycastHit.
    /// </summary>
    private static RaycastHit voidRaycastHit;

    /// <summary>
    /// Phase of the aim line pulse, cycling from 0 to 1 each second.
    /// </summary>
    private float lineElapsedTime;
    private Color lineColor;
    private const float lineFrequency = 1f;
    private bool canShowLine;

    /// <summary>
    /// Counts bullets fired in the current quarter second; saucefx_div_rate zeroes it every 0.25 s.
    /// </summary>
    private int __optimRate;

    private bool _keepAnimSpeedToOne;

    /// <summary>
    /// idleTime plays a random idle once it passes idleMax; idleTime_sonic plays the long idle once
    /// it passes CD.sonicDelay.
    /// </summary>
    private float idleTime;
    private float idleTime_sonic;
    private bool playingSonic;
    private float idleMax;
    /// <summary>
    /// Set by the water power reward; makes the random idle play its cheering variant.
    /// </summary>
    private bool idleCheering;

    /// <summary>
    /// Keyboard bindings parsed from Input.txt in Awake, in the order Jump, Blue, Red, Yellow,
    /// Pause; getButton maps them onto gamepad buttons.
    /// </summary>
    private static KeyCode Jump;
    private static KeyCode Blue;
    private static KeyCode Red;
    private static KeyCode Yellow;
    private static KeyCode Pause;

    // Paints
    private PaintType paint_Ground = PaintType.None;
    /// <summary>
    /// Paint of the wall and ceiling as read by the collision checks, like paint_Ground above; None
    /// when that surface is not touched.
    /// </summary>
    private PaintType paint_Wall = PaintType.None;
    private PaintType paint_Ceiling = PaintType.None;

    /// <summary>
    /// Coyote flag: a Falling player may still ground-jump until Coroutine_JumpNoGround clears it
    /// after JumpNoGroundDelay.
    /// </summary>
    private bool canJumpOutOfground = true;

    /// <summary>
    /// Paint button held this frame, already filtered by owned powers; None when nothing should
    /// fire.
    /// </summary>
    private InputGamepadButton shootButtonPressed = InputGamepadButton.None;

    private PositionFreezeType positionFreeze = PositionFreezeType.None;

    /// <summary>
    /// Speed multiplier between 1 and CD.SprintFactor, grown while input is steady; see
    /// Coroutine_SprintFactor.
    /// </summary>
    private float _sprintFactor = 1f;

    /// <summary>
    /// Cleared for NoShootDelay when enemy water hits a stuck player; gates firing and every paint
    /// assist.
    /// </summary>
    private bool canShoot = true;

    private bool canShootStars = true;

    /// <summary>
    /// Fade-in of control after a bounce, from 0 to 1. It scales the steering lerp rates in
    /// UpdateVelocity, and below 0.2 walls cannot be stuck to.
    /// </summary>
    private float bounceControl = 1;

    /// <summary>
    /// Power being collected; while set, the sprite is reskinned each frame and landing feedback is
    /// muted.
    /// </summary>
    private PaintType gettingPower = PaintType.None;

    /// <summary>
    /// Suppresses jump dust for 0.1 s after landing, sticking to a wall or sticking to a ceiling.
    /// </summary>
    private bool canPlayJumpFeedback = true;

    /// <summary>
    /// Paint type of the last bullet fired; see remanentElapsed.
    /// </summary>
    private PaintType remanentAssist = PaintType.None;

    /// <summary>
    /// Opaque and fully transparent white, the two ends of the aim line pulse.
    /// </summary>
    private Color c1 = Color.white;

    private Color c2 = new Color(1f, 1f, 1f, 0f);

    /// <summary>
    /// Viewport points (1,0) and (0,0). UpdateSauceMachine sets their z to the camera distance, so
    /// the difference of their world x is the visible width.
    /// </summary>
    private Vector3 viewVector1 = Vector3.right;

    private Vector3 viewVector2 = Vector3.zero;

    public CapsuleCollider Capsule
    {
        get { return _capsule; }
        private set { _capsule = value; }
    }

    public BoxCollider Box
    {
        get { return box; }
    }

    public Vector3 BoxTopLeft
    {
        get { return _boxTopLeft; }
    }

    public Vector3 BoxTopRight
    {
        get { return _boxTopRight; }
    }

    public Vector3 BoxBottomRight
    {
        get { return _boxBottomRight; }
    }

    public Vector3 BoxBottomLeft
    {
        get { return _boxBottomLeft; }
    }

    public Vector3 BoxMiddleLeft
    {
        get { return _boxMiddleLeft; }
    }

    public Vector3 BoxMiddleTop
    {
        get { return _boxMiddleTop; }
    }

    public Vector3 BoxMiddleRight
    {
        get { return _boxMiddleRight; }
    }

    public Vector3 BoxMiddleBottom
    {
        get { return _boxMiddleBottom; }
    }

    public Vector3 BoxCenter
    {
        get { return box.bounds.center; }
    }

    public PlayerState State
    {
        get { return _state; }
        // Setting the current state again is ignored, except for the two bouncing states, whose
        // entry work (new impulse, restarted control fade) runs on every bounce.
        set
        {
            if ((value == _state) && (State != PlayerState.WallBouncing) && (State != PlayerState.GroundBouncing)) return;

            // Exit work for the old state. It runs before entry work and before _state changes, so
            // entry cases can still read the old state through _state or State.
            switch (_state)
            {
                case PlayerState.Grounded:
                    animator.SetBool("Grounded", false);
                    idleTime = idleTime_sonic = 0f;
                    animator.SetLayerWeight(4, 0f);
                    this.airElapsedTime = 0f;
                    this.airSpeedElapsedTime = 0f;
                    break;

                case PlayerState.Falling:
                    // Ending a fall forgets the wall jump, so the extra hold push and the input
                    // nudge only apply to the jump that left the wall.
                    jumpOrientation = 0;
                    wallJumping = false;
                    break;

                case PlayerState.StuckToWall:
                    wallBottomStick = false;
                    // Going straight from wall to ceiling forgets the wall, so the ceiling corner
                    // checks, which treat a known wall as a reason to test a corner, no longer use
                    // it.
                    if (value == PlayerState.StuckToCeiling) wallCollider = null;
                    animator.SetLayerWeight(0, 1f);
                    animator.SetLayerWeight(1, 0f);
                    animator.SetBool("Wall", false);
                    break;

                case PlayerState.StuckToCeiling:
                    ceilingLeftStick = false;
                    ceilingRightStick = false;
                    animator.SetLayerWeight(0, 1f);
                    animator.SetLayerWeight(2, 0f);
                    animator.SetBool("Ceiling", false);
                    this.airElapsedTime = 0f;
                    this.airSpeedElapsedTime = 0f;
                    break;

                case PlayerState.OnGeyser:
                    // Leaving a geyser sprays one burst of water particles.
                    PlayWaterGeyserParticles();
                    geyserfromBottom = false;
                    animator.SetBool("OnGeyser", false);
                    break;

            }

            // Entry work for the new state.
            switch (value)
            {
                case PlayerState.Grounded:
                    StopCoroutine("Coroutine_JumpNoGround");
                    canJumpOutOfground = true;
                    // Turning a corner from a wall onto the floor keeps moving away from the wall
                    // at StuckSpeed, and the corner window keeps that motion going before the
                    // stick takes over.
                    if (_state == PlayerState.StuckToWall)
                    {
                        _velocity.x = OnWall * CD.StuckSpeed;
                        StartAutoStickCornerCoroutine();
                    }
                    CurrenTrailAnchor = TrailAnchor.Bottom;
                    StopCoroutine("Coroutine_CanPlayJumpFeedback");
                    // Restarted rather than only started, so each landing opens a fresh 0.1 s
                    // window without jump dust.
                    StartCoroutine("Coroutine_CanPlayJumpFeedback");
                    animator.SetBool("Grounded", true);
                    this.airAddSpeed = 0f;
                    break;

                case PlayerState.Jumping:
                    jumpOrientation = OnWall;
                    canJumpOutOfground = false;
                    this.airElapsedTime = 0f;
                    jumpElapsedTime = 0;
                    this.airSpeedElapsedTime = 0f;
                    _sprintFactor = CD.SprintFactor;
                    // Take-off grants an air bonus on the facing side; e.g. lastDirection.x = -1
                    // with AirAddSpeed 4 gives -4.
                    this.airAddSpeed = lastDirection.x * CD.AirAddSpeed;
                    uturnedOnce = false;
                    break;

                case PlayerState.Falling:
                    fallElapsedTime = 0;
                    // Starts the coyote window. Jumps and bounces already set canJumpOutOfground
                    // to false, so the window only matters after walking off an edge.
                    StartCoroutine("Coroutine_JumpNoGround");
                    // A fall that follows a jump or bounce keeps the bonus it was given; other
                    // falls get a fresh one from the facing.
                    if ((_state != PlayerState.Jumping) && (_state != PlayerState.GroundBouncing) && (_state != PlayerState.WallBouncing))
                    {
                        this.airAddSpeed = lastDirection.x * CD.AirAddSpeed;
                        this.uturnedOnce = false;
                    }
                    break;

                case PlayerState.StuckToWall:
                    canPressJump = false;
                    // Coming down from a ceiling corner slides down the wall and coming up from
                    // the floor slides up. Otherwise the entry speed follows the vertical stick
                    // scaled by EnterStickFactor; Mathf.Sign returns 1 for zero, so a centred
                    // stick starts the player moving up.
                    if (_state == PlayerState.StuckToCeiling)
                    {
                        _velocity.y = -CD.StuckSpeed;
                        StartAutoStickCornerCoroutine();
                        lastDirection.y = -1f;
                    }
                    else if (_state == PlayerState.Grounded)
                    {
                        _velocity.y = CD.StuckSpeed;
                        StartAutoStickCornerCoroutine();
                    }
                    else
                    {
                        _velocity.y = Mathf.Sign(leftJoystickAxis.y) * CD.EnterStickFactor * CD.StuckSpeed;
                        lastDirection.y = Mathf.Sign(this.Velocity.y);
                    }
                    CurrenTrailAnchor = TrailAnchor.Middle;
                    StopCoroutine("Coroutine_CanPlayJumpFeedback");
                    StartCoroutine("Coroutine_CanPlayJumpFeedback");
                    animator.SetBool("Wall", true);
                    animator.SetLayerWeight(0, 0f);
                    animator.SetLayerWeight(1, 1f);
                    this.airAddSpeed = 0f;
                    break;

                case PlayerState.StuckToCeiling:
                    canPressJump = false;
                    // From a wall, the player continues away from it along the ceiling. Otherwise
                    // it slides along its facing at EnterStickFactor × StuckSpeed.
                    if (_state == PlayerState.StuckToWall)
                    {
                        _velocity.x = OnWall * CD.StuckSpeed;
                        StartAutoStickCornerCoroutine();
                    }
                    else
                    {
                        _velocity.x = lastDirection.x * CD.EnterStickFactor * CD.StuckSpeed;
                    }
                    CurrenTrailAnchor = TrailAnchor.TopStuck;
                    StopCoroutine("Coroutine_CanPlayJumpFeedback");
                    StartCoroutine("Coroutine_CanPlayJumpFeedback");
                    animator.SetBool("Ceiling", true);
                    animator.SetLayerWeight(0, 0f);
                    animator.SetLayerWeight(2, 1f);
                    this.airAddSpeed = 0f;
                    break;

                case PlayerState.WallBouncing:
                    // Pushed away from the wall. From a ceiling corner the push is downward, and
                    // the player is first moved CeilingOffset + 1.1 lower so it clears the
                    // ceiling.
                    _velocity.x = OnWall * CD.BounceWallImpulseX;
                    if (_state == PlayerState.StuckToCeiling)
                    {
                        _velocity.y = -CD.BounceWallImpulseY;
                        Position(transform.position.x, transform.position.y - CD.CeilingOffset - 1.1f);
                    }
                    else
                    {
                        _velocity.y = CD.BounceWallImpulseY;
                    }
                    StopCoroutine("Coroutine_Bounce");
                    // Restarted by name so the control fade-in begins again from zero; see
                    // Coroutine_Bounce.
                    StartCoroutine("Coroutine_Bounce", CD.BounceCtrlDelay);
                    canJumpOutOfground = false;
                    this.lastDirection.x = this.OnWall;
                    animator.SetBool("Bouncing", true);
                    _sprintFactor = CD.SprintFactor;
                    // airElapsedTime starts at 1, so air steering is not held back by the
                    // AirControlDelay ramp whenever that delay is 1 or less.
                    this.airElapsedTime = 1f;
                    this.airSpeedElapsedTime = 0f;
                    this.airAddSpeed = OnWall * CD.AirAddSpeed_Bounce;
                    this.uturnedOnce = false;
                    // Wall contact and the auto-stick windows are cleared so the next CheckWall
                    // starts fresh.
                    OnWall = 0;
                    autoStickCorner = false;
                    autoStickVoid = false;
                    break;

                case PlayerState.GroundBouncing:
                    _velocity.y = CD.BounceGroundImpulseY;
                    this.airAddSpeed = this.lastDirection.x * CD.AirAddSpeed_Bounce;
                    this.uturnedOnce = false;
                    // State still holds the old state here. Leaving a wall bounces away from it;
                    // otherwise the push scales with current speed, e.g. speed 5 with
                    // BounceXAssistMaxSpeed 10 gives half of BounceGroundImpulseX in the moving
                    // direction.
                    if (State == PlayerState.StuckToWall)
                    {
                        _velocity.x = OnWall * CD.BounceGroundImpulseX;
                    }
                    else
                    {
                        _velocity.x = Mathf.Sign(this.Velocity.x) * Mathf.Min((Mathf.Abs(this.Velocity.x) / CD.BounceXAssistMaxSpeed), 1f) * CD.BounceGroundImpulseX;
                    }
                    StopCoroutine("Coroutine_Bounce");
                    StartCoroutine("Coroutine_Bounce", CD.BounceCtrlDelay);
                    canJumpOutOfground = false;
                    animator.SetBool("Bouncing", true);
                    this.airElapsedTime = 1f;
                    this.airSpeedElapsedTime = 0f;
                    autoStickCorner = false;        // Bouncing out of the ground shouldn't trigger an auto-stick corner
                    autoStickVoid = false;
                    // Ground is forgotten now rather than at the next CheckGround, so the jump
                    // re-arm test and the wall jump classification stop seeing it.
                    groundCollider = null;
                    break;

                case PlayerState.OnGeyser:
                    // Jump is armed on entry only if Action is not already held, so a held button
                    // does not fire at the summit.
                    if (!getButton(InputGamepadButton.Action)) canPressJump = true;
                    animator.SetBool("OnGeyser", true);
                    this.airAddSpeed = 0f;
                    break;

                case PlayerState.Dead:
                    // Stops every timer, including the permanent loops; ManualReset starts them
                    // again.
                    StopAllCoroutines();
                    Velocity = Vector3.zero;
                    SpriteRenderer.enabled = false;
                    gunLine.enabled = false;
                    animator.SetBool("Dead", true);
                    DisplayCanon(false);
                    // Detaches from any moving platform so the body stays where it died.
                    transform.parent = null;
                    PlayerCamera.Instance.Shake(CD.DeathShakeParameters);
                    GM.AudioManager.MusicPitchFadeOut(CD.DeathDelay);
                    reticule.Play("Hidden");
                    shootButtonPressed = InputGamepadButton.None;
                    CD.DeathFeedback.Play(BoxCenter);
                    // A normal death sprays player blood paint. A liquid death instead splashes at
                    // the liquid's top and shows the dead potato there.
                    if (!killedByLiquid) GM.CreatePaintExplosion(20, 30, 40, PaintType.BloodPlayer, this.gameObject, transform.position, true, true, 0f);
                    else
                    {
                        GD.FeedbackData.AntiwaterSplash_Big.Play(new Vector3(transform.position.x, killedByLiquid.bounds.max.y, 0f));
                        this.DeathPotato.gameObject.SetActive(true);
                        this.DeathPotato.transform.position = new Vector3(transform.position.x, killedByLiquid.bounds.max.y, 0f);
                        killedByLiquid = null;
                    }

                    EnableCollision(false);
                    this.wind_particles_em.enabled = false;

                    // The backpack is unparented and handed to physics with the player's velocity
                    // and a spin; in the other branch its sprite is hidden and the crusher goes to
                    // an achievement check.
                    if ((!crusher) && (!killedByLiquid))
                    {
                        Rigidbody body = backpackAnimator.GetComponent<Rigidbody>();

                        backpackAnimator.transform.parent = null;
                        backpackAnimator.transform.localScale = Vector3.one;
                        body.isKinematic = false;
                        body.velocity = this.Velocity;
                        body.angularVelocity = Vector3.forward * 10f;
                        backpackAnimator.GetComponent<Collider>().enabled = true;
                    }
                    else
                    {
                        backpackAnimator.GetComponentInChildren<SpriteRenderer>().enabled = false;
                        GameAchievements.Instance.Check_10(crusher);
                    }

                    // Coroutine_StateDead fades out and resets the game about CD.DeathDelay
                    // seconds later.
                    StartCoroutine(Coroutine_StateDead());
                    GameAchievements.Instance.SetDeathlessSpeedrun(false);
                    GameAchievements.Instance.Check_11();
                    GameAchievements.Instance.Check_12();
                    break;
            }
            // Assigned last, after both switches have read the previous value.
            _state = value;
        }
    }

    public SpriteRenderer SpriteRenderer
    {
        get { return _spriteRenderer; }
        private set { _spriteRenderer = value; }
    }

    public Transform RewardTransform
    {
        get { return _rewardTransform; }
        private set { _rewardTransform = value; }
    }

    public Rigidbody Body
    {
        get { return _body; }
        private set { _body = value; }
    }

    private TrailAnchor CurrenTrailAnchor
    {
        get { return _trailAnchor; }
        set { _trailAnchor = value; }
    }

    public Vector3 Velocity
    {
        get { return _velocity; }
        set { _velocity = value; }
    }

    public bool OnWind
    {
        get { return _windZone != null; }
    }

    public DeadPotato DeathPotato
    {
        get { return _deathPotato; }
        private set { _deathPotato = value; }
    }

    public PaintType PaintGround
    {
        get { return paint_Ground; }
    }

    public PaintType PaintWall
    {
        get { return paint_Wall; }
    }

    public PaintType PaintCeiling
    {
        get { return paint_Ceiling; }
    }

    public bool IsStuckToGround
    {
        get { return this.PaintGround == PaintType.StickyPaint; }
    }

    public bool AutoStick
    {
        get { return this.autoStickCorner || this.autoStickVoid; }
    }

    public short OnWall
    {
        get { return _onWall; }
        private set { _onWall = value; }
    }

    public bool TouchesWall
    {
        get { return OnWall != 0; }
    }

    // Returns true if the player is in a grounded position and faces a wall on his right or left
    public bool FacesWall
    {
        get
        {
            if (OnWall != 0)
            {
                return lastDirection.x != OnWall;
            }
            return false;
        }
    }

    public Vector2 LeftJoystickAxis
    {
        get { return leftJoystickAxis; }
    }

    public float SprintFactor
    {
        get { return this._sprintFactor; }
    }

    public float MaxRunSpeed
    {
        get { return CD.SprintFactor * CD.RunSpeed; }
    }

    public bool FreezeJump
    {
        get { return freezeJump; }
        set { freezeJump = value; }
    }

    public Animator GunObject
    {
        get { return _gunObject; }
        private set { _gunObject = value; }
    }

    public void DisplayCanon(bool yes)
    {
        canonSprite.enabled = yes;
    }

    public Vector3 GunPosition
    {
        get { return gunPivot.position; }
    }

    public SauceMachine Machine
    {
        get { return _machine; }
        private set { _machine = value; }
    }

    public Vector3 GunProjectileAnchor
    {
        get { return gunProjectileAnchor; }
    }

    public float LastOrientation
    {
        get { return lastDirection.x; }
        set { lastDirection.x = value; }
    }

    public Collider AimingAssistCollider
    {
        get { return aimingAssistCollider; }
        set { aimingAssistCollider = value; }
    }

    /// <summary>
    /// True when the feet are within 3 units below the geyser top and the player did not enter from
    /// below; e.g. a top at 20 with feet at 18 counts as the summit.
    /// </summary>
    public bool OnGeyserSummit
    {
        get { return currentGeyser && (!geyserfromBottom) && (BoxMiddleBottom.y > (currentGeyser.bounds.max.y - 3f)); }
    }

    public bool cheatFly
    {
        get { return _cheatFly; }
        private set { _cheatFly = value; }
    }

    public bool cheatInvincible
    {
        get { return _cheatInvincible; }
        private set { _cheatInvincible = value; }
    }

    public bool Invincible
    {
        // Any control lock, or an active cheat while cheat mode is on. Die itself only checks the
        // two cheat flags.
        get { return ((GameManager.LockControl != LockControlType.None) || ((GameManager.cheatMode != CheatMode.None) && (this.cheatFly || this.cheatInvincible))); }
    }

    public void ManualReset()
    {
        // The paint machine resets only when a reset group is active.
        if (GM.CurrentResetGroup) Machine.ResetActor();

        // Velocity depends on the input of the player, not the current velocity itself, so let's just zero it
        if(!ArenaVortex.ResetAtVortex){
            // Respawns at the last checkpoint, or at the initial spot when none was reached, with
            // the stored facing.
            lastDirection = initialDirection;
            State = PlayerState.Grounded;
            TeleportTo(lastCheckpoint != null ? lastCheckpoint.PlayerPosition : initialPosition);
            Velocity = Vector3.zero;
            GD.FeedbackData.PlayerRespawn.Play(transform.position);
            // Force immediate position update after respawn
            PlayerCamera.Instance.InstantFocusTarget(false);
        }else{
            // A vortex reset leaves the player where it is and only clears state and speed.
            State = PlayerState.Grounded;
            Velocity = Vector3.zero;
        }

        PlayerCamera.Instance.PlayRespawnEffect();
        // The dead potato is parked 50 units left of the origin, re-rotated and hidden until the
        // next liquid death.
        if (DeathPotato.gameObject.activeSelf)
        {
            DeathPotato.transform.position = Vector3.left * 50f;
            DeathPotato.RandomizeRotation();
            DeathPotato.gameObject.SetActive(false);
        }

        SpriteRenderer.enabled = true;
        animator.SetBool("Dead", false);

        // Puts the backpack back under its rig and makes it kinematic again, undoing the physics
        // release of a normal death.
        backpackAnimator.transform.parent = SpriteRenderer.transform.FindChild("Backpack");
        backpackAnimator.GetComponent<Rigidbody>().isKinematic = true;
        backpackAnimator.GetComponent<Collider>().enabled = false;
        backpackAnimator.transform.localScale = Vector3.one;
        backpackAnimator.transform.localPosition = Vector3.zero;
        backpackAnimator.transform.localRotation = Quaternion.identity;
        backpackAnimator.GetComponentInChildren<SpriteRenderer>().enabled = true;

        // The gun shows only once the water power is owned.
        if (Machine.water)
        {
            DisplayCanon(true);
        }

        // Jump stays disarmed until Action is released, so a held button does not jump on respawn.
        canPressJump = false;

        paint_Ground = PaintType.None;
        paint_Wall = PaintType.None;
        paint_Ceiling = PaintType.None;

        wind_particles_em.enabled = false;

        canPlayJumpFeedback = true;
        autoStickCorner = false;
        autoStickVoid = false;
        canShoot = true;
        canShootStars = true;
        bounceControl = 1f;
        lastNoGroundY = 0f;
        _windZone = null;
        noWindZone = false;
        AimingAssistCollider = null;
        crusher = null;
        gettingPower = PaintType.None;
        FreezeJump = false;
        FreezeAnim(false);
        EnableCollision(true);
        // StopAllCoroutines also cancels the line timer TeleportTo just started and the death
        // coroutine, so the permanent loops, the bullet counter and the line timer are started
        // again after it.
        StopAllCoroutines();
        StartPermanentCoroutines();
        StartCoroutine(saucefx_div_rate());
        GM.GameGUI.IngameMenuInputLocked = false;
        StartCoroutine(CoroutineCanShowLine());
    }

    /// <summary>
    /// Empty override; respawn work lives in ManualReset.
    /// </summary>
    public override void ResetActor() { }

    public void Die()
    {
        // Ignored under either cheat flag; otherwise Dead entry does the rest.
        if (cheatFly || cheatInvincible) return;
        State = PlayerState.Dead;
    }

    private void Awake()
    {
        // Input.txt must exist in the data folder and its first five lines must be KeyCode names;
        // otherwise the reader or Enum.Parse throws here.
        StreamReader sri = new StreamReader(Application.dataPath + "/Input.txt");
        string dataAsJson = sri.ReadToEnd();
        sri.Close();

        string[] InputName = dataAsJson.Split('\n');
        Jump = (KeyCode)System.Enum.Parse(typeof(KeyCode), InputName[0]);
        Blue = (KeyCode)System.Enum.Parse(typeof(KeyCode), InputName[1]);
        Red = (KeyCode)System.Enum.Parse(typeof(KeyCode), InputName[2]);
        Yellow = (KeyCode)System.Enum.Parse(typeof(KeyCode), InputName[3]);
        Pause = (KeyCode)System.Enum.Parse(typeof(KeyCode), InputName[4]);

        // Own AudioSource, on which the jump and bounce sounds are set up.
        audioSource = gameObject.AddComponent<AudioSource>();

        Machine = GetComponent<SauceMachine>();
        Instance = this;
        // The machine reads the same ControllerData as this controller.
        Machine.CD = CD;
        box = GetComponent<BoxCollider>();
        Body = GetComponent<Rigidbody>();
        // Registers for checkpoint callbacks; see OnCheckpoint.
        Checkpoint.Register(this);

        paint_Ground = PaintType.None;
        paint_Wall = PaintType.None;
        idleMax = CD.idleMaxDelay;

        // Spawns the gun. Its line and cross are unparented so they can be placed in world space,
        // and both start hidden.
        GunObject = Instantiate(CD.CanonObject).GetComponent<Animator>();

        gunLine = GunObject.GetComponentInChildren<LineRenderer>();
        gunLine.transform.parent = null;
        gunCross = GunObject.transform.FindChild("Cross").GetComponent<SpriteRenderer>();
        gunCross.transform.parent = null;
        gunLine.enabled = false;
        gunCross.enabled = false;
        canonSprite = GunObject.GetComponent<SpriteRenderer>();

        reticule = Instantiate(CD.Reticule);

        // A per-player wind particle instance, moved and toggled every frame by
        // Coroutine_WindParticles.
        wind_particles = Instantiate(CD.ParticlesWind);
        wind_particles.name = "wind_particles_" + this.name;
        this.wind_particles_em = this.wind_particles.emission;

        CurrenTrailAnchor = TrailAnchor.Bottom;
        trailPool = GetComponent<PlayerTrail>();
        // The looping coroutines start here; ManualReset starts them again after its
        // StopAllCoroutines.
        StartPermanentCoroutines();

        // Separate listener object, moved to the box centre every frame by UpdateTransform.
        audioListener = new GameObject("PlayerAudioListener", new System.Type[] { typeof(AudioListener) });

        SpriteRenderer = transform.FindChild("PlayerSprite").GetComponent<SpriteRenderer>();
        animator = SpriteRenderer.GetComponent<Animator>();

        RewardTransform = SpriteRenderer.transform.FindChild("RewardPosition");

        Capsule = SpriteRenderer.GetComponentInChildren<CapsuleCollider>();
        backpackAnimator = transform.FindChild("PlayerSprite/Backpack/BackpackAnim").GetComponent<Animator>();
        gunPivot = backpackAnimator.transform.FindChild("GunPivot").transform;
        // Created once, parked 50 units left of the origin and hidden until a liquid death.
        DeathPotato = Instantiate<DeadPotato>(GD.CommonEnemyData.DeathPotato, Vector3.left * 50f, Quaternion.identity);
        DeathPotato.gameObject.SetActive(false);

        cheatFly = false;
        cheatInvincible = false;

        StartCoroutine(this.saucefx_div_rate());
    }

    protected override void Start()
    {
        base.Start();
        // The first entry of the level's checkpoint list serves as spawn point and facing.
        if (GameManager.Instance.checkPoints[0] != null)
        {
            OnCheckpoint(GameManager.Instance.checkPoints[0]);
            TeleportTo(initialPosition);
            initialDirection = GameManager.Instance.checkPoints[0].transform.right;
            lastDirection = initialDirection;
            // Force immediate position update after respawn
            PlayerCamera.Instance.InstantFocusTarget(false);
        }
        else
        {
            // Use current position if there's no valid checkpoint
            initialPosition = transform.position;
            lastDirection = Vector2.right;
        }
        // Shows the owned powers on the backpack.
        backpackAnimator.SetBool("Water", Machine.water);
        backpackAnimator.SetBool("Stickink", Machine.stickyPaint);
        backpackAnimator.SetBool("Bouncink", Machine.bouncyPaint);
        if (!Machine.water)
            DisplayCanon(false);
        State = PlayerState.Grounded;

        StartCoroutine(CoroutineCanShowLine());
    }

    /// <summary>
    /// Loops that run for the player's whole life; only StopAllCoroutines on death or reset ends
    /// them.
    /// </summary>
    private void StartPermanentCoroutines()
    {
        StartCoroutine(Coroutine_SprintFactor());
        StartCoroutine(Coroutine_OnGeyser());
        StartCoroutine(Coroutine_WallScratchParticles());
        StartCoroutine(Coroutine_GeyserParticles());
        StartCoroutine(Coroutine_AutoStickyPaintOnGround());
        StartCoroutine(Coroutine_WindParticles());
    }

    /// <summary>
    /// Switches both the box and the capsule; they are off while dead.
    /// </summary>
    private void EnableCollision(bool val)
    {
        box.enabled = val;
        Capsule.enabled = val;
    }

    private void Update()
    {
        // Nothing runs while paused, not even the camera lead.
        if (GM.Paused) return;

        // Leads the camera toward the direction of travel. Each axis faster than 1 unit/s targets
        // ±CameraDefaultOffset, slower targets 0, and the offset closes a deltaTime fraction of
        // the gap each frame, e.g. about 0.016 of it at 60 fps.
        if (GameManager.LockControl != LockControlType.NoInputsNoCamOffset)
        {
            PlayerCamera cam = PlayerCamera.Instance;
            Vector2 newOffset = PlayerCamera.Instance.AdditionnalOffset;
            float newX;
            if (Mathf.Abs(Velocity.x) <= 1f) newX = 0f;
            else newX = Mathf.Sign(Velocity.x) * CD.CameraDefaultOffset;
            float newY;
            if (Mathf.Abs(Velocity.y) <= 1f) newY = 0f;
            else newY = Mathf.Sign(Velocity.y) * CD.CameraDefaultOffset;
            cam.AdditionnalOffset = Vector2.Lerp(newOffset, new Vector2(newX, newY), Time.deltaTime);
        }

        // Dead, or physics frozen by a lock: collision, movement and gravity all stop.
        if (State == PlayerState.Dead) return;
        if ((GameManager.LockControl == LockControlType.NoInputNoPhysics) || (GameManager.LockControl == LockControlType.FreezeAll)) return;

        // Collisions run first so this frame's velocity is built on current contacts; gravity runs
        // last, so its change moves the player on the next frame.
        CheckCollisions();

        // Input and steering need fully unlocked controls; under other locks the existing velocity
        // still moves the player.
        if ((GameManager.LockControl == LockControlType.None) && (!GameData.IsTRCUILocked))
        {
            UpdateInputParameters();
            UpdateVelocity();
        }

        UpdateAiming();
        UpdateTransform();
        if (GameManager.LockControl == LockControlType.None)
        {
            if (!dontUpdateTargeting)
            {
                UpdateSauceMachine();
            }
            else dontUpdateTargeting = false;
        }
        else
        {
            // A lock clears the shot, drops the aim target, and makes the first unlocked frame
            // skip targeting.
            shootButtonPressed = InputGamepadButton.None;
            dontUpdateTargeting = true;
            if (AimingAssistCollider)
            {
                StopCoroutine("Coroutine_KeepTarget");
                AimingAssistCollider = null;
                reticule.Play("Hidden");
            }
        }
        ApplyGravity();
    }

    private void LateUpdate()
    {
        if (State == PlayerState.Dead) return;

        // The gun follows the animated backpack even while paused.
        UpdateGunTransform();

        if (GM.Paused) return;

        UpdateParticles();
        UpdateAnimation();
        UpdateParenting();
        UpdateBoxCoordinates();

        if (FreezeJump && !getButton(InputGamepadButton.Back))
        {
            if ((!Hub.IsLoaded) || (!Door.PlayerInFront))
            {
                canPressJump = false;
                FreezeJump = false;
            }
        }
        // Records the height of every frame that moved up; CheckGround uses it for crossable
        // platforms.
        if (lastPosition.y < transform.position.y) lastNoGroundY = transform.position.y;
        lastPosition = transform.position;
    }

    private void UpdateTransform()
    {
        // Cheat flight ignores velocity and moves 2 units per frame on each stick axis past a 0.1
        // dead zone.
        if (cheatFly)
        {
            State = PlayerState.Falling;
            Velocity = Vector3.zero;
            Position(transform.position.x + ((Mathf.Abs(leftJoystickAxis.x) > noWindInfluenceDelay) ? leftJoystickAxis.x * 2 : 0f), transform.position.y + ((Mathf.Abs(leftJoystickAxis.y) > noWindInfluenceDelay) ? leftJoystickAxis.y * 2 : 0f));
        }

        // Sprint scales horizontal speed only with controls unlocked, and vertical speed only
        // while on a wall; e.g. Velocity.x = 10 with sprint 1.5 over 0.02 s moves 0.3 units.
        float VelocityX = (GameManager.LockControl == LockControlType.None ? Velocity.x * SprintFactor : Velocity.x);
        float VelocityY = (State == PlayerState.StuckToWall ? Velocity.y * SprintFactor : Velocity.y);

        Vector3 velocity = new Vector3(VelocityX, VelocityY, 0f);

        if (!cheatFly)
        {
            Position(transform.position.x + velocity.x * Time.deltaTime, transform.position.y + velocity.y * Time.deltaTime);
        }

        audioListener.transform.position = BoxCenter;

        // Under a lock the facing follows the velocity sign instead of the stick.
        if (GameManager.LockControl != LockControlType.None)
        {
            if (Velocity.x != 0f) lastDirection.x = Mathf.Sign(Velocity.x);
            transform.right = new Vector3(lastDirection.x, 0f, 0f);
            return;
        }

        // On a wall the sprite faces the wall, the opposite of OnWall; otherwise it faces the
        // stick, or the remembered direction.
        if (State == PlayerState.StuckToWall)
        {
            transform.right = new Vector3(-(float)OnWall, 0f, 0f);
        }
        else if (Mathf.Abs(leftJoystickAxis.x) != 0f)
        {
            transform.right = new Vector3(leftJoystickSign.x, 0f, 0f);
        }
        else
        {
            transform.right = new Vector3(Mathf.Sign(lastDirection.x), 0f, 0f);
        }
    }

    /// <summary>
    /// Recomputes the cached points from the current bounds. Position calls it so probes after a
    /// move see the moved box.
    /// </summary>
    private void UpdateBoxCoordinates()
    {
        _boxTopLeft.x = box.bounds.min.x;
        _boxTopLeft.y = box.bounds.max.y;

        _boxTopRight.x = box.bounds.max.x;
        _boxTopRight.y = box.bounds.max.y;

        _boxBottomRight.x = box.bounds.max.x;
        _boxBottomRight.y = box.bounds.min.y;

        _boxBottomLeft.x = box.bounds.min.x;
        _boxBottomLeft.y = box.bounds.min.y;

        _boxMiddleLeft.x = box.bounds.min.x;
        _boxMiddleLeft.y = box.bounds.center.y;

        _boxMiddleTop.x = box.bounds.center.x;
        _boxMiddleTop.y = box.bounds.max.y;

        _boxMiddleRight.x = box.bounds.max.x;
        _boxMiddleRight.y = box.bounds.center.y;

        _boxMiddleBottom.x = box.bounds.center.x;
        _boxMiddleBottom.y = box.bounds.min.y;
    }

    public void TeleportTo(Vector3 position)
    {
        // Moves without changing velocity, resets the crossable platform height and hides the aim
        // line for half a second.
        Position(position.x, position.y);
        this.lastNoGroundY = this.transform.position.y;
        StartCoroutine(this.CoroutineCanShowLine());
    }

    public void Position(float x, float y)
    {
        _position.x = x;
        _position.y = y;
        transform.position = _position;
        UpdateBoxCoordinates();
    }

    public void SetDirection(float sign)
    {
        lastDirection.x = sign;
    }

    public void CheatGiveAllPowers()
    {
        this.Machine.bouncyPaint = true;
        this.Machine.stickyPaint = true;
        backpackAnimator.SetBool("Stickink", true);
        backpackAnimator.SetBool("Bouncink", true);
    }

#region Temporary stuff
    private void UpdateInputParameters()
    {
        // Keeps last frame's input signs before new input is read.
        oldLeftJoyDir.x = leftJoystickAxis.x != 0f ? Mathf.Sign(leftJoystickAxis.x) : 0f;
        oldLeftJoyDir.y = leftJoystickAxis.y != 0f ? Mathf.Sign(leftJoystickAxis.y) : 0f;

        // Per axis, the analogue stick wins past JoystickMinimum, then the d-pad, then the
        // keyboard axis. GetAxisRaw reports keyboard axes with inverted sign, so they are negated
        // here; e.g. the left arrow reads 1 there and becomes -1.
        leftJoystickAxis.x = Mathf.Abs(GetAxisRaw("LeftStickX")) > CD.JoystickMinimum ? GetAxisRaw("LeftStickX") : GetAxisRaw("DPadX") != 0f ? GetAxisRaw("DPadX") : GetAxisRaw("Horizontal") != 0f ? -GetAxisRaw("Horizontal") : 0f;
        leftJoystickAxis.y = Mathf.Abs(GetAxisRaw("LeftStickY")) > CD.JoystickMinimum ? GetAxisRaw("LeftStickY") : GetAxisRaw("DPadY") != 0f ? GetAxisRaw("DPadY") : GetAxisRaw("Vertical") != 0f ? -GetAxisRaw("Vertical") : 0f;

        // Within JumpHoldDelay of a wall jump, pure up or down input gets a horizontal component
        // of -jumpOrientation × 0.1, so the horizontal input is not zero during the hold.
        if ((this.wallJumping) && (this.jumpElapsedTime < CD.JumpHoldDelay) && (this.leftJoystickAxis.x == 0f) && (this.leftJoystickAxis.y != 0f)) this.leftJoystickAxis.x = -(float)this.jumpOrientation * 0.1f;

        leftJoystickAngle = Vector3.Angle(leftJoystickAxis, Vector3.up);
        leftJoystickSign.x = leftJoystickAxis.x != 0f ? Mathf.Sign(leftJoystickAxis.x) : 0f;
        leftJoystickSign.y = leftJoystickAxis.y != 0f ? Mathf.Sign(leftJoystickAxis.y) : 0f;

        // Only one paint button counts per frame, checked in the order bouncy, water, sticky, and
        // only for owned powers; sticky is ignored while FreezeJump is set.
        shootButtonPressed = (getButton(InputGamepadButton.Menu) && Machine.bouncyPaint) ? InputGamepadButton.Menu : (getButton(InputGamepadButton.AltAction) && Machine.water) ? InputGamepadButton.AltAction : (getButton(InputGamepadButton.Back) && Machine.stickyPaint && !freezeJump) ? InputGamepadButton.Back : InputGamepadButton.None;

        // Looks for a Moulin on the aim target, searching from the target's parent when it has
        // one.
        Moulin moulin = (AimingAssistCollider) ? (AimingAssistCollider.transform.parent ? AimingAssistCollider.transform.parent.GetComponentInChildren<Moulin>() : AimingAssistCollider.GetComponent<Moulin>()) : null;

        // Freezes movement while shooting water or sticky at a Moulin whose snap object currently
        // parents the player.
        positionFreeze = ((moulin) && (moulin.snapPlayer) && (shootButtonPressed != InputGamepadButton.None) && (shootButtonPressed != InputGamepadButton.Menu) && (transform.IsChildOf(moulin.snapPlayer.transform))) ? PositionFreezeType.Moulin : PositionFreezeType.None;

        // During auto-stick windows the facing is left alone so stuck movement keeps its
        // direction.
        if (AutoStick) return;
        if (leftJoystickAxis.x != 0f) lastDirection.x = leftJoystickSign.x;
        if (leftJoystickAxis.y != 0f) lastDirection.y = leftJoystickSign.y;
    }

    private void UpdateAiming()
    {
        // Aim comes from the stick when controls are unlocked; otherwise from the remembered
        // vertical direction on a wall, or the remembered horizontal direction elsewhere.
        // Normalising turns a diagonal (1,1) into about (0.71,0.71).
        aimDirection = (
            leftJoystickAxis != Vector2.zero && GameManager.LockControl == LockControlType.None ? leftJoystickAxis :
            State == PlayerState.StuckToWall ? new Vector2(0f, lastDirection.y) :
            new Vector2(lastDirection.x, 0f)
        ).normalized;
    }

    private void UpdateVelocity()
    {
        // Jump impulses come first so the steering below works on the new velocity.
        UpdateJump();
        // Mathf.Sign returns 1 for zero, so a resting player counts as moving right.
        float sensorHorizontal = Mathf.Sign(this.Velocity.x);
        switch (this.State)
        {
            case PlayerState.Grounded:
                // A Moulin or door freeze holds the grounded player still.
                if (positionFreeze != PositionFreezeType.None) Velocity = Vector2.zero;
                else if (autoStickCorner)
                {
                    // In a corner window the player keeps rolling in its current direction instead
                    // of following the stick.
                    if (Velocity.x != 0f)
                    {
                        this.lastDirection.x = sensorHorizontal;
                        if (paint_Ground == PaintType.StickyPaint) _velocity.x = Mathf.Lerp(Velocity.x, sensorHorizontal * CD.StuckSpeed, CD.StickControl * Time.deltaTime);
                        else _velocity.x = Mathf.Lerp(Velocity.x, sensorHorizontal * CD.RunSpeed, (leftJoystickAxis.x != 0f ? OnWind ? CD.GroundControlWind : CD.GroundControl : CD.GroundControlStop) * Time.deltaTime);
                    }
                }
                else
                {
                    // Eases Velocity.x toward stick sign × RunSpeed (StuckSpeed on sticky paint)
                    // at rate × deltaTime × bounceControl; e.g. from 0 toward 10 with
                    // GroundControl 10 over 0.016 s gives 1.6. A centred stick uses the stop rate
                    // and wind uses its own rate.
                    if (paint_Ground == PaintType.StickyPaint) _velocity.x = Mathf.Lerp(Velocity.x, leftJoystickSign.x * CD.StuckSpeed, CD.StickControl * Time.deltaTime * bounceControl);
                    else _velocity.x = Mathf.Lerp(Velocity.x, leftJoystickSign.x * CD.RunSpeed, (leftJoystickAxis.x != 0f ? OnWind ? CD.GroundControlWind : CD.GroundControl : CD.GroundControlStop) * Time.deltaTime * bounceControl);
                }
                break;

            case PlayerState.Jumping:
            case PlayerState.Falling:
            case PlayerState.WallBouncing:
            case PlayerState.GroundBouncing:
            case PlayerState.OnGeyser:
                // Grows while the stick agrees with the facing; any other frame restarts it, which
                // fades air steering back in from zero.
                this.airElapsedTime = ((leftJoystickSign.x == lastDirection.x) ? this.airElapsedTime + Time.deltaTime : 0f);

                float fAirAddSpeed = Mathf.Abs(this.airAddSpeed);
                float sAirAddSpeed = this.airAddSpeed != 0f ? Mathf.Sign(this.airAddSpeed) : 0f;

                // Pushing against the bonus side flips the bonus to the stick side, keeps its size
                // and restarts its ramp. After one U-turn, releasing the stick also restarts the
                // ramp.
                if (leftJoystickSign.x != 0f || uturnedOnce)
                {
                    if (sAirAddSpeed != 0f && leftJoystickSign.x != sAirAddSpeed)
                    {
                        this.airSpeedElapsedTime = 0f;
                        if (leftJoystickSign.x != 0f) this.airAddSpeed = fAirAddSpeed * leftJoystickSign.x;
                        this.uturnedOnce = true;
                    }
                }

                this.airSpeedElapsedTime = this.airSpeedElapsedTime + Time.deltaTime;

                float airLossPerSecond;
                float airControl;

                if (this.State == PlayerState.OnGeyser)
                {
                    // Drifting sideways out of the geyser's bounds ends the ride.
                    if ((this.BoxBottomRight.x < this.currentGeyser.bounds.min.x) || (this.BoxBottomLeft.x > this.currentGeyser.bounds.max.x))
                    {
                        State = PlayerState.Falling;
                        airLossPerSecond = CD.AirLossPerSecond;
                        airControl = CD.AirControl;
                    }
                    else
                    {
                        // At the summit vertical speed is zeroed and Coroutine_OnGeyser bobs the
                        // player; below it the speed approaches GeyserClimbSpeed at rate 12 per
                        // second.
                        _velocity.y = (OnGeyserSummit ? 0f : Mathf.Lerp(_velocity.y, CD.GeyserClimbSpeed, 12f * Time.deltaTime));
                        airLossPerSecond = CD.AirLossPerSecond_Geyser;
                        airControl = CD.AirControl_Geyser;
                    }
                }
                else
                {
                    airLossPerSecond = CD.AirLossPerSecond;
                    airControl = OnWind ? CD.AirControlWind : CD.AirControl;
                }

                // Coasting speed decays toward zero by airLossPerSecond and never crosses it; e.g.
                // 3 − 20 × 0.02 gives 2.6, while 0.2 would become −0.2 and is set to 0.
                float no_air_control_x = Velocity.x - sensorHorizontal * airLossPerSecond * Time.deltaTime * bounceControl;
                if (Mathf.Sign(no_air_control_x) != sensorHorizontal) no_air_control_x = 0;
                if (leftJoystickSign.x == 0f) _velocity.x = no_air_control_x;
                else
                {
                    float prev_vel = no_air_control_x;
                    // Steering targets RunSpeed on the stick side, plus the bonus ramped over one
                    // second when the stick agrees with it; e.g. RunSpeed 10, bonus 4 and 0.5 s
                    // give 12.
                    float aim_vel = (leftJoystickSign.x != 0f && sAirAddSpeed != 0f && leftJoystickSign.x == sAirAddSpeed) ? leftJoystickSign.x * (CD.RunSpeed + Mathf.Clamp01(this.airSpeedElapsedTime) * fAirAddSpeed) : leftJoystickSign.x * CD.RunSpeed;

                    // The blend grows with airElapsedTime / AirControlDelay, so steering is weak
                    // right after take-off or a turn.
                    _velocity.x = Mathf.Lerp(prev_vel, aim_vel, (Mathf.Min(this.airElapsedTime / CD.AirControlDelay, 1f) * airControl * Time.deltaTime * bounceControl));

                    // Steering along the direction of travel never slows the player below the
                    // coasting speed.
                    if (leftJoystickSign.x == sensorHorizontal && Mathf.Abs(no_air_control_x) > Mathf.Abs(_velocity.x))
                    {
                        _velocity.x = no_air_control_x;
                    }
                }

                break;

            case PlayerState.StuckToWall:
                float sensorVertical = Mathf.Sign(this.Velocity.y);
                // After a void stick the player slides at RunSpeed toward the supported end: down
                // when the bottom sticks, otherwise up; with neither end supported it stops.
                if (this.autoStickVoid)
                {
                    if (wallBottomStick || wallTopStick)
                    {
                        _velocity.y = Mathf.Lerp(Velocity.y, (wallBottomStick ? -1f : 1f) * CD.RunSpeed, CD.StickControl * Time.deltaTime);
                        lastDirection.y = Mathf.Sign(_velocity.y);
                    }
                    else _velocity.y = 0f;
                }
                else
                {
                    // Corner window: keep the current vertical direction while that end is
                    // supported, else stop.
                    if (autoStickCorner)
                    {
                        if (Velocity.y != 0f)
                        {
                            if ((sensorVertical >= 0f && wallTopStick) || (sensorVertical < 0f && wallBottomStick))
                            {
                                _velocity.y = Mathf.Lerp(Velocity.y, sensorVertical * CD.RunSpeed, CD.StickControl * Time.deltaTime);
                                lastDirection.y = Mathf.Sign(_velocity.y);
                            }
                            else _velocity.y = 0f;
                        }
                    }
                    else
                    {
                        // Normal climbing follows the vertical stick, but only if the end the
                        // player last faced is supported; e.g. facing down with a bare bottom end
                        // holds still.
                        if ((lastDirection.y <= 0f && wallBottomStick) || (lastDirection.y > 0f && wallTopStick)) _velocity.y = Mathf.Lerp(Velocity.y, leftJoystickSign.y * CD.RunSpeed, CD.StickControl * Time.deltaTime * bounceControl);
                        else _velocity.y = 0f;
                    }
                }
                break;

            case PlayerState.StuckToCeiling:
                // An InDoor freeze pins the player on the ceiling.
                if (this.positionFreeze == PositionFreezeType.InDoor) Velocity = Vector2.zero;
                else if (autoStickVoid)
                {
                    // Same as the void case on walls: slide toward the supported end of the
                    // ceiling, left first.
                    if (ceilingLeftStick || ceilingRightStick)
                    {
                        _velocity.x = Mathf.Lerp(Velocity.x, (ceilingLeftStick ? -1f : 1f) * CD.RunSpeed, CD.StickControl * Time.deltaTime);
                        lastDirection.x = Mathf.Sign(_velocity.x);
                    }
                    else _velocity.x = 0f;
                }
                else
                {
                    if (autoStickCorner)
                    {
                        if (Velocity.x != 0f)
                        {
                            if ((sensorHorizontal >= 0f && ceilingRightStick) || (sensorHorizontal < 0f && ceilingLeftStick))
                            {
                                _velocity.x = Mathf.Lerp(Velocity.x, sensorHorizontal * CD.RunSpeed, CD.StickControl * Time.deltaTime);
                                lastDirection.x = Mathf.Sign(_velocity.x);
                            }
                            else _velocity.x = 0f;
                        }
                    }
                    else
                    {
                        // Moving and facing right needs the right end supported; every other
                        // combination checks the left end.
                        if ((sensorHorizontal >= 0f && lastDirection.x >= 0f) ? ceilingRightStick : ceilingLeftStick) _velocity.x = Mathf.Lerp(Velocity.x, leftJoystickSign.x * CD.RunSpeed, CD.StickControl * Time.deltaTime * bounceControl);
                        else _velocity.x = 0f;
                    }
                }
                break;
        }

        // The normal clamp applies out of wind, and in wind whenever the push is suspended.
        bool clampToMaxSpeed = !this.OnWind;
        bool stickyWindZone = GameManager.IsSticky(this.PaintGround);
        bool stickyWallZone = GameManager.IsSticky(this.PaintWall);
        bool stickyCeilingZone = GameManager.IsSticky(this.PaintCeiling);

        if (this.OnWind)
        {
            // Sticky contact, or pressing a wall while grounded, cancels the wind push and
            // restarts the delay.
            if (stickyWindZone || stickyCeilingZone || stickyWallZone || (this.TouchesWall && this.State == PlayerState.Grounded))
            {
                this.noWindInfluenceElapsed = 0f;
                clampToMaxSpeed = true;
            }
            else
            {
                // Moving against the wind on the ground or while falling counts up to
                // noWindInfluenceDelay, so after sticky contact the wind waits 0.1 s before
                // pushing; every other case goes straight to the full delay.
                this.noWindInfluenceElapsed = ((sensorHorizontal != this.windDirection && (this.State == PlayerState.Grounded || this.State == PlayerState.Falling)) ? Mathf.Min(this.noWindInfluenceElapsed + Time.deltaTime, noWindInfluenceDelay) : noWindInfluenceDelay);
                if (this.noWindInfluenceElapsed == noWindInfluenceDelay)
                {
                    // Wind adds WindSpeed × direction per second, and the total is clamped to the
                    // wind limit.
                    float windStep = CD.WindSpeed * this.windDirection * Time.deltaTime;

                    if (this.State == PlayerState.Grounded)
                    {
                        // On the ground the limit eases toward MaxGroundSpeedWind while the stick
                        // goes with the wind, and toward RunSpeed otherwise, over roughly
                        // WindSpeedClampDelay.
                        this.speedClampWind = Mathf.Lerp(speedClampWind, leftJoystickSign.x == this.windDirection ? CD.MaxGroundSpeedWind : CD.RunSpeed, Time.deltaTime / CD.WindSpeedClampDelay);
                    }
                    else
                    {
                        this.speedClampWind = CD.MaxAirSpeedWind; 
                    }
                    this._velocity.x = Mathf.Clamp(Velocity.x + windStep, -this.speedClampWind, this.speedClampWind);
                }
                else
                {
                    clampToMaxSpeed = true;
                }
            }
        }

        if (clampToMaxSpeed)
        {
            // Resets the wind limit so the next push starts from RunSpeed.
            this.speedClampWind = CD.RunSpeed;
            this._velocity.x = Mathf.Clamp(Velocity.x, -CD.MaxHorizontalSpeed, CD.MaxHorizontalSpeed);
        }
        if (State == PlayerState.Falling)
        {
            fallElapsedTime = fallElapsedTime + Time.deltaTime;
            // After FallAccelDelay of falling, holding down adds up to FallAccelSpeed per second
            // downward, since leftJoystickAxis.y is negative here.
            if (AccelerateFall) _velocity.y = _velocity.y + leftJoystickAxis.y * Time.deltaTime * CD.FallAccelSpeed;
        }
        // Outside the air states, speeds under 0.2 are snapped to zero so the player comes to
        // rest.
        if ((State != PlayerState.Jumping) && (State != PlayerState.Falling) && (State != PlayerState.GroundBouncing) && (State != PlayerState.WallBouncing))
        {
            if (Mathf.Abs(Velocity.x) < 0.2f) _velocity.x = 0f;
            if (Mathf.Abs(Velocity.y) < 0.2f) _velocity.y = 0f;
        }
    }

    private void UpdateJump()
    {
        // Counted from the last Jumping entry, which resets it.
        jumpElapsedTime = jumpElapsedTime + Time.deltaTime;
        // No jump handling while jumping is frozen, either time scale is stopped or equal to
        // 1e-06, or GameData.IsTRCUILocked is set.
        if ((FreezeJump) || (GameData.fTimeScale == 0f) || (Time.timeScale == 1e-06f) || (GameData.IsTRCUILocked)) return;

        if (getButton(InputGamepadButton.Action) && (canPressJump))
        {
            if (State == PlayerState.OnGeyser)
            {
                // A geyser only lets the player jump off at its summit, with the stick adding
                // JumpImpulseX sideways, clamped to RunSpeed.
                if (OnGeyserSummit)
                {
                    _velocity.x = Mathf.Clamp(_velocity.x + leftJoystickAxis.x * CD.JumpImpulseX, -CD.RunSpeed, CD.RunSpeed);
                    _velocity.y = CD.GeyserOutImpulse;
                    canPressJump = false;
                    State = PlayerState.Jumping;
                    CD.JumpSound.Setup(audioSource);
                    PlayWaterGeyserParticles();
                }
            }
            else if (State == PlayerState.StuckToWall)
            {
                // Holding up under a ceiling while on a wall does not wall jump.
                if (ceilingCollider && leftJoystickAxis.y > 0f) return;
                // Pushes up and away from the wall; State = Jumping records OnWall in
                // jumpOrientation before the facing is set to it.
                _velocity.y = CD.WallJumpImpulse;
                _velocity.x = OnWall * CD.WallJumpImpulseX;
                Feedback_PlayJump(this.paint_Wall, (this.OnWall == 1) ? this.BoxMiddleLeft : this.BoxMiddleRight);
                wallJumping = true;
                State = PlayerState.Jumping;
                lastDirection.x = jumpOrientation;
            }
            else if (((pressForWallJump != 2) && ((State == PlayerState.Grounded) || ((State == PlayerState.Falling) && canJumpOutOfground))) && (paint_Ground != PaintType.BouncyPaint))
            {
                // Ground jump, or a coyote jump while Falling within the window; bouncy ground is
                // excluded because CheckGround bounces the player there.
                _velocity.y = CD.JumpImpulse;
                if (State == PlayerState.Grounded) Feedback_PlayJump(paint_Ground, transform.position);
                State = PlayerState.Jumping;
                // Forgets the ground so it does not count as touched until CheckGround finds it
                // again.
                groundCollider = null;
            }
            else if (State == PlayerState.StuckToCeiling)
            {
                // Letting go of a ceiling falls with CeilingJumpImpulse; a stick along the current
                // motion, or from rest, sets full RunSpeed that way.
                Feedback_PlayJump(paint_Ceiling, BoxMiddleTop + Vector3.up * CD.CeilingOffset);
                State = PlayerState.Falling;
                _velocity.y = CD.CeilingJumpImpulse;
                if (leftJoystickAxis.x != 0f)
                {
                    if ((leftJoystickSign.x == Mathf.Sign(Velocity.x)) || (Velocity.x == 0f)) _velocity.x = leftJoystickSign.x * CD.RunSpeed;
                }
                canPressJump = false;
                ceilingCollider = null;
                paint_Ceiling = PaintType.None;
            }
            else if (State == PlayerState.Jumping)
            {
                // Holding during JumpHoldDelay adds JumpHoldImpulse per second while rising; after
                // a wall jump, a stick away from the wall also adds WallJumpHoldImpulseX per
                // second.
                if (jumpElapsedTime < CD.JumpHoldDelay)
                {
                    if (Velocity.y > 0f) _velocity.y = _velocity.y + CD.JumpHoldImpulse * Time.deltaTime;
                    if ((wallJumping) && (leftJoystickSign.x == jumpOrientation)) _velocity.x = _velocity.x + jumpOrientation * CD.WallJumpHoldImpulseX * Time.deltaTime;
                }
                else
                {
                    // When the hold runs out, jump is disarmed until release.
                    canPressJump = false;
                    if (pressForWallJump == 0) pressForWallJump = ((wallCollider) && (!groundCollider)) ? 2 : 1;
                }
            }

            // Any frame with an armed press clears the jumpless-level flag, even one that only
            // extends a jump.
            GameAchievements.Instance.SetJumplessLevel(false);
        }
        else
        {
            if (!getButton(InputGamepadButton.Action))
            {
                // Release re-arms jump only when something can be jumped from: ground, a wall, the
                // coyote window, a ceiling or a geyser.
                canPressJump = (groundCollider) || (wallCollider) || (canJumpOutOfground) || (State == PlayerState.StuckToCeiling) || (State == PlayerState.OnGeyser);
                pressForWallJump = 0;
            }
        }
    }

    private bool AccelerateFall
    {
        // True only while falling with the stick down after FallAccelDelay seconds of falling.
        get { return ((State == PlayerState.Falling) && (leftJoystickAxis.y < 0f)) ? (fallElapsedTime > CD.FallAccelDelay) : false; }
    }

    private void ApplyGravity()
    {
        if (cheatFly) return;

        if ((State == PlayerState.Falling) || (State == PlayerState.GroundBouncing) || (State == PlayerState.Jumping) || (State == PlayerState.WallBouncing))
        {
            // Adds gravity for airborne states and floors vertical speed at MaxFallSpeed, or
            // MaxFallSpeed + MaxFallSpeedPlus during an accelerated fall; Mathf.Max makes these
            // lower bounds.
            _velocity.y = Mathf.Max(Velocity.y + Physics.gravity.y * Time.deltaTime, AccelerateFall ? CD.MaxFallSpeed + CD.MaxFallSpeedPlus : CD.MaxFallSpeed);
            // Any downward speed turns a jump or bounce into Falling.
            if (Velocity.y < 0f) State = PlayerState.Falling;
        }
    }
#endregion

    private void CheckCollisions()
    {
        if (cheatFly) return;

        // Wall first, then ceiling, then ground. Each may move the player or change State, and
        // later checks read what earlier ones set, such as OnWall gating the ceiling and ground
        // corner casts.
        CheckWall();
        CheckCeiling();
        CheckGround();
    }

    public void SnapToGround(float x)
    {
        // Places the player at the given x on whatever collision lies below its current position
        // within GD.RaycastMaxDist and stops it; nothing changes when the ray hits nothing.
        if (Physics.Raycast(transform.position, Vector3.down, out hitInfos, GD.RaycastMaxDist, GameManager.LM_COLLISIONS))
        {
            TeleportTo(new Vector3(x, hitInfos.point.y, 0f));
            Velocity = Vector3.zero;
        }
    }

    private void CheckGround()
    {
        // Skips ground checks while sliding up a wall in an auto-stick window.
        if ((State == PlayerState.StuckToWall) && (AutoStick) && (Velocity.y > 0f)) return;

        // A disabled ground collider no longer supplies paint.
        if ((groundCollider) && (!groundCollider.enabled)) paint_Ground = PaintType.None;

        // Three downward sphere casts from the top of the box, each the box height plus
        // GroundMargin long: from the middle and from 0.5 inside each top corner. A corner cast is
        // skipped on the side of a touched wall, and rejected when a short upward cast at that
        // outer edge, starting 0.5 below the hit, finds a collider. Short-circuiting leaves
        // hitInfos holding the cast that decided.
        bool onGround = (GameManager.CheapSphereCast(BoxMiddleTop, 0.25f, Vector3.down, out hitInfos, CD.GroundMargin + box.bounds.size.y, GameManager.LM_COLLISIONS) && !hitInfos.collider.isTrigger)
            || ((this.OnWall != -1) && GameManager.CheapSphereCast(BoxTopRight + Vector3.left * 0.5f, 0.25f, Vector3.down, out this.hitInfos, CD.GroundMargin + this.box.bounds.size.y, GameManager.LM_COLLISIONS) && !this.hitInfos.collider.isTrigger && !GameManager.CheapSphereCast(new Vector3(this.BoxBottomRight.x, this.hitInfos.point.y - 0.5f, 0f), 0.5f, Vector3.up, out this.upHit, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE))
            || ((this.OnWall != 1) && GameManager.CheapSphereCast(BoxTopLeft + Vector3.right * 0.5f, 0.25f, Vector3.down, out this.hitInfos, CD.GroundMargin + this.box.bounds.size.y, GameManager.LM_COLLISIONS) && !this.hitInfos.collider.isTrigger && !GameManager.CheapSphereCast(new Vector3(this.BoxBottomLeft.x, this.hitInfos.point.y - 0.5f, 0f), 0.5f, Vector3.up, out this.upHit, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE));

        if (!onGround)
        {
            if (this.State == PlayerState.Grounded) this.State = PlayerState.Falling;
            this.paint_Ground = PaintType.None;
            this.groundCollider = null;
            return;
        }

        // Ground that belongs to a MovingObject reports this frame's movement through Delta.
        if (this.groundCollider != this.hitInfos.collider) this.groundCollider = this.hitInfos.collider;
        MovingObject mo = this.groundCollider.GetComponentInParent<MovingObject>();
        float yvelgray = mo ? mo.Delta.y : 0f;
        this.groundY = this.hitInfos.point.y;

        // The surface must reach the feet within 0.01 units; e.g. feet at 5.0 and a hit at 4.5
        // give −0.5, so the player is still airborne.
        if ((this.groundY - this.box.bounds.min.y) <= -0.01f)
        {
            // Dropping toward ground with the stick aimed down and the bouncy button held paints
            // two bouncy spots below, at x and x + 2, before touching down.
            if ((this.leftJoystickAngle > CD.BounceGroundAssistJoyAngle) && (this.Velocity.y < 0f) && (this.Machine.CanShoot) && (this.Machine.bouncyPaint) && (this.positionFreeze == PositionFreezeType.None) && (getButton(InputGamepadButton.Menu)))
            {
                GM.PaintSpot(new Vector3(this.transform.position.x, this.hitInfos.point.y, 0f), PaintType.BouncyPaint);
                GM.PaintSpot(new Vector3(this.transform.position.x + 2f, this.hitInfos.point.y, 0f), PaintType.BouncyPaint);
            }

            if ((this.State == PlayerState.Grounded)) this.State = PlayerState.Falling;
            this.paint_Ground = PaintType.None;
            return;
        }

        // Airborne players ignore ground while rising, and ignore a crossable platform above the
        // last rising height, so they pass up through it; ground moving up still catches them.
        if ((this.State != PlayerState.Grounded) && ((this.Velocity.y > 0f) || ((this.groundCollider.gameObject.layer == GameManager.LAYER_CROSSABLE) && (this.lastNoGroundY != 0f) && (this.lastNoGroundY < this.groundY))) && (yvelgray <= 0f))
        {
            if (this.State == PlayerState.Grounded) this.State = PlayerState.Falling;
            this.paint_Ground = PaintType.None;
            return;
        }

        // Deadly ground kills and is recorded as the crusher.
        if (this.groundCollider.tag == "Deadly")
        {
            this.crusher = this.groundCollider;
            Die();
            return;
        }

        // Squeezed between ground and a ceiling: death when the ground rises more than 0.1 or the
        // ceiling drops more than 0.1 in a frame.
        if (this.ceilingCollider != null)
        {
            if (yvelgray > 0.1f)
            {
                this.crusher = this.groundCollider;
                Die();
                return;
            }

            MovingObject ceilingMO = this.ceilingCollider.GetComponentInParent<MovingObject>();
            if ((ceilingMO) && (ceilingMO.Delta.y < -0.1f))
            {
                this.crusher = this.ceilingCollider;
                Die();
                return;
            }
        }

        // Feet are snapped onto the hit surface.
        Position(this.transform.position.x, this.groundY);

        // Water aimed down past 110° at paintable ground reads it as unpainted. The bouncy assist
        // paints the spot beneath and briefly holds further shots. Otherwise paint is sampled over
        // the box width plus 0.5.
        bool paintAssistAlt = (this.leftJoystickAngle > 110f) && (GM.Paintable(this.groundCollider)) && (this.shootButtonPressed == InputGamepadButton.AltAction);
        bool bounceAssist = (this.leftJoystickAngle > CD.BounceGroundAssistJoyAngle) && (this.shootButtonPressed == InputGamepadButton.Menu);

        if (paintAssistAlt) this.paint_Ground = PaintType.None;
        else if ((bounceAssist) && (GM.Paintable(this.groundCollider)))
        {
            this.paint_Ground = PaintType.BouncyPaint;
            GM.PaintSpot(transform.position, PaintType.BouncyPaint);
            Machine.ForceFireDelay(0.1f);
        }
        else this.paint_Ground = GM.GetPaintType(transform.position, this.box.bounds.size.x + 0.5f, 0.25f, true);

        // Parenting to the ground makes the player ride moving platforms; UpdateParenting handles
        // leaving them.
        this.transform.parent = this.groundCollider.transform;

        // Bouncy ground bounces at once instead of landing.
        if (this.paint_Ground == PaintType.BouncyPaint)
        {
            this.CurrenTrailAnchor = TrailAnchor.Bottom;
            Feedback_PlayJump(this.paint_Ground, transform.position);
            if (this.groundCollider.GetComponent<TilePaint>()) this.groundCollider.GetComponent<TilePaint>().AnimateBounce();
            this.State = PlayerState.GroundBouncing;
        }
        else
        {
            // Landing feedback only on the frame of arrival.
            if ((this.State != PlayerState.Grounded)) Feedback_PlayLand(this.paint_Ground, this.transform.position, this.groundCollider);
            // Touching ground does not override swimming or geyser riding.
            if ((this.State != PlayerState.Swimming) && (this.State != PlayerState.OnGeyser))
            {
                this.State = PlayerState.Grounded;
                this._velocity.y = 0f;
            }
            else if ((this.State == PlayerState.Grounded)) this.State = PlayerState.Falling;
        }
    }

    private bool RemanentInput
    {
        // True while the last shot's assist window has time left and bounce control is above one
        // half.
        get { return this.remanentElapsed > 0f ? this.bounceControl > 0.5f : false; }
    }

    private void CheckWall()
    {
        // Counts the assist window down, clamped at zero.
        this.remanentElapsed = Mathf.Clamp01(this.remanentElapsed - Time.deltaTime);

        bool wallIsMoving = false;
        // A stuck player whose wall side lost its paint falls; the flag keeps the push test below
        // from dropping contact this frame.
        if ((this.State == PlayerState.StuckToWall) && (GM.GetPaintType(this.OnWall == 1 ? BoxMiddleLeft : BoxMiddleRight, 0.25f, this.box.bounds.size.y, false) == PaintType.None))
        {
            this.State = PlayerState.Falling;
            this.paint_Wall = PaintType.None;
            wallIsMoving = true;
        }

        bool wasTouchingWall = this.TouchesWall;

        bool hitRightTop = false;
        bool hitRightBottom = false;
        bool hitLeftTop = false;
        bool hitLeftBottom = false;
        // Right side: casts rightward across the box plus WallMargin, first from the left middle
        // point, then from 0.5 below the top, then from 1 above the bottom, stopping at the first
        // hit. A hit is rejected for a trigger, or when a short leftward cast starting 1 unit
        // beyond it finds a collider.
        bool hitRightMiddle = GameManager.CheapSphereCast(BoxMiddleLeft, 0.25f, Vector3.right, out right_middleHit, CD.WallMargin + this.box.bounds.size.x, GameManager.LM_COLLISIONS_NO_CROSSABLE) && !right_middleHit.collider.isTrigger && !GameManager.CheapSphereCast(new Vector3(right_middleHit.point.x + 1f, right_middleHit.point.y, 0f), 0.5f, Vector3.left, out this.hitInfos, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE);
        if (!hitRightMiddle)
        {
            hitRightTop = GameManager.CheapSphereCast(BoxTopLeft + Vector3.down * 0.5f, 0.25f, Vector3.right, out right_topHit, CD.WallMargin + this.box.bounds.size.x, GameManager.LM_COLLISIONS_NO_CROSSABLE) && !this.right_topHit.collider.isTrigger && !GameManager.CheapSphereCast(new Vector3(this.right_topHit.point.x + 1f, this.right_topHit.point.y, 0f), 0.5f, Vector3.left, out this.hitInfos, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE);
            if (!hitRightTop)
            {
                hitRightBottom = GameManager.CheapSphereCast(BoxBottomLeft + Vector3.up, 0.25f, Vector3.right, out right_bottomHit, CD.WallMargin + this.box.bounds.size.x, GameManager.LM_COLLISIONS_NO_CROSSABLE) && !this.right_bottomHit.collider.isTrigger && !GameManager.CheapSphereCast(new Vector3(this.right_bottomHit.point.x + 1f, this.right_bottomHit.point.y, 0f), 0.5f, Vector3.left, out this.hitInfos, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE);
            }
        }
        bool hitRight = hitRightMiddle || hitRightTop || hitRightBottom;
        // The left side mirrors the right.
        bool hitLeftMiddle = GameManager.CheapSphereCast(this.BoxMiddleRight, 0.25f, Vector3.left, out this.left_middleHit, CD.WallMargin + this.box.bounds.size.x, GameManager.LM_COLLISIONS_NO_CROSSABLE) && !this.left_middleHit.collider.isTrigger && !GameManager.CheapSphereCast(new Vector3(this.left_middleHit.point.x - 1f, this.left_middleHit.point.y, 0f), 0.5f, Vector3.right, out this.hitInfos, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE);
        if (!hitLeftMiddle)
        {
            hitLeftTop = GameManager.CheapSphereCast(this.BoxTopRight + Vector3.down * 0.5f, 0.25f, Vector3.left, out this.left_topHit, CD.WallMargin + this.box.bounds.size.x, GameManager.LM_COLLISIONS_NO_CROSSABLE) && !this.left_topHit.collider.isTrigger && !GameManager.CheapSphereCast(new Vector3(this.left_topHit.point.x - 1f, this.left_topHit.point.y, 0f), 0.5f, Vector3.right, out this.hitInfos, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE);
            if (!hitLeftTop)
            {
                hitLeftBottom = GameManager.CheapSphereCast(this.BoxBottomRight + Vector3.up, 0.25f, Vector3.left, out this.left_bottomHit, CD.WallMargin + this.box.bounds.size.x, GameManager.LM_COLLISIONS_NO_CROSSABLE) && !this.left_bottomHit.collider.isTrigger && !GameManager.CheapSphereCast(new Vector3(this.left_bottomHit.point.x - 1f, this.left_bottomHit.point.y, 0f), 0.5f, Vector3.right, out this.hitInfos, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE);
            }
        }
        bool hitLeft = hitLeftMiddle || hitLeftTop || hitLeftBottom;
        // A disabled wall collider stops supplying paint and drops a stuck player.
        if ((this.wallCollider) && !this.wallCollider.enabled)
        {
            this.paint_Wall = PaintType.None;
            if (this.State == PlayerState.StuckToWall)
            {
                this.State = PlayerState.Falling;
                return;
            }
        }
        // No wall on either side clears all wall contact.
        if (!hitRight && !hitLeft)
        {
            this.OnWall = 0;
            this.paint_Wall = PaintType.None;
            this.wallCollider = null;
            return;
        }
        // Whichever probe hit on each side is copied into the middle slot that the rest of the
        // check reads.
        this.left_middleHit = hitLeftMiddle ? this.left_middleHit : hitLeftTop ? this.left_topHit : this.left_bottomHit;
        this.right_middleHit = hitRightMiddle ? this.right_middleHit : hitRightTop ? this.right_topHit : this.right_bottomHit;
        // Crush check while contact continues: with the wall on the left (OnWall 1), death if it
        // moves right by more than 0.02, or the obstacle on the right moves left by more than
        // 0.02; mirrored for a wall on the right.
        if (wasTouchingWall)
        {
            if (OnWall == 1 & hitRight)
            {
                MovingObject mo = this.wallCollider.GetComponentInParent<MovingObject>();
                if (mo && mo.Delta.x > 0.02f)
                {
                    this.crusher = this.wallCollider;
                    Die();
                    return;
                }
                else
                {
                    MovingObject a = this.right_middleHit.collider.GetComponentInParent<MovingObject>();
                    if (a && a.Delta.x < -0.02f)
                    {
                        this.crusher = this.right_middleHit.collider;
                        Die();
                        return;
                    }
                }
            }
            else if (this.OnWall == -1 & hitLeft)
            {
                MovingObject mo = this.wallCollider.GetComponentInParent<MovingObject>();
                if (mo && mo.Delta.x < -0.02f)
                {
                    this.crusher = this.wallCollider;
                    Die();
                    return;
                }
                MovingObject a = this.left_middleHit.collider.GetComponentInParent<MovingObject>();
                if (a && a.Delta.x > 0.02f)
                {
                    this.crusher = this.left_middleHit.collider;
                    Die();
                    return;
                }
            }
        }
        
        // With walls on both sides the left one is kept, unless the player was already on the
        // right wall.
        if (hitLeft && hitRight && this.OnWall != -1) hitRight = false;
        this.hitInfos = hitRight ? this.right_middleHit : this.left_middleHit;
        this.OnWall = (short)(hitRight ? -1 : 1);
        this.wallCollider = this.hitInfos.collider;
        bool wasUnpainted = this.paint_Wall == PaintType.None;
        // Wall paint is sampled at the hit x over the box height.
        this.paint_Wall = GM.GetPaintType(new Vector3(this.hitInfos.point.x, this.BoxCenter.y, 0f), 0.25f, this.box.bounds.size.y, true);
        // True when the aim points into the wall.
        bool aimAssist = (this.OnWall < 0) ? (this.aimDirection.x > 0f) : (this.aimDirection.x < 0f);
        bool wallBounces = (this.wallCollider.tag == "Bouncy");
        bool wallPaintable = GM.Paintable(this.wallCollider);

        PaintType paintShootAssist;
        // The assist lets a held, or recently fired, paint act on the wall at contact: water when
        // aiming into the wall between 20° and 160° from up at a paintable wall, bouncy when
        // aiming into it or not yet stuck, sticky otherwise. Grounded contact gets no assist.
        if (this.canShoot)
        {
            if (this.State == PlayerState.Grounded) paintShootAssist = PaintType.None;
            else if (aimAssist && (this.leftJoystickAngle > 20f) && (this.leftJoystickAngle < 160f) && ((this.shootButtonPressed == InputGamepadButton.AltAction) || ((this.remanentAssist == PaintType.Water) && (this.RemanentInput))) && (GM.Paintable(this.wallCollider))) paintShootAssist = PaintType.Water;
            else if ((aimAssist || (this.State != PlayerState.StuckToWall)) && ((this.shootButtonPressed == InputGamepadButton.Menu) || ((this.remanentAssist == PaintType.BouncyPaint) && (this.RemanentInput)))) paintShootAssist = PaintType.BouncyPaint;
            else if ((this.shootButtonPressed == InputGamepadButton.Back) || ((this.remanentAssist == PaintType.StickyPaint) && this.RemanentInput)) paintShootAssist = PaintType.StickyPaint;
            else paintShootAssist = PaintType.None;
            // Consumes the assist window, so one shot assists at most one contact.
            this.remanentElapsed = 0f;
        }
        else paintShootAssist = PaintType.None;

        // Not stuck yet: a plain or unpaintable wall, a bounce still fading in, the first
        // AirControlDelay of a jump or an auto-stick window all make the wall a simple blocker.
        if (this.State != PlayerState.StuckToWall)
        {
            float wdx = (this.wallCollider.transform.position.x - this.prevWallObjPos.x);
            if (!wallPaintable
                || ((this.paint_Wall != PaintType.StickyPaint) && (this.paint_Wall != PaintType.BouncyPaint) && (paintShootAssist != PaintType.StickyPaint) && (paintShootAssist != PaintType.BouncyPaint))
                || this.bounceControl < 0.2f
                || (this.State == PlayerState.Jumping && this.airElapsedTime < CD.AirControlDelay)
                || AutoStick)
            {
                // The wall must be within 0.01 units of the box edge, otherwise contact is
                // dropped.
                bool closeToWall = hitRight ? (this.hitInfos.point.x - this.box.bounds.max.x < 0.01f) : (this.hitInfos.point.x - this.box.bounds.min.x > -0.01f);
                if (!closeToWall)
                {
                    this.OnWall = 0;
                    this.paint_Wall = PaintType.None;
                    return;
                }

                // Contact is kept while the player pushes into the wall, or rests with the stick
                // centred while the wall does not move away; wdx is the wall's movement since the
                // last check.
                bool pushesWall = hitRight
                    ? ((wdx <= 0f && this.leftJoystickAxis.x == 0f) || this.Velocity.x > 0f)
                    : ((wdx >= 0f && this.leftJoystickAxis.x == 0f) || this.Velocity.x < 0f);
                if (!pushesWall && !wallIsMoving)
                {
                    this.OnWall = 0;
                    return;
                }
                // Against a still wall horizontal speed stops; a moving wall keeps it.
                if (wdx == 0f) _velocity.x = 0f;
            }
            this.prevWallObjPos = (this.wallCollider) ? this.wallCollider.transform.position : Vector3.zero;
        }

        // Touching a wall restarts the air bonus ramp.
        this.airSpeedElapsedTime = 0f;

        if (this.wallCollider.tag == "Deadly")
        {
            this.crusher = this.wallCollider;
            Die();
            return;
        }

        // Places the box beside the wall at hit x plus OnWall × half width; a left wall at x = 3
        // with half width 0.5 puts the centre at 3.5.
        this.Position(this.hitInfos.point.x + this.OnWall * this.box.bounds.extents.x, this.transform.position.y);

        // Height span for sticky paint laid during the approach; the spot is painted halfway up it
        // from the bottom corner.
        float paintExtend= this.box.bounds.size.y + CD.CeilingOffset;

        // Water aimed at the wall reads it as unpainted.
        if (paintShootAssist == PaintType.Water)
        {
            this.paint_Wall = PaintType.None;
        }
        else if (wallPaintable)
        {
            if(paintShootAssist == PaintType.BouncyPaint)
            {
               GM.PaintSpot((this.OnWall<0)?this.BoxMiddleRight:this.BoxMiddleLeft, PaintType.BouncyPaint);
                this.paint_Wall = (PaintType.BouncyPaint);
                this.Machine.ForceFireDelay(0.2f);
            }
            else if (GameManager.IsSticky(paintShootAssist))
            {
                // Sticky paint is laid only while airborne; stuck or grounded players just take
                // the assist's paint type.
                if ((this.State == PlayerState.Falling) || (this.State == PlayerState.GroundBouncing) || (this.State == PlayerState.Jumping) || (this.State == PlayerState.WallBouncing))
                {
                   GM.PaintSpot(((this.OnWall == 1)? this.BoxBottomLeft : this.BoxBottomRight) + Vector3.up * (paintExtend/2f), paintShootAssist);
                }
                this.paint_Wall = paintShootAssist;
            }
        }

        // Bouncy wall: trail on the wall side, then WallBouncing entry pushes the player away.
        if (this.paint_Wall == PaintType.BouncyPaint)
        {
            this.CurrenTrailAnchor = (this.OnWall == 1)? TrailAnchor.Left : TrailAnchor.Right;

            this.Feedback_PlayJump(PaintType.BouncyPaint, hitInfos.point);
            if (wallBounces)
            {
                TilePaint tp = this.wallCollider.GetComponent<TilePaint>();
                if (tp != null) tp.AnimateBounce();
            }
            this.State = PlayerState.WallBouncing;
        }
        else
        {
            // Otherwise horizontal speed stops against the wall.
            this._velocity.x = 0f;
            if (this.paint_Wall != PaintType.None)
            {
                if (((wasUnpainted) || (!wasTouchingWall)))
                {
                    this.Feedback_PlayLand(this.paint_Wall, this.hitInfos.point, this.wallCollider);
                }
            }
            // Probes toward the wall from just above the top corner and at the bottom corner to
            // find surface at each end; NoPaint and Bouncy colliders do not count.
            bool topStickable = GameManager.CheapSphereCast(((this.OnWall == 1) ? this.BoxTopRight : this.BoxTopLeft) + Vector3.up * (CD.CeilingOffset - 0.25f), 0.25f, Vector3.left * this.OnWall, out topHit, CD.WallMargin + this.box.bounds.size.x, GameManager.LM_COLLISIONS_NO_CROSSABLE) && ((this.topHit.collider.tag != "NoPaint") && (this.topHit.collider.tag != "Bouncy"));
            bool bottomStickable = GameManager.CheapSphereCast((this.OnWall == 1) ? this.BoxBottomRight : this.BoxBottomLeft, 0.25f, Vector3.left * this.OnWall, out bottomHit, CD.WallMargin + this.box.bounds.size.x, GameManager.LM_COLLISIONS_NO_CROSSABLE) && ((this.bottomHit.collider.tag != "NoPaint") && (this.bottomHit.collider.tag != "Bouncy"));

            // Sticky paint only holds when some end is supported or the player is grounded.
            if (GameManager.IsSticky(this.paint_Wall) && ((bottomStickable || topStickable || this.wallTopStick || this.wallBottomStick || (this.State == PlayerState.Grounded))))
            {
                // A top end with surface counts only if sticky paint is sampled there, or the
                // sticky assist paints it now; without surface, a touched ceiling supports it. The
                // bottom end below follows the same rule with the ground.
                if ((topStickable) && (this.topHit.collider.tag != "NoPaint"))
                {
                    Vector3 v1 = new Vector3(this.topHit.point.x, this.BoxMiddleTop.y - 0.25f, 0f);
                    PaintType paint = GM.GetPaintType(v1, 0.5f, 0.5f, false);

                    this.wallTopStick = (paint == PaintType.StickyPaint);
                    if ((!this.wallTopStick) && (GameManager.IsSticky(paintShootAssist)))
                    {
                        GM.PaintSpot(v1, paintShootAssist);
                        this.wallTopStick = true;
                    }
                }
                else if (this.ceilingCollider != null) this.wallTopStick = true;
                else this.wallTopStick = false;

                if ((bottomStickable) && (this.bottomHit.collider.tag != "NoPaint"))
                {
                    Vector3 v2 = new Vector3(this.bottomHit.point.x, this.BoxMiddleBottom.y + 0.25f, 0f);
                    PaintType paint = GM.GetPaintType(v2, 0.5f, 0.5f, false);

                    this.wallBottomStick = (paint == PaintType.StickyPaint);
                    if ((!wallBottomStick) && (GameManager.IsSticky(paintShootAssist)))
                    {
                        GM.PaintSpot(v2, paintShootAssist);
                        this.wallBottomStick = true;
                    }
                }
                else if (this.groundCollider != null) this.wallBottomStick = true;
                else this.wallBottomStick = false;

                // The player rides the wall if it moves.
                this.transform.parent = this.wallCollider.transform;

                if ((this.State != PlayerState.StuckToWall))
                {
                    // On first sticking, slide toward the supported end: up when the bottom is
                    // unsupported, down when the top is, each starting the void window. Entry from
                    // the ground has already started a corner window, which returns early.
                    this.State = PlayerState.StuckToWall;
                    if (AutoStick) return;
                    if ((!bottomStickable || !this.wallBottomStick))
                    {
                        this._velocity.y = CD.StuckSpeed;
                        this.StartAutoStickVoidCoroutine();
                    }
                    else if ((!topStickable || !this.wallTopStick))
                    {
                        this._velocity.y = -CD.StuckSpeed;
                        this.StartAutoStickVoidCoroutine();
                    }
                }
            }
        }
    }

    private void CheckCeiling()
    {
        // No ceiling checks while moving or facing down on a wall, or while falling in an
        // auto-stick window.
        if (this.State == PlayerState.StuckToWall && (this.Velocity.y < 0f || this.lastDirection.y < 0f))
        {
            return;
        }
        if (this.State == PlayerState.Falling && this.AutoStick) return;

        // Three upward sphere casts from the bottom of the box, each box height + CeilingOffset +
        // 1 long: from the middle and from 0.5 inside each bottom corner. Corner casts are skipped
        // on a wall side and rejected when a short downward cast at the outer top edge, starting 1
        // above the hit, finds a collider.
        bool middlebool = GameManager.CheapSphereCast(this.BoxMiddleBottom, 0.25f, Vector3.up, out this.middleHit, CD.CeilingOffset + 1f + this.box.bounds.size.y, GameManager.LM_COLLISIONS_NO_CROSSABLE) && !this.middleHit.collider.isTrigger;
        bool rightbool = (this.OnWall != -1) && GameManager.CheapSphereCast(this.BoxBottomRight + Vector3.left * 0.5f, 0.25f, Vector3.up, out this.rightHit, CD.CeilingOffset + 1f + this.box.bounds.size.y, GameManager.LM_COLLISIONS_NO_CROSSABLE) && !this.rightHit.collider.isTrigger && !GameManager.CheapSphereCast(new Vector3(this.BoxTopRight.x, this.rightHit.point.y + 1f, 0f), 0.5f, Vector3.down, out this.hitInfos, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE);
        bool leftbool = (this.OnWall != 1) && GameManager.CheapSphereCast(this.BoxBottomLeft + Vector3.right * 0.5f, 0.25f, Vector3.up, out this.leftHit, CD.CeilingOffset + 1f + this.box.bounds.size.y, GameManager.LM_COLLISIONS_NO_CROSSABLE) && !this.leftHit.collider.isTrigger && !GameManager.CheapSphereCast(new Vector3(this.BoxTopLeft.x, this.leftHit.point.y + 1f, 0f), 0.5f, Vector3.down, out this.hitInfos, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE);
        bool anyHit = middlebool || rightbool || leftbool;
        // Priority is middle, then left, then right.
        this.hitInfos = (middlebool) ? this.middleHit : (leftbool) ? this.leftHit : this.rightHit;
        // A bouncy ceiling is rejected when a collider lies within 2 units below its collider's
        // centre.
        bool validCeiling = anyHit && (this.hitInfos.collider.tag != "Bouncy" || !Physics.Raycast(this.hitInfos.collider.bounds.center, Vector3.down, 2f, GameManager.LM_COLLISIONS_NO_CROSSABLE));
        if (this.ceilingCollider && !this.ceilingCollider.enabled) this.paint_Ceiling = PaintType.None;
        bool sticksToCeiling = false;
        bool ceilingPaintRead = false;
        bool touchesCeiling = false;
        bool ceilingPaints = false;
        if (this.canShoot)
        {
            // Holding the sticky button while able to shoot paints ceilings on contact.
            ceilingPaints = (this.shootButtonPressed == InputGamepadButton.Back);
        }
        bool falseOrNearWall = (middlebool || leftbool || this.OnWall == 1) || rightbool || this.OnWall == -1;
        float hitY = this.hitInfos.point.y;
        float yvelgray = 0f;
        if (validCeiling)
        {
            if (this.ceilingCollider != this.hitInfos.collider) this.ceilingCollider = this.hitInfos.collider;
            MovingObject mo = this.ceilingCollider.GetComponentInParent<MovingObject>();
            yvelgray = mo ? mo.Delta.y : 0f;

            if ((falseOrNearWall) && (this.ceilingCollider.tag != "Deadly"))
            {
                // Within CeilingOffset of the ceiling the paint is read, and painted if requested,
                // so sticky paint grabs the player slightly before it touches.
                if (this.box.bounds.max.y >= hitY - CD.CeilingOffset)
                {
                    if (this.State != PlayerState.StuckToCeiling && ceilingPaints) GM.PaintSpot(new Vector3(this.transform.position.x, hitY, 0f), PaintType.StickyPaint);
                    this.paint_Ceiling = GM.GetPaintType(new Vector3(this.transform.position.x, hitY, 0f), this.box.bounds.size.x, 0.5f, true);
                    ceilingPaintRead = true;
                    sticksToCeiling = GameManager.IsSticky(this.paint_Ceiling);
                }
            }

            // Touching means flush while rising or while the ceiling comes down, any sticky paint,
            // or already hanging.
            if (((this.Velocity.y >= 0f || yvelgray < 0f) && (hitY - this.box.bounds.max.y < 0.01f)) || (sticksToCeiling) || GameManager.IsSticky(this.paint_Ceiling) || (this.State == PlayerState.StuckToCeiling)) touchesCeiling = true;
        }

        if (!touchesCeiling)
        {
            if ((this.State == PlayerState.StuckToCeiling)) this.State = PlayerState.Falling;
            this.paint_Ceiling = PaintType.None;
            this.ceilingCollider = null;
            return;
        }

        if (this.ceilingCollider.tag == "Deadly")
        {
            this.crusher = this.ceilingCollider;
            Die();
            return;
        }

        // Crush check: a gap under capsule width + 0.5 between ceiling hit and ground kills, e.g.
        // width 1, ground at 0, ceiling at 1.2. The ceiling is blamed unless it rises by at least
        // 0.1, in which case rising ground is.
        if (groundCollider != null)
        {
            if ((hitY - this.groundY) < (this.Capsule.bounds.size.x + 0.5f))
            {
                if (yvelgray < 0.1f)
                {
                    this.crusher = this.ceilingCollider;
                    Die();
                    return;
                }

                MovingObject groundMO = this.groundCollider.GetComponentInParent<MovingObject>();
                if ((groundMO) && (groundMO.Delta.y > 0.1f))
                {
                    this.crusher = this.groundCollider;
                    Die();
                    return;
                }
            }
        }

        // Hanging players sit CeilingOffset below the hit; others are pushed down until flush.
        if (this.State == PlayerState.StuckToCeiling | sticksToCeiling) this.Position(this.transform.position.x, hitY - this.box.bounds.size.y - CD.CeilingOffset);
        else this.Position(this.transform.position.x, hitY - this.box.bounds.size.y);

        if ((!ceilingPaintRead)) this.paint_Ceiling = GM.GetPaintType(new Vector3(this.transform.position.x, hitY, 0f), this.box.bounds.size.x + 0.5f, 0.5f, true);

        // The held sticky button makes any paintable ceiling count as sticky.
        if ((ceilingPaints) && (GM.Paintable(this.ceilingCollider)))
        {
            this.paint_Ceiling = PaintType.StickyPaint;
        }

        // Bouncy ceiling: knocked down, pushed off a wall if on one, control fade restarted,
        // unparented and set Falling.
        if (this.paint_Ceiling == PaintType.BouncyPaint)
        {
            this._velocity.y = -CD.BounceGroundImpulseY;

            if (this.State == PlayerState.StuckToWall)
            {
                this.Position(this.transform.position.x + OnWall * (CD.WallMargin + noWindInfluenceDelay), this.transform.position.y);
                this._velocity.x = OnWall * CD.BounceGroundImpulseX;
            }

            this.StopCoroutine("Coroutine_Bounce");
            this.StartCoroutine("Coroutine_Bounce", CD.BounceCtrlDelay);

            this.transform.parent = null;
            this.CurrenTrailAnchor = TrailAnchor.Top;
            this.State = PlayerState.Falling;
            this.Feedback_PlayJump(this.paint_Ceiling, this.hitInfos.point);

            if (ceilingCollider.GetComponent<TilePaint>()) ceilingCollider.GetComponent<TilePaint>().AnimateBounce();
            return;
        }
        else if ((GameManager.IsSticky(this.paint_Ceiling)) && ((falseOrNearWall) || (this.State == PlayerState.StuckToCeiling)))
        {
            // Sticky ceiling: ride it, then test each top corner for sticky paint, painting it
            // when the button is held; a known wall counts as a reason to test a corner.
            this.transform.parent = this.ceilingCollider.transform;

            bool rightCast = GameManager.CheapSphereCast(this.BoxBottomRight, 0.25f, Vector3.up, out this.rightHit, CD.CeilingOffset + 1f + this.box.bounds.size.y, GameManager.LM_COLLISIONS_NO_CROSSABLE) && !this.rightHit.collider.isTrigger;
            bool leftCast = GameManager.CheapSphereCast(this.BoxBottomLeft, 0.25f, Vector3.up, out this.leftHit, CD.CeilingOffset + 1f + this.box.bounds.size.y, GameManager.LM_COLLISIONS_NO_CROSSABLE) && !this.leftHit.collider.isTrigger;
            if (leftCast || this.wallCollider)
            {
                Vector3 pos = new Vector3(this.BoxTopLeft.x, hitY, 0f);
                PaintType paint = GM.GetPaintType(pos, 0.5f, 0.5f, false);
                this.ceilingLeftStick = (paint == PaintType.StickyPaint);
                if ((!this.ceilingLeftStick) && (ceilingPaints) && (GM.Paintable(this.leftHit.collider)))
                {
                    GM.PaintSpot(pos, PaintType.StickyPaint);
                    this.ceilingLeftStick = GameManager.IsSticky(GM.GetPaintType(pos, 0.5f, 0.5f, false));
                }
            }
            else this.ceilingLeftStick = false;

            if (rightCast || this.wallCollider)
            {
                Vector3 pos = new Vector3(this.BoxTopRight.x, hitY, 0f);
                PaintType paint = GM.GetPaintType(pos, 0.5f, 0.5f, false);
                this.ceilingRightStick = paint == PaintType.StickyPaint;

                if ((!this.ceilingRightStick) && (ceilingPaints) && (GM.Paintable(this.rightHit.collider)))
                {
                    GM.PaintSpot(pos, PaintType.StickyPaint);
                    this.ceilingRightStick = GameManager.IsSticky(GM.GetPaintType(pos, 0.5f, 0.5f, false));
                }
            }
            else this.ceilingRightStick = false;

            // On first contact: stop rising, play landing feedback, hang, and slide toward
            // support; an unsupported right end moves left, otherwise an unsupported left end
            // moves right.
            if (this.State != PlayerState.StuckToCeiling)
            {
                this._velocity.y = 0f;
                Feedback_PlayLand(this.paint_Ceiling, this.hitInfos.point, this.ceilingCollider);
                this.State = PlayerState.StuckToCeiling;
                if (AutoStick) return;
                if ((!rightCast || !this.ceilingRightStick))
                {
                    this._velocity.x = -CD.StuckSpeed;
                    this.StartAutoStickVoidCoroutine();
                }
                else if ((!leftCast || !this.ceilingLeftStick))
                {
                    this._velocity.x = CD.StuckSpeed;
                    this.StartAutoStickVoidCoroutine();
                }
            }
            return;
        }
        else if (this.State != PlayerState.StuckToWall)
        {
            // Plain bump: a descending ceiling passes on its speed times CeilingHitFactor,
            // otherwise the player drops at 2 units/s; jump is disarmed.
            if ((Velocity.y > 0f)) Feedback_PlayLand(paint_Ceiling, hitInfos.point, ceilingCollider);
            this._velocity.y = (yvelgray < 0f) ? yvelgray * CD.CeilingHitFactor : -2f;
            this.canPressJump = false;
            this.State = PlayerState.Falling;
        }
        else this._velocity.y = 0f;

        // Only hanging and bouncing leave ceiling paint set.
        this.paint_Ceiling = PaintType.None;
    }

    private void ResetRaycastHit(out UnityEngine.RaycastHit r)
    {
        // Overwrites the given hit with the static default.
        r = voidRaycastHit;
    }

    private void UpdateParenting()
    {
        if (transform.parent)
        {
            // A new parent only records its position; deltas are measured from the next frame on.
            if (this.transform.parent != this.lastParent)
            {
                this.lastParent = this.transform.parent;
                this.lastParentXY.x = this.transform.parent.position.x;
                this.lastParentXY.y = this.transform.parent.position.y;
            }
            else
            {
                float xGray = (this.transform.parent.position.x - this.lastParentXY.x);
                float yGray = (this.transform.parent.position.y - this.lastParentXY.y);

                BoxCollider bc = null;
                if (this.transform.parent.parent) bc = this.transform.parent.parent.GetComponent<BoxCollider>();
                // An airborne player leaves its parent unless the parent's own parent is a box
                // tagged ParentGroup that still contains it.
                if ((bc == null) || (bc.tag != "ParentGroup") || (!bc.bounds.Contains(transform.position)))
                {
                    if (this.State == PlayerState.Jumping || this.State == PlayerState.Falling || this.State == PlayerState.GroundBouncing || this.State == PlayerState.WallBouncing)
                    {
                        this.transform.parent = null;
                        // Momentum carry: parent movement in the direction the player already
                        // moves is added as delta / deltaTime × MovingParentSpeedFactor, clamped
                        // to ±MovingParentMaxSpeedAdd; e.g. 0.1 over 0.02 s is 5 units/s before
                        // the factor.
                        if ((yGray != 0f) && (Velocity.y != 0f) && (Mathf.Sign(yGray) == Mathf.Sign(Velocity.y))) _velocity.y = _velocity.y + Mathf.Clamp(yGray * (1f / Time.deltaTime) * CD.MovingParentSpeedFactor, -CD.MovingParentMaxSpeedAdd, CD.MovingParentMaxSpeedAdd);
                        if ((xGray != 0f) && (Velocity.x != 0f) && (Mathf.Sign(xGray) == Mathf.Sign(Velocity.x))) _velocity.x = _velocity.x + Mathf.Clamp(xGray * (1f / Time.deltaTime) * CD.MovingParentSpeedFactor, -CD.MovingParentMaxSpeedAdd, CD.MovingParentMaxSpeedAdd);
                    }
                }

                if (this.transform.parent)
                {
                    this.lastParentXY.x = this.transform.parent.position.x;
                    this.lastParentXY.y = this.transform.parent.position.y;
                }
                else this.lastParent = null;
            }
        }
    }

#region Power related stuff
    /// <summary>
    /// Grants water power, hides backpack and gun and switches the body to the power-get layer;
    /// UnlockControlAfterPower undoes these visuals and unlocks controls.
    /// </summary>
    public void GetWaterPower()
    {
        this.Machine.water = true;
        this.gettingPower = PaintType.Water;
        this.backpackAnimator.SetBool("Water", true);
        this.backpackAnimator.GetComponentInChildren<SpriteRenderer>().enabled = false;
        DisplayCanon(false);
        PlayerCamera.Instance.AdditionnalOffset = Vector2.zero;
        animator.SetLayerWeight(0, 0f);
        animator.SetLayerWeight(3, 1f); ;
        animator.SetBool("PowerGet", true);
        GameAchievements.Instance.UnlockAchievement(7);
    }

    /// <summary>
    /// Same sequence for sticky power.
    /// </summary>
    public void GetStickyPower()
    {
        this.Machine.stickyPaint = true;
        this.gettingPower = PaintType.StickyPaint;
        this.backpackAnimator.SetBool("Stickink", true);
        this.backpackAnimator.GetComponentInChildren<SpriteRenderer>().enabled = false;
        DisplayCanon(false);
        PlayerCamera.Instance.AdditionnalOffset = Vector2.zero;
        animator.SetLayerWeight(0, 0f);
        animator.SetLayerWeight(3, 1f); ;
        animator.SetBool("PowerGet", true);
        GameAchievements.Instance.UnlockAchievement(8);
    }

    /// <summary>
    /// Same sequence for bouncy power.
    /// </summary>
    public void GetBouncyPower()
    {
        this.Machine.bouncyPaint = true;
        this.gettingPower = PaintType.BouncyPaint;
        this.backpackAnimator.SetBool("Bouncink", true);
        this.backpackAnimator.GetComponentInChildren<SpriteRenderer>().enabled = false;
        DisplayCanon(false);
        PlayerCamera.Instance.AdditionnalOffset = Vector2.zero;
        animator.SetLayerWeight(0, 0f);
        animator.SetLayerWeight(3, 1f);
        animator.SetBool("PowerGet", true);
        GameAchievements.Instance.UnlockAchievement(9);
    }

    public void GiveRewardOnPowerGet_Water()
    {
        // Bursts 20 essence from the reward point and switches random idles to the cheering one.
        Essence.AddExplosion(20, this.RewardTransform.position, 120);
        this.idleCheering = true;
    }

    /// <summary>
    /// Ends whichever power pickup sequence is running.
    /// </summary>
    public void UnlockControlAfterPower()
    {
        gettingPower = PaintType.None;
        GameManager.LockControl = LockControlType.None;
        animator.SetBool("PowerGet", false);
        animator.SetLayerWeight(0, 1f);
        animator.SetLayerWeight(3, 0f); ;
        backpackAnimator.GetComponentInChildren<SpriteRenderer>().enabled = true;
        DisplayCanon(true);
    }
#endregion

    private void UpdateGunTransform()
    {
        if (!Machine.water)
        {
            return;
        }

        // Points at the target's centre when assisted, else along aimDirection.
        Vector3 direction = (aimingAssistCollider) ? (aimingAssistCollider.bounds.center - GunPosition).normalized : aimDirection;
        float angle = Vector3.Angle(Vector3.up, direction);
        // Turns the direction into a z rotation so the gun's right axis follows it: aiming right
        // gives angle 90 and rotation 0, aiming left rotation 180, straight up rotation 90.
        GunObject.transform.rotation = direction.x > 0f ? Quaternion.AngleAxis(-angle + 90f, Vector3.forward) : Quaternion.AngleAxis(angle + 90f, Vector3.forward);
        GunObject.transform.position = GunPosition;

        gunProjectileAnchor = GunObject.transform.position + direction * CD.ProjectileAnchor;

        // The line shows only with a target, unlocked controls and the post-teleport delay over.
        bool showLine = (aimingAssistCollider != null) && (GameManager.LockControl == LockControlType.None) && (State != PlayerState.Dead) && canShowLine;
        gunLine.enabled = showLine;
        if (!canShowLine) return;

        if (showLine)
        {
            gunLine.SetPosition(0, GunObject.transform.position);
            gunLine.SetPosition(1, gunLineDestination);

            if (aimingAssistCollider == null)
            {
                gunLine.startColor = c2;
                gunLine.endColor = c2;
                lineElapsedTime = 0.75f;
            }
            else
            {
                // Pulses the line's start alpha once per second; lineElapsedTime 0.75 gives
                // sin(1.5π) = −1, so a reset pulse starts fully transparent.
                float z = (Mathf.Sin(lineElapsedTime / 1f * 6.2831855f) + 1f) * 0.5f;
                lineColor = Color.Lerp(c2, c1, z);
                gunLine.startColor = lineColor;
                gunLine.endColor = c2;
                lineElapsedTime += Time.deltaTime;
                if (lineElapsedTime > 1f) lineElapsedTime = 0f;
            }
        }
        else
        {
            gunLine.startColor = c2;
            gunLine.endColor = c2;
            lineElapsedTime = 0.75f;
        }

    }
    /// <summary>
    /// Hides the aim line for 0.5 s, starting from the transparent phase.
    /// </summary>
    private IEnumerator CoroutineCanShowLine()
    {
        canShowLine = false;
        gunLine.startColor = c2;
        gunLine.endColor = c2;
        lineElapsedTime = 0.75f;
        yield return new WaitForSeconds(0.5f);
        canShowLine = true;
    }

    /// <summary>
    /// Zeroes the bullet counter every 0.25 s until coroutines are stopped.
    /// </summary>
    private IEnumerator saucefx_div_rate()
    {
        while (true)
        {
            this.__optimRate = 0;
            yield return new WaitForSeconds(0.25f);
        }
    }

    private void UpdateSauceMachine()
    {
        if ((!Machine.water) || (State == PlayerState.Dead))
        {
            return;
        }

        RaycastHit raycastHit = new RaycastHit();
        // The aim ray reaches as far as the visible world width at the player's depth.
        viewVector1.z = viewVector2.z = -PlayerCamera.Instance.transform.position.z;
        float distance = PlayerCamera.Instance.Camera.ViewportToWorldPoint(viewVector1).x - PlayerCamera.Instance.Camera.ViewportToWorldPoint(viewVector2).x;

        // A target is taken when the ray hits an enabled, aim-assisted collider that is on screen;
        // star fill triggers count only while stars are held.
        if ((distance > 0f) && Physics.Raycast(GunPosition, this.aimDirection, out raycastHit, distance, GameManager.LM_AIM_OBSTRUCTION) && (raycastHit.collider.enabled) && (GM.IsLayerInMask(raycastHit.collider, GameManager.LM_ALL_AIM_ASSISTED)) && (GM.IsSphereOnScreen(raycastHit.collider.transform.position, raycastHit.collider.bounds.extents.x)) && ((raycastHit.collider.tag != "StarFillTrigger") || (GM.StarManager.CurrentScore != 0)))
        {
            if (AimingAssistCollider != raycastHit.collider)
            {
                AimingAssistCollider = raycastHit.collider;
                gunLine.startColor = c2;
                gunLine.endColor = c2;
                lineElapsedTime = 0.75f;
                reticule.Play((AimingAssistCollider.tag == "StarFillTrigger") ? "TargetOnStar" : "TargetOn");
            }

            // Each frame the target is seen restarts its keep timer.
            StopCoroutine("Coroutine_KeepTarget");
            StartCoroutine("Coroutine_KeepTarget");
        }
        else
        {
            if (AimingAssistCollider)
            {
                // A target no longer on the ray is dropped when disabled, when the keep timer ran
                // out and the ray misses it or stars ran out, when aim drifts TargetMaxAngle away,
                // or when the stick is centred off a geyser.
                if (!AimingAssistCollider.enabled || (!keepTarget && ((raycastHit.collider != AimingAssistCollider) || ((AimingAssistCollider.tag == "StarFillTrigger") && (GM.StarManager.CurrentScore == 0)))) || Vector3.Angle(aimDirection, (AimingAssistCollider.transform.position - GunPosition).normalized) >= CD.TargetMaxAngle || ((leftJoystickAxis == Vector2.zero) && (State != PlayerState.OnGeyser)))
                {
                    AimingAssistCollider = null;
                }
            }
        }

        if (!AimingAssistCollider)
        {
            reticule.Play("Hidden");
        }

        if (AimingAssistCollider)
        {
            reticule.transform.position = AimingAssistCollider.bounds.center;
            // The line end lies along the gun's right axis, capped at 10 units.
            this.gunLineDestination = GunPosition + GunObject.transform.right * Mathf.Min(10f, Vector3.Distance(AimingAssistCollider.bounds.center, GunPosition));
        }

        if ((canShoot) && (shootButtonPressed != InputGamepadButton.None))
        {
            //Check if its a star or a splash attack
            if ((!AimingAssistCollider) || (AimingAssistCollider.tag != "StarFillTrigger"))
            {
                // A normal shot resets the star delay to its maximum.
                shootSarsDelay = CD.StarShootMaxDelay;
                PaintBullet bullet = Machine.Fire((AimingAssistCollider) ? ((AimingAssistCollider.bounds.center - GunPosition).normalized) : aimDirection, shootButtonPressed);
                if (bullet)
                {
                    if (AimingAssistCollider) bullet.Target = AimingAssistCollider;
                    this.PlayGunParticles(bullet.PaintType);

                    this.__optimRate = this.__optimRate + 1;

                    this.remanentAssist = bullet.PaintType;
                    // The fired paint may still assist a wall contact for WallRemInputDelay
                    // seconds.
                    this.remanentElapsed = CD.WallRemInputDelay;
                }
            }
            else
            {
                if (((shootButtonPressed == InputGamepadButton.AltAction) || (shootButtonPressed == InputGamepadButton.Back) || (shootButtonPressed == InputGamepadButton.Menu)) && (canShootStars) && (GM.StarManager.CurrentScore != 0))
                {
                    Essence damager = Essence.Spawn(this.GunObject.transform.position, true);
                    damager.target = AimingAssistCollider.GetComponentInParent<Rigidbody>();

                    // Stars spent rise as the delay shrinks: 1 + floor((1 − t) × 4), t placing the
                    // delay between min and max; the maximum delay spends 1 star, the minimum 5.
                    int sarcount = 1 + (int)((1f - Mathf.InverseLerp(CD.StarShootMinDelay, CD.StarShootMaxDelay, shootSarsDelay)) * 4f);
                    StarFillTrigger.Instance.StarCount -= GM.StarManager.Add(-sarcount);
                    GM.AudioManager.PlayFX(GD.SoundData.StarCollect);

                    // Blocks star shots for the current delay, then shortens it.
                    StartCoroutine(this.Coroutine_ShootStarDelay());
                }
            }
        }
        else shootSarsDelay = CD.StarShootMaxDelay;
    }

    private void UpdateParticles()
    {
        if ((trail != null) && (trail.activeInHierarchy))
        {
            // Keeps the active trail on its anchor point every frame.
            trail.transform.position = (_trailAnchor == TrailAnchor.Bottom) ? BoxMiddleTop : (_trailAnchor == TrailAnchor.TopStuck) ? BoxMiddleTop + Vector3.up * CD.CeilingOffset : (_trailAnchor == TrailAnchor.Left) ? BoxMiddleLeft : (_trailAnchor == TrailAnchor.Right) ? BoxMiddleRight : (_trailAnchor == TrailAnchor.Middle) ? BoxCenter : BoxMiddleBottom;
        }
    }

    public bool KeepAnimSpeedToOne
    {
        get { return this._keepAnimSpeedToOne; }
        set { this._keepAnimSpeedToOne = value; }
    }

    public void UpdateAnimation()
    {
        if ((State == PlayerState.Dead) || (GameManager.LockControl == LockControlType.FreezeAll))
        {
            GunObject.Play("Idle");
            animator.SetFloat("AnimationSpeed", 0f);
            return;
        }
        float horizontalSpeed = Mathf.Abs(Velocity.x);
        float verticalSpeed = Mathf.Abs(Velocity.y);
        // Playback speed is 1 + 0.5 × speed / RunSpeed, using vertical speed on a wall; e.g. half
        // RunSpeed gives 1.25. Sticky ground or KeepAnimSpeedToOne keep it at 1.
        animator.SetFloat("AnimationSpeed", !this.KeepAnimSpeedToOne && (GameManager.LockControl != LockControlType.FreezeAll) && (paint_Ground != PaintType.StickyPaint) ? 1f + 0.5f * ((State == PlayerState.StuckToWall) ? verticalSpeed / CD.RunSpeed : horizontalSpeed / CD.RunSpeed) : 1f);
        GunObject.Play((Machine.RequestedShootAvailable(shootButtonPressed)) ? "Shoot" : "Idle");

        // During a pickup the sprite frame is swapped for its reskinned version every frame; water
        // has no reskin case.
        if (gettingPower != PaintType.None)
        {
            switch (gettingPower)
            {
                case PaintType.BouncyPaint:
                    this.SpriteRenderer.sprite = this.CD.PowerGetReskin_Bouncy.GetReskinedSprite(this.SpriteRenderer.sprite);
                    break;
                case PaintType.StickyPaint:
                    this.SpriteRenderer.sprite = this.CD.PowerGetReskin_Sticky.GetReskinedSprite(this.SpriteRenderer.sprite);
                    break;
            }
        }
        else switch (State)
            {
                case PlayerState.Grounded:
                    animator.SetFloat("HorizontalVelocity", horizontalSpeed);
                    animator.SetFloat("VerticalVelocity", Velocity.y);
                    animator.SetBool("StickyGround", paint_Ground == PaintType.StickyPaint);
                    // Moving cancels idling and input or a lock holds the idle timers at zero;
                    // only true stillness plays idle layer 4.
                    if (Velocity != Vector3.zero)
                    {
                        idleTime = idleTime_sonic = 0f;
                        animator.SetLayerWeight(4, 0f);
                        animator.SetLayerWeight(0, 1f);
                    }
                    else if ((GameManager.LockControl != LockControlType.None) || (leftJoystickAxis != Vector2.zero) || (shootButtonPressed != InputGamepadButton.None)) idleTime = idleTime_sonic = 0f;
                    else
                    {
                        animator.SetLayerWeight(4, 1f);
                        animator.SetLayerWeight(0, 0f); 
                        idleTime = idleTime + Time.deltaTime;
                        idleTime_sonic = idleTime_sonic + Time.deltaTime;
                        // After sonicDelay of stillness Idle3 plays once. Each random idle before
                        // then pushes that clock 2 s further and draws a new delay between
                        // idleMinDelay and idleMaxDelay; after a long idle, stillness again clears
                        // layer 4.
                        if (idleTime_sonic > this.CD.sonicDelay)
                        {
                            if (!playingSonic)
                            {
                                animator.Play("Idle3", 4);
                                playingSonic = true;
                            }
                        }
                        else if (idleTime > idleMax)
                        {
                            animator.Play(this.idleCheering ? "Idle1" : "Idle2", 4);
                            idleTime = 0f;
                            idleMax = UnityEngine.Random.Range(CD.idleMinDelay, CD.idleMaxDelay);
                            idleTime_sonic = idleTime_sonic + 2f;
                        }
                        else if(playingSonic)
                        {
                            animator.Play("Empty", 4);
                            playingSonic = false;
                        }
                    }
                   
                    break;

                case PlayerState.Jumping:
                    animator.SetFloat("HorizontalVelocity", horizontalSpeed);
                    animator.SetFloat("VerticalVelocity", Velocity.y);
                    // Shows the bounce pose when a jump left a wall and the player has since
                    // turned from the jump direction.
                    animator.SetBool("Bouncing", ((jumpOrientation != 0) && (jumpOrientation != lastDirection.x)));
                    break;

                case PlayerState.Falling:
                    animator.SetFloat("HorizontalVelocity", horizontalSpeed);
                    animator.SetFloat("VerticalVelocity", Velocity.y);
                    // A fall still moving up shows the bounce pose.
                    animator.SetBool("Bouncing", (Velocity.y > 0f));
                    break;

                case PlayerState.StuckToWall:
                    animator.SetFloat("VerticalVelocity", Velocity.y);
                    animator.SetBool("FacingDown", (lastDirection.y < 0f));
                    break;

                case PlayerState.StuckToCeiling:
                    animator.SetFloat("HorizontalVelocity", horizontalSpeed);
                    break;

                case PlayerState.WallBouncing:
                case PlayerState.GroundBouncing:
                    animator.SetFloat("HorizontalVelocity", horizontalSpeed);
                    animator.SetFloat("VerticalVelocity", Velocity.y);
                    break;
            }
    }

    public void PlayAnim(string anim)
    {
        animator.Play(anim);
    }

    public void FreezeAnim(bool freeze)
    {
        animator.enabled = !freeze;
    }

    public void OnTriggerEnter(Collider col)
    {
        if (cheatFly) return;
        if (State == PlayerState.Dead) return;

        // Hazard, geyser and wind tags are handled on the entry frame through OnTriggerStay;
        // entering GM.gameObject's trigger cancels the out-of-bounds countdown.
        if ((col.tag == "Deadly") || (col.tag == "WaterGeyser") || (col.tag == "NoWind") || (col.tag == "Wind") || (col.tag == "Laser")) OnTriggerStay(col);
        else if (col.gameObject == GM.gameObject && !cheatFly) StopCoroutine("Coroutine_OutOfBounds");
    }

    public void OnTriggerStay(Collider col)
    {
        if (cheatFly) return;
        if (State == PlayerState.Dead) return;

        // Entry starts the ride: rising, or deeper than 1 unit below the top, counts as from
        // below; otherwise the bob starts at its low point. A rider from above that leaves the
        // summit zone becomes a from-below rider.
        if (col.tag == "WaterGeyser")
        {
            if (State != PlayerState.OnGeyser)
            {
                State = PlayerState.OnGeyser;
                currentGeyser = col;
                if ((Velocity.y > 0f) || (BoxMiddleBottom.y < (currentGeyser.bounds.max.y - 1f))) geyserfromBottom = true;
                else geyserCycleStart = -Mathf.PI / 2f;
            }
            else if ((!geyserfromBottom) && (!OnGeyserSummit)) geyserfromBottom = true;
        }
        else if (col.tag == "Deadly")
        {
            // Liquid and chaser deaths are remembered for the surface splash.
            if ((col.GetComponent<Liquid>()) || (col.GetComponent<Chaser>())) killedByLiquid = col;
            Die();
        }
        else if (col.tag == "Laser")
        {
            if (col.GetComponent<Laser>().IsDeadly) Die();
        }
        else if (col.tag == "PaintBullet")
        {
            // Enemy water hitting a stuck player blocks shooting for NoShootDelay.
            if (((State == PlayerState.StuckToCeiling) || (State == PlayerState.StuckToWall)) && (col.GetComponent<PaintBullet>().PaintType == PaintType.Water) && (col.GetComponent<PaintBullet>().Sender.tag == "Enemy"))
            {
                StopCoroutine("Coroutine_CantShoot");
                StartCoroutine("Coroutine_CantShoot");
            }
        }
        else if (col.tag == "NoWind")
        {
            // First frame in a NoWind trigger: wind is dropped and ambience faded, instantly when
            // controls are locked.
            if (noWindZone == false)
            {
                noWindZone = true;
                _windZone = null;
                GM.AudioManager.VolumeFade(MusicLayerID.AMBIANCE1, 0f, GameManager.LockControl == LockControlType.None ? .5f : 0f);

                if (col.GetComponent<Cover>().playInsideAmbiance)
                {
                    GM.AudioManager.VolumeFade(MusicLayerID.AMBIANCE2, GM.AudioManager.GetVolumeofSet(MusicLayerID.AMBIANCE1), GameManager.LockControl == LockControlType.None ? .5f : 0f);
                }
            }
        }
        else if ((col.tag == "Wind") && (!noWindZone))
        {
            // Any wind contact cancels a pending exit, so overlapping zones keep the player in
            // wind.
            StopCoroutine("Coroutine_LeaveWind");
            if (_windZone != col)
            {
                _windZone = col;
                windDirection = Mathf.Sign(_windZone.transform.right.x);
                // Wind particles turn 180° about the up axis for rightward wind.
                if (windDirection > 0f) wind_particles.transform.localRotation = Quaternion.AngleAxis(180f, Vector3.up) * CD.ParticlesWind.transform.localRotation;

                GM.AudioManager.VolumeFade(MusicLayerID.AMBIANCE0, GM.AudioManager.GetVolumeofSet(MusicLayerID.AMBIANCE0), 0.5f);
                GM.AudioManager.VolumeFade(MusicLayerID.AMBIANCE1, 0f, 0.5f);
                // A new zone pushes at once, with no delay.
                noWindInfluenceElapsed = noWindInfluenceDelay;
            }
        }
    }

    public void OnTriggerExit(Collider col)
    {
        if (cheatFly) return;
        if (State == PlayerState.Dead) return;

        if (col.gameObject == GM.gameObject && !cheatFly)
        {
            // Leaving GM.gameObject's trigger kills the player after 0.5 s unless it is entered
            // again.
            StartCoroutine("Coroutine_OutOfBounds");
        }
        else if (col.tag == "WaterGeyser")
        {
            // Leaving from the summit falls; a from-below rider is launched with GeyserOutImpulse.
            if (geyserfromBottom == false) State = PlayerState.Falling;
            else if (State != PlayerState.Jumping)
            {
                _velocity.y = CD.GeyserOutImpulse;
                State = PlayerState.Jumping;
                canPressJump = false;
            }
        }
        else if (col.tag == "NoWind")
        {
            noWindZone = false;
        }
        else if ((col.tag == "Wind") && (!noWindZone) && (_windZone == col))
        {
            // Wind is cleared at the end of the frame; a wind trigger callback before then stops
            // this coroutine and keeps the player in wind.
            StopCoroutine("Coroutine_LeaveWind");
            StartCoroutine("Coroutine_LeaveWind");
        }
    }

    public void OnCheckpoint(Checkpoint checkpoint)
    {
        // Every checkpoint reached becomes the respawn position and facing.
        this.lastCheckpoint = checkpoint;
        this.initialPosition = checkpoint.PlayerPosition;
        this.initialDirection = checkpoint.transform.right;
    }

    private IEnumerator Coroutine_SprintFactor()
    {
        while (true)
        {
            // Per frame: airborne in wind with unsteady input drops sprint straight to 1.
            // Otherwise sprint rises by SprintAcceleration per second, up to CD.SprintFactor,
            // while the relevant axis is held (vertical on a wall, horizontal elsewhere), and
            // sinks back to 1 when it is released; e.g. acceleration 2 over 0.25 s adds 0.5.
            bool steadyInput;

            if (this.State == PlayerState.StuckToWall)
            {
                steadyInput = (this.leftJoystickAxis.y != 0f) && ((this.oldLeftJoyDir.y == this.leftJoystickSign.y));
            }
            else steadyInput = (this.leftJoystickAxis.x != 0f) && ((this.oldLeftJoyDir.x == this.leftJoystickSign.x));

            if ((!steadyInput) && (this.State != PlayerState.Grounded) && (this.State != PlayerState.StuckToWall) && (this.State != PlayerState.StuckToCeiling) && (this.OnWind)) this._sprintFactor = 1f;
            else this._sprintFactor = (this.State == PlayerState.StuckToWall) ? ((this.leftJoystickAxis.y != 0f) ? Mathf.Min(this._sprintFactor + Time.deltaTime * CD.SprintAcceleration, CD.SprintFactor) : Mathf.Max(this._sprintFactor - Time.deltaTime * CD.SprintAcceleration, 1f)) : ((this.leftJoystickAxis.x != 0f) ? Mathf.Min(this._sprintFactor + Time.deltaTime * CD.SprintAcceleration, CD.SprintFactor) : Mathf.Max(this._sprintFactor - Time.deltaTime * CD.SprintAcceleration, 1f));
            yield return 0;
        }
    }

    private IEnumerator Coroutine_LeaveWind()
    {
        yield return new WaitForEndOfFrame();
        this._windZone = null;
        GM.AudioManager.VolumeFade(MusicLayerID.AMBIANCE0, 0f, 0.5f);
        GM.AudioManager.VolumeFade(MusicLayerID.AMBIANCE1, GM.AudioManager.GetVolumeofSet(MusicLayerID.AMBIANCE1), 0.5f);
    }

    private IEnumerator Coroutine_StateDead()
    {
        // Waits DeathDelay − 0.5 s, fades out over the last 0.5 s and resets the game once the
        // fade ends.
        GM.GameGUI.IngameMenuInputLocked = true;
        PlayerCamera.Instance.PlayDeathEffect();
        yield return new WaitForSeconds(CD.DeathDelay - 0.5f);
        HUD.Instance.ScreenFadeOut(0.5f);
        while (HUD.Instance.Fading)
        {
            yield return 0;
        }
        GM.ResetGame();
    }
#region OutOfBounds
    private IEnumerator Coroutine_OutOfBounds()
    {
        yield return new WaitForSeconds(0.5f);
        Die();
    }
#endregion
#region FallToJump
    private IEnumerator Coroutine_JumpNoGround()
    {
        // Closes the coyote window after JumpNoGroundDelay.
        yield return new WaitForSeconds(CD.JumpNoGroundDelay);
        canJumpOutOfground = false;
    }
#endregion
#region Geyser
    private IEnumerator Coroutine_OnGeyser()
    {
        float srt = 0f;

        while (true)
        {
            // A disabled geyser drops its rider.
            if ((State == PlayerState.OnGeyser) && (!currentGeyser.enabled)) State = PlayerState.Falling;

            if (State == PlayerState.OnGeyser)
            {
                // With no horizontal input the rider drifts toward the geyser centre at rate 2 per
                // second.
                if (this.leftJoystickAxis.x == 0f) this.Position(Mathf.Lerp(transform.position.x, this.currentGeyser.bounds.center.x, Time.deltaTime * 2f), transform.position.y);
                // At the summit the player bobs 0.5 below the top ±0.25 at 4 radians per second.
                // Below it srt is held at geyserCycleStart / 4, so the bob starts at that phase;
                // −π/2 gives the low point 0.75 below the top.
                if (OnGeyserSummit)
                {
                    srt = srt + Time.deltaTime;
                    Position(transform.position.x, currentGeyser.bounds.max.y - 0.5f + Mathf.Sin(srt * 4f) * 0.25f);
                }
                else srt = geyserCycleStart / 4f;
            }
            yield return 0;
        }
    }
#endregion
#region AutoStickCorner
    /// <summary>
    /// Started by name so a restart stops the running window first; StopCoroutine with a name only
    /// stops coroutines started with that name.
    /// </summary>
    public void StartAutoStickCornerCoroutine()
    {
        StopCoroutine("Coroutine_AutoStickCorner");
        StartCoroutine("Coroutine_AutoStickCorner", CD.NoStickDelay);
    }

    public void StartAutoStickVoidCoroutine()
    {
        StopCoroutine("Coroutine_AutoStickVoid");
        StartCoroutine("Coroutine_AutoStickVoid", CD.NoStickDelay_Short);
    }

    private IEnumerator Coroutine_AutoStickCorner(float delay)
    {
        // The corner flag lasts delay seconds, and jump stays disarmed throughout.
        autoStickCorner = true;
        StartCoroutine(Coroutine_AutoStick_JumpDisable());
        yield return new WaitForSeconds(delay);
        autoStickCorner = false;
    }

    private IEnumerator Coroutine_AutoStickVoid(float delay)
    {
        // The void flag lasts delay seconds.
        autoStickVoid = true;
        yield return new WaitForSeconds(delay);
        autoStickVoid = false;
    }

    private IEnumerator Coroutine_AutoStick_JumpDisable()
    {
        while (autoStickCorner)
        {
            canPressJump = false;
            yield return 0;
        }
    }
#endregion

#region ShootSystem
    private IEnumerator Coroutine_CantShoot()
    {
        canShoot = false;
        yield return new WaitForSeconds(CD.NoShootDelay);
        canShoot = true;
    }

    private IEnumerator Coroutine_KeepTarget()
    {
        keepTarget = true;
        yield return new WaitForSeconds(CD.KeepTargetDelay);
        keepTarget = false;
    }
#endregion

#region Bounce
    private IEnumerator Coroutine_Bounce(float bounceDelay)
    {
        // Ramps bounceControl from 0 to 1 over bounceDelay; e.g. with delay 0.5 it is 0.5 after
        // 0.25 s. A player still bouncing at the end becomes Falling.
        float bounceControll = bounceDelay;

        while (bounceControll > 0f)
        {
            bounceControll = bounceControll - Time.deltaTime;
            bounceControl = 1f - (bounceControll / bounceDelay);
            yield return 0;
        }

        this.bounceControl = 1f;

        if (this.State == PlayerState.GroundBouncing || this.State == PlayerState.WallBouncing) this.State = PlayerState.Falling;
    }

    private IEnumerator Coroutine_AutoStickyPaintOnGround()
    {
        while (true)
        {
            // Grounded, moving and holding sticky with aim beyond 110° from up paints a spot one
            // unit ahead of the feet every FireDelayMin seconds.
            if (((State == PlayerState.Grounded) && (shootButtonPressed == InputGamepadButton.Back) && (leftJoystickAxis.x != 0f) && (Vector3.Angle(this.aimDirection, Vector3.up) >= 110f)))
            {
                GM.PaintSpot(this.BoxMiddleBottom + Vector3.right * this.leftJoystickSign.x, PaintType.StickyPaint);
                yield return new WaitForSeconds(CD.FireDelayMin);
            }
            yield return 0;
        }
    }
#endregion

    private IEnumerator Coroutine_ShootStarDelay()
    {
        canShootStars = false;
        yield return new WaitForSeconds(shootSarsDelay);
        // After each star shot the delay shrinks by StarShootDelayDecrease, down to
        // StarShootMinDelay.
        shootSarsDelay = Mathf.Max(shootSarsDelay - CD.StarShootDelayDecrease, CD.StarShootMinDelay);
        canShootStars = true;
    }
#region ParticleSystems
    private IEnumerator Coroutine_GeyserParticles()
    {
        while (true)
        {
            // Sprays water every 0.2 s while riding a geyser.
            if (State == PlayerState.OnGeyser)
            {
                this.PlayWaterGeyserParticles();
                yield return new WaitForSeconds(0.2f);
            }
            yield return 0;
        }
    }

    private IEnumerator Coroutine_WallScratchParticles()
    {
        while (true)
        {
            // Sprays scratch particles on the wall side every 0.1 s while airborne against a wall,
            // tinted by the wall paint.
            if ((TouchesWall) && ((State == PlayerState.Falling) || (State == PlayerState.GroundBouncing) || (State == PlayerState.Jumping) || (State == PlayerState.WallBouncing)))
            {
                this.PlayScratchOnPaintParticles(paint_Wall, (this.BoxCenter - this.OnWall * box.bounds.extents.x * Vector3.right));
                yield return new WaitForSeconds(0.1f);
            }
            yield return 0;
        }
    }

    private IEnumerator Coroutine_WindParticles()
    {
        while (true)
        {
            // Wind particles emit only in wind and follow the top middle of the box.
            wind_particles_em.enabled = OnWind;
            wind_particles.transform.position = BoxMiddleTop;
            yield return 0;
        }
    }
#endregion

#region Feedbacks
    public void Feedback_ShakeCamera()
    {
        PlayerCamera.Instance.Shake(CD.PowerShakeParameters);
    }

    public void Feedback_PlayFootStep()
    {
        if (GameManager.LockControl == LockControlType.FreezeAll)
        {
            return;
        }
        // Bare ground picks metal steps for Grid or crossable colliders, a no-paint step for
        // NoPaint and a plain step otherwise; painted ground plays paint-coloured steps.
        if (paint_Ground == PaintType.None)
        {
            if (groundCollider)
            {
                if (groundCollider.tag == "Grid" || groundCollider.gameObject.layer == GameManager.LAYER_CROSSABLE)
                {
                    GD.FeedbackData.PlayerFootStep_Metal.Play(transform.position, transform.parent);
                    return;
                }
                if (groundCollider.tag == "NoPaint")
                {
                    GD.FeedbackData.PlayerFootStep_NoPaint.Play(transform.position, transform.parent);
                    return;
                }
                GD.FeedbackData.PlayerFootStep.Play(transform.position, transform.parent);
            }
            return;
        }

        FeedbackObject feedObj = GD.FeedbackData.PlayerFootStep_Paint.Play(transform.position, transform.parent);
        if (!feedObj) return;

        feedObj.GetParticleSystem(0).startColor = GD.GetPaintColor(this.paint_Ground);
    }

    public void Feedback_PlayLand(PaintType paintType, Vector3 position, Collider landCol)
    {
        if (GameManager.LockControl == LockControlType.FreezeAll || gettingPower != PaintType.None)
        {
            return;
        }

        // Painted surfaces play paint-coloured dust; bare ones pick metal, cancel or plain by tag
        // and layer. Effects attach to the ceiling when there is one, else to the parent, so they
        // move with it.
        if (paintType != PaintType.None)
        {
            FeedbackObject feedObj = GD.FeedbackData.PlayerLand_Paint.Play(position, ceilingCollider ? ceilingCollider.transform : transform.parent);
            if (!feedObj) return;
            feedObj.GetParticleSystem(0).startColor = GD.GetPaintColor(paintType);
            return;
        }

        if (landCol.tag == "Grid" || landCol.gameObject.layer == GameManager.LAYER_CROSSABLE)
        {
            GD.FeedbackData.PlayerLand_Metal.Play(position, ceilingCollider ? ceilingCollider.transform : transform.parent);
            return;
        }

        if (landCol.tag == "NoPaint")
        {
            GD.FeedbackData.PlayerLand_Cancel.Play(position, ceilingCollider ? ceilingCollider.transform : transform.parent);
            return;
        }

        GD.FeedbackData.PlayerLand.Play(position, ceilingCollider ? ceilingCollider.transform : transform.parent);
    }

    public void Feedback_PlayJump(PaintType paintType, Vector3 position)
    {
        // The sound is set up for every jump, but in Falling only bouncy jumps go on to trail and
        // dust.
        if (paintType == PaintType.BouncyPaint) CD.BounceSound.Setup(audioSource);
        else CD.JumpSound.Setup(audioSource);

        if ((this.State == PlayerState.Falling) && (paintType != PaintType.BouncyPaint)) return;

        trail = trailPool.Play(paintType);

        if (paintType != PaintType.None)
        {
            // Dust is suppressed within 0.1 s of the last landing or stick.
            if (canPlayJumpFeedback)
            {
                FeedbackObject feedObj = GD.FeedbackData.PlayerJump_FromPaint.Play(position, ceilingCollider ? ceilingCollider.transform : transform.parent);
                if (feedObj) feedObj.GetParticleSystem(0).startColor = GD.GetPaintColor(paintType);
            }

            trail.transform.position = (_trailAnchor == TrailAnchor.Bottom) ? BoxMiddleTop : (_trailAnchor == TrailAnchor.TopStuck) ? BoxMiddleTop + Vector3.up * CD.CeilingOffset : (_trailAnchor == TrailAnchor.Left) ? BoxMiddleLeft : (_trailAnchor == TrailAnchor.Right) ?  BoxMiddleRight : (_trailAnchor == TrailAnchor.Middle) ? BoxCenter : BoxMiddleBottom;
        }
        else
        {
            if (canPlayJumpFeedback) GD.FeedbackData.PlayerJump_NoPaint.Play(position, ceilingCollider ? ceilingCollider.transform : transform.parent);
            trail.transform.position = BoxMiddleBottom;
        }
    }

    private IEnumerator Coroutine_CanPlayJumpFeedback()
    {
        // Dust cooldown opened on each landing or stick.
        canPlayJumpFeedback = false;
        yield return new WaitForSeconds(0.1f);
        canPlayJumpFeedback = true;
    }

    public void Feedback_PlayPaddle()
    {
        if (GameManager.LockControl != LockControlType.None)
        {
            return;
        }
        // Paddle dust in the colour of the paint under the player, at the wall side, the feet or
        // just above the head.
        PaintType paint = (State == PlayerState.StuckToWall) ? paint_Wall : (State == PlayerState.Grounded) ? paint_Ground : paint_Ceiling;
        if (paint != PaintType.None)
        {
            FeedbackObject feedObj = GD.FeedbackData.PlayerPaddle.Play((State == PlayerState.StuckToWall) ? (BoxCenter - OnWall * box.bounds.extents.x * Vector3.right) : (State == PlayerState.Grounded) ? transform.position : BoxMiddleTop + Vector3.up * CD.CeilingOffset, transform.parent);
            if (!feedObj) return;
            feedObj.GetParticleSystem(0).startColor = GD.GetPaintColor(paint);
        }
    }

    public void PlayScratchParticles(Vector3 position)
    {
        ParticleSystem part = Instantiate(CD.ParticlesPlayerScratch, position, Quaternion.identity);
        // Scratch particles follow the wall when the player has no parent, and are destroyed after
        // their duration, lifetime and another 0.1 s.
        part.transform.parent = ((transform.parent == null) && TouchesWall) ? wallCollider.transform : transform.parent;
        Destroy(part.gameObject, part.duration + part.startLifetime + noWindInfluenceDelay);
    }

    public void PlayScratchOnPaintParticles(PaintType paintType, Vector3 position)
    {
        if (paintType == PaintType.None) PlayScratchParticles(position);
        else
        {
            ParticleSystem part = Instantiate(CD.ParticlesPlayerScratchPaint, position, Quaternion.identity);
            part.startColor = GD.GetPaintColor(paintType);
            part.transform.parent = ((transform.parent == null) && TouchesWall) ? wallCollider.transform : transform.parent;
            Destroy(part.gameObject, part.duration + part.startLifetime + noWindInfluenceDelay);
        }
    }

    public ParticleSystem PlayWaterGeyserParticles()
    {
        // Water spray on the aiming side, parented to the player.
        ParticleSystem part = Instantiate(CD.ParticlesWaterGeyser, (aimDirection.x > 0f) ? BoxMiddleRight : BoxMiddleLeft, Quaternion.identity);
        part.transform.parent = transform;
        Destroy(part.gameObject, part.duration + part.startLifetime + noWindInfluenceDelay);
        return part;
    }

    public void PlayGunParticles(PaintType paintType)
    {
        FeedbackObject feedObj = GD.FeedbackData.PlayerGunShot.Play(gunProjectileAnchor, transform);
        if (!feedObj) return;

        ParticleSystem part = feedObj.GetParticleSystem(0);
        // Water shots use the water material; other paints use the bullet material tinted with the
        // paint colour.
        if (paintType == PaintType.Water) part.GetComponent<Renderer>().material = GD.WaterBulletMaterial;
        else
        {
            part.GetComponent<Renderer>().material = GD.BulletMaterial;
            part.startColor = GD.GetPaintColor(paintType);
        }
    }
#endregion

    public bool getButton(InputGamepadButton button)
    {
        // Tries to set up the gamepad layer when missing; if that still fails, false is returned
        // without checking the keyboard.
        if (InputGamePadMgr.rewired == null)
            InputGamePadMgr.SetupRewired();
        if (InputGamePadMgr.rewired == null)
            return false;

        if (InputGamePadMgr.rewired.GetButton((InputGamePadMgr.GamePadToRewired(button)))) return true;
        // Keyboard fallback: Action uses Jump, Back uses Red, AltAction Blue, Menu Yellow, Start
        // and Select Pause, RB right Alt or AltGr, LB left Alt.
        if (button == InputGamepadButton.Action)
        {
            if (Input.GetKey(Jump)) return true;
        }
        else
        if (button == InputGamepadButton.Back)
        {
            if (Input.GetKey(Red)) return true;
        }
        else
        if (button == InputGamepadButton.AltAction)
        {
            if (Input.GetKey(Blue)) return true;
        }
        else
        if (button == InputGamepadButton.Menu)
        {
            if (Input.GetKey(Yellow)) return true;
        }
        else
        if (button == InputGamepadButton.Start)
        {
            if (Input.GetKey(Pause)) return true;
        }
        else
        if (button == InputGamepadButton.Select)
        {
            if (Input.GetKey(Pause)) return true;
        }
        else
        if (button ==InputGamepadButton.RB)
        {
            if (Input.GetKey(KeyCode.AltGr) || Input.GetKey(KeyCode.RightAlt)) return true;
        }
        else
        if (button == InputGamepadButton.LB)
        {
            if (Input.GetKey(KeyCode.LeftAlt))return true;
        }
        return false;
    }
    public static float GetAxisRaw(string AxisName)
    {
        if (InputGamePadMgr.rewired == null)
            InputGamePadMgr.SetupRewired();
        if (InputGamePadMgr.rewired == null)
            return 0f;

        // Only Horizontal and Vertical get past this line; every other axis name is answered by
        // the gamepad layer.
        if (AxisName != "Horizontal" && AxisName != "Vertical") return InputGamePadMgr.rewired.GetAxisRaw(InputGamePadMgr.GamePadToRewired(AxisName));

        // On Mac the keyboard axes come from input axes with an _OSX suffix, plus _QW unless the
        // language is French and WASD is not forced.
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXWebPlayer)
        {
            // Mac
            if (AxisName == "DPadY")
            {
                if (Input.GetKey(KeyCode.JoystickButton5)) return 1f;
                if (Input.GetKeyDown(KeyCode.JoystickButton6)) return -1f;
                return 0f;
            }
            else if (AxisName == "DPadX")
            {
                if (Input.GetKey(KeyCode.JoystickButton8)) return 1f;
                if (Input.GetKeyDown(KeyCode.JoystickButton7)) return -1f;
                return 0f;
            }
            else return Input.GetAxisRaw(AxisName + "_OSX" + ((LanguageMgr.GetLangEnum() != GameLanguages.French || InputGamePadMgr.ForceWASD) && ((AxisName == "Vertical") || (AxisName == "Horizontal")) ? "_QW" : string.Empty));
        }
        else if ((Application.platform == RuntimePlatform.WindowsPlayer) || (Application.platform == RuntimePlatform.WindowsEditor) || (Application.platform == RuntimePlatform.WindowsWebPlayer) || (Application.platform == RuntimePlatform.WSAPlayerARM) || (Application.platform == RuntimePlatform.WSAPlayerX64) || (Application.platform == RuntimePlatform.WSAPlayerX86) || (Application.platform == RuntimePlatform.LinuxPlayer))
        {
            if (((AxisName == "DPadX") || (AxisName == "DPadY")) && (Input.GetJoystickNames().Length != 0) && Input.GetJoystickNames()[0].Contains("Xbox One For Windows") && SystemInfo.operatingSystem.Contains("Windows 10")) return Input.GetAxisRaw(AxisName + "_Win10");
            if ((InputGamePadMgr.IsPS4Controller()) && ((AxisName.Contains("RightStick") || (AxisName.Contains("DPad")) || (AxisName.Contains("Trigger"))))) return Input.GetAxisRaw(AxisName + "_PS4");

            // Arrow keys or W/S and A/D, each letter ignored when it is bound to an action key;
            // down and left report 1, up and right −1, and UpdateInputParameters negates them.
            if (AxisName == "Vertical")
            {
                if ((Input.GetKey(KeyCode.DownArrow)) ||
                    ((Input.GetKey(KeyCode.S) && KeyCode.S != Blue && KeyCode.S != Yellow && KeyCode.S != Jump && KeyCode.S != Red)))
                    return 1f;
                else if ((Input.GetKey(KeyCode.UpArrow)) ||
                    ((Input.GetKey(KeyCode.W) && KeyCode.W != Blue && KeyCode.W != Yellow && KeyCode.W != Jump && KeyCode.W != Red)))
                    return -1f;
                return 0f;
            }
            else
            {
                if ((Input.GetKey(KeyCode.LeftArrow)) || ((Input.GetKey(KeyCode.A) && KeyCode.A != Blue && KeyCode.A != Yellow && KeyCode.A != Jump && KeyCode.A != Red)))
                    return 1f;
                else if ((Input.GetKey(KeyCode.RightArrow)) || ((Input.GetKey(KeyCode.D) && KeyCode.D != Blue && KeyCode.D != Yellow && KeyCode.D != Jump && KeyCode.D != Red)))
                    return -1f;
                return 0f;
            }
        }
        // Other platforms get no keyboard axis.
        return 0f;
    }
}
