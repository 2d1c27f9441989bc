/*
 * Rotating trigger that hits spin up and that turns its accumulated angle into progress. Hit adds
 * angular velocity and restarts a coroutine that lets the velocity decay to zero or, with
 * rollback, drives it negative. Update integrates velocity into totalAngle, clamps it to
 * 0..maxAngle unless looping, rotates the transform and scrubs the linked tweens to totalAngle /
 * maxAngle. At maxAngle a normal instance explodes, while a rollback one holds, flickers its
 * indicator and unwinds. An indicator sprite follows the object, and an idle call coroutine pulses
 * it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using System.Linq;

public class Moulin : Trigger
{
	[Tooltip("To override the default angular speed")]
	public float degreesPerMeterOverride;

	/// <summary>
	/// Turned into maxAngle = turnCount * 360 in Start; 5 turns give 1800 degrees.
	/// </summary>
	[Tooltip("Used if the moulin doesn't control a line tween, otherwise it is auto computed")]
	public float turnCount = 5;

	public bool loop;
	public bool rollback;
	public HOTweenComponent[] tweens;
	public Transform snapPlayer;

	protected float totalAngle;
	protected float maxAngle;
	protected float angleAdd;
	/// <summary>
	/// Degrees per second, since Update multiplies it by Time.deltaTime.
	/// </summary>
	protected float currentVelocity;
	/// <summary>
	/// True once the arrival sound has played at a limit; cleared while the angle is between
	/// limits, so each arrival plays it once.
	/// </summary>
	private bool stopSoundPlayed = true;
    protected List<Tweener> tweeners;

	protected Quaternion initialRotation;
	protected float lastSoundAngle;
	protected AudioSource fxAudioSource;
	protected SpriteRenderer spriteRenderer;
	protected SpriteRenderer huble;
	protected SpriteRenderer point;
	public Collider AimingRadius { get; private set; }

	private float flickerDelay = 0;
	private bool canFlick = false;
	private const float flickerPeriod = 0.25f;

	public virtual int ExplodeCollectableCount { get { return GD.MoulinData.ExplodeCollectableCount; } }
	public virtual int AngularVelocity { get { return GD.MoulinData.AngularVelocity; } }
	public virtual ShakeCameraParams ShakeCamParams { get { return GD.MoulinData.ShakeCamParams; } }
	public virtual Sprite BaseSprite { get { return (rollback) ? GD.MoulinData.RollbackMoulinSprite : GD.MoulinData.EmptyMoulinSprite; } }

	public override void ResetActor()
	{
		base.ResetActor();
		// StartCoroutine cannot run on an inactive object, so the rest of the reset is skipped.
		if (!gameObject.activeInHierarchy) return;
		currentVelocity = 0;
		if (tweeners != null)
		{
			foreach (var t in this.tweeners)
				t.Pause();
		}

		// With NoReset the angle is kept and the tweens jump to their end instead.
		if (!NoReset)
		{
			totalAngle = 0;
			transform.localRotation = initialRotation;

			if (!loop)
			{
				ActivateCollision(true);
				spriteRenderer.enabled = true;
				huble.enabled = true;
				point.enabled = true;

				if (rollback)
				{
					StartCoroutine(Coroutine_UpdatePointSize());
					stopSoundPlayed = true;
				}
				else
					UpdatePointSize_NoRollback();
			}
			if (tweeners != null)
			{
				foreach (var t in this.tweeners)
					if (t.position != 0)
						t.GoTo(0);
			}

			if (!loop)
				StartCoroutine(Coroutine_Call());
		}
        else
        if(tweeners != null)
        {
            foreach (var t in this.tweeners)
            {
                t.GoTo(t.duration);
            }
        }
    }

    protected override void Start()
    {
        base.Start();

        if (tweens.Length > 0)
        {
            tweeners = new List<Tweener>();
            foreach (var t in tweens)
                tweeners.Add(t.generatedTweeners[0]);
            var data = tweens[0].tweenDatas[0].propDatas[0];
            // For a position tween the turn count follows the path length: an end vector of
            // magnitude 10 at 180 degrees per meter gives 10 * 180 / 360 = 5 turns.
            if (data.propName == "position" || data.propName == "localPosition")
            {
                float totalDistance = tweens[0].tweenDatas[0].propDatas[0].endValVector3.magnitude;
                turnCount = totalDistance * ((degreesPerMeterOverride != 0) ? degreesPerMeterOverride : GD.MoulinData.degreesPerMeter) / 360;
            }

            totalAngle = (tweeners[0].elapsed / tweeners[0].duration) * maxAngle;
        }

        maxAngle = turnCount * 360;
        initialRotation = transform.localRotation;

        // Requires a child named MoulinRadius with a Collider; moving it to the parent keeps it
        // from following this object's rotation and scale pulse.
        AimingRadius = transform.FindChild("MoulinRadius").GetComponent<Collider>();
        AimingRadius.isTrigger = true;
        if (transform.parent)
        {
            AimingRadius.transform.parent = transform.parent;
            if (transform.parent.name.Contains("CrossablePlatform") || transform.parent.name.Contains("Cage"))
            {
                SphereCollider sc = AimingRadius.GetComponent<SphereCollider>();
                if (sc)
                    sc.radius = 4;
            }
        }
        fxAudioSource = gameObject.AddComponent<AudioSource>();

        spriteRenderer = GetComponent<SpriteRenderer>();

        if (!loop)
        {
            // Spawned unparented so it does not spin; LateUpdate keeps it on the object's
            // position.
            huble = (SpriteRenderer)GameObject.Instantiate(GD.MoulinData.Huble, transform.position, Quaternion.identity);

            point = huble.transform.FindChild("Point").GetComponent<SpriteRenderer>();

            spriteRenderer.sprite = BaseSprite;
            point.color = GD.MoulinData.HubleLightColor;

            if (rollback)
                StartCoroutine(Coroutine_UpdatePointSize());
            else
            {
                UpdatePointSize_NoRollback();
                return;
            }
        }

        StartCoroutine(Coroutine_Call());
    }

	public override int GetCollectableCount()
	{
		if (loop || rollback)
			return 0;
		return ExplodeCollectableCount;
	}

	protected virtual void LateUpdate()
    {
        if (huble)
        {
            huble.transform.position = transform.position;
        }
    }

    protected virtual void Update()
	{
        // Once Explode disables the collider, Update stops turning the object.
        if (Collider.enabled == false || GameActor.GM.Paused)
            return;

        angleAdd = currentVelocity * Time.deltaTime;

		if (loop)
			totalAngle = Mathf.Max(totalAngle + angleAdd, 0);
		else
		{
			totalAngle = Mathf.Clamp(totalAngle + angleAdd, 0, maxAngle);

			// Snaps to the end while winding forward: with maxAngle 1800 and tolerance 1, an angle
			// of 1799.5 becomes 1800.
			if ((maxAngle - totalAngle) < GD.MoulinData.MaxAngleTolerance && currentVelocity > 0)
				totalAngle = maxAngle;
			if (totalAngle == 0 || totalAngle == maxAngle)
			{
				currentVelocity = 0;
				if (stopSoundPlayed == false)
				{
					GD.FeedbackData.PlatformArrival.Play(transform.position);
					stopSoundPlayed = true;
				}
			}
			else
				stopSoundPlayed = false;

		}

		transform.localRotation = Quaternion.AngleAxis(-totalAngle, Vector3.forward);

		if (angleAdd != 0)
		{
			if (tweeners != null)
			{
			foreach (var t in this.tweeners)
				t.GoTo(GetCursor() * t.duration);
			}

			if (!rollback && huble)
				UpdatePointSize_NoRollback();

			// A creak plays each time the angle has moved more than one step since the last one.
			if (Mathf.Abs(totalAngle - lastSoundAngle) > ((rollback) ? GD.MoulinData.SoundAngleStep_Rollback : GD.MoulinData.SoundAngleStep))
			{
				PlayCreakSound();
				lastSoundAngle = totalAngle;
			}

			if (!loop && totalAngle == maxAngle)
			{
				if (rollback)
				{
					lastSoundAngle = totalAngle;
				}
				else
				{
					Explode();
				}
			}
		}
	}

	protected virtual void Explode()
	{
		// Turns off the trigger and aiming collider, hides all three sprites, plays the break
		// sound, spawns the collectable burst, shakes the camera and calls OnGenericTriggerEnter.
		ActivateCollision(false);
		spriteRenderer.enabled = false;
		huble.enabled = false;
		point.enabled = false;

		GD.MoulinData.Sound_Break.Setup(fxAudioSource);

		Essence.AddExplosion(ExplodeCollectableCount, transform.position);
		PlayerCamera.Instance.Shake(ShakeCamParams);

		OnGenericTriggerEnter();
	}

	public void ActivateCollision(bool on)
	{
		colliderComponent.enabled = on;
		AimingRadius.enabled = on;
	}

	public float GetCursor()
	{
		return ((totalAngle) / maxAngle);
	}

	public void Hit()
	{
		if (totalAngle == maxAngle && !rollback)
			return;

        if (currentVelocity == 0)
            lastSoundAngle = 0;

		// Each hit adds a fraction of the top speed and is capped at it: with BulletFactor 0.25
		// and AngularVelocity 360, hits give 90, 180, 270, then 360.
		currentVelocity = Mathf.Min((currentVelocity + (GD.MoulinData.BulletFactor * AngularVelocity)), AngularVelocity);

		// Started by name so StopCoroutine(string) can cancel the running decay before a fresh one
		// starts.
		StopCoroutine("Coroutine_Accleration");
		StartCoroutine("Coroutine_Accleration");
	}

	private IEnumerator Coroutine_Accleration()
	{
	    if (totalAngle < maxAngle)
	        yield return new WaitForSeconds(GD.MoulinData.KeepVelocityDelay);

	    if (rollback)
	    {
	        while (currentVelocity > 1 - AngularVelocity)
	        {
	            // At full wind Update has zeroed the velocity; the point turns green, flickering
	            // is held off for half of StopDuration and allowed for the other half before
	            // unwinding starts.
	            if (totalAngle == maxAngle)
	            {
					flickerDelay = 0;
					canFlick = false;
					point.color = Color.green;

					yield return new WaitForSeconds(GD.MoulinData.StopDuration * 0.5f);
					canFlick = true;
	                yield return new WaitForSeconds(GD.MoulinData.StopDuration * 0.5f);
	            }
	            // Frame-based approach toward reverse top speed; the loop ends within 1 degree/s
	            // of it, at -359 for 360, then snaps to -360.
	            currentVelocity = Mathf.Lerp(currentVelocity, -AngularVelocity, GD.MoulinData.DecelFactor * Time.deltaTime);
	            yield return null;
	        }
	        currentVelocity = -AngularVelocity;
	    }
	    else
	    {
	        while (currentVelocity > 1)
	        {
	            currentVelocity = Mathf.Lerp(currentVelocity, 0, GD.MoulinData.DecelFactor * Time.deltaTime);
	            yield return null;
	        }
	        currentVelocity = 0;
	    }
	}

	private IEnumerator Coroutine_UpdatePointSize()
    {
        bool warningSoundPlayed = false;
        while (true)
        {
            point.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one * 4, totalAngle / maxAngle);
            if (totalAngle == maxAngle && canFlick)
            {
                // flickerDelay cycles from 0 to 0.25 s: the stop color shows for the first 0.125 s
                // and the normal color for the rest, with the warning sound once per cycle.
                if (flickerDelay == flickerPeriod)
                    flickerDelay = 0;
                flickerDelay = Mathf.Min(flickerDelay + Time.deltaTime, flickerPeriod);
                if (flickerDelay < flickerPeriod * 0.5f)
                {
                    warningSoundPlayed = false;
                    point.color = GD.MoulinData.HubleLightColorStop;
                }
                else
                {
                    if(!warningSoundPlayed)
                    {
                        GD.MoulinData.Sound_RoolbackWarning.Setup( fxAudioSource );
                        warningSoundPlayed = true;
                    }
                    point.color = GD.MoulinData.HubleLightColor;
                }
            }
            yield return null;
        }

    }

	private void UpdatePointSize_NoRollback()
	{
		point.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 4, totalAngle / maxAngle);
	}

	protected virtual void PlayCreakSound()
	{
		if (rollback)
		{
			if (totalAngle != maxAngle)
			{
				GD.MoulinData.Sound_RollbackCreak.Setup(fxAudioSource);
				fxAudioSource.pitch = Mathf.Lerp(GD.MoulinData.Sound_RollbackCreak.minPitch, GD.MoulinData.Sound_RollbackCreak.maxPitch, totalAngle / maxAngle);
			}
		}
		else
		{
			GD.MoulinData.Sound_Creak.Setup(fxAudioSource);
			if (!loop)
				fxAudioSource.pitch = Mathf.Lerp(GD.MoulinData.Sound_Creak.minPitch, GD.MoulinData.Sound_Creak.maxPitch, totalAngle / maxAngle);
		}
	}

	private IEnumerator Coroutine_Call()
	{
		float callElapsedTime = 0;
		bool calling = false;

		while (true)
		{
			if (!calling)
			{
				// The idle timer only runs while the player aims at neither collider and the
				// object is unwound.
				if (PlayerController.Instance.AimingAssistCollider == AimingRadius || PlayerController.Instance.AimingAssistCollider == colliderComponent || totalAngle != 0)
					callElapsedTime = 0;
				else
					callElapsedTime += Time.deltaTime;

				if (callElapsedTime >= GD.MoulinData.CallDelay)
				{
					GD.MoulinData.MoulinCall.Play(this.transform.position, transform);
					callElapsedTime = 0;
					calling = true;
				}
			}
			else
			{
				callElapsedTime += Time.deltaTime;
				// Pulse lasting 0.2 s: scale 1 + sin(t / 0.2 * π) * 0.2 peaks at 1.2 at t = 0.1
				// and returns to 1.
				transform.localScale = Vector3.one * (1 + (Mathf.Sin((callElapsedTime / 0.2f) * Mathf.PI) * 0.2f));

				if (callElapsedTime >= .2f)
				{
					calling = false;
					transform.localScale = Vector3.one;
					callElapsedTime = 0;
				}
			}

			yield return null;
		}
	}
}
