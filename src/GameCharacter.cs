/*
 * Drives a physics-based character that sticks to walls and ceilings, bounces off bouncy paint,
 * drifts in wind and is pushed by paint bullets. A state machine in the CurrentState setter runs
 * an exit hook for the old state and an entry hook for the new one, and most hooks start or stop a
 * coroutine named after the state. Each frame, Update applies wind and runs raycast probes for
 * ground, walls and ceiling. A probe's result sets OnGround, OnWall or OnCeiling and the paint
 * under it, and the paint picks sticking, unsticking or bouncing. Collision callbacks re-arm the
 * wall and ceiling probes for a few frames. ResetActor restores the position, rotation and
 * constraints recorded in Awake when a checkpoint reset happens.
 */
using UnityEngine;
using System.Collections;

public abstract class GameCharacter : GameActor, CheckpointListener 
{
	public const float ColRaycastDist = 1f;

	/// <summary>
	/// The CurrentState setter maps each value to Enter_/Exit_ hooks. None is only the starting
	/// value and has no hooks, and Dead has an entry hook but no exit hook.
	/// </summary>
	public enum State {
		Attacking,
		Aiming,
		Idle,
		BeatingPlayer,
		StuckToWall,
		StuckToCeiling,
		Sliding,
		Glued,
		Dead,
		None
	}
	public int DropCount {
		get {
			return Get_DropCount();
		}
	}
	/// <summary>
	/// Subclasses override this to report a non-zero count. The base value is 0.
	/// </summary>
	protected virtual int Get_DropCount() {
		return 0;
	}
	public int CollectableCount {
		get {
			return Get_CollectableCount();
		}
	}
	protected abstract int Get_CollectableCount ();

	public float BounceImpulse {
		get {
			return Get_BounceImpulse();
		}
	}
	protected abstract float Get_BounceImpulse ();
	
	public float BulletBounceImpulse {
		get {
			return Get_BulletBounceImpulse();
		}
	}
	protected abstract float Get_BulletBounceImpulse ();

	public abstract void OnCheckpoint (Checkpoint p);

	protected abstract void SetOnGeyserSpeed ();
	
	public float UnstickImpulse {
		get {
			return GD.CommonEnemyData.UnstickImpulse;
		}
	}

	public float WaterRadius {
		get {
			return GD.CommonEnemyData.WaterRadius;
		}
	}

	public float BounceControlDelay {
		get {
			return GD.CommonEnemyData.BounceControlDelay;
		}
	}
	public float StickControlDelay {
		get {
			return GD.CommonEnemyData.StickControlDelay;
		}
	}
	public float GroundSpeedLerpCoef {
		get {
			return Get_GroundSpeedLerpCoef();
		}
	}
	protected virtual float Get_GroundSpeedLerpCoef () {
		return GD.CommonEnemyData.SpeedLerpCoef;
	}

	/// <summary>
	/// The grounded coefficient can be overridden through Get_GroundSpeedLerpCoef, while the
	/// airborne one always comes from CommonEnemyData. Coroutine_Glued scales it by frame time and
	/// bounceControl.
	/// </summary>
	public float SpeedLerpCoef {
		get {
			return (OnGround) ? GroundSpeedLerpCoef : GD.CommonEnemyData.AirSpeedLerpCoef;
		}
	}
	public virtual float WindAcceleration {
		get {
			return GD.CommonEnemyData.WindAcceleration;
		}
	}

    public Feedback AntiwaterSplash { get { return Get_AntiwaterSplash(); } }
    protected virtual Feedback Get_AntiwaterSplash() { return GD.FeedbackData.AntiwaterSplash_Big; }

	/// <summary>
	/// When false, SnapToGround returns false without casting, so the reset coroutine falls back to
	/// CheckGround(true).
	/// </summary>
	public bool snapOnGround = true;

	public ReskinData ReskinData {
		get {
			return Get_ReskinData();
		}
	}
	protected virtual ReskinData Get_ReskinData () {
		return null;
	}

	/// <summary>
	/// The probe points are built from the collider's world-space bounds on every read, with z
	/// forced to 0 so every raycast stays on the gameplay plane.
	/// </summary>
	public Vector3 ColliderTopLeft {
		get {
			return new Vector3 (colliderComponent.bounds.min.x, colliderComponent.bounds.max.y, 0);
		}
	}
	public Vector3 ColliderTopRight {
		get {
			return new Vector3 (colliderComponent.bounds.max.x, colliderComponent.bounds.max.y, 0);
		}
	}
	public Vector3 ColliderBottomRight {
		get {
			return new Vector3 (colliderComponent.bounds.max.x, colliderComponent.bounds.min.y, 0);
		}
	}
	public Vector3 ColliderBottomLeft {
		get {
			return new Vector3 (colliderComponent.bounds.min.x, colliderComponent.bounds.min.y, 0);
		}
	}
	public Vector3 ColliderMiddleLeft {
		get {
			return new Vector3 (colliderComponent.bounds.min.x, colliderComponent.bounds.center.y, 0);
		}
	}
	public Vector3 ColliderMiddleTop {
		get {
			return new Vector3 (colliderComponent.bounds.center.x, colliderComponent.bounds.max.y, 0);
		}
	}
	public Vector3 ColliderMiddleRight {
		get {
			return new Vector3 (colliderComponent.bounds.max.x, colliderComponent.bounds.center.y, 0);
		}
	}
	public Vector3 ColliderMiddleBottom {
		get {
			return new Vector3 (colliderComponent.bounds.center.x, colliderComponent.bounds.min.y, 0);
		}
	}
	public Vector3 ColliderCenter {
		get {
			return colliderComponent.bounds.center;
		}
	}

	/// <summary>
	/// The setter writes this before the exit hook runs, so hooks and subclasses can see where the
	/// character came from.
	/// </summary>
	protected GameCharacter.State previousState = GameCharacter.State.None;
	
