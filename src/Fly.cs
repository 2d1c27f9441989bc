/*
 * Configures a flying Sentinel from FlyData that steers toward, away from or back to a point, with
 * velocity eased by bounceControl and zeroed on axes where walls or ground are detected. Attacking
 * targets the player's last seen point, wobbled by CoroutineNoiseVector's sine rotation of
 * direction. After sight is lost, CheckBackToIdle starts a breadcrumb queue of player positions
 * sampled every 0.5 s, which the fly follows point by point. Each collision pauses steering for
 * FlyBounceDuration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class Fly : Sentinel
{
	public enum FlyMoveType { TargetPlayer, AwayFromPlayer, ToInitPos }

	protected Vector3 lastPlayerPosition;
    protected bool playerWasOnSight;
	protected Vector3 noisedDirection;

	/// <summary>
	/// Breadcrumbs dequeued when the fly gets within 2 units of its current target.
	/// </summary>
	private Queue<Vector3> playerPositions;

	#region virtual properties implementation 

	protected override float Get_MoveSpeed()
	{ return GD.FlyData.MoveSpeed; }

	protected override float Get_MoveSpeed_Idle()
	{ return GD.FlyData.MoveSpeed_Idle; }

	protected override int Get_CollectableCount()
	{ return GD.FlyData.CollectableCount; }

	protected override int Get_Life()
	{ return GD.FlyData.Life; }

	protected override float Get_VoidDetectionOffset()
	{ return GD.FlyData.VoidDetectionOffset; }

	protected override float Get_VoidDetectionOffset_Idle()
	{ return GD.FlyData.VoidDetectionOffset_Idle; }

	protected override float Get_BackToIdleDelay()
	{ return GD.FlyData.BackToIdleDelay; }

	protected override SoundEffect Get_SoundEffect_Detect()
	{ return GD.FlyData.SoundEffect_Detect; }

	protected override SoundEffect Get_SoundEffect_Attack()
	{ return GD.FlyData.SoundEffect_Attack; }

	#endregion

	#region properties

	public float FlyBounceSpeed
	{
		get { return GameActor.GD.FlyData.FlyBounceSpeed; }
	}

	public float FlyBounceDuration
	{
		get { return GameActor.GD.FlyData.FlyBounceDuration; }
	}

	public float IdleRadius
	{
		get { return GameActor.GD.FlyData.IdleRadius; }
	}

	public float DirectionLerpCoef
	{
		get { return GameActor.GD.FlyData.DirectionLerpCoef; }
	}

	#endregion

	#region overriden methods

	public override void ResetActor()
	{
		base.ResetActor();
		StartCoroutine(CoroutineNoiseVector());
	}

	protected override void Start()
	{
		base.Start();

		playerPositions = new Queue<Vector3>();
		StartCoroutine(CoroutineNoiseVector());
	}

	protected override void UpdateIdleVelocity()
	{
		rigBody.velocity = Vector3.Lerp(rigBody.velocity, direction * MoveSpeed_Idle, bounceControl * SpeedLerpCoef);
	}

	protected override void UpdateRotation()
	{
		if(CurrentState == State.Idle)
			base.UpdateRotation();
		else
			WatchPlayer();
	}

	protected override IEnumerator Coroutine_Attacking()
	{
		PlayAnim("Attack_Move");
		while(true)
		{
			ComputeDirectionAndSpeed(FlyMoveType.TargetPlayer, true);
			yield return null;
		}
	}

	protected virtual void ComputeDirectionAndSpeed(FlyMoveType moveType, bool noise)
	{
		if(playerOnSight)
		{
            // On a wall, it aims one unit beyond the middle of the side it clings to, with OnWall
            // > 0 meaning right; on a ceiling, at the bottom middle; otherwise at the box center.
            lastPlayerPosition = PlayerController.Instance.State == PlayerState.StuckToWall ?
                (PlayerController.Instance.OnWall > 0 ? PlayerController.Instance.BoxMiddleRight + Vector3.right : PlayerController.Instance.BoxMiddleLeft + Vector3.left) :
                    (PlayerController.Instance.State == PlayerState.StuckToCeiling ? PlayerController.Instance.BoxMiddleBottom : PlayerController.Instance.BoxCenter);
		}
		else if(Vector3.Distance(transform.position, lastPlayerPosition) < 2f && playerPositions.Count != 0)
        {
            lastPlayerPosition = playerPositions.Dequeue();
        }

		// canMove is false during a collision bounce, so steering and velocity stay untouched.
		if(canMove)
		{
			if(moveType == FlyMoveType.ToInitPos)
				direction = (initialPosition - transform.position).normalized;
			else
				direction = Vector3.Lerp(direction, ((moveType == FlyMoveType.AwayFromPlayer ?
                    transform.position - lastPlayerPosition :
                        lastPlayerPosition - transform.position).normalized) + transform.right, DirectionLerpCoef * Time.deltaTime);

			direction.Normalize();

			// Noise uses the wobbled direction rather than direction itself.
			if(noise)
				rigBody.velocity = Vector3.Lerp(rigBody.velocity, new Vector3(wallDetected ? 0f : noisedDirection.x * MoveSpeed, groundOrCeilingDetected ? 0f : noisedDirection.y * MoveSpeed, 0f), bounceControl * SpeedLerpCoef * Time.deltaTime);
			else
			{
				// Homing caps speed at the remaining distance: 1.5 units from home with MoveSpeed
				// 4 gives 1.5, so it slows on arrival.
				float speed = ((moveType == FlyMoveType.ToInitPos) ? Mathf.Min(Vector3.Distance(transform.position, initialPosition), MoveSpeed) : MoveSpeed);
				rigBody.velocity = Vector3.Lerp(rigBody.velocity, new Vector3(wallDetected ? 0f : direction.x * speed, groundOrCeilingDetected ? 0f : direction.y * speed, 0f), bounceControl * SpeedLerpCoef * Time.deltaTime);
			}
		}		
	}

	protected virtual IEnumerator CoroutineNoiseVector()
	{
		// A random start phase keeps flies' wobbles out of step.
		float elapsedTime = Random.Range(0f, GameActor.GD.FlyData.NoisePeriod);

		while(true)
		{
			elapsedTime += Time.deltaTime;

			// Rotates direction about z by NoiseAngle × sin(2π t / period), so at a quarter period
			// it turns by the full NoiseAngle.
			noisedDirection = Quaternion.AngleAxis(GameActor.GD.FlyData.NoiseAngle * Mathf.Sin((2 * Mathf.PI) * (elapsedTime / GameActor.GD.FlyData.NoisePeriod)), Vector3.forward) * direction;
			noisedDirection.Normalize();
			
			if(elapsedTime >= GameActor.GD.FlyData.NoisePeriod)
			{
				elapsedTime = 0f;
			}

			yield return null;
		}
	}

    /// <summary>
    /// Acts only on sight changes since the previous call; the string-based starts let
    /// StopCoroutine by name stop them.
    /// </summary>
    protected void CheckBackToIdle()
    {
        if(!playerOnSight && playerWasOnSight)
        {
            StartCoroutine("Coroutine_BackToIdle");
			StartCoroutine("Coroutine_PlayerPositions");
        }
        else if(playerOnSight && !playerWasOnSight)
        {
            StopCoroutine("Coroutine_BackToIdle");
			StopCoroutine("Coroutine_PlayerPositions");
        }
        playerWasOnSight = playerOnSight;
    }

	protected override IEnumerator Coroutine_Aiming()
	{
		if(previousState == State.Idle || previousState == State.Glued)
			yield return new WaitForSeconds(AfterDetectDelay);

		CurrentState = State.Attacking;
	}

	protected IEnumerator Coroutine_PlayerPositions()
	{
		playerPositions.Clear();
		while(true)
		{
			yield return new WaitForSeconds(0.5f);
			playerPositions.Enqueue(PlayerController.Instance.transform.position);
		}
	}

	protected override void OnCollisionEnter(Collision c)
	{
		base.OnCollisionEnter(c);
		// Restarting on every hit makes the pause count from the latest collision.
		StopCoroutine("Coroutine_CanMove");
		StartCoroutine("Coroutine_CanMove");
	}

	private IEnumerator Coroutine_CanMove()
	{
		canMove = false;
		yield return new WaitForSeconds(FlyBounceDuration);
		canMove = true;
	}

	protected override void ComputeIdlePosition()
	{
		// Picks a random x within IdleRadius of the start at the start height, aiming from the
		// collider center.
		targetIdlePosition = new Vector3(initialPosition.x + Random.Range(-IdleRadius, IdleRadius), initialPosition.y, 0f);
		direction = (targetIdlePosition - GetComponent<Collider>().bounds.center).normalized;
	}

	#endregion
}
