/*
 * Spawns, moves and collects star essences. Each essence either waits for the player to come near
 * or, when auto-collected, is pulled by a spring joint toward a target body and handed in when it
 * gets close enough. Static factory methods create bursts of essences with random impulses. A
 * static registry tracks every live essence that reaches the end of Start so that CollectAll can
 * hand them all in at once. Cosmetic essences shrink, follow the player's reward anchor and give
 * no stars or sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Essence : GameActor
{    
    /// <summary>
    /// Registry of live essences, filled at the end of Start and emptied by OnDestroy or
    /// CollectAll; essences destroyed early in Start are never added.
    /// </summary>
    public static List<Essence> Instances = new List<Essence>();
    [System.NonSerialized]
    public int value = 1;
	[System.NonSerialized]
	public bool autoCollect = false;
    [System.NonSerialized]
    public Rigidbody target = null;
	[System.NonSerialized]
	public bool smallDelay = false;
    [System.NonSerialized]
    public bool instantTarget;    
    [System.NonSerialized]
    public GameActor emiter;    
    /// <summary>
    /// Gate checked by Collect; set at once for manual essences and after a delay for
    /// auto-collected ones, unless instantTarget skips the delay.
    /// </summary>
    private bool canCollect;
    public ParticleSystem particles;
    public TrailRenderer trail;
    public SpriteRenderer spriteRenderer;

    private Vector3 scale;
    /// <summary>
    /// Only PowerExplosion sets this, right after Instantiate and before Start reads it.
    /// </summary>
    private bool cosmetic = false;

    public override void ResetActor()
    {
        // Manual essences survive a reset; only auto-collected ones, which are in flight, are
        // removed.
        if (autoCollect)
            Destroy(gameObject);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instances.Remove(this);
    }

    protected override void Start()
    {
        base.Start();
        // Random size multiplier between 1 and GD.CollectableData.SizeMultMin, applied to both
        // trail width and scale so they stay in proportion.
        float sizeMult = UnityEngine.Random.Range(1f, GD.CollectableData.SizeMultMin);
        trail.minVertexDistance = 0.1f;
        trail.startWidth *= sizeMult;
        transform.localScale *= sizeMult;
        // Cached so the cosmetic shrink in Coroutine_AutoCollect starts from the enlarged size.
        scale = transform.localScale;
        if (autoCollect)
        {
            StartCoroutine(Coroutine_AutoCollect());
            // An essence spawned off screen is counted at once instead of flying in from outside
            // the view; Desapear destroys it, so it is never registered.
            if (!GM.IsOnScreen(transform.position))
            {
                canCollect = true;
                Collect();
                Desapear();
                return;
            }
            if (instantTarget || !GM.IsOnScreen(transform.position))
                canCollect = true;
            else
                StartCoroutine(Coroutine_CanCollect());    
        }
		else
			canCollect = true;
		
		Instances.Add(this);
	}

    private void Update()
    {
        if (!gameObject)
            return;

        if (autoCollect)
        {
            // In-flight essences are dropped when the player dies or their target object is
            // deactivated.
            if (PlayerController.Instance.State == PlayerState.Dead || (target && !target.gameObject.activeSelf))
            {
                Destroy(gameObject);
                return;
            }
        }
        else
        {
            // Manual essences are picked up within 2 units of the player capsule's centre; the
            // explicit Destroy is needed because Desapear only destroys auto-collected essences.
            if (Vector3.Distance(PlayerController.Instance.Capsule.bounds.center, transform.position) < 2)
            {
				Collect();
				Desapear();
				Destroy(gameObject);
			}
        }
    }

    /// <summary>
    /// Returns false and does nothing until canCollect is set.
    /// </summary>
    public bool Collect()
    {
        if (canCollect)
        {
            if (target != null)
            {
                // Reparenting to the target keeps the pickup burst alive after the essence is
                // destroyed; it removes itself after its duration plus particle lifetime.
                particles.transform.parent = target.transform;
                particles.Play();
                Destroy(particles.gameObject, particles.duration + particles.startLifetime);
            }

            if (!cosmetic)
            {
                GM.StarManager.Add(1);

                GM.AudioManager.PlayFX(GD.SoundData.StarCollect);
            }
            return true;
        }
        return false;
    }

	/// <summary>
	/// Called after every collect; for manual essences the caller destroys the object itself.
	/// </summary>
	private void Desapear()
	{
		if (autoCollect)
		{			
			Destroy(gameObject);
		}
	}

    /// <summary>
    /// Only started for auto-collected essences, so the Desapear at the end always destroys the
    /// object.
    /// </summary>
    private IEnumerator Coroutine_AutoCollect()
    {
        // Cosmetic essences use the _Power delay range; instantTarget skips the wait entirely.
        if (!instantTarget)
            yield return new WaitForSeconds(cosmetic ? UnityEngine.Random.Range(GD.CollectableData.SpringDelayMin_Power, GD.CollectableData.SpringDelayMax_Power) : UnityEngine.Random.Range(GD.CollectableData.SpringDelayMin, GD.CollectableData.SpringDelayMax));

        if (target == null)
            target = PlayerController.Instance.Body;

        SpringJoint j = gameObject.AddComponent<SpringJoint>();
        j.connectedBody = target;
        j.minDistance = 0f;
        j.maxDistance = 0.1f;
        j.autoConfigureConnectedAnchor = false;
        j.anchor = Vector3.zero;
        // The joint pulls toward a point 2 units above the target's origin, and targetPosition
        // mirrors that point for the manual movement below.
        j.connectedAnchor = 2 * Vector3.up;
        j.spring = GD.CollectableData.Spring;
        j.damper = 1;
        j.enableCollision = true;
        j.breakForce = Mathf.Infinity;
        j.enablePreprocessing = false;
        Vector3 targetPosition = target.transform.position + j.connectedAnchor;
        
		
		if (cosmetic)
        {
            trail.sortingLayerName = "ForegroundParticles2";
            spriteRenderer.sortingLayerName = "ForegroundParticles2";
        }

        while (true)
        {
            // Hand-in requires both being within 1.5 units and canCollect, so an essence that
            // arrives early keeps looping until Coroutine_CanCollect finishes.
            if (Vector3.Distance(targetPosition, transform.position) <= 1.5f && canCollect)
                break;

            // While paused the essence neither moves nor refreshes its target point, but the loop
            // keeps yielding.
            if (!GM.Paused)            
            {
                transform.position += GD.CollectableData.ForceFactor * Time.deltaTime * (targetPosition - transform.position).normalized;

                if (cosmetic)
                {

                    // Trail width and scale shrink by 3 per second down to 0.1; for example, a
                    // scale of 1 reaches 0.1 after 0.3 s.
                    trail.startWidth = Mathf.Max(trail.startWidth - Time.deltaTime * 3f, 0.1f);

                    scale.x = scale.y = scale.z =  Mathf.Max(scale.x - Time.deltaTime * 3f, 0.1f);
                    transform.localScale = scale;
                
                    // The anchor is re-aimed each frame at the player's reward transform,
                    // expressed as an offset from the player's position.
                    j.connectedAnchor = PlayerController.Instance.RewardTransform.position - PlayerController.Instance.transform.position;
                }

                targetPosition = target.transform.position + j.connectedAnchor;
            }
            yield return null;
        }

        // Only essences aimed at the player body give stars here; any other target passes the
        // essence to StarFillTrigger instead.
        if (target == PlayerController.Instance.Body)
        {
            Collect();
        }
        else
        {
            StarFillTrigger.Instance.GetCollectable(this);
        }
        
        Desapear();
    }

    private IEnumerator Coroutine_CanCollect()
    {
        // Manual-range delay for cosmetic essences, a fixed MinColDelay otherwise.
        yield return new WaitForSeconds(cosmetic ? UnityEngine.Random.Range(GD.CollectableData.ColDelayMin_Power, GD.CollectableData.ColDelayMax_Power) : GD.CollectableData.MinColDelay);

        canCollect = true;
    }    
    /// <summary>
    /// Spawns count cosmetic essences tinted with the paint colour and throws each one with an
    /// impulse of 20 to 80 inside a cone of angle degrees around up, rotated about Z; angle 90
    /// gives directions from -45 to 45 degrees.
    /// </summary>
    public static void PowerExplosion(int count, Vector3 pos, int angle, PaintType paint)
    {
        Color col = GD.GetPaintColor(paint);

        Essence essence;
        for (int i = 0; i < count; i++)
        {
            essence = Instantiate(GD.CollectableData.PrefabCollectabe_Power, pos, Quaternion.identity) as Essence;
            essence.autoCollect = true;
            essence.cosmetic = true;
            essence.spriteRenderer.color = col;            
            essence.trail.material.color = col;
            essence.particles.startColor = col;
            essence.GetComponent<Rigidbody>().AddForce(Quaternion.AngleAxis(UnityEngine.Random.Range(-angle / 2f, angle / 2f), Vector3.forward) * Vector3.up * UnityEngine.Random.Range(20f, 80f), ForceMode.Impulse);
        }
    }
    public static void AddExplosionNoFX(int count, Vector3 pos, int angle = 360)
    {
        // Spawns nothing in games without collectables.
        if (!GameManager.HasCollectables)
        {
            return;
        }
        
        Essence essence;
		for (int i = 0; i < count; i++)
		{
			essence = Instantiate(GD.CollectableData.PrefabCollectabe, pos, Quaternion.identity) as Essence;
			essence.autoCollect = true;
			// Impulse of 25 to 50; the default angle of 360 spreads essences in every direction.
			essence.GetComponent<Rigidbody>().AddForce(Quaternion.AngleAxis(UnityEngine.Random.Range(-angle / 2f, angle / 2f), Vector3.forward) * Vector3.up * UnityEngine.Random.Range(25f, 50f), ForceMode.Impulse);
		}
    }
	public static ParticleSystem AddExplosion(int count, Vector3 pos, int angle = 360)
    {
		AddExplosionNoFX(count, pos, angle);
        
        // The particle burst is created even when AddExplosionNoFX spawned nothing.
        return CreateExplosionParticles(count, pos);
    }

    public static ParticleSystem CreateExplosionParticles(int count, Vector3 pos)
    {
        ParticleSystem rewardAct = Instantiate(GD.FeedbackData.RewardActivation, pos, Quaternion.identity).GetComponent<ParticleSystem>();

        ParticleSystem.EmissionModule emission = rewardAct.emission;
        // Emission scales with count but is capped by the prefab's own maximum rate; count 5 gives
        // 50 unless the prefab's cap is lower.
        emission.rate = new ParticleSystem.MinMaxCurve(Mathf.Min(count * 10, emission.rate.constantMax));

        // The extra 0.1 s lets the last particles finish before the object is destroyed.
        Destroy(rewardAct.gameObject, rewardAct.duration + rewardAct.startLifetime + 0.1f);
        
        return rewardAct;
    }

    public static ParticleSystem CreateExplosionParticles(int count, Vector3 pos, Color color)
    {
        ParticleSystem rewardAct = CreateExplosionParticles(count, pos);
        rewardAct.startColor = color;

        return rewardAct;
    }
    
    public static Essence Spawn(Vector3 position, bool noDelay = false)
    {
        // Fields are set after Instantiate but before Start runs, so Start sees them.
        Essence col = Instantiate(GD.CollectableData.PrefabCollectabe, position, Quaternion.identity);
        col.smallDelay = !noDelay;
        // Delayed spawns are thrown in a random direction with impulse 25 to 50; noDelay spawns
        // stay put and head straight to the target with no collect delay.
        if (col.smallDelay)
            col.GetComponent<Rigidbody>().AddForce(Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), Vector3.forward) * Vector3.up * UnityEngine.Random.Range(25f, 50f), ForceMode.Impulse);
        col.autoCollect = true;
        col.instantTarget = noDelay;

        return col;
    }

    /// <summary>
    /// Forces every registered essence to be collectable and hands it in at once, then empties the
    /// registry.
    /// </summary>
    public static void CollectAll()
    {
        List<Essence> copy = Instances;
        foreach (var e in copy)
        {
            e.canCollect = true;
            e.Collect();
            e.Desapear();
        }
        Instances.Clear();
    }
}