	private GameCharacter.State currentState = GameCharacter.State.None;
	public GameCharacter.State CurrentState 
	{
		get {
			return currentState;
		}
		protected set {
			// Assigning the current state again is ignored. While FreezeBehavior is set, every
			// target except Idle and Dead is dropped, so a frozen character can still be reset or
			// killed.
			if (value == currentState || (FreezeBehavior && value != State.Idle && value != State.Dead))
				return;

			// Exit hooks run while currentState still holds the old value and receive the target
			// state, so they can behave differently depending on where the character is going.
			previousState = currentState;
			// Exit from previous state
			switch (previousState) {
			case GameCharacter.State.Idle:
				Exit_Idle (value);
				break;
			case GameCharacter.State.Attacking:
				Exit_Attacking (value);
				break;
			case GameCharacter.State.Aiming:
				Exit_Aiming (value);
				break;
			case GameCharacter.State.BeatingPlayer:
				Exit_Eating (value);
				break;
			case GameCharacter.State.StuckToWall:
				Exit_StuckToWall (value);
				break;
			case GameCharacter.State.StuckToCeiling:
				Exit_StuckToCeiling (value);
				break;
			case GameCharacter.State.Sliding:
				Exit_Sliding (value);
				break;
			case GameCharacter.State.Glued:
				Exit_Glued (value);
				break;
			}

			// currentState is updated before the entry hook, so coroutines started there see the
			// new state in their while loops from their first step.
			currentState = value;

			// Enter New State
			switch (currentState) {
			case GameCharacter.State.Idle:
				Enter_Idle ();
				break;
			case GameCharacter.State.Attacking:
				Enter_Attacking ();
				break;
			case GameCharacter.State.Aiming:
				Enter_Aiming ();
				break;
			case GameCharacter.State.BeatingPlayer:
				Enter_Eating ();
				break;
			case GameCharacter.State.StuckToWall:
				Enter_StuckToWall ();
				break;
			case GameCharacter.State.StuckToCeiling:
				Enter_StuckToCeiling ();
				break;
			case GameCharacter.State.Sliding:
				Enter_Sliding ();
				break;
			case GameCharacter.State.Dead:
				Enter_Dead ();
				break;
			case GameCharacter.State.Glued:
				Enter_Glued ();
				break;
			}
		}
	}

	protected virtual void Exit_Attacking (GameCharacter.State newState) {
		StopCoroutine ("Coroutine_Attacking");
	}
	protected virtual void Exit_Aiming (GameCharacter.State newState) {
		StopCoroutine ("Coroutine_Aiming");
	}
	/// <summary>
	/// Leaving Idle starts the Coroutine_TriggerSpawner coroutine by name, which string-based
	/// StartCoroutine looks up on this component, so a subclass can supply it.
	/// </summary>
	protected virtual void Exit_Idle (GameCharacter.State newState) {
		StartCoroutine("Coroutine_TriggerSpawner");
	}
	protected virtual void Exit_Eating (GameCharacter.State newState) {
		StopCoroutine ("Coroutine_Eating");
	}
	protected virtual void Exit_Sliding (GameCharacter.State newState) {
		StopCoroutine("Coroutine_Sliding");
	}
	protected virtual void Exit_Glued (GameCharacter.State newState) { }
	/// <summary>
	/// Enter_StuckToWall set direction to point away from the wall, so this moves the character one
	/// unit off the wall. The move is skipped when going back to Idle, and during a bounce lockout
	/// (bounceControl 0), because BounceFromWall has already placed the character.
	/// </summary>
	protected virtual void Exit_StuckToWall (GameCharacter.State newState) {
		if (newState != State.Idle  && this.bounceControl != 0)
			transform.position += direction;
		StopCoroutine ("Coroutine_StuckToWall");
		// This undoes the frozen constraints from the entry hook and detaches from the wall that
		// CheckWall made the parent.
		rigBody.constraints = initConstraints;
        transform.parent = null;
	}
	protected virtual void Exit_StuckToCeiling (GameCharacter.State newState) {
		StopCoroutine ("Coroutine_StuckToCeiling");
		rigBody.constraints = initConstraints;
        transform.parent = null;
	}

	private bool forceStuckAnim;
	
	protected virtual void Enter_Attacking () {
		StartCoroutine ("Coroutine_Attacking");
	}
	protected virtual void Enter_Aiming () {
		StartCoroutine ("Coroutine_Aiming");
	}
	protected virtual void Enter_Idle () {
		StartCoroutine ("Coroutine_Idle");
	}
	protected virtual void Enter_Eating () {
		StartCoroutine ("Coroutine_Eating");
	}
	protected virtual void Enter_Sliding () {
		StartCoroutine ("Coroutine_Sliding");
	}
	protected virtual void Enter_Glued () {
		StartCoroutine ("Coroutine_Glued");
	}
	/// <summary>
	/// OnWall must be set before this state is entered, because direction and facing are derived
	/// from it. OnWall 1 means the wall is on the left, so direction is +x and the character faces
	/// right. forceStuckAnim defers the animation to LateUpdate.
	/// </summary>
	protected virtual void Enter_StuckToWall () {
		rigBody.velocity = Vector3.zero;
		rigBody.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
		direction = Vector3.right * OnWall;
		this.transform.rotation = direction.x > 0 ? Quaternion.identity : Quaternion.AngleAxis (180, Vector3.up);
		StartCoroutine ("Coroutine_StuckToWall");
		forceStuckAnim = true;
	}
	protected virtual void Enter_StuckToCeiling () {
		rigBody.velocity = Vector3.zero;
		rigBody.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
		StartCoroutine ("Coroutine_StuckToCeiling");
		forceStuckAnim = true;
	}
	
	/// <summary>
	/// StopAllCoroutines also ends the bounce ramp, the geyser spawner and the wind-particle
	/// follower. Disabling the collider stops further collision and trigger callbacks until
	/// ResetActor turns it back on.
	/// </summary>
	protected virtual void Enter_Dead () {
		StopAllCoroutines ();
		wind_particles_em.enabled = false;
		rigBody.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
		colliderComponent.enabled = false;
	}

	protected virtual IEnumerator Coroutine_Attacking () {
		yield return null;
	}
	protected virtual IEnumerator Coroutine_Aiming () {
		yield return null;
	}
	protected virtual IEnumerator Coroutine_Idle () {
		yield return null;
	}
	protected virtual IEnumerator Coroutine_Eating () {
		yield return null;
	}
	protected virtual IEnumerator Coroutine_Sliding () {
		yield return null;
	}
	/// <summary>
	/// While glued and not in wind, horizontal speed is eased toward 0. For example, coefficient
	/// 10, deltaTime 0.02 and bounceControl 1 give a factor of 0.2, so vx goes from 5 to 4 in one
	/// frame.
	/// </summary>
	protected virtual IEnumerator Coroutine_Glued () {
		float elapsedTime = 0;
		while (CurrentState == GameCharacter.State.Glued) {
			elapsedTime += Time.deltaTime;
			if (!OnWind)
				rigBody.velocity = new Vector3 (Mathf.Lerp (rigBody.velocity.x, 0, SpeedLerpCoef * Time.deltaTime * this.bounceControl), rigBody.velocity.y, 0); 
			yield return null;
		}
	}
	/// <summary>
	/// Update returns early for stuck states, so this loop is what keeps the body awake, and only
	/// while it is visible.
	/// </summary>
	protected virtual IEnumerator Coroutine_StuckToWall () {
		while(CurrentState == GameCharacter.State.StuckToWall) {
			if (isOnScreen)
				rigBody.WakeUp();
			yield return null;
		}
	}

	/// <summary>
	/// The ceiling loop also probes every frame, so paint landing on the ceiling can release the
	/// character through CheckCeiling.
	/// </summary>
	protected virtual IEnumerator Coroutine_StuckToCeiling () {
		while(CurrentState == GameCharacter.State.StuckToCeiling) {
			if (isOnScreen) {
				rigBody.WakeUp();
				CheckCeiling();
			}
			yield return null;
		}
	}
	/// <summary>
	/// Setting outOfBounds makes Update skip all work during the half-second before death.
	/// </summary>
	protected IEnumerator Coroutine_OutOfBounds() {
		outOfBounds = true;
		yield return new WaitForSeconds(0.5f);
		Die();
	}

