/*
 * Shooter variant using ShooterData_Water tuning and a reskin. Its Attacking state does nothing.
 * Instead, Aiming starts Coroutine_Shoot, which fires water every ShootDelay while the player is
 * in the zone and in sight, bounceControl is 1, and the player is stuck to a wall or ceiling.
 * Exit_Aiming stops that loop, and the aiming loop itself never ends on its own.
 */
using UnityEngine;
using System.Collections;

public class ShooterWater : Shooter
{
	protected override float Get_ProjectileVelocity(){ return GD.ShooterData_Water.ProjectileVelocity; }
	protected override float Get_AimAccuracy() { return GD.ShooterData_Water.AimAccuracy; }
	protected override float Get_ShootDelay() { return GD.ShooterData_Water.ShootDelay; }
	protected override SoundEffect Get_SoundEffect_Attack() { return GD.ShooterData.SoundEffect_Detect; }
	protected override ReskinData Get_ReskinData() { return GD.ShooterData_Water.WaterReskinData; }
	protected override bool IsReskined() { return true; }
	
	#region paint behaviour
	/// <summary>
	/// Marks an unbroken run of shots, so the attack feedback plays only on the first shot of each
	/// run.
	/// </summary>
	bool shooting = false;
	public override void ResetActor()
	{
		base.ResetActor();
		shooting = false;
	}
	#endregion

	#region attacking
	protected override IEnumerator Coroutine_Attacking()
	{
		yield return null;
	}
	IEnumerator Coroutine_Shoot()
	{
		while(true)
		{
			yield return new WaitForSeconds(ShootDelay);
			
			// If any condition fails, the run ends, and the next successful check plays the
			// feedback again.
			if(zone.PlayerInside && playerOnSight && bounceControl == 1f &&
			   (PlayerController.Instance.State == PlayerState.StuckToWall ||
			   PlayerController.Instance.State == PlayerState.StuckToCeiling))
			{
				if(!shooting)
				{
					shooting = true;
					PlayFeedback_Attack();
				}
				
				Shoot(PaintType.Water);
			}
			else
				shooting = false;
		}
	}
	#endregion
	
	#region aiming
	protected override void Exit_Aiming(State newState)
	{
		base.Exit_Aiming(newState);
		
		// Stopped by name to match the name-based start in Coroutine_Aiming; without this the
		// shooting loop would outlive the state.
		StopCoroutine("Coroutine_Shoot");
	}
	protected override IEnumerator Coroutine_Aiming()
	{
		if(previousState == State.Idle || previousState == State.Glued)
			yield return new WaitForSeconds(AfterDetectDelay);
		
		StartCoroutine("Coroutine_Shoot");
		
		// Never breaks out, so Aiming ends only through a state change from elsewhere.
		while(true)
		{
			direction.x = -Mathf.Sign(sight.x);
			
			if(OnGround && !wallDetected && !voidDetected && playerOnSight &&
			   Vector3.Distance(transform.position, PlayerController.Instance.BoxMiddleBottom) < PlayerMinDistance)
			{
				PlayAnim("Attack_Move");
				rigBody.velocity = new Vector3(Mathf.Lerp(rigBody.velocity.x, Speed, SpeedLerpCoef * Time.deltaTime),
					                           rigBody.velocity.y, 0f);
			}
			else
				PlayAnim((OnGround)? "Attack_Stand" : "Slide");				
			
			yield return null;
		}
	}
	#endregion
}
