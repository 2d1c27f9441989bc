/*
 * Drives a rising hazard, reachable through the static Instance, whose climb speed depends on how
 * far it trails below the player. StartChase stores a speed range and an optional destination,
 * then runs an acceleration coroutine that can wait for the player to move before setting Started.
 * Once started, Update either eases toward the destination or rises at a speed blended from the
 * previous speed toward a distance-based target. Particle and looping-sound states switch at a
 * speed of 0.05, and the sound sits at the point on the top edge nearest the player.
 */
using UnityEngine;
using System.Collections;

public class Chaser : GameActor
{
	public static Chaser Instance;

	public float accelerationDelay;
	public float playerMinDistance = 6f;
	public float playerMaxDistance = 30f;
	public ShakeCameraParams shakeParams = new ShakeCameraParams(3f, 2.5f, 0.25f, 0.02f);

	public bool Started { get; private set; }
	public bool WaitForPlayerMove { get; set; }
	public float ReferenceHeight { get; set; }

	private AudioSource soundLoop;
	private Vector3 initialPosition;

	private float speedMax;
	private float speedMin;
	private Transform destination;

	public Transform Destination
	{
		get { return destination; }
		// Any assignment, including null in ResetActor, zeroes speed, so StartChase must save
		// prevSpeed before setting it.
		set { destination = value; speed = 0f; }
	}

	private float prevSpeed;
	private float speed;
	private float targetSpeed;

	private ParticleSystem limit;
	private ParticleSystem limitCalm;

	private ParticleSystem.EmissionModule limit_em;
	private ParticleSystem.EmissionModule limitCalm_em;

	private Bounds bounds;

	public float PositionY
	{
		get { return colliderComponent.bounds.max.y; }
	}

	private float speedFactor;
	public float WorldScreenBottom { get; private set; }

	private Collider colliderComponent;
	private Vector2 AP;
	private Vector2 AB;

	private Vector2 soundPosition;

	public override void ResetActor()
	{
		if(!NoReset)
		{
			StopAllCoroutines();
			Started = false;
			speed = 0;
			transform.position = initialPosition;
			limitCalm_em.enabled = true;
			limitCalm.Play();
			limit.Clear();
			limit_em.enabled = false;
			Destination = null;
			soundLoop.Stop();
		}
	}

	protected override void Start()
	{
		base.Start();

		Started = false;
		Instance = this;
		initialPosition = transform.position;

		limit = transform.FindChild("Particules_Limit").GetComponent<ParticleSystem>();
		limit_em = limit.emission;

		limitCalm = transform.FindChild("Particules_Limit_Calm").GetComponent<ParticleSystem>();
		limitCalm_em = limitCalm.emission;

		colliderComponent = GetComponent<Collider>();


		var aso = new GameObject("ChaserSoundLoop");
		soundLoop = aso.AddComponent<AudioSource>();
		GameActor.GD.SoundData.Chaser.ForceSetup(soundLoop, -1f);
		soundLoop.Stop();
	}

	void Update()
	{
        // World y of the viewport's bottom on the z = 0 plane, refreshed before the Started check
        // so ChaserTrigger can read it before a chase begins.
        WorldScreenBottom = PlayerCamera.Instance.Camera.ViewportToWorldPoint(new Vector3(0f, 0f, - PlayerCamera.Instance.transform.position.z)).y;
		bounds = colliderComponent.bounds;
        bounds.extents = new Vector3(bounds.extents.x, bounds.extents.y + 6, bounds.extents.z);

		if(!Started)
			return;

		if(destination)
		{
			// Eases the collider's top toward the destination height; speed stays 0 from the
			// Destination setter, so the calm effects play.
			transform.position = new Vector3(transform.position.x, Mathf.Lerp(transform.position.y, destination.position.y - colliderComponent.bounds.extents.y, Time.deltaTime), 0f);
		}
		else
		{
			// With the player at y 100, min 6 and max 30, the top is clamped to [70, 94]; a top at
			// 82 gives (94 − 82) / 24 = 0.5, halfway between speedMin and speedMax.
			targetSpeed = Mathf.Lerp(speedMin, speedMax, ((PlayerController.Instance.transform.position.y - playerMinDistance) - Mathf.Clamp(PositionY, PlayerController.Instance.transform.position.y - playerMaxDistance, PlayerController.Instance.transform.position.y - playerMinDistance)) / (playerMaxDistance - playerMinDistance));
			// speedFactor rises from 0 to 1 over accelerationDelay, blending from the speed held
			// when StartChase ran.
			speed = Mathf.Lerp(prevSpeed, targetSpeed, speedFactor);

			transform.position += Vector3.up * speed * Time.deltaTime;
		}

		// Exactly 0.05 changes nothing; the stopped sound restarts only in StartChase.
		if(speed < 0.05f && !limitCalm_em.enabled)
		{
			limitCalm_em.enabled = true;
			limitCalm.Play();
			limit_em.enabled = false;
			soundLoop.Stop();
		}
		else if(speed > 0.05f && limitCalm_em.enabled)
		{
			limitCalm_em.enabled = false;
			limit_em.enabled = true;
			limit.Play();
		}

		UpdateSoundPosition();
	}

