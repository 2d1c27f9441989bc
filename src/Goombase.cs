/*
 * A ground enemy built on Sentinel that takes its tuning from GoombaseData, turns toward the
 * player and charges. Update keeps direction.x on the player's side and restarts aiming when that
 * side changes; Aiming waits AimDelay and then until the player is grounded, visible and the path
 * is clear, before switching to Attacking, which pushes horizontal velocity toward Speed until
 * sight is lost or an obstacle appears. In wind levels it reports to GameAchievements when still
 * on the ceiling four seconds after start and when it dies.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Goombase : Sentinel
{
    protected override float Get_MoveSpeed()
	{
		return GameActor.GD.GoombaseData.MoveSpeed;
	}
	
	
	protected override float Get_MoveSpeed_Idle()
	{
		return GameActor.GD.GoombaseData.MoveSpeed_Idle;
	}
	
	
	protected override float Get_GroundSpeedLerpCoef()
	{
		return GameActor.GD.GoombaseData.SpeedLerpCoef;
	}
	
	
	public override float WindAcceleration
	{
		get { return GameActor.GD.GoombaseData.WindAcceleration; }
	}


	protected override int Get_CollectableCount()
	{
		return GameActor.GD.GoombaseData.CollectableCount;
	}

	
	protected override int Get_Life()
	{
		return GameActor.GD.GoombaseData.Life;
	}


	protected override float Get_VoidDetectionOffset()
	{
		// A fixed offset of 1.0 while the player is close, otherwise the data value.
		return playerIsClose? 1.0f : GameActor.GD.GoombaseData.VoidDetectionOffset;
	}


	protected override float Get_VoidDetectionOffset_Idle()
	{
		return GameActor.GD.GoombaseData.VoidDetectionOffset_Idle;
	}


	protected override Feedback Get_Feedback_Gallop()
	{
		return GameActor.GD.GoombaseData.Feedback_Gallop;
	}


	protected override Feedback Get_Feedback_GallopPaint()
	{
		return GameActor.GD.GoombaseData.Feedback_GallopPaint;
	}


	protected override SoundEffect Get_SoundEffect_Detect()
	{
		return GameActor.GD.GoombaseData.SoundEffect_Detect;
	}


	protected override SoundEffect Get_SoundEffect_Attack()
	{
		return GameActor.GD.GoombaseData.SoundEffect_Attack;
	}

	
	protected override Feedback Get_AntiwaterSplash()
	{
		return GameActor.GD.FeedbackData.AntiwaterSplash_Big;
	}


	public float AimDelay
	{
		get { return GameActor.GD.GoombaseData.AimDelay; }
	}

	
	protected override void Start ()
	{
		base.Start();

		ElectroTrigger.Waterproof = true;

		if( Hub.IsInAWindLevel )
			StartCoroutine(CoroutineSquadalaaaRegister());
	}


	IEnumerator CoroutineSquadalaaaRegister()
	{
		// Checked once, four seconds after start; a later stick to the ceiling is not registered
		// here.
		yield return new WaitForSeconds(4.0f);
		
		if( CurrentState == State.StuckToCeiling )
			GameAchievements.Instance.AddStuckGoombase(this);

	}
	
	
	protected override void Enter_Dead ()
	{
		// The achievement check runs before the base death handling.
		if(Hub.IsInAWindLevel)
			GameAchievements.Instance.Check_20 (this);
		
		base.Enter_Dead ();
	}
	
	
	
	protected override void Update ()
	{
		if( CurrentState != GameCharacter.State.Dead && DEBUG_UPDATE_ENABLED )
		{
			base.Update();
			
			if(CurrentState != State.Idle
			&& CurrentState != State.StuckToCeiling
			&& CurrentState != State.Sliding
			&& CurrentState != State.Glued)
			{
				// Mathf.Sign returns 1 for zero, so a player at the same x counts as being to the
				// right.
				float sign = Mathf.Sign(PlayerController.Instance.BoxCenter.x - transform.position.x); 
				
				if( sign != direction.x )
				{
					// When stuck to a wall the direction still flips, but the state is left
					// unchanged.
					if( CurrentState != State.StuckToWall && CurrentState != State.StuckToCeiling )
					{
						CurrentState = State.Aiming;
					}
					
					direction.x = sign;
				}
			}
		}
	}
	

	protected override void UpdateRotation()
	{
		// While sliding it keeps watching the player instead of using the base rotation.
		if(CurrentState == State.Sliding)
		{
			WatchPlayer();
			return;
		}
		
		base.UpdateRotation();
	}


	protected override IEnumerator Coroutine_Attacking()
	{
		PlayFeedback_Attack();

        while(true)
		{
			// A wall tagged Laser or Deadly does not stop the charge; only the animation switches
			// to Slide.
			bool wallDetectedKills = wallDetected && (wallDetected.tag == "Laser" || wallDetected.tag == "Deadly");
			
            //Set goombase anim
			PlayAnim(!wallDetectedKills && OnGround? "Attack_Move" : "Slide");
            
			// Player not in sight, void detected or close wall detected => stop fighting
			if( !playerOnSight || voidDetected || (wallDetected && !wallDetectedKills) )
			{
				CurrentState = State.Aiming;
			}
			else if(OnGround && (OnWall==0 || OnWall==direction.x) || OnGeyser)
			{
				// && binds tighter than ||, so being on a geyser alone allows this; otherwise it
				// needs ground plus no wall or a wall whose OnWall equals direction.x. Velocity x
				// eases toward Speed by SpeedLerpCoef*deltaTime per frame, and z is zeroed.
				rigBody.velocity = new Vector3(Mathf.Lerp(rigBody.velocity.x,Speed,SpeedLerpCoef*Time.deltaTime),rigBody.velocity.y,0);
			}
			else if(rigBody.velocity == Vector3.zero)
			{
				// when squalaaa is looking at player and he's on a wall or ceiling, make it move to allow him to go to the ground. 
				rigBody.velocity = new Vector3(-direction.x*5.0f,0,0);
			}

			yield return null;
		}
	}

	protected override IEnumerator Coroutine_Aiming()
	{
		if(previousState != State.Idle && previousState != State.Glued) {
            // The stance animation is set on entry only when not coming from Idle or Glued:
            // standing if on ground and slower than 4 horizontally, sliding otherwise.
            PlayAnim(OnGround && Mathf.Abs(rigBody.velocity.x)<4 ? "Attack_Stand" : "Slide");
        }

		yield return new WaitForSeconds(AimDelay);

		// After AimDelay it holds while it is grounded but the player is not, or the player is out
		// of sight, or a void or wall lies ahead.
		while((PlayerController.Instance.State != PlayerState.Grounded && OnGround)
		     || !playerOnSight || voidDetected || wallDetected)
		{
            PlayAnim(OnGround && Mathf.Abs(rigBody.velocity.x) < 4 ? "Attack_Stand" : "Slide");
            
            yield return null;
		}
		
		CurrentState = State.Attacking;
	}


	protected override void CheckVoidAndCloseWall ()
	{
		CheckVoidAndCloseWall( true );
	}
}
