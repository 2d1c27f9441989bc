/*
 * A flying enemy that aims a cannon at the player and fires one paint bullet each time a lock-on
 * countdown finishes. Start spawns the cannon and a warning particle effect under the gun point.
 * Each Update outside Dead copies the facing direction into sight while Idle, runs the base logic,
 * then rebuilds the cannon pose and the muzzle point from sight. While Aiming, the aiming
 * coroutine keeps the body at a set range from the player and counts the lock time, while
 * UpdateCanonTransform turns sight toward the player; Attacking fires and returns to Aiming.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class FlyShooter : Fly
{
	Transform gunPosition;

	GameObject canon;

	/// <summary>
	/// sight is the aim direction used for facing, cannon angle and bullet launch; gunAchor is the
	/// world point bullets start from, recomputed in UpdateCanonTransform.
	/// </summary>
	protected Vector3 sight, gunAchor;

	ParticleSystem anounce;

	/// <summary>
	/// Cached emission module of the warning effect; toggling enabled starts or stops its particles
	/// without destroying it.
	/// </summary>
	ParticleSystem.EmissionModule anounce_em;

	public float ProjectileVelocity
	{
		get { return Get_ProjectileVelocity(); }
	}

	protected virtual float Get_ProjectileVelocity()
	{
		return GameActor.GD.ShooterData.ProjectileVelocity;
	}


	public float AimAccuracy
	{
		get { return Get_AimAccuracy(); }
	}

	protected virtual float Get_AimAccuracy()
	{
		return GameActor.GD.ShooterData.AimAccuracy;
	}


	public float ShootDelay
	{
		get { return Get_ShootDelay(); }
	}

	protected virtual float Get_ShootDelay()
	{
		return GameActor.GD.ShooterData.ShootDelay;
	}
	

	public GameObject PrefabCanon
	{
		get { return Get_PrefabCanon(); }
	}

	protected virtual GameObject Get_PrefabCanon()
	{
		return GameActor.GD.ShooterData.PrefabCanon;
	}
	

	public float LockDelay
	{
		get { return GameActor.GD.ShooterData.LockDelay; }
	}

	public float ProjectileOffset
	{
		get{ return GameActor.GD.ShooterData.ProjectileOffset; }
	}

	public float PlayerMinDistance
	{
		get { return GameActor.GD.ShooterData.PlayerMinDistance; }
	}

	protected override ReskinData Get_ReskinData()
	{
		return GameActor.GD.FlyData.FlyShooterWaterReskinData;
	}


	protected override SoundEffect Get_SoundEffect_Attack()
	{
		return GameActor.GD.ShooterData.SoundEffect_Attack;
	}


	protected override void Start () 
	{
		gunPosition = transform.FindChild("GunPosition");
		
		canon = (GameObject)Instantiate(PrefabCanon);
		
		canon.transform.parent = transform;
		
		anounce = (ParticleSystem)Instantiate(GameActor.GD.ShooterData.PrefabAnounce, gunPosition.position, Quaternion.identity);

		anounce.transform.parent = gunPosition;
		
		anounce_em = anounce.emission;
		
		// Places the cannon and computes gunAchor once before the base start-up runs.
		UpdateCanonTransform();
		
		base.Start();
	}


	public override void ResetActor()
	{
		base.ResetActor();
		
		// The warning effect and cannon visibility are restored only when resetting is allowed.
		if(NoReset) return;

		anounce.Clear();

		anounce_em.enabled = false;

		canon.GetComponent<Renderer>().enabled = true;
	}


	protected override void Update () 
	{
		if( CurrentState != GameCharacter.State.Dead )
		{
			if( CurrentState == GameCharacter.State.Idle )
				sight = direction;

			base.Update();

			UpdateCanonTransform();
		}
	}


	protected override void UpdateRotation()
	{
		// Only the sign of sight.x picks the facing: positive x keeps the identity rotation, zero
		// or negative turns 180 degrees around the up axis.
		transform.rotation = (sight.x>0)?Quaternion.identity : Quaternion.AngleAxis(180,Vector3.up);
	}


	protected override IEnumerator Coroutine_Attacking()
	{
		// Fires only while the player is visible, but returns to Aiming either way, so each
		// finished lock gives at most one shot.
		if(playerOnSight) Shoot(PaintType.AntiWater);
		
		CurrentState = GameCharacter.State.Aiming;
		
		yield return null;
	}


	protected void Shoot(PaintType paintType)
	{
		// AntiWater takes a small antiwater bullet, any other type requests a Water bullet; with
		// no bullet available nothing is launched and no muzzle feedback plays.
		PaintBullet bullet = (paintType == PaintType.AntiWater)? PaintBullet.GetSmallAntiwaterBullet() : PaintBullet.GetBullet(PaintType.Water);
		
		if(!bullet)
			return;
		
		bullet.transform.position = gunAchor;
		
		bullet.Sender = gameObject;
		
		bullet.Launch(sight, ProjectileVelocity);

		FeedbackObject fdo = (paintType == PaintType.Water)? GameActor.GD.CanonData.PaintShot.Play(gunAchor, canon.transform, true, false) : GameActor.GD.CanonData.PaintShot_Antiwater.Play(gunAchor, canon.transform, true, false);

		if(!fdo)
			return;

		ParticleSystem ps = fdo.GetParticleSystem(0);

		// Composes the cannon rotation onto the effect's own so the muzzle burst points along the
		// barrel.
		ps.transform.rotation = canon.transform.rotation * ps.transform.rotation;
		
		if(paintType == PaintType.Water)
			ps.GetComponent<Renderer>().material = GameActor.GD.WaterBulletMaterial;
	}

	
	protected override IEnumerator Coroutine_Aiming()
	{
		float elapsedTime = 0.0f;

		// Entering from Idle or Glued inserts an AfterDetectDelay pause before the countdown
		// starts.
		if(previousState == State.Idle || previousState == State.Glued)
			yield return new WaitForSeconds(AfterDetectDelay);

		PlayAnim("Attack_Move");

		while(elapsedTime < LockDelay)
		{
			if(playerOnSight)
			{
				// Keeps range between PlayerMinDistance and PlayerMinDistance+6: with a minimum of
				// 4, closer than 4 backs off, farther than 10 closes in, and in between no new
				// movement is computed.
				if(Vector3.Distance(transform.position, PlayerController.Instance.transform.position) < PlayerMinDistance)
				{
					ComputeDirectionAndSpeed(FlyMoveType.AwayFromPlayer, false);
				}
				else if(Vector3.Distance(transform.position, PlayerController.Instance.transform.position) > PlayerMinDistance+6)
				{
					// too far, encroach
					ComputeDirectionAndSpeed(FlyMoveType.TargetPlayer, false);
				}
			}
			else
			{
				// no sight on player, track him down:
				ComputeDirectionAndSpeed(FlyMoveType.TargetPlayer, false);
				
			}
	
			// Lock time only builds while bounceControl is exactly 1; any other value restarts the
			// countdown from zero.
			if( bounceControl == 1.0f ) elapsedTime += Time.deltaTime;
			else elapsedTime = 0.0f;

			// Once lock completes the warning stops; in the last half second before that, attack
			// feedback plays and particles start, and the emission check keeps this from repeating
			// each frame (LockDelay 2 starts it once elapsed passes 1.5).
			if( elapsedTime >= LockDelay )
			{
				anounce_em.enabled = false;
			}
			else if( !anounce.emission.enabled && elapsedTime > LockDelay-0.5f)
			{
				PlayFeedback_Attack();

				anounce_em.enabled = true;
			}

			yield return null;
		}
		
		CurrentState = State.Attacking;
	}

	
	protected override IEnumerator CoroutineNoiseVector()
	{
		yield return null;
	}

	
	protected override void Enter_Dead ()
	{
		base.Enter_Dead();
		
		canon.GetComponent<Renderer>().enabled = false;

		anounce.Clear();

		anounce_em.enabled = false;
	}
	
	
	protected override void Enter_StuckToWall ()
	{
		base.Enter_StuckToWall();

		anounce.Clear();

		anounce_em.enabled = false;
	}

	
	protected override void Enter_StuckToCeiling ()
	{
		base.Enter_StuckToCeiling();

		anounce.Clear();

		anounce_em.enabled = false;
	}
	

	void UpdateCanonTransform()
	{
		// Canon transform:
		float angle = Vector3.Angle(Vector3.up,sight);

		// Vector3.Angle is unsigned (0 to 180 from up), so a horizontal sight of 90 gives zero
		// local rotation; left-facing comes from the body's 180 degree turn.
		canon.transform.localRotation = Quaternion.AngleAxis(angle-90, Vector3.back);
		
		// Uses sight from before this frame's aiming step, so the muzzle point trails the aim by
		// one frame.
		gunAchor = gunPosition.position + sight*ProjectileOffset;
		
		canon.transform.position = gunPosition.position;
		
		// Aiming:
		if( CurrentState == State.Aiming )
		{
			Vector3 shdSight = (PlayerController.Instance.Capsule.bounds.center - gunPosition.position).normalized;
			// AimAccuracy is the fraction of the remaining gap closed per frame: 1 snaps onto the
			// player, 0 never turns, 0.1 closes a tenth each frame.
			sight = Vector3.Lerp(sight, shdSight, AimAccuracy);
		}
	}
	

	public override void ReceivePaintBullet (PaintBullet bullet)
	{
		base.ReceivePaintBullet (bullet);
		
		// Bouncy or sticky paint cancels the warning effect on top of the base hit handling.
		if( bullet.PaintType == PaintType.BouncyPaint || bullet.PaintType == PaintType.StickyPaint )
		{
			anounce.Clear();
			anounce_em.enabled = false;
		}
	}

	
	
}
