/*
 * A variant that reads tuning from the water shooter data and, instead of lock-and-fire, shoots
 * water bullets at a fixed interval for as long as it aims. Its aiming coroutine starts
 * Coroutine_Shoot by name and keeps pulling the body back to its initial position; Exit_Aiming
 * stops that loop, and the Attacking state does nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class FlyShooterWater : FlyShooter
{
	public bool vertical;

	/// <summary>
	/// True during a run of consecutive shots; attack feedback plays only on the first shot of each
	/// run, and a skipped shot or a reset clears it.
	/// </summary>
	bool shooting;


	protected override float Get_VoidDetectionOffset()
	{
		return GameActor.GD.FlyData.VoidDetectionOffset_FlyShooterWater;
	}


	protected override float Get_ProjectileVelocity()
	{
		return GameActor.GD.ShooterData_Water.ProjectileVelocity;
	}


	protected override float Get_AimAccuracy()
	{
		return GameActor.GD.ShooterData_Water.AimAccuracy;
	}


	protected override float Get_ShootDelay()
	{
		return GameActor.GD.ShooterData_Water.ShootDelay;
	}


	protected override SoundEffect Get_SoundEffect_Attack()
	{
		return GameActor.GD.FlyData.SoundEffect_Attack;
	}


	protected override ReskinData Get_ReskinData()
	{
		return GameActor.GD.FlyData.FlyShooterWaterReskinData;
	}


	protected override bool IsReskined()
	{
		return true;
	}


	public override void ResetActor()
	{
		base.ResetActor();
		
		shooting = false;
	}

	protected override IEnumerator Coroutine_Attacking()
	{
		yield return null;
	}


	protected override void Exit_Aiming (State newState)
	{
		base.Exit_Aiming(newState);
		
		// Stopped by name because it was started by name; this ends firing whenever Aiming is
		// left.
		StopCoroutine("Coroutine_Shoot");
	}

	IEnumerator Coroutine_Shoot()
	{
		while(true)
		{
			yield return new WaitForSeconds(ShootDelay);

			// A shot is skipped unless the player is visible, bounceControl is exactly 1 and the
			// player is stuck to a wall, the ceiling or the ground.
			if(!playerOnSight || bounceControl!=1.0f
			   || (PlayerController.Instance.State!=PlayerState.StuckToWall
			    && PlayerController.Instance.State!=PlayerState.StuckToCeiling
			    && !PlayerController.Instance.IsStuckToGround))
			{
				shooting = false;
				continue;
			}

			if( !shooting )
			{
				shooting = true;
				PlayFeedback_Attack();
			}

			Shoot(PaintType.Water);
		}
	}


	protected override IEnumerator Coroutine_Aiming()
	{
		if(previousState == State.Idle || previousState == State.Glued)
			yield return new WaitForSeconds(AfterDetectDelay);

		PlayAnim("Attack_Move");
		
		StartCoroutine("Coroutine_Shoot");
		
		while(true)
		{
			// Drifts back toward its spawn point when more than half a unit away; this loop never
			// leaves Aiming by itself.
			if(Vector3.Distance(transform.position, initialPosition) > 0.5f)
			{
				ComputeDirectionAndSpeed(FlyMoveType.ToInitPos, false);
			}
			
			yield return null;
		}
	}
	
}
