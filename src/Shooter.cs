/*
 * Sentinel enemy that aims a cannon at the player and fires anti-water shots. Coroutine_Aiming
 * runs a lock timer while grounded and at full bounce control, and shows announce particles in its
 * last half second. Once the timer has run out and the player is in sight, it switches to
 * Attacking, which fires once and returns to Aiming. UpdateCanonTransform runs each frame: it
 * places the cannon, computes gunAchor and, while aiming, eases sight toward the player. The Get_
 * methods read tuning from GD.ShooterData, and the virtual ones let subclasses swap values.
 */
using UnityEngine;
using System.Collections;

public class Shooter : Sentinel {

	#region fields
	// ANIMATIONS
	Transform gunPosition;

	// OTHER
	protected GameObject canon;
	#endregion
	
	#region indirect public
	protected override float Get_MoveSpeed() { return GD.ShooterData.MoveSpeed; }
	protected override float Get_MoveSpeed_Idle() { return GD.ShooterData.MoveSpeed_Idle; }
	protected override int Get_CollectableCount() { return GD.ShooterData.CollectableCount; }
	protected override int Get_Life() { return GD.ShooterData.Life; }
	protected override float Get_VoidDetectionOffset() { return GD.ShooterData.VoidDetectionOffset; }
	protected override float Get_VoidDetectionOffset_Idle() { return GD.ShooterData.VoidDetectionOffset_Idle; }
	public float ProjectileVelocity { get { return Get_ProjectileVelocity(); } }
	protected virtual float Get_ProjectileVelocity() { return GD.ShooterData.ProjectileVelocity; }
	public float AimAccuracy { get { return Get_AimAccuracy(); } }
	protected virtual float Get_AimAccuracy() { return GD.ShooterData.AimAccuracy; }
	/// <summary>
	/// LockDelay is not virtual, so every subclass shares ShooterData's lock time.
	/// </summary>
	public float LockDelay { get { return GD.ShooterData.LockDelay; } }
	public float ShootDelay { get { return Get_ShootDelay(); } }
	protected virtual float Get_ShootDelay() { return GD.ShooterData.ShootDelay; }
	public GameObject PrefabCanon { get { return Get_PrefabCanon(); } }
	protected virtual GameObject Get_PrefabCanon() { return GD.ShooterData.PrefabCanon; }
	protected override Feedback Get_Feedback_Gallop() { return GD.ShooterData.Feedback_Gallop; }
	protected override Feedback Get_Feedback_GallopPaint() { return GD.ShooterData.Feedback_GallopPaint; }
	protected override SoundEffect Get_SoundEffect_Detect() { return GD.ShooterData.SoundEffect_Detect; }
	protected override SoundEffect Get_SoundEffect_Attack() { return GD.ShooterData.SoundEffect_Attack; }
	public float ProjectileOffset { get { return GD.ShooterData.ProjectileOffset; } }
	public float PlayerMinDistance { get { return GD.ShooterData.PlayerMinDistance; } }
	#endregion

	/// <summary>
	/// Aim direction: copies the movement direction while idle and is eased toward the player while
	/// aiming.
	/// </summary>
	protected Vector3 sight;
	protected Vector3 gunAchor;
	ParticleSystem anounce;
	ParticleSystem.EmissionModule anounce_em;
	
	#region internal
	protected override void Start()
	{
		gunPosition = transform.FindChild("GunPosition");
		// Cannon and announce particles are created before base.Start, because
		// UpdateCanonTransform needs gunPosition and canon.
		canon = Instantiate(PrefabCanon) as GameObject;
		canon.transform.parent = this.transform;

		anounce = Instantiate(GD.ShooterData.PrefabAnounce, gunPosition.position, Quaternion.identity) as ParticleSystem;
		anounce.transform.parent = gunPosition;
		anounce_em = anounce.emission;
		
		UpdateCanonTransform();
		base.Start();
		
		ElectroTrigger.Waterproof = true;
	}
	public override void ResetActor()
	{
		base.ResetActor();
		
		// An actor kept by a checkpoint keeps its particles and cannon visibility.
		if(NoReset) return; // leave actives out (for rebels)
		
		// anounce
		anounce.Clear();
		anounce_em.enabled = false;
		canon.GetComponent<Renderer>().enabled = true;
	}
	protected override void Update()
	{
		// A dead Shooter skips the base update and the cannon update entirely.
		if(CurrentState == State.Dead) return;
		
		if(CurrentState == State.Idle)
			sight = direction;
		
		base.Update();
		
		UpdateCanonTransform();
	}
	protected override void UpdateRotation()
	{
		if(CurrentState == State.Idle)
			base.UpdateRotation();
		else
			transform.rotation = (direction.x < 0) ? Quaternion.identity : Quaternion.AngleAxis(180, Vector3.up);
	}
	#endregion
	