	/// <summary>
	/// Scale from 0 to 1 for how much control is left after a bounce. Coroutine_Bounce keeps it at
	/// 0 right after a bounce, and 1 means full control.
	/// </summary>
	protected float bounceControl = 1f;

	/// <summary>
	/// Restarting the coroutine starts the ramp over, so bouncing again during a ramp resets
	/// control to 0.
	/// </summary>
	protected virtual void Bounce() {
		StopCoroutine("Coroutine_Bounce");
		StartCoroutine("Coroutine_Bounce");
	}
	/// <summary>
	/// The value stays 0 for ReBounceDelay, then rises linearly over BounceControlDelay. For
	/// example, with a delay of 0.5 s, after 0.25 s of ramp it is 0.5. Because this runs up to its
	/// first yield inside StartCoroutine, bounceControl is already 0 when Bounce returns.
	/// </summary>
	protected IEnumerator Coroutine_Bounce() {
		bounceControl = 0;
		yield return new WaitForSeconds(GD.CommonEnemyData.ReBounceDelay);
		float elapsedTime = 0;
		while (elapsedTime < BounceControlDelay)
		{
			elapsedTime += Time.deltaTime;
			bounceControl = elapsedTime / BounceControlDelay;
			yield return null;
		}
		bounceControl = 1;
	}

	protected bool _onGround;
	[System.NonSerialized]
	protected PaintType paint_Ground = PaintType.None;
	public bool OnGround {
		get {
			return _onGround;
		}
		// The side effects in SetOnGround run only when the value changes.
		set {
			if (value != _onGround)
				SetOnGround (value);
		}
	}

	/// <summary>
	/// When grounded and a ground collider is known, the character becomes its child so moving
	/// platforms carry it. Leaving the ground detaches it and forgets the collider and its paint.
	/// </summary>
	protected virtual void SetOnGround (bool val) {
		_onGround = val;
		if (val) {
			if (groundCollider)
				transform.parent = groundCollider.transform;
		} else {
			transform.parent = null;
			groundCollider = null;
			paint_Ground = PaintType.None;
		}
	}

	protected Geyser _onGeyser;
	public Geyser OnGeyser {
		get {
			return _onGeyser;
		}
		set {
			if (value != _onGeyser)
				SetOnGeyser (value);
		}
	}
	/// <summary>
	/// A non-null geyser starts the particle spawner. Clearing it stops the spawner and forces the
	/// character off the ground, so the geyser's lift does not leave it parented to the floor.
	/// </summary>
	protected virtual void SetOnGeyser (Geyser geyser) {
		_onGeyser = geyser;
		if (geyser) {
			StartCoroutine ("Coroutine_GeyserParticles");
		} else {
			StopCoroutine ("Coroutine_GeyserParticles");
			OnGround = false;
		}
	}

	/// <summary>
	/// Wall side as a sign: 1 when the left-pointing probes hit, -1 when the right-pointing ones
	/// hit, 0 when there is no wall. Positions and impulses multiply by it.
	/// </summary>
	protected int _onWall;
	[System.NonSerialized]
	protected PaintType paint_Wall = PaintType.None;
	public int OnWall {
		get {
			return _onWall;
		}
		set {
			if (value != _onWall)
				SetOnWall (value);
		}
	}
	protected virtual void SetOnWall (int val) {
		_onWall = val;
		if (val == 0)
			paint_Wall = PaintType.None;
	}

	protected bool _onCeiling;
	[System.NonSerialized]
	protected PaintType paint_Ceiling = PaintType.None;
	public bool OnCeiling {
		get {
			return _onCeiling;
		}
		set {
			if (value != _onCeiling)
				SetOnCeiling (value);
		}
	}
	protected virtual void SetOnCeiling (bool val) {
		_onCeiling = val;
		if (!val)
			paint_Ceiling = PaintType.None;
	}
	
	/// <summary>
	/// Wind sign taken from the zone's up vector: +1 pushes toward +x, -1 toward -x.
	/// </summary>
	protected float windDirection = 0;
	/// <summary>
	/// While inside a NoWind trigger this blocks any Wind trigger from being adopted.
	/// </summary>
	private bool noWindZone = false;
	protected Collider _windZone;
	public bool OnWind {
		get {
			return _windZone!=null;
		}
	}
	
	protected ParticleSystem wind_particles;
	protected ParticleSystem.EmissionModule wind_particles_em;

	protected bool _bouncing;
	public bool Bouncing {
		get {
			return _bouncing;
		}
	}
	
	protected Vector3 direction;

	protected Collider groundCollider;
	protected float groundY;

	protected Vector3 initialPosition;
	protected Quaternion initialRotation;
	protected RigidbodyConstraints initConstraints;

	protected bool outOfBounds = false;
	protected Collider killedByLiquid;
	protected DeadPotato deathPotato;

	protected SpriteRenderer spriteRenderer;

	private bool _freezeBehavior;
	/// <summary>
	/// Checked by the CurrentState setter, where only Idle and Dead pass while this is true.
	/// </summary>
	public bool FreezeBehavior {
		get {
			return _freezeBehavior;
		}
		set {
			_freezeBehavior = value;
		}
	}

    private bool _allowUnFreeze = true;
    public bool AllowUnfreeze
    {
        get { return _allowUnFreeze; }
        set { _allowUnFreeze = value; }
    }
    

	protected Rigidbody rigBody;
	protected AudioSource audioSource;
	protected Animator anim;
	protected Collider colliderComponent;
	protected SphereCollider sphere = null;
	protected Collider repealCollider;
    private bool hadGravity;
	/// <summary>
	/// Shared by CheckGround, CheckWall and CheckCeiling. Each probe reads the hit left by its own
	/// most recent successful ray.
	/// </summary>
	RaycastHit hit = new RaycastHit();

	/// <summary>
	/// Recomputed in Update. It decides sleeping, waking and particle spawning.
	/// </summary>
	protected bool isOnScreen;

