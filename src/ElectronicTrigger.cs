/*
 * A destructible box that opens its linked objects once its life runs out. Water bullets and Hit
 * lower RemainingLife and thicken the smoke, while an anti-water bullet or a generic trigger
 * empties it at once. Finish then runs Coroutine_Finish after delay, which disables collision,
 * swaps the visual and bursts collectables. For each linked object that gives collectables, it
 * sends an UnlockFeedback flying to it and notifies that client only once the feedback is gone;
 * other clients are notified at once. ResetActor restores life, colliders, visuals and smoke
 * unless NoReset is set.
 */
using UnityEngine;
using System.Collections;

public class ElectronicTrigger : Trigger
{
	#region const
	public const float LinkMargin = .2f;
	/// <summary>
	/// Start replaces a CollectableCount or Life left at zero with these fallbacks.
	/// </summary>
	public const int DefaultCollectableCount = 2;
	public const int DefaultLife = 1;
	#endregion

	#region fields
	public bool showKeyParticles = true;
	public bool multiTriggerSound = true;
	public bool destroyedVisual;

	/// <summary>
	/// Cached emission module of Smoke, whose rate Hit raises and StopSmoke zeroes.
	/// </summary>
	private ParticleSystem.EmissionModule smoke_em;
	private SpriteRenderer spriteRenderer;

	private UnlockFeedback[] unlockFeedbacks;
	/// <summary>
	/// True from Finish until ResetActor, while Coroutine_Finish is still waiting.
	/// </summary>
	private bool finishing;
	#endregion

	#region properties
	/// <summary>
	/// Set to Life on start and reset, and clamped to zero when it runs out.
	/// </summary>
	public int RemainingLife{get; private set;}
	public ParticleSystem Smoke{get; private set;}
	public bool Waterproof{get; set;}
	public ShakeCameraParams ShakeCam{get; set;}
	public bool UnlockDelay{get; set;}
	public int CollectableCount{get; set;}
	public int Life{get; set;}
	public Collider AimingRadius{get; private set;}
	public bool Destroyed{get; private set;}
	#endregion