	#region attacking
	protected void Shoot(PaintType paintType)
	{
		
		// Only the anti-water type gets the small anti-water bullet; every other type fires water.
		// If no bullet comes back, nothing is fired.
		PaintBullet paintBullet = (paintType == PaintType.AntiWater)? PaintBullet.GetSmallAntiwaterBullet() :
																	 PaintBullet.GetBullet(PaintType.Water);
		if(!paintBullet) return;
		
		paintBullet.transform.position = gunAchor;
		paintBullet.Sender = gameObject;
		paintBullet.Launch(sight, ProjectileVelocity);
		
		// particle system
		FeedbackObject feedback = (paintType == PaintType.Water)? GD.CanonData.PaintShot.Play(gunAchor, canon.transform, true, false) :
		                                                          GD.CanonData.PaintShot_Antiwater.Play(gunAchor, canon.transform, true, false);
		if(!feedback) return;
		
		ParticleSystem paintShot = feedback.GetParticleSystem(0);
		// The prefab's own rotation is kept and placed on top of the cannon's rotation.
		paintShot.transform.rotation = canon.transform.rotation * paintShot.transform.rotation; // inherit rotation
		if(paintType == PaintType.Water) paintShot.GetComponent<Renderer>().material = GD.WaterBulletMaterial;
	}
	protected override IEnumerator Coroutine_Attacking()
	{
		anounce_em.enabled = false;
		Shoot(PaintType.AntiWater);
		// Each shot returns to Aiming, so the next shot needs a full new lock cycle. The
		// after-detect wait is skipped because the previous state is Attacking.
		CurrentState = State.Aiming;
		
		yield return null;
	}
	#endregion
	
	#region aiming
	protected override IEnumerator Coroutine_Aiming()
	{
		float elapsedTime = 0f;
		
		if(previousState == State.Idle || previousState == State.Glued)
			yield return new WaitForSeconds(AfterDetectDelay);
		
		// Leaves only when the player is in sight and the timer has reached LockDelay. Once
		// reached, the timer stops moving while the enemy waits for sight.
		while(!playerOnSight || (elapsedTime < LockDelay))
		{
			direction.x = -Mathf.Sign(sight.x);
			
			if(elapsedTime >= LockDelay)
			{
				PlayAnim((OnGround)? "Attack_Stand" : "Slide");
				anounce_em.enabled = false;
			}
			else
			{
				
				// The timer runs only when grounded with bounceControl exactly 1; anything else
				// restarts it and hides the announcement.
				if(OnGround && bounceControl == 1f)
					elapsedTime += Time.deltaTime;
				else
				{
					elapsedTime = 0f;
					anounce_em.enabled = false;
				}
				
				// anounce
				if(!anounce_em.enabled && elapsedTime > Mathf.Max(0f, LockDelay - 0.5f))
				{
					PlayFeedback_Attack();
					anounce_em.enabled = true;
				}
				
				// move the enemy
				if(OnGround && !wallDetected && !voidDetected && playerOnSight &&
				   Vector3.Distance(transform.position, PlayerController.Instance.BoxMiddleBottom) < PlayerMinDistance)
				{
					PlayAnim((OnGround)? "Attack_Move" : "Slide");
					rigBody.velocity = new Vector3(Mathf.Lerp(rigBody.velocity.x, Speed, SpeedLerpCoef * Time.deltaTime),
						                           rigBody.velocity.y, 0f);
				}
				else
					PlayAnim((OnGround)? "Attack_Stand" : "Slide");
			}
			
			yield return null;
		}
		
		CurrentState = State.Attacking;
	}
	#endregion
	
	#region paint functions
	public override void ReceivePaintBullet(PaintBullet bullet)
	{
		base.ReceivePaintBullet(bullet);
		
		// Bouncy or anti-water hits cancel a pending announcement.
		if(bullet.PaintType == PaintType.BouncyPaint || bullet.PaintType == PaintType.AntiWater)
		{
			anounce.Clear();
			anounce_em.enabled = false;
		}
	}
	#endregion
	
	#region STATE BEHAVIOUR
	protected override void Exit_Idle(State newState)
	{
		base.Exit_Idle(newState);
		
		// Direction is set against sight, and flipped when OnWall is not 0.
		direction.x = (OnWall == 0)? -Mathf.Sign(sight.x) : Mathf.Sign(sight.x);
	}
	protected override void Enter_Dead()
	{
		base.Enter_Dead();
		
		canon.GetComponent<Renderer>().enabled = false;
		anounce.Clear();		
		anounce_em.enabled = false;
	}
	protected override void Enter_StuckToWall()
	{
		base.Enter_StuckToWall();
		
		anounce.Clear();		
		anounce_em.enabled = false;
	}
	protected override void Enter_StuckToCeiling()
	{
		base.Enter_StuckToCeiling();
		
		anounce.Clear();
		anounce_em.enabled = false;
	}
	#endregion

	#region private functions
	void UpdateCanonTransform()
	{
		// Vector3.Angle is unsigned, 0 to 180. Example: sight straight up gives 0, so the local
		// rotation is -90; a horizontal sight either way gives 90, so 0.
		float angle = Vector3.Angle(Vector3.up, sight);
		
		// VISUAL
		canon.transform.localRotation = Quaternion.AngleAxis(angle - 90 , Vector3.back);
		
		// GUN ACHOR
		gunAchor = gunPosition.position + sight*ProjectileOffset;
		
		canon.transform.position = gunPosition.position;
		
		// AIMING
		if(CurrentState == State.Aiming)
		{
			Vector3 destination = (PlayerController.Instance.BoxMiddleTop - gunPosition.position).normalized;
			// AimAccuracy is the fraction of the remaining gap closed each frame: 0.1 moves a
			// tenth of the way, 1 snaps onto the player.
			sight = Vector3.Lerp(sight, destination, AimAccuracy);
		}
	}
	#endregion
}