    protected virtual bool DestroyIfNoReset {
        get { return true;  }
    }
	/// <summary>
	/// With NoReset set, the companion objects (wind particles and the death object) are destroyed
	/// along with the character or just deactivated, and nothing else is restored.
	/// </summary>
	public override void ResetActor () {
		if (NoReset) {
            if (DestroyIfNoReset)
            {
                if (GM.CurrentResetGroup)
                    GM.CurrentResetGroup.RemoveAfterReset(this);
                Destroy(wind_particles.gameObject);
                Destroy(deathPotato.gameObject);
                Destroy(gameObject);
            }
            else
            {
                wind_particles.gameObject.SetActive(false);
                deathPotato.gameObject.SetActive(false);
            }
            return;
        }
			
		// Everything else goes back to the Awake snapshot. Resets go through the property setters
		// so their side effects run, such as stopping geyser particles.
		StopAllCoroutines ();
		colliderComponent.enabled = true;
		rigBody.velocity = Vector3.zero;
		transform.position = initialPosition;
		transform.rotation = initialRotation;
		rigBody.constraints = initConstraints;
		direction = transform.right;
		if (OnGround)
			PlayAnim ("Idle_Stand");
		OnGeyser = null;
		OnWall = 0;
		OnCeiling = false;
		_windZone = null;
		noWindZone = false;
		anim.enabled = true;
		bounceControl = 1;

		outOfBounds = false;

		// StartCoroutine needs an active object. If the character is already Idle, the setter
		// would ignore the assignment, so Coroutine_Idle is restarted directly after
		// StopAllCoroutines ended it.
		if (gameObject.activeInHierarchy) {
			if (CurrentState != State.Idle)
				CurrentState = State.Idle;
			else
				StartCoroutine ("Coroutine_Idle");
			StartCoroutine (Coroutine_OutOfScreenUniqueColCheck ());
			StartCoroutine(Coroutine_WindParticles());
		}
		// The probe counters go back to 0 here, and the reset coroutine has yielded before it
		// probes, so its first wall and ceiling checks use the middle probes.
		ceilingColTest = wallColTest = 0;
		// Parks the death object at x = -50, the same spot used when it is created in Start.
		deathPotato.transform.position = Vector3.left * 50;
		deathPotato.RandomizeRotation ();
        transform.parent = null;
	} 

	/// <summary>
	/// Before physics starts, this waits until it does, plus 0.3 s. After that it restores the
	/// gravity that Start switched off and probes ceiling and wall with forceStuck, so a character
	/// placed against a wall sticks at once.
	/// </summary>
	protected IEnumerator Coroutine_OutOfScreenUniqueColCheck () {
		if (!GameManager.Instance.PhysicStarted) {
			while (!GameManager.Instance.PhysicStarted) {
				yield return null;
			}
			yield return new WaitForSeconds (0.3f);
			rigBody.useGravity = hadGravity;
			CheckCeiling ();
			CheckWall(true);
		} else {
			yield return new WaitForEndOfFrame ();
			rigBody.useGravity = hadGravity;
			CheckCeiling ();
			CheckWall(true);
			yield return new WaitForEndOfFrame ();

			// _onGround is cleared without the setter, so the parent and ground collider stay in
			// place for SnapToGround. If snapping is declined, a crossable-only ground check runs
			// instead.
			_onGround = false;


            if (!SnapToGround())
                CheckGround(true);
        }
	} 

	/// <summary>
	/// Records the reset snapshot and puts the body to sleep so it does not simulate before physics
	/// starts.
	/// </summary>
	protected virtual void Awake () {

		rigBody = GetComponent<Rigidbody> ();
		rigBody.Sleep ();
		initialPosition = transform.position;
		initialRotation = transform.rotation;
		initConstraints = rigBody.constraints;
		spriteRenderer = GetComponent<SpriteRenderer> ();
		audioSource = gameObject.AddComponent<AudioSource> ();
		direction.x = transform.right.x;
		anim = GetComponent<Animator> ();
		colliderComponent = GetComponent<Collider> ();
		sphere = colliderComponent as SphereCollider;

		// The static counter cycles 2, 0, 1, 2… across instances: the first gets 2, the second 0,
		// the third 1. Update counts each instance's phase up to POST_COL_FRAME_COUNT, so
		// instances run their first ground check on different frames (phase 2 after one frame,
		// phase 0 after three).
		OPTI_CHECK_COLLISIONS++;
		if (OPTI_CHECK_COLLISIONS > 2)
			OPTI_CHECK_COLLISIONS = 0;
		opti_checkCollisions = OPTI_CHECK_COLLISIONS;
	}

	private static int OPTI_CHECK_COLLISIONS = 1;
	protected int opti_checkCollisions = 0;

	/// <summary>
	/// hadGravity must be captured before SnapToGround, which reads it. Gravity then stays off
	/// until the reset coroutine restores it.
	/// </summary>
	protected override void Start () {
		base.Start ();
		Checkpoint.Register (this);

		wind_particles = Instantiate<ParticleSystem> (PlayerController.Instance.CD.ParticlesWind);
		wind_particles.name = "wind_particles_" + name;
		wind_particles_em = wind_particles.emission;

		StartCoroutine(Coroutine_WindParticles());
        hadGravity = rigBody.useGravity;
        rigBody.useGravity = false;

        SnapToGround();

		deathPotato = Instantiate<DeadPotato>(GD.CommonEnemyData.DeathPotato, Vector3.left * 50, Quaternion.identity);

		// GetType equality matches only the exact Splasher type, not its subclasses.
		if (GetType () == typeof(Splasher))  {
			DEBUG_OVERRIDE_PHYSICBLOCK = true;
		}
		else {
			DEBUG_OVERRIDE_PHYSICBLOCK = false;
		}

	}

    /// <summary>
    /// Casts 4.5 units down from 0.5 above the pivot, so it finds ground up to 4 units below and
    /// places the pivot on the hit point. It returns true whenever snapping is allowed, even if the
    /// ray misses.
    /// </summary>
    protected bool SnapToGround() {
		if (!hadGravity || !snapOnGround)
            return false;

        RaycastHit hit;
		if (Physics.Raycast(new Vector3(transform.position.x, transform.position.y + 0.5f, 0), Vector3.down, out hit, 4.5f, GameManager.LM_COLLISIONS))	{
			transform.position = hit.point;
			groundCollider = hit.collider;
			OnGround = true;
		}
        return true;
    }

	public override int GetCollectableCount() {
		return CollectableCount;
	}

	protected bool DEBUG_WIND_APPLIED = false;
	protected bool DEBUG_BLOCK_WALLTEST = false;
	protected bool DEBUG_BLOCK_CEILINGTEST = false;
	protected bool DEBUG_BLOCK_GROUNDTEST = false;
    protected bool DEBUG_OVERRIDE_PHYSICBLOCK = false;

    private int update_WallCollisions = 0;
    private int update_CeilingCollisions = 0;
    protected const int POST_COL_FRAME_COUNT = 3;

