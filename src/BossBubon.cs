/*
 * Runs a destructible target that appears when triggered, loses one life per water-paint hit and
 * explodes when its life runs out or when the Chaser's top rises past it. An explosion hides it,
 * plays effects, shakes the camera and pitches the MultiTrigger sound. In the "B_Boss" scene it
 * also lifts a named door under toTrigger[0] and shuts down that object's other colliders and its
 * lasers. While it is shown, Coroutine_Call replays a "Call" animation, and LateUpdate picks a
 * damage sprite from the remaining life.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class BossBubon : Trigger
{
	public const int BubonLife = 20;
	public bool parentGreat;

	private int life = BubonLife;

	private Animator animator;
	private SpriteRenderer spriteRenderer;
	private Collider aimingAssist;

	/// <summary>
	/// Shared with IsColliderValid: each accepted hit zeroes it, which pushes the next Call back by
	/// a full CallDelay.
	/// </summary>
	private float callElapsedTime;
	private MultiTrigger multiTrigger;

	private Collider [] wagonColliders;
	private Laser [] wagonLasers;

	public override void ResetActor()
	{
		base.ResetActor();

		animator.Play("Hiden");
		animator.Play("None", 1);

		colliderComponent.enabled = false;
		aimingAssist.enabled = false;

		life = BubonLife;
		transform.localScale = Vector3.one;

		// Same condition Start uses to fill wagonColliders, so the arrays exist here; this
		// re-enables every wagon collider that an earlier explosion disabled.
		if (SceneManager.GetActiveScene().name == "B_Boss" && name != "BossBubon (6)")
		{
			OPTI_ActivateWagon(true);
		}
	}

	protected override void Start ()
	{
		base.Start();

		animator = GetComponent<Animator>();
		spriteRenderer = GetComponentInChildren<SpriteRenderer>();
		aimingAssist = transform.FindChild("AimingAssist").GetComponent<Collider>();

		// forward to MultiTrigger
		foreach(GameObject t in toTrigger)
		{
			// Keeps the first MultiTrigger found; if no toTrigger object has one, the field ends
			// null and Explode skips the pitched sound.
			multiTrigger = t.GetComponent<MultiTrigger>();
			if(multiTrigger)
				break;
		}

		// trigger wagon
		if (SceneManager.GetActiveScene().name == "B_Boss" && name != "BossBubon (6)")
		{
			wagonColliders = toTrigger[0].transform.GetComponentsInChildren<Collider>();
			wagonLasers = toTrigger[0].transform.GetComponentsInChildren<Laser>();
		}
	}

	public override void OnGenericTriggerEnter ()
	{
		// Appears only while hidden and alive; after an explosion life stays 0, so it stays hidden
		// until ResetActor restores life.
		if(!colliderComponent.enabled && life != 0)
		{
			animator.Play("Appear");

			colliderComponent.enabled = true;
			aimingAssist.enabled = true;

			StartCoroutine(Coroutine_Call());
		}
	}

	/// <summary>
	/// Each water bullet takes one life and returns false; the one arriving at life 1 explodes it
	/// and returns true. From 20, nineteen hits play "Hit" and the twentieth explodes.
	/// </summary>
	protected override bool IsColliderValid (Collider col)
	{
		var bullet = col.GetComponent<PaintBullet>();
		if(life == 0 || bullet.PaintType != PaintType.Water)
			return false;

		callElapsedTime = 0f;

		if(life == 1)
		{
			Explode(false);
			return true;
		}

		animator.Play("Hit");
		var fbo = GameActor.GD.FeedbackData.BubonHit.Play(colliderComponent.bounds.center, transform);
		if(fbo)
			fbo.transform.rotation *= Quaternion.FromToRotation(Vector3.up, bullet.Direction);
		life--;

		return false;
	}

	public void Explode(bool external)
	{
		life = 0;

		Essence.AddExplosionNoFX(BubonLife, colliderComponent.bounds.center);
		GameActor.GD.FeedbackData.BossBubonExplode.Play(colliderComponent.bounds.center, transform.parent);
		GameActor.GD.CommonEnemyData.GreatFeedback.Play(colliderComponent.bounds.center, parentGreat ? transform.parent : null);

		colliderComponent.enabled = false;
		aimingAssist.enabled = false;

		animator.Play("Hiden");
		animator.Play("None", 1);

		PlayerCamera.Instance.Shake(GameActor.GD.CommonEnemyData.BubonShakeParams);

		// forward to MultiTrigger
		if(multiTrigger)
			multiTrigger.PlayPitchedSound();

		// Chaser-caused explosions notify clients here; bullet kills instead open, in B_Boss, the
		// door mapped from this object's name, where (3) and (4) share a door and other names open
		// none.
		if(external)
			NotifyClients();

		else if(SceneManager.GetActiveScene().name == "B_Boss")
		{
			if(name == "BossBubon")
	        	OPTI_ActivateWagon(false, "LD_SmallDoor 1");

			else if(name == "BossBubon (2)")
	        	OPTI_ActivateWagon(false, "LD_SmallDoor 4");

			else if(name == "BossBubon (3)")
	        	OPTI_ActivateWagon(false, "LD_SmallDoor 8");

			else if(name == "BossBubon (4)")
	        	OPTI_ActivateWagon(false, "LD_SmallDoor 8");

			else if(name == "BossBubon (5)")
	        	OPTI_ActivateWagon(false, "LD_SmallDoor 10");
		}
	}

	/// <summary>
	/// false lifts the named door 8 units, disables every wagon collider not sharing the door's
	/// name and turns all lasers off; true only re-enables colliders.
	/// </summary>
	private void OPTI_ActivateWagon(bool d, string doorName = "")
	{
		if(!d)
		{
			toTrigger[0].transform.FindChild(doorName).localPosition += Vector3.up * 8;

			foreach(var w in wagonColliders)
			{
				if(w.name != doorName)
					w.enabled = (false);
			}
				
			foreach(var l in wagonLasers)
			{
				l.State = Laser.LaserState.Off;
			}
		}
        else
        {
        	foreach(var w in wagonColliders)
        	{
				w.enabled = (true);
			}
		}
	}

	private void LateUpdate()
	{
		if(!alreadyTriggered && Chaser.Instance && colliderComponent.enabled)
		{
			if(Chaser.Instance.PositionY > transform.position.y)
			{
				Explode(true);
				return;
			}
		}

		// update life anim
		spriteRenderer.sprite = GameActor.GD.CommonEnemyData.BossBubonSprites[Mathf.RoundToInt((1f - (life / 20f)) * (GameActor.GD.CommonEnemyData.BossBubonSprites.Length - 1))];
	}

	private IEnumerator Coroutine_Call()
	{
		// Starting at CallDelay makes the first Call fire on the first frame, because the collider
		// is already enabled.
		callElapsedTime = GameActor.GD.MoulinData.CallDelay;

		bool introAddPlayed = false;
		while(true)
		{
			if(!introAddPlayed && GameActor.GM.IsOnScreen(transform.position))
			{
				introAddPlayed = true;
				animator.Play("IntroAdd", 1);
			}

			if(colliderComponent.enabled)
			{
				callElapsedTime += Time.deltaTime;
			}
			else
			{
				callElapsedTime = 0f;
			}

			if(callElapsedTime >= GameActor.GD.MoulinData.CallDelay)
			{
				animator.CrossFadeInFixedTime("Call", 0.05f);
				GameActor.GD.CommonEnemyData.BossBubonCall.Play(colliderComponent.bounds.center, colliderComponent.transform);
				callElapsedTime = 0f;
			}

			yield return null;
		}
	}

	#region CheckpointListener implementation

	public override void OnCheckpoint (Checkpoint checkpoint)
	{
		if(alreadyTriggered) NoReset = true;
	}

	#endregion
}