	#region monobehaviour / gameactor methods
	public override void ResetActor()
	{
		base.ResetActor();
		// The reset stopped any pending Coroutine_Finish, so a later Finish must run again.
		finishing = false;
		// A NoReset box keeps its destroyed state across resets; only finishing is cleared.
		if(NoReset)
			return;

		RemainingLife = Life;
		if (colliderComponent)
		{
			if(AimingRadius)
				AimingRadius.enabled = true;
			colliderComponent.enabled = true;
		}
		// Undoes the animator and sorting-layer changes Coroutine_Finish makes for destroyedVisual
		// boxes; other boxes just show the sprite again.
		if(destroyedVisual)
		{
			GetComponent<Animator>().enabled = true;
			spriteRenderer.sortingLayerName = "Default";
		}
		else if(spriteRenderer)
			spriteRenderer.enabled = true;
		StopSmoke();
		// Clear removes particles already emitted, because StopSmoke only zeroes the emission
		// rate.
		Smoke.Clear();
		Destroyed = false;
	}
	protected override void Awake()
	{
		base.Awake();
		Waterproof = false;
	}
	protected override void Start()
	{
		base.Start();

		spriteRenderer = GetComponent<SpriteRenderer>();

		// Unlock time
		if(UnlockDelay)
			delay += GD.ElectronicTriggerData.UnlockDelay;

		// Smoke
		Smoke = (Instantiate (GD.ElectronicTriggerData.SmokeParticles, 
			colliderComponent ? colliderComponent.bounds.center : transform.position, 
			GD.ElectronicTriggerData.SmokeParticles.transform.rotation) as GameObject).GetComponent<ParticleSystem>();
		// Parented so the smoke follows the box; it was spawned at the collider centre when there
		// is a collider.
		Smoke.transform.parent = transform;
		smoke_em = Smoke.emission;

		// Aiming radius
		Transform t = transform.FindChild("AimingRadius");
		// The optional child named AimingRadius is switched on and off together with the main
		// collider.
		if(t)
			AimingRadius = t.GetComponent<Collider>();

		// Default values
		if(CollectableCount == 0)
			CollectableCount = DefaultCollectableCount;
		if(Life == 0)
			Life = DefaultLife;

		// Key effect
		RemainingLife = Life;
		// The PulsingColor highlight is enabled only when at least one linked object is a
		// MultiTrigger.
		if(showKeyParticles)
		{
			PulsingColor p = GetComponent<PulsingColor>();
			if(p)
			{
				foreach(GameObject obj in toTrigger)
				{
					if(obj.GetComponent<MultiTrigger>())
					{
						p.enabled = true;
						break;
					}
				}
			}
		}
	}
	public override int GetCollectableCount()
	{
		// Inside a StarFillTrigger the box adds nothing; otherwise each link passing
		// GiveCollectablesWhenTrigger adds UnlockCollectableCount, so three links with two passing
		// give twice that count.
		if(GetComponentInParent<StarFillTrigger>())
			return 0;
		// Sum the collectable count for each linked objects
		int collectableCount = 0;
		for(int i = 0; i < toTrigger.Length; ++i)
			if(GiveCollectablesWhenTrigger(toTrigger[i]))
				collectableCount += GD.ElectronicTriggerData.UnlockCollectableCount;
		return collectableCount;
	}
	public bool GiveCollectablesWhenTrigger(GameObject obj)
	{
		// True unless the object is tagged NoLink, is a Trigger other than a MultiTrigger, or is a
		// Laser whose initial state is not On.
		return 
			obj.tag != "NoLink"
			&& (!obj.GetComponent<Trigger>() || obj.GetComponent<MultiTrigger>())
			&& (!obj.GetComponent<Laser>() || obj.GetComponent<Laser>().initialState == Laser.LaserState.On);
	}
	#endregion
	
	
	#region methods
	public void BulletTake(PaintBullet b)
	{
		// A box with no life left ignores further bullets.
		if(RemainingLife == 0)
			return;
		
		// Anti-water empties the life with no hit feedback; water damages only when Waterproof is
		// false.
		if(b.PaintType == PaintType.AntiWater)
		{
			RemainingLife = 0;
			Finish();
		}
		else if(b.PaintType == PaintType.Water && Waterproof == false)
			Hit(1, b.Direction);
	}
	public void Hit(int count, Vector3 hitDirection)
	{		
		// The feedback is parented to this box and turned so its up axis follows the hit
		// direction.
		FeedbackObject fb = GD.FeedbackData.RobotHit.Play(colliderComponent.bounds.center, transform, true, false);
		if(fb)
			fb.transform.rotation *= Quaternion.FromToRotation(Vector3.up, hitDirection);
		
		RemainingLife -= count;
		
		// Each point of damage adds 0.25 to the smoke rate, so a rate of 0.5 becomes 1 after a hit
		// of 2.
		smoke_em.rate = new ParticleSystem.MinMaxCurve(smoke_em.rate.constantMax + .25f * count);
		// Clamped so overkill never leaves the life negative.
		if(RemainingLife <= 0)
		{
			RemainingLife = 0;
			Finish();
		}
	}