	/// <summary>
	/// Order matters here. Nothing runs before physics starts, dead or out-of-bounds characters
	/// stop early, stuck characters skip everything after the on-screen test, and then the wind,
	/// rotation and probe steps follow.
	/// </summary>
	protected virtual void Update () {
		if (!GameManager.Instance.PhysicStarted) {
			if (!rigBody.IsSleeping ())
				rigBody.Sleep ();
			return;
		}

		if (CurrentState == State.Dead || outOfBounds)
			return;

		isOnScreen = GameManager.Instance.IsSphereOnScreen(ColliderCenter, colliderComponent.bounds.extents.y);

		if (currentState == State.StuckToWall || currentState == State.StuckToCeiling)
			return;

		// An off-screen character riding a ground collider that has been disabled is detached and
		// put back at its starting x.
		if (groundCollider && !isOnScreen && transform.parent == groundCollider.transform && !groundCollider.enabled) {
			transform.parent = null;
			groundCollider = null;
			transform.position = new Vector3(initialPosition.x, transform.position.y, 0); 

		}
		// Wind acts unless the character stands on sticky paint, and glued characters are pushed
		// even then. For example, vx 3, wind +1, acceleration 20 and dt 0.02 give 3.4, then
		// clamped to the player's max horizontal speed.
		if (!rigBody.IsSleeping () && OnWind
			&& (!OnGround || !GameManager.IsSticky(paint_Ground) || currentState == State.Glued)) {
			rigBody.velocity = new Vector3 (Mathf.Clamp (rigBody.velocity.x + windDirection * GD.CommonEnemyData.WindAcceleration * Time.deltaTime,
			                                        	-PlayerController.Instance.CD.MaxHorizontalSpeed, PlayerController.Instance.CD.MaxHorizontalSpeed),
			                            rigBody.velocity.y, 0);
			DEBUG_WIND_APPLIED = true;
		} else {
			DEBUG_WIND_APPLIED = false;
		}

		// An Idle character that is off screen is put to sleep and skips all probing.
		if (currentState != State.Idle || isOnScreen) {

			if (rigBody.IsSleeping ())
				rigBody.WakeUp ();

			if (currentState != State.Glued)
				UpdateRotation ();

            // Once the counter reaches POST_COL_FRAME_COUNT it stays there, so the ground is
            // probed every frame while falling or level and not on a geyser.
            if (opti_checkCollisions == POST_COL_FRAME_COUNT) {
                if (rigBody.velocity.y <= 0 && OnGeyser == null) {
                    if (!DEBUG_BLOCK_GROUNDTEST || DEBUG_OVERRIDE_PHYSICBLOCK)
            	        CheckGround(false);
                }
            } else {
                opti_checkCollisions++;
            }

            // Each call tests one of three probe positions in rotation, so three frames after a
            // qualifying contact cover each position once. After that the flag is cleared until
            // OnCollisionStay re-arms it.
            if (update_CeilingCollisions < POST_COL_FRAME_COUNT) {
                if (!DEBUG_BLOCK_CEILINGTEST || DEBUG_OVERRIDE_PHYSICBLOCK)
                    CheckCeiling();
                update_CeilingCollisions++;
            } else {
                OnCeiling = false;
            }

            if (update_WallCollisions < POST_COL_FRAME_COUNT) {
                if (!DEBUG_BLOCK_WALLTEST || DEBUG_OVERRIDE_PHYSICBLOCK)
                    CheckWall(false);
                update_WallCollisions++;
            } else {
                OnWall = 0;
                wallColTest = 0;
            }
		} else if (!rigBody.IsSleeping ()) {
			rigBody.Sleep ();
		}

		// A geyser that switches off is dropped, which also ends its particles and grounding
		// through SetOnGeyser.
		if (OnGeyser != null) {
			if (OnGeyser.IsOn) {
				SetOnGeyserSpeed();
			} else
				OnGeyser = null;
		}
	}
	protected virtual bool IsReskined () {
		return false;
	}
	/// <summary>
	/// The stuck animation is played once, in the frame after the state was entered.
	/// </summary>
	protected virtual void LateUpdate () {
		if (forceStuckAnim) {
			forceStuckAnim = false;
			PlayAnim(CurrentState == State.StuckToCeiling ? "Stuck_Ceiling" : "Stuck");
		}
		// After animation has set the sprite, a reskinned character swaps it for its mapped sprite
		// each frame. Without ReskinData it is tinted cyan.
		if (CurrentState != State.Dead && IsReskined ()) {
			if (ReskinData) {
				spriteRenderer.sprite = ReskinData.GetReskinedSprite (spriteRenderer.sprite);
			} else {
				spriteRenderer.color = Color.cyan;
			}
		} 
	}

	protected virtual void UpdateRotation() {
		// Any direction.x of 0 or less faces the character toward -x by turning it 180° about y.
		this.transform.rotation = direction.x > 0 ? Quaternion.identity : Quaternion.AngleAxis (180, Vector3.up);
	}

    public void WatchPlayer()
    {
		this.transform.rotation = Mathf.Sign(PlayerController.Instance.BoxCenter.x - this.transform.position.x) > 0 ? Quaternion.identity : Quaternion.AngleAxis(180, Vector3.up);
    }

	public virtual void Die () {
		CurrentState = State.Dead;
	}
	
