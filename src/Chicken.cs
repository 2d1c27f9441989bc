/*
 * Configures a ground Sentinel from ChickenData, with no air speed, and picks slide or attack-move
 * animations each frame from ground, wall and void detection. After aiming, it sets its direction
 * from its x position relative to the player and charges.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class Chicken : Sentinel
{
	#region virtual properties implementation 

	protected override float Get_MoveSpeed()
	{ return GD.ChickenData.MoveSpeed; }

	protected override float Get_MoveSpeed_Idle()
	{ return GD.ChickenData.MoveSpeed_Idle; }

    protected override float Get_GroundSpeedLerpCoef()
    { return GD.ChickenData.SpeedLerpCoef; }

	protected override int Get_CollectableCount()
	{ return GD.ChickenData.CollectableCount; }

	protected override int Get_Life()
	{ return GD.ChickenData.Life; }

	protected override float Get_VoidDetectionOffset()
	{ return GD.ChickenData.VoidDetectionOffset; }

	protected override float Get_VoidDetectionOffset_Idle()
	{ return GD.ChickenData.VoidDetectionOffset_Idle; }

	protected override float Get_BackToIdleDelay()
	{ return GD.ChickenData.BackToIdleDelay; }

	protected override float Get_AirSpeedCoef()
	{ return 0f; }

	protected override Feedback Get_Feedback_Gallop()
	{ return GD.ChickenData.Feedback_Gallop; }

	protected override Feedback Get_Feedback_GallopPaint()
	{ return GD.ChickenData.Feedback_GallopPaint; }

	protected override SoundEffect Get_SoundEffect_Detect()
	{ return GD.ChickenData.SoundEffect_Detect; }

	protected override SoundEffect Get_SoundEffect_Attack()
	{ return GD.ChickenData.SoundEffect_Attack; }

	#endregion

	#region overriden methods

	protected override void Update()
	{
		// A dead chicken skips the base update too.
		if(CurrentState == State.Dead) return;

		base.Update();

		if(!OnGround)
		{
			if(CurrentState == State.Attacking)
				PlayAnim("Slide");
		}
		else
		{
			if(CurrentState == State.Attacking)
			{
				if(wallDetected || voidDetected)
					PlayAnim("Slide");
				else
					PlayAnim("Attack_Move");
			}
		}

		// In the B_Boss scene, idle chickens keep only vertical velocity.
		if(SceneManager.GetActiveScene().name == "B_Boss" && CurrentState == State.Idle)
			rigBody.velocity = new Vector3(0f, rigBody.velocity.y, 0f);
	}

	protected override void UpdateRotation()
	{
		if(CurrentState == State.Aiming)
			WatchPlayer();
		else
			base.UpdateRotation();
	}

	protected override IEnumerator Coroutine_Attacking()
    {
        PlayFeedback_Attack();

		float waitDelay = 0f;
		while(true)
		{
            bool setSpeed = true;
            // Facing a wall or void, it keeps pushing until AfterDetectDelay − 0.2 s, then coasts
            // and flips. With a delay of 1 s, it pushes to 0.8, coasts to 1.0, then reverses.
            if(wallDetected || voidDetected)
            {
                waitDelay += Time.deltaTime;
                setSpeed = waitDelay < AfterDetectDelay - 0.2f;
                if(waitDelay >= AfterDetectDelay)
                {
                    direction.x = -direction.x;
                    waitDelay = 0f;
                }
            }

            if(OnGround && setSpeed)
                rigBody.velocity = new Vector3(Mathf.Lerp(rigBody.velocity.x, Speed, SpeedLerpCoef * Time.deltaTime), rigBody.velocity.y, 0f);

			yield return null;
		}
	}

	protected override IEnumerator Coroutine_Aiming()
    {
		// The pause applies only when coming from Idle or Glued.
		if(previousState == State.Idle || previousState == State.Glued)
			yield return new WaitForSeconds(AfterDetectDelay);
		// Sign of its own x minus the player's x.
		direction.x = Mathf.Sign(transform.position.x - PlayerController.Instance.transform.position.x);
        CurrentState = State.Attacking;
	}
		
	#endregion
}