	public virtual void Finish()
	{
		// Destroyed is only set at the end of Coroutine_Finish, so finishing guards calls made
		// during the delay.
		if(Destroyed || finishing)
			return;
		finishing = true;
			
        // Life still above zero means Finish came without a final hit, so the hit feedback plays
        // here, unparented and turned randomly about the up axis, and the life is emptied.
        bool hitTriggered = RemainingLife > 0;

        if (hitTriggered)
        {
            FeedbackObject fb = GD.FeedbackData.RobotHit.Play(colliderComponent.bounds.center, null, true, false);
            if (fb)
                fb.transform.rotation *= Quaternion.AngleAxis(Random.Range(-90f, 90f), Vector3.up);
            RemainingLife = 0;
        }

        StartCoroutine(Coroutine_Finish());
	}
	private IEnumerator Coroutine_Finish()
	{
		// delay includes the unlock delay that Start adds when UnlockDelay is set.
		yield return new WaitForSeconds(delay);

        if (colliderComponent)
        {
            if(AimingRadius)
				AimingRadius.enabled = false;
            colliderComponent.enabled = false;
        }
		
		// The camera shakes only when ShakeCam is set and the box is on screen.
		if(ShakeCam != null && GameManager.Instance.IsOnScreen(transform.position))
			PlayerCamera.Instance.Shake(ShakeCam);
		
		// Only the first MultiTrigger among the links plays its rising pitched sound.
		if(multiTriggerSound)
		{
			foreach(GameObject obj in toTrigger)
			{
				MultiTrigger m = obj.GetComponent<MultiTrigger>();
				if(m)
				{
					m.PlayPitchedSound();
					break;
				}
			}
		}

		if(destroyedVisual)
		{
			GetComponent<Animator>().enabled = false;
			spriteRenderer.sprite = GD.ElectronicTriggerData.DestroyedBoxSprite;
			spriteRenderer.sortingLayerName = "Background";
			spriteRenderer.sortingOrder = GD.ElectronicTriggerData.DestroyedSortingOrder;
		}
		else if(spriteRenderer)
			spriteRenderer.enabled = false;

		StopSmoke();
		// Bursts CollectableCount essences from the box position.
		Essence.AddExplosion(CollectableCount, transform.position, 180);

		// Slots for links that get no feedback stay null.
		unlockFeedbacks = new UnlockFeedback[toTrigger.Length];
		for(int i = 0; i < toTrigger.Length; ++i)
		{
			GameObject obj = toTrigger[i];
			// Links that give collectables get a flying UnlockFeedback from the sprite centre and
			// are notified once it is gone; every other link is notified immediately.
			if(GiveCollectablesWhenTrigger(obj))
			{
				unlockFeedbacks[i] = (Instantiate(GD.ElectronicTriggerData.Prefab_UnlockFeedback, spriteRenderer.bounds.center, Quaternion.identity) as GameObject).GetComponent<UnlockFeedback>();
				unlockFeedbacks[i].target = obj.transform;

				unlockFeedbacks[i].GivesReward = 
					obj.tag != "NoLink"
						&& (!obj.GetComponent<Trigger>() || obj.GetComponent<MultiTrigger>())
						&& (!obj.GetComponent<Laser>() || obj.GetComponent<Laser>().initialState == Laser.LaserState.On);

				StartCoroutine(Coroutine_WaitForUnlock(i));
			}
			else
				NotifyClient(i);
		}
		// Set only after every client has been notified or queued, and it takes over from
		// finishing as the guard in Finish.
		Destroyed = true;
		yield return null;
	}
	private IEnumerator Coroutine_WaitForUnlock(int toTriggerIndex)
	{
		// Unity compares destroyed objects as null, so the loop ends when the feedback reaches its
		// target or is destroyed on player death or reset.
		while(unlockFeedbacks[toTriggerIndex])
			yield return null;
		NotifyClient (toTriggerIndex);
	}
	public void StopSmoke()
	{
		// Only the emission stops, and particles already alive play out.
		smoke_em.rate = new ParticleSystem.MinMaxCurve(0f);
	}
	#endregion


	#region editor
	protected override void DrawIcon()
    {
        Gizmos.DrawIcon(transform.position, "eclair.png");
    }
	#endregion

	#region generic trigger implementation
	public override void OnGenericTriggerEnter()
	{
		// A generic trigger destroys the box outright, with no hit feedback because life is zeroed
		// first.
		RemainingLife = 0;
		Finish();
	}
	#endregion
}