	/// <summary>
	/// Projects the player onto the top edge from bounds.min.x across the width; t is clamped to
	/// [0, 1], so with width 10 a player 12 units right of min.x lands on the right end.
	/// </summary>
	public void UpdateSoundPosition()
	{
		AP.x = PlayerController.Instance.transform.position.x - colliderComponent.bounds.min.x;
		AP.y = PlayerController.Instance.transform.position.y - colliderComponent.bounds.max.y;
		AB.x = colliderComponent.bounds.size.x;
		AB.y = 0f;
		float ab2 = (AB.x * AB.x + AB.y * AB.y);
		float ap_ab = (AP.x * AB.x + AP.y * AB.y);
		float t = ap_ab / ab2;

		if(t < 0.0f)
			t = 0.0f;
		else if (t > 1.0f)
			t = 1.0f;
	
		soundPosition.x = colliderComponent.bounds.min.x + AB.x * t;
		soundPosition.y = colliderComponent.bounds.max.y + AB.y * t;
		soundLoop.transform.position = soundPosition;
	}

	private Coroutine coroutineAccel;
	private IEnumerator Couroutine_AccelerationFactor(bool allowShake)
	{
		// With WaitForPlayerMove set, nothing starts until the player's velocity becomes nonzero.
		while(WaitForPlayerMove && PlayerController.Instance.Velocity == Vector3.zero)
		{
			yield return null;
		}
			
		if(!Started)
		{
			// Only the first start shakes the camera; later StartChase calls just re-run the
			// acceleration.
			Started = true;

			if(allowShake)
				PlayerCamera.Instance.Shake(shakeParams);
		}

		float elapsedTime = 0;
		speedFactor = accelerationDelay != 0f ? 0f : 1f;

		// Min caps elapsedTime at accelerationDelay, so the exact comparison ends the loop. A zero
		// delay skips the loop and applies the full speedFactor at once.
		while(elapsedTime != accelerationDelay)
		{
			elapsedTime = Mathf.Min(elapsedTime + Time.deltaTime, accelerationDelay);
			speedFactor = elapsedTime / accelerationDelay;
			yield return null;
		}
	}

	public void StartChase(float accelDelay, float _speedMin, float _speedMax, Transform dest, bool allowShake)
	{
		accelerationDelay = accelDelay;

		speedMin = _speedMin;
		speedMax = _speedMax;
		prevSpeed = speed;
		Destination = dest;

		if(coroutineAccel != null) StopCoroutine(coroutineAccel);
		coroutineAccel = StartCoroutine(Couroutine_AccelerationFactor(allowShake));

		if(!soundLoop.isPlaying)
			soundLoop.Play();
	}

	public float SurfaceY
	{
		get { return colliderComponent.bounds.max.y; }
	}

	/// <summary>
	/// Offsets by half the collider height and records the resulting top as ReferenceHeight;
	/// checkpoints also make it the reset position.
	/// </summary>
	public void TeleportAtHeight(float y, bool isCheckpoint)
	{
		transform.position = new Vector3(transform.position.x, y - colliderComponent.bounds.extents.y, 0f);
		if(isCheckpoint)
			initialPosition = transform.position;
		ReferenceHeight = PositionY;
	}
}