	/// <summary>
	/// The ground ray runs 2 units down from 1.5 above the bottom edge, so it finds ground from 1.5
	/// above to 0.5 below it. An upward ray through the bottom edge that hits a non-crossable
	/// collider cancels grounding.
	/// </summary>
	protected virtual void CheckGround (bool onlyCheckCrossable) {

		bool lastOnGround = OnGround;
		PaintType lastPaintGround = paint_Ground;

        OnGround = Physics.Raycast(ColliderMiddleBottom + Vector3.up * 1.5f, Vector3.down, out hit, 2f, GameManager.LM_COLLISIONS_ENEMIES)
            && !Physics.Raycast(ColliderMiddleBottom - Vector3.up * 0.5f, Vector3.up, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE);

		if (OnGround)
		{
			groundCollider = hit.collider;

			// Touching ground tagged Deadly kills at once and skips all further handling.
			if (hit.collider.tag == "Deadly") {
				Die();
				return;
			}
			Vector3 groundPosition = new Vector3(transform.position.x, hit.point.y, 0);
			groundY = groundPosition.y;
			
			// A character that has sunk below a crossable platform while falling is lifted onto
			// it, its vertical speed is zeroed, and friction trims horizontal speed. For example,
			// vx 4, friction 0.5 and dt 0.02 give 4 − 1 = 3. This path needs the collider to be a
			// SphereCollider.
			if (groundCollider.gameObject.layer == GameManager.LAYER_CROSSABLE) {
				if (transform.position.y < groundY) {
					if (rigBody.velocity.y < 0) {
						transform.position = new Vector3(transform.position.x, groundY, 0);
						float absSpeedX = Mathf.Abs(rigBody.velocity.x);
						rigBody.velocity = new Vector3(absSpeedX > 0 ? Mathf.Sign(rigBody.velocity.x) * (Mathf.Abs(rigBody.velocity.x) - Time.deltaTime * sphere.sharedMaterial.dynamicFriction * 100) : rigBody.velocity.x, 0, 0);
					}
				}
			}
			
            // The crossable-only pass used at reset stops here, before paint sampling, feedback
            // and bouncing.
            if (onlyCheckCrossable)
                return;

            // Standing on an Enemy-tagged collider counts as unpainted. Otherwise paint is sampled
            // over the collider's width and a 0.5-unit height.
            paint_Ground = groundCollider.tag == "Enemy" ? PaintType.None : GM.GetPaintType(groundPosition, colliderComponent.bounds.size.x, 0.5f);

            // Landing feedback plays on a fresh landing or when the paint under the character
            // changes to a painted type, never on other characters, enemies, deadly surfaces or
            // the player.
            if (!lastOnGround || (paint_Ground != PaintType.None && lastPaintGround != paint_Ground)) {
				if (groundCollider.GetComponent<GameCharacter>() == null &&
				    groundCollider.tag != "Enemy" && groundCollider.tag != "Deadly" && groundCollider.tag != "Player") {
					Feedback_PlayLand(paint_Ground, groundPosition);
				}
			}
			// Bouncy paint snaps the character down to the surface, sets vertical speed to
			// BounceImpulse and adds 0.2 × BounceImpulse in the direction of travel. For example,
			// impulse 10 and vx −3 give (−5, 10). Clearing OnGround then detaches it from the
			// floor.
			if (paint_Ground == PaintType.BouncyPaint) {
				if (transform.position.y > groundPosition.y) {
					transform.position = groundPosition;
				}
				float absSpeedX = rigBody.velocity.x != 0 ? Mathf.Sign(rigBody.velocity.x) : 0;
				rigBody.velocity = new Vector3 (rigBody.velocity.x + absSpeedX * 0.2f * BounceImpulse, BounceImpulse, 0);
				Bounce();
				if (groundCollider.GetComponent<TilePaint>()) {
					groundCollider.GetComponent<TilePaint>().AnimateBounce();
				}
				OnGround = false;
			}
		}
	}
	/// <summary>
	/// Rotates through 0 middle, 1 top and 2 bottom, so each call casts at one height per side.
	/// </summary>
	private int wallColTest = 0;
	protected virtual void CheckWall (bool forceStuck) {
		bool lastOnWall = OnWall != 0;
		PaintType lastPaintWall = paint_Wall;

		// Each probe needs an outward ray from 0.5 inside the edge to hit within 1 unit, and a ray
		// from 0.5 outside going back inward to miss. The left side is tested first, and the right
		// side only if the left finds nothing.
		bool middleHit = wallColTest == 0 && 
			Physics.Raycast(new Vector3(ColliderMiddleLeft.x + 0.5f, ColliderMiddleLeft.y, 0), Vector3.left, out hit, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE)
			&& !Physics.Raycast(new Vector3(ColliderMiddleLeft.x - 0.5f, ColliderMiddleLeft.y, 0), Vector3.right, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE);
		bool topHit = wallColTest == 1 &&  
				Physics.Raycast(new Vector3(ColliderTopLeft.x + 0.5f, ColliderTopLeft.y - 0.5f, 0), Vector3.left, out hit, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE)
			    && !Physics.Raycast(new Vector3(ColliderTopLeft.x - 0.5f, ColliderTopLeft.y - 0.5f, 0), Vector3.right, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE);
		bool bottomHit = wallColTest == 2 &&  
				Physics.Raycast(new Vector3(ColliderBottomLeft.x + 0.5f, ColliderBottomLeft.y + 0.5f, 0), Vector3.left, out hit, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE)
			    && !Physics.Raycast(new Vector3(ColliderBottomLeft.x - 0.5f, ColliderBottomLeft.y + 0.5f, 0), Vector3.right, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE);
		OnWall = (topHit || bottomHit || middleHit) ? 1 : 0;

		if (OnWall == 0) {
			middleHit = wallColTest == 0 && 
				Physics.Raycast(new Vector3(ColliderMiddleRight.x - 0.5f, ColliderMiddleRight.y, 0), Vector3.right, out hit, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE)
				&& !Physics.Raycast(new Vector3(ColliderMiddleRight.x + 0.5f, ColliderMiddleRight.y, 0), Vector3.left, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE);
			topHit = wallColTest == 1 && 
					Physics.Raycast(new Vector3(ColliderTopRight.x - 0.5f, ColliderTopRight.y - 0.5f, 0), Vector3.right, out hit, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE)
				    && !Physics.Raycast(new Vector3(ColliderTopRight.x + 0.5f, ColliderTopRight.y - 0.5f, 0), Vector3.left, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE);
			bottomHit = wallColTest == 2 && 
					Physics.Raycast(new Vector3(ColliderBottomRight.x - 0.5f, ColliderBottomRight.y + 0.5f, 0), Vector3.right, out hit, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE)
				    && !Physics.Raycast(new Vector3(ColliderBottomRight.x + 0.5f, ColliderBottomRight.y + 0.5f, 0), Vector3.left, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE);
			OnWall = (topHit || bottomHit || middleHit) ? -1 : 0;
		}
		wallColTest++;
		if (wallColTest > 2)
			wallColTest = 0;

		// The cycle counter has already advanced, so only this call's probe height decides the
		// result below.
		if (OnWall != 0) {
			if (hit.collider.tag == "Deadly") {
				Die();
				return;
			}

			Vector3 wallPos = new Vector3(hit.point.x, ColliderCenter.y, 0);
			// Paint is sampled in a strip 0.5 wide and half the collider height tall at the
			// contact point.
			paint_Wall = GM.GetPaintType(wallPos, 0.5f, colliderComponent.bounds.size.y * 0.5f);
		
			// Non-bouncy paint on the wall releases a stuck character with an outward impulse.
			if (CurrentState == State.StuckToWall && paint_Wall != PaintType.None && paint_Wall != PaintType.BouncyPaint)  {
				UnstickFromWall();
			} else {
				if (paint_Wall == PaintType.None) {
					if (CurrentState != State.StuckToWall) {
						// An unpainted wall captures the character only from the middle probe, or
						// when forced at reset. It is placed so its edge touches the wall: a left
						// wall hit at x = 2 with extents 0.5 puts it at x = 2.5. The wall becomes
						// its parent so it moves with the wall.
						if (middleHit || forceStuck) {
							transform.position = new Vector3(wallPos.x + OnWall * colliderComponent.bounds.extents.x, transform.position.y, 0);
							transform.parent = hit.collider.transform;
							OnGround = false;
							CurrentState = State.StuckToWall;
						}
					}
				} else if (paint_Wall == PaintType.BouncyPaint) {
					// BounceFromWall plays its own landing feedback, so this returns before the
					// generic feedback below.
					BounceFromWall(wallPos);
					if (hit.collider.GetComponent<TilePaint>()) {
						hit.collider.GetComponent<TilePaint>().AnimateBounce();
					}
					return;
				}
				if (paint_Wall != PaintType.None) {
					if ((!lastOnWall || lastPaintWall != paint_Wall)) {
                        Feedback_PlayLand(paint_Wall, wallPos);
					}
				}
			}
		}
	}
	/// <summary>
	/// Also used for ceiling release, where OnWall is usually 0. In that case the impulse is zero
	/// and Mathf.Sign(0) gives 1, so direction becomes +x.
	/// </summary>
	private void UnstickFromWall () {
		direction.x = Mathf.Sign (OnWall);
		rigBody.velocity = Vector3.right * UnstickImpulse * OnWall;
		OnWall = 0;
		CurrentState = State.Aiming;
	}
	/// <summary>
	/// Setting update_WallCollisions to the limit stops wall probes until a new side contact
	/// re-arms them. The extra 0.1 keeps the character just out of probe contact. Velocity is
	/// diagonal and away from the wall: impulse 10 with OnWall −1 gives (−10, 10).
	/// </summary>
	private void BounceFromWall (Vector3 pos) {
		Feedback_PlayLand (PaintType.BouncyPaint, pos);

		update_WallCollisions = POST_COL_FRAME_COUNT;

		transform.position = new Vector3(pos.x + OnWall * (colliderComponent.bounds.extents.x + 0.1f), transform.position.y, 0);
		rigBody.velocity = new Vector3 (BounceImpulse * OnWall, BounceImpulse, 0);
		OnWall = 0;
		OnGround = false;
		// Bounce runs before the state change, so Exit_StuckToWall sees bounceControl 0 and skips
		// its one-unit nudge.
		Bounce();
		CurrentState = State.Aiming;
	}
	
