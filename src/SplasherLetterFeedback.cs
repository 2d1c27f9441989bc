/*
 * A letter that flies from where it spawns to its splasher icon on the HUD, then bursts particles
 * there and destroys itself. A kinematic helper body at the target holds a spring joint on the
 * letter. The coroutine also steps the letter toward the target each frame and recomputes the
 * target as the camera moves. done turns true on arrival, and the letter and its helper body are
 * destroyed on player death or reset.
 */
using UnityEngine;
using System.Collections;

public class SplasherLetterFeedback : GameActor 
{
	
	/// <summary>
	/// Chooses which HUD icon the letter flies to.
	/// </summary>
	[System.NonSerialized]
	public int splasherIndex;
	[System.NonSerialized]
	public bool done;

	private ParticleSystem particles;
	private Rigidbody tempBody;
	private Vector3 target;

	public override void ResetActor()
	{
		if(tempBody)
			Destroy(tempBody.gameObject);
		Destroy(gameObject);
	}

	#region Monobehavior / GameActor methods
	protected override void Start()
	{
		base.Start();

		particles = GetComponentInChildren<ParticleSystem>();

		StartCoroutine(Coroutine_ReachHudPosition());
	}

	void Update()
	{
		if(PlayerController.Instance.State == PlayerState.Dead)
		{
			ResetActor();
			return;
		}
	}
	#endregion


	#region Coroutines
	private IEnumerator Coroutine_ReachHudPosition()
	{
		// Compute target point
		ComputeTargetPosition();

		// Invisible target body
		tempBody = new GameObject("LetterBody",typeof(Rigidbody)).GetComponent<Rigidbody>();
		tempBody.isKinematic = true;
		tempBody.transform.position = target;

		// Add a spring joint on this object to the target position
		SpringJoint j = gameObject.AddComponent<SpringJoint>();
		j.connectedBody = tempBody;
		j.minDistance = 0;
		j.maxDistance = 0.1f;
		j.autoConfigureConnectedAnchor = false;
		j.anchor = Vector3.zero;
		// The joint pulls toward a point two units up in the helper body's space.
		j.connectedAnchor = 2f * Vector3.up;
		j.spring = GD.CollectableData.Spring;
		j.damper = 1f;
		j.enableCollision = true;
		j.breakForce = float.PositiveInfinity;
		j.enablePreprocessing = false;
		// The spring acts alone for a quarter second before direct steering starts.
		yield return new WaitForSeconds(0.25f);

		// Go to the joint until close to the target
		while(Vector3.Distance(target, transform.position) > 1.5f)
		{
			// Steering pauses while the game is paused.
			if( GM.Paused == false )
			{
				// Re-compute target point
				ComputeTargetPosition();

				// Moves ForceFactor units per second along the direction to the target.
				transform.position += GD.CollectableData.ForceFactor * Time.deltaTime * (target-transform.position).normalized;
				tempBody.transform.position = target;
			}
			yield return null;
		}
		// From here the letter is hidden, and its particles, detached from it, keep following the
		// icon.
		done = true;

		// Play particles and stop rendering
		particles.transform.parent = null;
		particles.Play();
		GetComponent<SpriteRenderer>().enabled = false;
		GetComponent<TrailRenderer>().enabled = false;

		// Update the target position until the end of the particle system
		float elpasedTime = 0f;
		// Lasts the emission duration plus the particle lifetime so the last particles can fade
		// while following the icon.
		float delay = particles.duration + particles.startLifetime;
		while(elpasedTime < delay)
		{
			elpasedTime += Time.deltaTime;
			ComputeTargetPosition();
			particles.transform.position = target;
			yield return null;
		}

		Destroy(gameObject);
		Destroy(tempBody.gameObject);
	}
	private void ComputeTargetPosition()
	{			
		// Minus the camera's z is used as depth, so a camera at z = -10 gives a depth of 10.
		target = PlayerCamera.Instance.Camera.ScreenToWorldPoint(HUD.Instance.GetSplasherIconScreenPos(splasherIndex) + Vector3.back * PlayerCamera.Instance.transform.position.z);
	}
	#endregion
}
