/*
 * Abstract base for enemies that patrol or stand idle, spot the player and then chase or aim; it
 * builds on GameCharacter's state machine. Subclasses supply speeds, life, detection distances and
 * sounds through abstract getters, while shared tuning comes from GameActor.GD.CommonEnemyData.
 * While idle, Coroutine_Idle walks toward targets chosen by ComputeIdlePosition and stops at edges
 * and walls found by CheckVoidAndCloseWall. Update checks line of sight every third frame and
 * switches Idle to Aiming once the player is seen. A distance coroutine turns Update and
 * LateUpdate off far from the player. Damage and death go through the ElectronicTrigger component
 * found in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public abstract class Sentinel : GameCharacter
{
	public static int AlertedEnemyCount;
	/// <summary>
	/// Size of the PlayerDetectZone box built in Start. The box centre is shifted by half the
	/// width, so the default 50x50 box covers local x 0..50 and y -25..25, extending forward from
	/// the sentinel.
	/// </summary>
	public Vector2 zoneSize = new Vector2 (50, 50);
	/// <summary>
	/// When true, Coroutine_Idle walks between random targets; otherwise the idle sentinel only
	/// plays its stand or slide animation.
	/// </summary>
	public bool patrol;
	/// <summary>
	/// Awake and ResetActor freeze the behaviour of passive sentinels, and Awake also puts them on
	/// the no-kill layer. CheckIfPlayerIsOnSight clears the freeze the first time the player is
	/// seen.
	/// </summary>
	public bool passive;

	#region protected
	/// <summary>
	/// Spawner that owns this instance; Enter_Dead removes the instance from it unless the player
	/// is already dead.
	/// </summary>
	protected EnemySpawner _parentSpawner;
	/// <summary>
	/// Read once in Start to choose Aiming instead of Idle as the first state.
	/// </summary>
	private bool _startAlerted;

	/// <summary>
	/// Each public tuning property forwards to an abstract or virtual getter, so every subclass
	/// supplies or overrides its own value.
	/// </summary>
	public float MoveSpeed {get{return Get_MoveSpeed();}} 
	protected abstract float Get_MoveSpeed();
	public float MoveSpeed_Idle {get{return Get_MoveSpeed_Idle();}}
	protected abstract float Get_MoveSpeed_Idle();
	public int Life {get {return Get_Life();}}
	protected abstract int Get_Life();
	/// <summary>
	/// Cast length and forward probe offset used by CheckVoidAndCloseWall outside Idle; the _Idle
	/// variant is used in Idle. A value of 0 skips the check entirely.
	/// </summary>
	public float VoidDetectionOffset {get{return Get_VoidDetectionOffset();}}
	protected abstract float Get_VoidDetectionOffset();
	public float VoidDetectionOffset_Idle {get{return Get_VoidDetectionOffset_Idle();}}
	protected abstract float Get_VoidDetectionOffset_Idle();
	public float BackToIdleDelay {get{return Get_BackToIdleDelay();}}
	/// <summary>
	/// Virtual getters default to the shared enemy data; the plain properties below them always
	/// read the shared data.
	/// </summary>
	protected virtual float Get_BackToIdleDelay()
	{
		return GameActor.GD.CommonEnemyData.BackToIdleDelay;
	}
	public float AirSpeedCoef {get{return Get_AirSpeedCoef();}}
	protected virtual float Get_AirSpeedCoef()
	{
		return GameActor.GD.CommonEnemyData.AirSpeedCoef;
	}
	public float SlideSpeedCoef {get{return GameActor.GD.CommonEnemyData.SlideSpeedCoef;}}
	public float IdleStandDelay {get{return GameActor.GD.CommonEnemyData.IdleStandDelay;}}
	public float StuckSpeedCoef {get{return GameActor.GD.CommonEnemyData.StuckSpeedCoef;}}
	public GameObject PrefabGyrolight {get{return GameActor.GD.CommonEnemyData.PrefabGyrolight;}}
	public GameObject PrefabPlayerZone {get{return GameActor.GD.CommonEnemyData.PrefabPlayerZone;}}
	protected override float Get_BounceImpulse() 
	{
		return GameActor.GD.CommonEnemyData.BounceImpulse;
	}
	protected override float Get_BulletBounceImpulse()
	{
		return GameActor.GD.CommonEnemyData.BulletBounceImpulse;
	}
	public float AfterDetectDelay {get{return GameActor.GD.CommonEnemyData.AfterDetectDelay;}}
	public Feedback Feedback_Gallop {get{return Get_Feedback_Gallop();}}
	/// <summary>
	/// Both gallop feedbacks default to null. PlayFeedback_Gallop calls Play on them directly, so a
	/// subclass that calls it must return a feedback here.
	/// </summary>
	protected virtual Feedback Get_Feedback_Gallop()
	{
		return null;
	}
	public Feedback Feedback_GallopPaint {get{return Get_Feedback_GallopPaint();}}
	protected virtual Feedback Get_Feedback_GallopPaint()
	{
		return null;
	}
	public SoundEffect SoundEffect_Attack {get{return Get_SoundEffect_Attack();}}
	protected abstract SoundEffect Get_SoundEffect_Attack();
	public SoundEffect SoundEffect_Detect {get{return Get_SoundEffect_Detect();}}
	protected abstract SoundEffect Get_SoundEffect_Detect();

	/// <summary>
	/// Cleared by Coroutine_Stand during a pause; the patrol loop only moves while it is true.
	/// </summary>
	protected bool canMove = true;

	/// <summary>
	/// World x of the last edge found on each side, with 0 meaning none. ComputeIdlePosition uses
	/// these in place of a raycast hit.
	/// </summary>
	protected float voidLeft = 0;
	protected float voidRight = 0;
	/// <summary>
	/// These three flags hold the results of the latest CheckVoidAndCloseWall; the patrol loop
	/// stops when any of them is set.
	/// </summary>
	protected bool voidDetected;
	protected Collider wallDetected;
	protected bool groundOrCeilingDetected;
	protected Vector3 targetIdlePosition;

	protected PlayerDetectZone zone;
	protected bool playerOnSight;
	protected bool playerIsClose;

	/// <summary>
	/// Detect feedback is skipped when Idle ends in death or being stuck. The coroutines were
	/// started by name, so they can be stopped by name. canMove is reset in case a Stand pause was
	/// cut short.
	/// </summary>
	protected override void Exit_Idle (State newState)
	{
		if(newState != State.Dead && newState != State.StuckToCeiling && newState != State.StuckToWall)	{PlayFeedback_Detect();}
		StopCoroutine("Coroutine_Idle");
		StopCoroutine("Coroutine_Stand");
		canMove = true;
	}

	protected override void Exit_Sliding(State newState)
	{
		base.Exit_Sliding(newState);
		// Undoes the tint applied while sliding.
		spriteRenderer.color = Color.white;
	}

	/// <summary>
	/// Restores the layer changed in Enter_Glued. The paint-free particles only play when the
	/// sentinel leaves Glued for a state other than Idle.
	/// </summary>
	protected override void Exit_Glued(State newState)
	{
		base.Exit_Glued(newState);

		PlayAnim("Detect");
		if(newState != State.Idle)	{ GameActor.GD.CommonEnemyData.PaintFreeParticles.Play(spriteRenderer.bounds.center, transform, true); }
		gameObject.layer = initLayer;
	}

	protected override void Exit_StuckToWall(State newState)
	{
		base.Exit_StuckToWall(newState);
		gameObject.layer = initLayer;
	}

	/// <summary>
	/// The Detect animation only plays when aiming starts straight from Idle.
	/// </summary>
	protected override void Enter_Aiming ()
	{
		if(previousState == State.Idle)	{ PlayAnim("Detect"); }
		base.Enter_Aiming ();
	}

	/// <summary>
	/// Stopping the pending return to Idle keeps an earlier timer from pulling the sentinel out of
	/// StuckToWall. The layer change is undone in Exit_StuckToWall.
	/// </summary>
	protected override void Enter_StuckToWall()
	{
		StopCoroutine("Coroutine_BackToIdle");
		base.Enter_StuckToWall();
		gameObject.layer = GameManager.LAYER_GOOMBASE;
	}

	protected override void Enter_StuckToCeiling()
	{	
		StopCoroutine("Coroutine_BackToIdle");
		base.Enter_StuckToCeiling();
	}

	protected override void Enter_Eating()
	{
		base.Enter_Eating();
		PlayAnim("HitPlayer");
	}

	/// <summary>
	/// The slide direction comes from the movement since the last Update, where previousPosition is
	/// stored; going from x=3 to x=2.5 gives -1. bounceControl 1 makes Speed lerp fully to its
	/// target.
	/// </summary>
	protected override void Enter_Sliding()
	{
		base.Enter_Sliding();
		direction.x = Mathf.Sign(transform.position.x - previousPosition.x);
		PlayAnim("Slide");
		StopCoroutine("Coroutine_Bounce");
		bounceControl = 1;
	}

	/// <summary>
	/// The no-kill layer set here is restored to initLayer in Exit_Glued.
	/// </summary>
	protected override void Enter_Glued()
	{
		base.Enter_Glued();
		PlayAnim("Glued");
		GameActor.GD.CommonEnemyData.PaintFreeParticles.Play(spriteRenderer.bounds.center, transform, true);
		gameObject.layer = GameManager.LAYER_ENEMIES_NOKILL;
		//achievements
		GameAchievements.Instance.Check_23(this);
	}

	/// <summary>
	/// Set by a collision with a Splasher to suppress the Great feedback; cleared in ResetActor.
	/// </summary>
	bool killedBySplasher;
	/// <summary>
	/// Without a trigger, only the base death runs. If the trigger is not yet destroyed, the death
	/// came from something else, so the trigger is finished here, with the Great feedback when
	/// allowed. Deaths in liquid also place the splash and deathPotato at the liquid surface.
	/// </summary>
	protected override void Enter_Dead()
	{
		GameAchievements.Instance.Check_25();
		if(!ElectroTrigger)
		{
			 base.Enter_Dead();
			return;
		}

		if(!ElectroTrigger.Destroyed )
		{
			if(playGreat && PlayerController.Instance.State != PlayerState.Dead && !killedBySplasher)	{
				GameActor.GD.CommonEnemyData.GreatFeedback.Play(spriteRenderer.bounds.center, null, true);
			}
			ElectroTrigger.Finish();
		}

		anim.enabled = false;
		GameActor.GD.FeedbackData.BulbExplode.Play(spriteRenderer.bounds.center, null, true);
		if(killedByLiquid)
		{
			GameActor.GD.FeedbackData.AntiwaterSplash_Big.Play(new Vector3(transform.position.x, killedByLiquid.bounds.max.y, 0), null, true);
			deathPotato.transform.position = new Vector3(transform.position.x, killedByLiquid.bounds.max.y, 0);
			killedByLiquid = null;
			//achievements
			GameAchievements.Instance.Check_18();
		}

		UpdateAlertedEnemyCount(false);
		// The spawner is left untouched when the player has died.
		if(ParentSpawner && PlayerController.Instance.State != PlayerState.Dead)
		{
			ParentSpawner.RemoveEnemy(this);
		}

		base.Enter_Dead();
	}

	/// <summary>
	/// A patrolling sentinel waits until it is grounded (or gravity is off) and on screen before
	/// picking its first target. Coroutine_Stand clears canMove at once, so the next frame's check
	/// fails and only one Stand pause runs at a time.
	/// </summary>
	protected override IEnumerator Coroutine_Idle()
	{	
		canMove = true;

		if(patrol)
		{
			while ((rigBody.useGravity && !OnGround) || !isOnScreen)
			{
				yield return null;
			}
			ComputeIdlePosition();
			while(true)
			{
				if(OnWind && paint_Ground != PaintType.None && rigBody.useGravity)
				{
					PlayAnim("Slide");
				}
				else if(OnGround || !rigBody.useGravity)
				{
					if(targetIdlePosition != colliderComponent.bounds.center &&  canMove && isOnScreen && !OnWind)
					{
						// It stops at an edge, wall, ground or ceiling, or within 1 unit of the
						// target, and waits before choosing a new target.
						if(voidDetected || groundOrCeilingDetected || wallDetected || Vector3.Distance(colliderComponent.bounds.center, targetIdlePosition) < 1)
						{
							StartCoroutine("Coroutine_Stand");
						}
						else
						{
							PlayAnim((OnGround || !rigBody.useGravity) ? "Idle_Move" : "Slide");
							UpdateIdleVelocity();
						}
					}
				}
				yield return null;
			}
		}
		else
		{
			// A standing sentinel waits two frame ends before the loop, then each frame picks
			// Slide when on wind over painted ground or airborne with gravity, otherwise
			// Idle_Stand.
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			while (true)
			{
				PlayAnim(((OnWind && paint_Ground != PaintType.None && rigBody.useGravity) || (!OnGround && rigBody.useGravity)) ? "Slide" : "Idle_Stand");
				yield return null;
			}
		}
	}

	/// <summary>
	/// While sliding, the direction follows the wall side reported by OnWall.
	/// </summary>
	protected override void CheckWall (bool f)
	{
		base.CheckWall (f);
		if(CurrentState == State.Sliding && OnWall != 0)
		{
			direction.x = OnWall;
		}
	}

	/// <summary>
	/// The velocity keeps lerping toward Speed for as long as the ground paint is SpeedyPaint;
	/// leaving that paint switches the sentinel to Aiming.
	/// </summary>
	protected override IEnumerator Coroutine_Sliding()
	{
		while (paint_Ground == PaintType.SpeedyPaint)
		{
			rigBody.velocity = new Vector3(Mathf.Lerp(rigBody.velocity.x, Speed, SpeedLerpCoef*Time.deltaTime), rigBody.velocity.y, 0);
			yield return null;
		}

		CurrentState = State.Aiming;
	}

	protected virtual void UpdateIdleVelocity()
	{
		rigBody.velocity = new Vector3(SpeedIdle, rigBody.velocity.y, 0);
	}

	/// <summary>
	/// Waits BackToIdleDelay before going back to Idle. It is stopped by name when the player is
	/// seen or when the sentinel gets stuck.
	/// </summary>
	protected virtual IEnumerator Coroutine_BackToIdle()
	{
		yield return new WaitForSeconds(BackToIdleDelay);
		CurrentState = State.Idle;
		UpdateAlertedEnemyCount(false);
	}

	/// <summary>
	/// Must be started by name so that Exit_Idle can stop it. It reselects a target once the pause
	/// is over.
	/// </summary>
	IEnumerator Coroutine_Stand()
	{
		PlayAnim("Idle_Stand");
		canMove = false;
		yield return new WaitForSeconds(IdleStandDelay);
		canMove = true;
		ComputeIdlePosition();
	}

	/// <summary>
	/// Returns 0 on a geyser. The target is MoveSpeed times AirSpeedCoef in the air, StuckSpeedCoef
	/// on unpainted ground, SlideSpeedCoef when sliding, or 1 otherwise. The current x velocity
	/// lerps toward it by bounceControl. Momentum in the facing direction is never reduced:
	/// MoveSpeed 10, direction 1, velocity 15 gives 15, while velocity -4 gives 10.
	/// </summary>
	public float Speed 
	{
		get 
		{
			if(OnGeyser)	{return 0;}
			float speed;
			if(!OnGround)
			{       
				speed = Mathf.Lerp(rigBody.velocity.x, MoveSpeed*AirSpeedCoef*direction.x, bounceControl);
			}
			else
			{
				speed = 
				Mathf.Lerp(rigBody.velocity.x, 
					((paint_Ground == PaintType.None) ? (MoveSpeed*StuckSpeedCoef) : ((CurrentState == State.Sliding)? MoveSpeed*SlideSpeedCoef : MoveSpeed))*direction.x, bounceControl);
			}
			if(Mathf.Sign(direction.x) == Mathf.Sign(rigBody.velocity.x))	{return Mathf.Sign(direction.x)*Mathf.Max(Mathf.Abs(speed), Mathf.Abs(rigBody.velocity.x));}
			else													{return speed;}
		}
	}


	/// <summary>
	/// Same computation as Speed, but based on MoveSpeed_Idle.
	/// </summary>
	public float SpeedIdle
	{
		get 
		{
			if(OnGeyser)	{return 0;}
			float speed;
			if(!OnGround)
			{       
				speed = Mathf.Lerp(rigBody.velocity.x, MoveSpeed_Idle*AirSpeedCoef*direction.x, bounceControl);
			}
			else
			{
				speed = 
					Mathf.Lerp(rigBody.velocity.x, 
						((paint_Ground == PaintType.None) ? (MoveSpeed_Idle*StuckSpeedCoef) : ((CurrentState == State.Sliding)? MoveSpeed_Idle*SlideSpeedCoef : MoveSpeed_Idle))*direction.x, bounceControl);
			}
			if(Mathf.Sign(direction.x) == Mathf.Sign(rigBody.velocity.x))	{return Mathf.Sign(direction.x)*Mathf.Max(Mathf.Abs(speed), Mathf.Abs(rigBody.velocity.x));}
			else													{return speed;}
		}
	}

	public EnemySpawner ParentSpawner
	{
	    get 
	    {
	        return _parentSpawner;
	    }
	    set
	    {
	        _parentSpawner = value;
	    }
	}

	public bool StartAlerted {
		get
		{
	        return _startAlerted;
	    }
	    set
	    {
	        _startAlerted = value;
	    }
	}
	public ElectronicTrigger ElectroTrigger {get{return _electronicTrigger;}}
	#endregion
	#region private

	protected ElectronicTrigger _electronicTrigger;

	/// <summary>
	/// Spawned instances report true here.
	/// </summary>
	protected override bool DestroyIfNoReset{
		get{
			return isSpawned;
		}
	}
	/// <summary>
	/// Actors marked NoReset keep their state after the first base call; the others clear their
	/// detection state and run the base reset again. The old activation coroutine is stopped first
	/// so that only one runs.
	/// </summary>
	public override void ResetActor()
	{
		base.ResetActor();
		if(NoReset)	{return;}
		gameObject.layer = initLayer;
		voidLeft = 0;
		voidRight = 0;
		voidDetected = false;
		wallDetected = null;
		groundOrCeilingDetected = false;
		playerOnSight = false;
		playerIsClose = false;
		if(passive)
		{
			FreezeBehavior = true;
		}
		alerted = false;
		killedBySplasher = false;
		base.ResetActor();
		StartCoroutine(Coroutine_DriftParticles());
		if(rt != null)
		{
			StopCoroutine(rt);
			rt = null;
		}
		rt = StartCoroutine(OptimizedDistanceActivation());

	}

	/// <summary>
	/// Unity stops coroutines when an object is disabled, so the distance activation is restarted
	/// on each enable.
	/// </summary>
	void OnEnable()
	{
		if(rt != null)
		{
			StopCoroutine(rt);
			rt = null;
		}
		rt = StartCoroutine(OptimizedDistanceActivation());
	}
	//distance from player to sentinel at which it will activate
	static float SENTINEL_SQR_DISTANCE_ACTIVATION = 200 * 200;
	/// <summary>
	/// Position at the end of the last Update, read by Enter_Sliding.
	/// </summary>
	Vector3 previousPosition;
	bool alerted;
	/// <summary>
	/// Layer captured in Awake before passive changes it, and restored after Glued, StuckToWall and
	/// reset.
	/// </summary>
	int initLayer;
	/// <summary>
	/// Start turns this into NoReset.
	/// </summary>
	[System.NonSerialized]public bool isSpawned;
	[System.NonSerialized]public bool playGreat = true;
	/// <summary>
	/// Set by OptimizedDistanceActivation; while false, Update and LateUpdate return at once.
	/// </summary>
	protected bool DEBUG_UPDATE_ENABLED = true;

	/// <summary>
	/// An ElectronicTrigger on the same object is required: its life and collectable count are
	/// copied from this sentinel. The static counter cycles 1, 2, 0, 1… across instances, spreading
	/// sight checks over different frames.
	/// </summary>
	protected override void Awake ()
	{		
		base.Awake();
		initLayer = gameObject.layer;

		if(passive)
		{
			FreezeBehavior = true;
			transform.FindChild("AimingRadius").gameObject.SetActive(false);
			gameObject.layer = GameManager.LAYER_ENEMIES_NOKILL;
		}
		_electronicTrigger = GetComponent<ElectronicTrigger>();
		ElectroTrigger.ShakeCam = GameActor.GD.CommonEnemyData.DeathShakeParameters;
		ElectroTrigger.Life = Life;
		ElectroTrigger.CollectableCount = CollectableCount;

		//init random optimization index
		OPTI_CHECK_PLAYERONSIGHT++;
		if(OPTI_CHECK_PLAYERONSIGHT > 2)
			OPTI_CHECK_PLAYERONSIGHT = 0;
		opti_checkPlayerOnSight = OPTI_CHECK_PLAYERONSIGHT;
	}
    Coroutine rt;
    /// <summary>
    /// The default threshold is a squared distance: 200*200 = 40000, meaning 200 units. The listed
    /// scenes use 80 units. Each frame the collision tests are blocked while the sprite is hidden.
    /// Far from the player, updates turn off and the rigidbody is put to sleep.
    /// </summary>
    IEnumerator OptimizedDistanceActivation()
    {	
		
		float CUSTOM_ACTIVATION_UPDATE_DISTANCE = SENTINEL_SQR_DISTANCE_ACTIVATION;

		//boss script might force a better distance
		if(SceneManager.GetActiveScene().name == "A_Boss" || SceneManager.GetActiveScene().name == "B_Boss" || SceneManager.GetActiveScene().name == "C_Boss" || SceneManager.GetActiveScene().name == "A3" || SceneManager.GetActiveScene().name == "C3" || SceneManager.GetActiveScene().name == "C4" || SceneManager.GetActiveScene().name == "C7")
		{
			CUSTOM_ACTIVATION_UPDATE_DISTANCE = 80 * 80;
		}

		bool justSwappedRenderer = false;
		bool prevRendererState = !spriteRenderer;

        while (true)
        {
			//do not update the behavior while not seen ingame
			if(!spriteRenderer.enabled)
			{
				DEBUG_BLOCK_CEILINGTEST = true;
				DEBUG_BLOCK_GROUNDTEST = true;
				DEBUG_BLOCK_WALLTEST = true;
			}
			else
			{
				DEBUG_BLOCK_CEILINGTEST = false;
				DEBUG_BLOCK_GROUNDTEST = false;
				DEBUG_BLOCK_WALLTEST = false;
			}
			justSwappedRenderer = (spriteRenderer.enabled != prevRendererState);
			prevRendererState = spriteRenderer.enabled;

			//disable updates when far away
			if (PlayerController.Instance != null && PlayerCamera.Instance != null
				&& (transform.position - PlayerController.Instance.transform.position).sqrMagnitude < CUSTOM_ACTIVATION_UPDATE_DISTANCE)
			{
				DEBUG_UPDATE_ENABLED = true;
				//camera is locked by a triggerzone
				//because of the enemy spawner
				//the boss zones would forbid the enemies from waking up
				//as the boss entrance keeps them off
				if(PlayerCamera.Instance.CurrentZone != null && PlayerCamera.Instance.CurrentZone.name == "FightCamera")
				{
					//A_BOSS because the boss legs won't trigger
					if(SceneManager.GetActiveScene().name == "A_Boss") 
					{
						// In A_Boss under the FightCamera zone, the ceiling and wall tests stay
						// blocked even when the sentinel is close.
						DEBUG_BLOCK_CEILINGTEST = true;
						DEBUG_BLOCK_WALLTEST = true;
					}
				}
			}
			else
			{
				DEBUG_UPDATE_ENABLED = false;
				if(!rigBody.IsSleeping())
					rigBody.Sleep();
			}

			yield return null;
        }
    }

	/// <summary>
	/// The detect zone is made a child so it moves with the sentinel.
	/// </summary>
	protected override void Start ()
	{
		base.Start();
		if(isSpawned)	{NoReset = true;}
		zone = (Instantiate(PrefabPlayerZone, transform.position, transform.localRotation) as GameObject).GetComponent<PlayerDetectZone>();
		zone.transform.parent = transform;
		zone.Box.size = new Vector3(zoneSize.x, zoneSize.y, 1);
		zone.Box.center = new Vector3(zoneSize.x/2, 0, 0);
		StartCoroutine(Coroutine_DriftParticles());

		if(StartAlerted)		{CurrentState = State.Aiming;}
		else					{CurrentState = State.Idle;}

		StartCoroutine(Coroutine_OutOfScreenUniqueColCheck());
	}

	/// <summary>
	/// Moves the sprite to the Background layer at order 3 for 0.25 s, then restores the saved
	/// order and the Default layer.
	/// </summary>
	IEnumerator Coroutine_ChangeSortingOrder()
	{
		int order = spriteRenderer.sortingOrder;

		spriteRenderer.sortingLayerName = "Background";
		spriteRenderer.sortingOrder = 3;
		yield return new WaitForSeconds(0.25f);
		spriteRenderer.sortingOrder = order;
		spriteRenderer.sortingLayerName = "Default";
	}
	static int OPTI_CHECK_PLAYERONSIGHT = 0;
	int opti_checkPlayerOnSight;
	/// <summary>
	/// Nothing runs when the sentinel is dead, out of bounds or deactivated by distance. Outside
	/// Idle, the wall and void check runs every frame while sliding, otherwise only when
	/// opti_checkCollisions is 3. The sight check runs every third frame, once the player is inside
	/// the zone or the sentinel is not idle.
	/// </summary>
	protected override void Update ()
	{
		if(CurrentState == State.Dead || outOfBounds || !DEBUG_UPDATE_ENABLED)	{return;}
		
		base.Update();

		if(CurrentState != State.StuckToWall && CurrentState != State.StuckToCeiling)
		{
			//blockwallcheck : sentinel will still move, but it will not be blocked by walls	
			//only reapply if sentinel is currently not blocked by walls
			if(CurrentState != State.Idle && isOnScreen && !DEBUG_BLOCK_WALLTEST)
			{
				if(opti_checkCollisions == 3 ||	CurrentState == State.Sliding)	{CheckVoidAndCloseWall();}
			}

			if(zone.PlayerInside || CurrentState != State.Idle)
			{
				//for non random call code ,its "opti_checkPlayerOnSight % 2 == 0"  
				if(opti_checkPlayerOnSight == 2)
				{
					CheckIfPlayerIsOnSight();
					opti_checkPlayerOnSight = 0;
				}
				else
				{
					opti_checkPlayerOnSight ++;
				}
			}
			
			// Alert tracking uses a 50 unit radius around the player's box centre.
			if(!alerted && CurrentState != State.Idle && Vector3.Distance(transform.position, PlayerController.Instance.BoxCenter) < 50)	{UpdateAlertedEnemyCount(true);}
		}
		if(alerted && Vector3.Distance(transform.position, PlayerController.Instance.BoxCenter) > 50)					{UpdateAlertedEnemyCount(false);}
		previousPosition = transform.position;
	}


	protected override void LateUpdate ()
	{
		if(!DEBUG_UPDATE_ENABLED)
			return;

		// Damage is applied through the trigger, for example by geysers, so a destroyed trigger
		// means death here.
		if(ElectroTrigger.Destroyed)		{Die(); return;}
		base.LateUpdate ();
	}

	protected override bool IsReskined()
	{
		return false;
	}

	/// <summary>
	/// The layer is switched for the casts and restored afterwards. A new target is only chosen
	/// when both sides have a wall hit or a recorded edge. A random side is tried first and needs
	/// more than 6 units of room. Centre 10 with the left bound at 2 gives a random x in [4, 8]. If
	/// neither side has room, the target is the centre.
	/// </summary>
	protected virtual void ComputeIdlePosition()
	{
		RaycastHit leftObstacle, rightObstacle;
		int previousLayer = gameObject.layer;
		gameObject.layer = GameManager.LAYER_AIM_ASSIST;
		if(GameManager.CheapSphereCast(ColliderCenter, 0.25f, Vector3.left, out leftObstacle, GameActor.GD.RaycastMaxDist, GameManager.LM_COLLISIONS_AllENEMIES_GEYSERCAST_LASER) 
			|| voidLeft != 0)
		{
			if(GameManager.CheapSphereCast(ColliderCenter, 0.25f, Vector3.right, out rightObstacle, GameActor.GD.RaycastMaxDist, GameManager.LM_COLLISIONS_AllENEMIES_GEYSERCAST_LASER) 
				|| voidRight != 0)
			{
				float xLeft = (voidLeft != 0)? voidLeft : leftObstacle.point.x;
				float xRight = (voidRight != 0)? voidRight : rightObstacle.point.x;
				targetIdlePosition = 
				(Random.Range(0.0f,1.0f) < 0.5f)
				? new Vector3(
						(Mathf.Abs(ColliderCenter.x - xLeft) > 6) ? Random.Range(xLeft + 2, ColliderCenter.x - 2) : 
							(Mathf.Abs(xRight - ColliderCenter.x) > 6) ? Random.Range(ColliderCenter.x + 2, xRight - 2) : ColliderCenter.x,
						ColliderCenter.y,
						0)
				:
				new Vector3(
						(Mathf.Abs(ColliderCenter.x - xRight) > 6) ? Random.Range(xRight - 2, ColliderCenter.x + 2) : 
							(Mathf.Abs(xLeft - ColliderCenter.x) > 6) ? Random.Range(ColliderCenter.x - 2, xLeft + 2) : ColliderCenter.x,
						ColliderCenter.y,
						0)
				;
				// Facing is turned toward the new target.
				direction.x = Mathf.Sign(targetIdlePosition.x - ColliderCenter.x);
			}
		}
		gameObject.layer = previousLayer;
	}

	/// <summary>
	/// The player is seen when the sentinel is on screen and not frozen, and a cast toward the
	/// player capsule hits that capsule first. A frozen sentinel with AllowUnfreeze also counts as
	/// seeing the player once the player is dead and the sentinel is on screen. Only the change
	/// from unseen to seen acts; stuck or dead sentinels keep the old value.
	/// </summary>
	void CheckIfPlayerIsOnSight()
	{
		RaycastHit result;
		bool previousPlayerOnSight = playerOnSight;
		if (CurrentState != State.StuckToWall && CurrentState != State.StuckToCeiling && CurrentState != State.Dead)
		{
			playerOnSight = (isOnScreen
				&& GameManager.CheapSphereCast(ColliderCenter, 0.25f, (PlayerController.Instance.Capsule.bounds.center - ColliderCenter).normalized, out result, GameActor.GD.RaycastMaxDist, GameManager.LM_PLAINCOL_PLAYER) 
				&& result.collider == PlayerController.Instance.Capsule
				&& !FreezeBehavior
				) 
				||	(FreezeBehavior && AllowUnfreeze && PlayerController.Instance.State == PlayerState.Dead  && GameManager.Instance.IsOnScreen(transform.position));

			if(playerOnSight && !previousPlayerOnSight)
			{
				FreezeBehavior = false;
				StopCoroutine("Coroutine_BackToIdle");
				if(CurrentState == State.Idle)		{CurrentState = State.Aiming;}
			}
		}
	}

	protected virtual void CatchPlayer()
	{
		PlayerController.Instance.Die();
		Die();
	}

	protected virtual void CheckVoidAndCloseWall()
	{
		CheckVoidAndCloseWall(false);
	}

	/// <summary>
	/// The distance depends on the state and shrinks on unpainted ground: an offset of 4 with
	/// StuckSpeedCoef 0.5 gives 2. The sentinel is on the ignore-raycast layer while the casts run.
	/// </summary>
	protected void CheckVoidAndCloseWall(bool checkPlayer)
	{
		float checkWallAccordingToPlayer = (CurrentState != State.Idle) ? VoidDetectionOffset : VoidDetectionOffset_Idle;
		if(checkWallAccordingToPlayer == 0)	{return;}
		if(paint_Ground == PaintType.None)	{checkWallAccordingToPlayer *= StuckSpeedCoef;}
		RaycastHit result;
		int previousLayer = gameObject.layer;
        gameObject.layer = GameManager.LAYER_IGNORE_RAYCAST;

		//1 Obstacle detection
		if(checkPlayer)
		{
			// In this mode the player is not treated as a wall, but hitting the player restarts
			// the one-second playerIsClose window.
			wallDetected = GameManager.CheapSphereCast(ColliderCenter, 0.25f, new Vector3(direction.x, 0, 0), out result, checkWallAccordingToPlayer, GameManager.LM_COLLISIONS_PLAYER_AllENEMIES_GEYSERCAST_LASER) && result.collider.tag != "Player" ? result.collider : null;
			if(result.collider == PlayerController.Instance.Capsule)
			{
				StopCoroutine("Coroutine_PlayerIsClose");
				StartCoroutine("Coroutine_PlayerIsClose");
			}
		}
		else
		{
			wallDetected = (GameManager.CheapSphereCast(ColliderCenter, 0.25f, new Vector3(direction.x, 0, 0), out result, checkWallAccordingToPlayer, GameManager.LM_COLLISIONS_AllENEMIES_GEYSERCAST_LASER)) ? result.collider : null;
		}
		
		// Without gravity, a cast along direction.y looks for ground or ceiling. With gravity, a
		// grounded sentinel with a clear path probes down 2 units from a point ahead; no ground or
		// a hazard tag counts as a void. While idle, any height change from groundY also counts as
		// a void.
		if(!rigBody.useGravity)
		{
			groundOrCeilingDetected = GameManager.CheapSphereCast(ColliderCenter, 0.25f, new Vector3(0,direction.y,0), out result, checkWallAccordingToPlayer, GameManager.LM_COLLISIONS_AllENEMIES_GEYSERCAST_LASER);
		}
		//2 Void Detection
		else if(!result.collider && OnGround)		
		{
			//because sentinel's size is too small comepared to player, rays cast from here will often fail
			//therefore, code is different from player
			voidDetected = 
			!GameManager.CheapSphereCast(transform.position + new Vector3(direction.x * checkWallAccordingToPlayer, 0.5f, 0), 0.25f, Vector3.down, out result, 2, GameManager.LM_COLLISIONS_StaticENEMIES_GEYSERCAST_LASER)
			|| result.collider.tag == "Deadly" || result.collider.tag == "Laser" || result.collider.tag == "WaterGeyser"; 
			//idle check from ground cast if void not found
			if(!voidDetected && CurrentState == State.Idle)	{voidDetected = groundY != result.point.y;} 
			// The edge x is recorded on the side being faced.
			if(voidDetected)
			{
				if(direction.x < 0)		{voidLeft = ColliderCenter.x - checkWallAccordingToPlayer;}
				else					{voidRight = ColliderCenter.x + checkWallAccordingToPlayer;}
			}
		}
		else
		{
			// A blocked path or an airborne sentinel clears the void flag and the edge on the
			// facing side only.
			voidDetected = false;
			if(direction.x < 0)		{voidLeft = 0;}
			else					{voidRight = 0;}
		}

        gameObject.layer = previousLayer;
	}



	/// <summary>
	/// Because it is restarted on each detection, the flag stays true until one second after the
	/// last one.
	/// </summary>
	IEnumerator Coroutine_PlayerIsClose()
	{
		playerIsClose = true;
		yield return new WaitForSeconds(1f);
		playerIsClose = false;
	}

	
	/// <summary>
	/// An idle sentinel that bumps a non-idle one starts aiming if that one sees the player or if
	/// this one uses gravity. Contact with a Splasher kills it; contact with the player kills both
	/// when controls are unlocked and the player is not invincible. Both of those cases return
	/// before the base handler.
	/// </summary>
	protected override void OnCollisionEnter (Collision c)
	{
		//0 Enemy detection when idle
		if(c.gameObject.tag == "Enemy" && CurrentState == State.Idle)
		{
			Sentinel s = c.gameObject.GetComponent<Sentinel>();
			if(s.CurrentState != State.Idle)		
			{
				if(s.playerOnSight || rigBody.useGravity)
				{
					CurrentState = State.Aiming;
				}
			}
		}
		else
		{
			//1 Player detection
			if(c.collider.tag == "Splasher")
			{
				killedBySplasher = true;
				Die();
				return;
			}

			if(GameManager.LockControl == 0 && c.collider == PlayerController.Instance.Capsule && !PlayerController.Instance.Invincible)
			{

				if(name == "ItsNotMeMario")
				{
					// Unlocks when the player falls faster than 5 units/s within 1.5 units
					// horizontally.
					if(PlayerController.Instance.Velocity.y < -5)
					{
						if(Mathf.Abs(PlayerController.Instance.transform.position.x - transform.position.x) < 1.5f)
							GameAchievements.Instance.UnlockAchievement(27);
					}	
				}

				CatchPlayer();
				return;
			}
		}


		//trigger achievements
		if(c.gameObject.tag == "Deadly")
		{
			Buzzsaw buzz = null;
			buzz = c.collider.GetComponentInParent<Buzzsaw>();
			if(buzz){
				GameAchievements.Instance.Check_17();
			}else{
				var p = c.collider.GetComponentInParent<DeadPotato>();
				if(p == PlayerController.Instance.DeathPotato)
				{
					GameAchievements.Instance.UnlockAchievement(22);
				}
			}
		}
		else if(c.collider.tag == "Laser")
		{
			GameAchievements.Instance.Check_19();
			if(c.collider.GetComponentInParent<LaserTrap>() != null)
				GameAchievements.Instance.Check_21();
		}

		base.OnCollisionEnter(c);
	}

	/// <summary>
	/// The achievement only counts AntiWater bullets sent by an object tagged Enemy.
	/// </summary>
	public override void ReceivePaintBullet(PaintBullet bullet)
	{
		base.ReceivePaintBullet(bullet);

		//achievement
		if(bullet.PaintType == PaintType.AntiWater && bullet.Sender.tag == "Enemy")
		{
			GameAchievements.Instance.UnlockAchievement(24);
		}
	}

	/// <summary>
	/// A sentinel that is already dead at a checkpoint is never brought back by later resets.
	/// </summary>
	public override void OnCheckpoint(Checkpoint p)
	{
		if(CurrentState == State.Dead)	
		{
			NoReset = true;
		}
	} 

	/// <summary>
	/// Waterproof triggers take no geyser damage.
	/// </summary>
	protected override void SetOnGeyser(Geyser geyser)
	{
		base.SetOnGeyser(geyser);
		if(OnGeyser && !ElectroTrigger.Waterproof)	{StartCoroutine(Coroutine_OnGeyserHits());}
	}

	/// <summary>
	/// Deals 1 hit in a random direction every 0.1 s while the sentinel is on screen, about 10 per
	/// second. A sentinel that survives is forced to aim.
	/// </summary>
	IEnumerator Coroutine_OnGeyserHits()
	{
		while(OnGeyser)
		{
			if(isOnScreen)
			{
				ElectroTrigger.Hit(1, new Vector3(Random.Range(-1f,1f), Random.Range(-1f,1f), 0).normalized);
				if(ElectroTrigger.RemainingLife != 0 && CurrentState != State.Aiming) {CurrentState = State.Aiming;}
			}
			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// X velocity eases toward 0 and y velocity toward the player's climb speed, each by a fixed
	/// fraction per call.
	/// </summary>
	protected override void SetOnGeyserSpeed()
	{
		rigBody.velocity = 
			new Vector3(Mathf.Lerp(rigBody.velocity.x, 0, GameActor.GD.CommonEnemyData.GeyserXSpeedLerp), 
			            Mathf.Lerp(rigBody.velocity.y, PlayerController.Instance.CD.GeyserClimbSpeed, SpeedLerpCoef), 
			            0);
	}

	/// <summary>
	/// Requires a child named Exclamation that has an Animator with a Pop state.
	/// </summary>
	protected void PlayFeedback_Detect()
	{
		(transform.FindChild("Exclamation")).GetComponent<Animator>().Play("Pop");
		SoundEffect_Detect.Setup(audioSource, 0, true);
	}

	/// <summary>
	/// Only plays on the ground. On painted ground the particles are tinted with the paint colour.
	/// The feedback is parented to this object's parent, so it does not move with the sentinel.
	/// </summary>
	protected void PlayFeedback_Gallop()
	{
		if(!OnGround)		{return;}
		if(paint_Ground != PaintType.None)
		{
			FeedbackObject gallopPaintFeedback = Feedback_GallopPaint.Play(transform.position, transform.parent, true);
			if(!gallopPaintFeedback)	{return;}
			ParticleSystem ps = gallopPaintFeedback.GetParticleSystem(0);
			ps.startColor = GameActor.GD.GetPaintColor(paint_Ground);
		}
		else
		{
			Feedback_Gallop.Play(transform.position, transform.parent, true);	
		}
	}

	protected void PlayFeedback_Attack()
	{
		SoundEffect_Attack.Setup(audioSource, 0, true);
	}

	/// <summary>
	/// Waits until the sentinel is grounded, aiming and moving at least 1 unit/s. Each burst
	/// destroys itself once its particles are done. A new instance is started after 0.1 s, so
	/// bursts repeat while the condition holds.
	/// </summary>
	IEnumerator Coroutine_DriftParticles()
	{
		while(!OnGround || CurrentState != State.Aiming || Mathf.Abs(rigBody.velocity.x) < 1)	{yield return null;}
		ParticleSystem ps;
		if(paint_Ground == PaintType.None)
		{
			ps = Instantiate(PlayerController.Instance.CD.ParticlesPlayerScratch, transform.position, Quaternion.identity) as ParticleSystem;
		}
		else
		{
			ps = Instantiate(PlayerController.Instance.CD.ParticlesPlayerScratchPaint, transform.position, Quaternion.identity) as ParticleSystem;
			ps.startColor = GameActor.GD.GetPaintColor(paint_Ground);
		}
		ps.transform.parent = transform.parent;
		Destroy(ps.gameObject, ps.duration + ps.startLifetime + 0.1f);
		yield return new WaitForSeconds(0.1f);
		StartCoroutine(Coroutine_DriftParticles());
	}

	private void UpdateAlertedEnemyCount(bool add)
	{
	}

	/// <summary>
	/// NoReset is passed on to the trigger so that it also skips resets.
	/// </summary>
	protected override void OnSetNoReset ()
	{
		base.OnSetNoReset ();
		ElectroTrigger.NoReset = true;
	}
	#endregion
}