	/// <summary>
	/// Rotates through 0 middle-top, 1 top-left inset and 2 top-right inset, one probe per call.
	/// </summary>
	private int ceilingColTest = 0;
	protected void CheckCeiling() {
		bool lastOnCeiling = OnCeiling;

		OnCeiling = ceilingColTest == 0 && Physics.Raycast(ColliderMiddleTop + Vector3.down * 0.5f, Vector3.up, out hit, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE)
				&& !Physics.Raycast(ColliderMiddleTop + Vector3.up * 0.5f, Vector3.down, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE) ||
			ceilingColTest == 1 && Physics.Raycast(new Vector3(ColliderTopLeft.x + 0.5f, ColliderTopLeft.y - 0.5f, 0), Vector3.up, out hit, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE)
				    && !Physics.Raycast(new Vector3(ColliderTopLeft.x + 0.5f, ColliderTopLeft.y + 0.5f, 0), Vector3.down, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE) ||
			ceilingColTest == 2 && Physics.Raycast(new Vector3(ColliderTopRight.x - 0.5f, ColliderTopRight.y - 0.5f, 0), Vector3.up, out hit, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE)
				    && !Physics.Raycast(new Vector3(ColliderTopRight.x - 0.5f, ColliderTopRight.y + 0.5f, 0), Vector3.down, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE);

		ceilingColTest++;
		if (ceilingColTest > 2)
			ceilingColTest = 0;

		if (OnCeiling) {
			if (hit.collider.tag == "Deadly") {
				Die();
				return;
			}
			// A grounded character touching a ceiling collider with the door material dies, which
			// kills it when pinned between floor and door.
			if (OnGround && hit.collider.sharedMaterial == GD.doorMaterial) {
				Die();
				return;
			}
			Vector3 ceilPos = new Vector3(transform.position.x, hit.point.y, 0);
			// Paint is sampled over the collider width minus 1 and a height of 1.
			paint_Ceiling = GM.GetPaintType(ceilPos, colliderComponent.bounds.size.x - 1f, 1f);
			// Paint on the ceiling releases a stuck character into Aiming. It then falls through:
			// bouncy paint still bounces it, and other paint never re-sticks it.
			if (CurrentState == State.StuckToCeiling && paint_Ceiling != PaintType.None) {
				OnCeiling = false;
				CurrentState = State.Aiming;
			}
			if (paint_Ceiling == PaintType.BouncyPaint) {
				BounceFromCeiling(ceilPos);
				if (hit.collider.GetComponent<TilePaint>())
					hit.collider.GetComponent<TilePaint>().AnimateBounce();
				return;
			}

			if (paint_Ceiling == PaintType.None && CurrentState != State.StuckToCeiling) {
				// The character hangs with its top on the ceiling, computed as the hit y minus the
				// collider height. The ceiling becomes its parent.
				transform.position = new Vector3(transform.position.x, ceilPos.y - colliderComponent.bounds.size.y, 0);
				transform.parent = hit.collider.transform;
				CurrentState = State.StuckToCeiling;
			}
			if (!lastOnCeiling) {
                Feedback_PlayLand(paint_Ceiling, ceilPos);
			}
		} else {
			paint_Ceiling = PaintType.None;
		}
	}

	/// <summary>
	/// The velocity change adds the current horizontal speed again and −BounceImpulse vertically.
	/// For example, velocity (2, 1) with impulse 10 becomes (4, −9). The character is moved 0.1
	/// below the contact distance and ceiling probes are paused.
	/// </summary>
	private void BounceFromCeiling (Vector3 pos) {
		Feedback_PlayLand (PaintType.BouncyPaint, pos);
		update_CeilingCollisions = POST_COL_FRAME_COUNT;
		OnGround = false;
		transform.position = new Vector3(transform.position.x, pos.y - colliderComponent.bounds.size.y + 0.1f, 0);
		rigBody.AddForce (new Vector3 (rigBody.velocity.x, -BounceImpulse, 0), ForceMode.VelocityChange);
		Bounce();
	}

	/// <summary>
	/// Entering a collision runs the same handling as staying in contact.
	/// </summary>
	protected virtual void OnCollisionEnter(Collision c) {
		OnCollisionStay (c);
	}

	protected virtual void OnCollisionStay(Collision c) {
		if (c.gameObject.tag == "Deadly") {
			// Deaths from a liquid or chaser record the collider, for subclasses to use.
			if (c.collider.GetComponentInParent<Liquid>  () != null || c.collider.GetComponentInParent<Chaser> () != null)
				killedByLiquid = c.collider;
			Die ();
			return;
		}
		if (c.collider.tag == "Laser") {
			Die();
			return;
		}

		// Only colliders on the collision layers can re-arm probes.
		if (!GM.IsLayerInMask(c.collider, GameManager.LM_COLLISIONS))
			return;

		// A contact with normal.y above 0.9 (floor underneath) makes the next Update check the
		// ground. Any other contact, walls included, re-arms ceiling probes for three frames. A
		// near-horizontal normal re-arms wall probes.
		for (int i = 0; i < c.contacts.Length; ++i) {
			if (c.contacts[i].normal.y > 0.9f)
				opti_checkCollisions = POST_COL_FRAME_COUNT;
			if (c.contacts[i].normal.y < 0.9f)
				update_CeilingCollisions = 0;
			if (Mathf.Abs(c.contacts[i].normal.x) > 0.9f)
				update_WallCollisions = 0;
		}
	}

	/// <summary>
	/// Wind and NoWind entry goes through OnTriggerStay so the adoption rules live in one place.
	/// </summary>
	protected virtual void OnTriggerEnter(Collider c) {
		if (c.tag == "WaterGeyser")  {
			OnGeyser = c.GetComponentInParent<Geyser> ();
		} else if (c.tag=="Wind" || c.tag=="NoWind") 
			OnTriggerStay (c);
	}
	protected virtual void OnTriggerStay (Collider c) {
		if (c.tag == "NoWind") {
			noWindZone=true;
			_windZone=null;
		}
		else if (c.tag=="Wind" && _windZone != c && !noWindZone) {
			_windZone = c;
			windDirection = Mathf.Sign(_windZone.transform.up.x);
			if (windDirection > 0) 	{
				wind_particles.transform.localRotation = Quaternion.AngleAxis(180, Vector3.up) * PlayerController.Instance.CD.ParticlesWind.transform.localRotation;
			}
		}
	}
	protected virtual void OnTriggerExit(Collider c) {
		if (c.tag == "WaterGeyser") {
			OnGeyser = null;
		} else if (c.tag=="NoWind") 
			noWindZone=false;
		else if(c.tag=="Wind" && _windZone == c && !noWindZone) {
			_windZone=null;
		}
	}
	/// <summary>
	/// AntiWater kills, and Water frees a glued character. An Idle character turns toward the
	/// player and starts Aiming before the checks below run.
	/// </summary>
	public virtual void ReceivePaintBullet(PaintBullet bullet)
	{
		if (bullet.PaintType == PaintType.AntiWater) {
			Die();
			return;
		}
		if (CurrentState == State.Glued && bullet.PaintType == PaintType.Water) {
			CurrentState = State.Aiming;
            return;
		}
		if (currentState == State.Idle) {
			direction.x = Mathf.Sign(PlayerController.Instance.transform.position.x - transform.position.x);
			CurrentState = State.Aiming;
		}
		// A stuck character hit by Water gets a water patch painted at its contact point and is
		// pushed off. Bouncy paint, once bounceControl exceeds the ReBounceDelay value, paints
		// three spots along the surface and bounces it away.
		if (CurrentState == State.StuckToWall || CurrentState == State.StuckToCeiling) {
			if (bullet.PaintType == PaintType.Water) {
				Vector3 pos = CurrentState == State.StuckToWall ? ColliderCenter - Vector3.right * colliderComponent.bounds.extents.x * OnWall
						: ColliderCenter + Vector3.up * colliderComponent.bounds.extents.y;
				GM.PaintWaterRadius (pos, true);
				UnstickFromWall();
			} else if (bullet.PaintType == PaintType.BouncyPaint && bounceControl > GD.CommonEnemyData.ReBounceDelay) {
				if (CurrentState == State.StuckToWall) {
					Vector3 pos = ColliderCenter - Vector3.right * colliderComponent.bounds.extents.x * OnWall;
					GM.PaintSpot(pos, PaintType.BouncyPaint);
					GM.PaintSpot(pos + Vector3.up, PaintType.BouncyPaint);
					GM.PaintSpot(pos + Vector3.down, PaintType.BouncyPaint);
					BounceFromWall(pos);
				} else {
					Vector3 pos = ColliderCenter + Vector3.up * colliderComponent.bounds.extents.y;
					GM.PaintSpot(pos, PaintType.BouncyPaint);
					GM.PaintSpot(pos + Vector3.left, PaintType.BouncyPaint);
					GM.PaintSpot(pos + Vector3.right, PaintType.BouncyPaint);
					BounceFromCeiling(pos);
				}
			}
		} else {
			// A shot counts as downward when it points below horizontal and within 60° of straight
			// down.
			bool downShot = bullet.Direction.y < 0 && Vector3.Angle(Vector3.down, bullet.Direction) < 60;
			if (bullet.PaintType == PaintType.BouncyPaint) {
				if (OnGround && downShot)
                    GM.PaintSpot(ColliderCenter - Vector3.up * colliderComponent.bounds.extents.y, PaintType.BouncyPaint);
				
				// Outside the bounce lockout, the bullet sets velocity to its direction times
				// BulletBounceImpulse. When grounded and shot downward, only the horizontal part
				// is kept: direction (0.6, −0.8) with impulse 10 gives (6, 0, 0).
				if (bounceControl > 0)
				{
                    Vector3 dir = bullet.Direction;

                    if (rigBody.useGravity)
                    {
                        // The achievement check runs only under gravity, with vertical speed below
                        // 5 and a shot within 45° of straight up.
                        if (rigBody.velocity.y < 5) {
                            float angle = Vector3.Angle(Vector3.up, bullet.Direction);
                            if (angle < 45)
                            {
                                GameAchievements.Instance.Check_16(this);
                            }
                        }
                    }

                    rigBody.velocity = ((OnGround && dir.y < 0) ? Vector3.right * dir.x : dir) * BulletBounceImpulse;
					Bounce();
					if (CurrentState == State.Idle)
						CurrentState = State.Aiming;
				}
			}
			// An unpainted bullet glues the character, cancels any bounce ramp and gives back full
			// control, so Coroutine_Glued damps at full rate.
			if (bullet.PaintType == PaintType.None) {
				StopCoroutine ("Coroutine_Bounce");
				bounceControl = 1;
				CurrentState = State.Glued;
			}
		}
	}
	protected virtual void PlayAnim(string animName) {
		anim.Play (animName);
	}

	/// <summary>
	/// Effects are parented to the character's parent so they ride moving surfaces. Painted
	/// landings tint the first particle system with the paint colour, and unpainted landings choose
	/// the metal effect from the current ground collider.
	/// </summary>
	protected void Feedback_PlayLand(PaintType paintType, Vector3 position) {
		if (paintType != PaintType.None) {
			FeedbackObject paint = GD.FeedbackData.PlayerLand_Paint.Play (position, transform.parent);
			if(paint == null)
				return;
			ParticleSystem particles = paint.GetParticleSystem (0); 
			particles.startColor = GD.GetPaintColor (paintType);
		} else {
			if (groundCollider && (groundCollider.tag == "Grid" || groundCollider.gameObject.layer == GameManager.LAYER_CROSSABLE)) {
				GD.FeedbackData.PlayerLand_Metal.Play (position, transform.parent);
			} else {
				GD.FeedbackData.PlayerLand.Play (position, transform.parent);
			}
		}
	}
	/// <summary>
	/// Every 0.2 s while visible, spawns geyser particles parented to the character and destroys
	/// them once they have finished. It loops until SetOnGeyser(null) or StopAllCoroutines stops
	/// it.
	/// </summary>
	protected IEnumerator Coroutine_GeyserParticles() {
		while (true) {
			if (isOnScreen) {
				ParticleSystem p = Instantiate<ParticleSystem>(PlayerController.Instance.CD.ParticlesWaterGeyser, ColliderCenter, Quaternion.identity);
				p.transform.parent = transform;
				Destroy(p.gameObject, p.duration + p.startLifetime + 0.1f);
			}
			yield return new WaitForSeconds(0.2f);
		}
	}
	/// <summary>
	/// The wind particle object has no parent, so each frame it is moved to the collider centre and
	/// its emission is matched to OnWind.
	/// </summary>
	private IEnumerator Coroutine_WindParticles() {
		while (true) {
			if (wind_particles_em.enabled != OnWind)
				wind_particles_em.enabled = OnWind;
			if (wind_particles.transform.position != colliderComponent.bounds.center)
				wind_particles.transform.position = colliderComponent.bounds.center;
			yield return null;
		}
	}
}
