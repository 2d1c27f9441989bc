/*
 * Drives a Splasher, a character the player rescues by touching it. Until then it watches the
 * player, plays idle, jump or fall animations, calls for help on a timer and sleeps its physics
 * when the player is far away. Touching the player freezes it and marks it rescued; TakeOff then
 * flies it off screen and DetachLetter spawns the letter feedback and reward before raising
 * Rescue. Dying also raises Rescue, and a checkpoint keeps rescued or dead splashers from being
 * reset. A variant flagged isDocteur skips the backpack, letter and rocket setup and ignores the
 * player's capsule.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class Splasher : GameCharacter
{	
    public delegate void OnRescue(Splasher v);
    public event OnRescue Rescue;

    public bool isDocteur = false;

    private static Vector3 _scaleVec1 = new Vector3(-1, 1, 1);
    private static Vector3 _scaleVec2 = Vector3.one;
    /// <summary>
    /// Squared activation radius, so splashers within 200 units of the player keep updating.
    /// </summary>
    private static float SPLASHER_SQR_DISTANCE_ACTIVATION = 40000f;

    private bool _rescued = false;
    private bool _dead = false;

    private bool alreadySaved = false;

    private ParticleSystem rocketTrail;
    private ParticleSystem.EmissionModule rocketTrail_em;
    private GameObject specialSparkles;
    private Collider aimingAssist;
    private Animator icon;
    private Animator backpack;
    private SpriteRenderer backpackSprite;
    private Transform backpackParent;
    private Transform letterTransform;
    private SplasherLetterFeedback letterFeedback;

    private bool waterSplash = false;
    private int index;

    
    public bool givesReward = true;

    protected bool DEBUG_UPDATE_ENABLED = true;

    protected override int Get_DropCount()
    {
        return GD.Splasherdata.DropCount;
    }

    protected override int Get_CollectableCount()
    {
        // Splashers without a reward report no collectables; they are the reskinned golden kind.
        return givesReward ? GD.Splasherdata.CollectableCount : 0;
    }

    protected override float Get_BounceImpulse()
    {
        return GD.Splasherdata.BounceImpulse;
    }

    protected override float Get_BulletBounceImpulse()
    {
        return GD.Splasherdata.BounceImpulse;
    }

    protected override ReskinData Get_ReskinData()
    {
        return isDocteur ? GD.Splasherdata.DocteurReskinData : GD.Splasherdata.SpecialReskinData;
    }
    
    public bool Rescued
    {
        get
        {
            return _rescued;
        }
        set
        {
            _rescued = value;
        }
    }

    public bool Dead
    {
        get
        {
            return _dead;
        }
        private set
        {
            _dead = value;
        }
    }

    public bool AlreadySaved
    {
        get
        {
            return alreadySaved;
        }
        set
        {
            alreadySaved = value;
        }
    }
    protected override bool DestroyIfNoReset { get { return false; } }

    public override void ResetActor()
    {
        base.ResetActor();

        // A splasher that was dead or rescued at a checkpoint keeps its state.
        if (NoReset)
            return;
        
        Dead = false;
        Rescued = false;
        spriteRenderer.enabled = true;
        aimingAssist.enabled = true;
        waterSplash = false;

		// The docteur never gets backpack, trail or letter references in Start, so the rest of the
		// reset would fail for it.
		if (isDocteur)
			return;

        spriteRenderer.sortingLayerName = "Default";
        backpackSprite.sortingLayerName = "Default";
        rocketTrail.Clear();
        rocketTrail_em.enabled = false;
        backpack.Play("Idle");

        // Coroutines are started by name so the matching string StopCoroutine calls in OnEnable
        // can end them.
        StartCoroutine("Coroutine_Help");
        if (!isDocteur)
            StartCoroutine("OptimizedDistanceActivation");
            
        if (!givesReward)
            specialSparkles.SetActive(true);
    }

    private void OnEnable()
    {
        // Stopping first keeps a re-enabled splasher from running two copies of each coroutine.
        StopCoroutine("Coroutine_Help");
        StartCoroutine("Coroutine_Help");
        if (!isDocteur)
        {
            StopCoroutine("OptimizedDistanceActivation");
            StartCoroutine("OptimizedDistanceActivation");

            // Extra off-screen check that runs only for the splasher with this exact name in the
            // boss scene, once its backpack is set up.
            if(this.name == "LD_Splasher1 (1)")
            {
                if (SceneManager.GetActiveScene().name == "B_Boss" && backpackParent != null)
                {
                    StartCoroutine(Coroutine_OutOfScreenUniqueColCheck());
                }
            }
        }
    }

    protected override void Awake()
    {
        if (!GameManager.HasCollectables)
        {
            gameObject.SetActive(false);
            return;
        }

        // Set before base.Awake so the base setup sees it.
        if (isDocteur)
            snapOnGround = true;

        base.Awake();
    }
    
    protected override void Start()
    {
        base.Start();

        aimingAssist = transform.FindChild("AimingAssist").GetComponent<Collider>();
        CurrentState = State.Idle;
        StartCoroutine(Coroutine_OutOfScreenUniqueColCheck());
        icon = transform.FindChild("Icon").GetComponent<Animator>();
        if (icon)
            icon.cullingMode = AnimatorCullingMode.CullCompletely;

        if (isDocteur)
        {
            // The docteur never collides with the player, so touching it cannot trigger Collect.
            Physics.IgnoreCollision(colliderComponent, PlayerController.Instance.Capsule);
            return;
        }

        backpackParent = transform.FindChild("BackpackParent");
        Transform rocketTrailAnchor = backpackParent.transform.FindChild("RocketTrailAnchor");
        rocketTrail = Instantiate(GD.Splasherdata.RocketTrail, rocketTrailAnchor.position, Quaternion.identity);
        rocketTrail_em = rocketTrail.emission;
        rocketTrail.transform.parent = backpackParent;
        // The anchor object only marks where the trail is placed and is removed once the trail
        // exists.
        Destroy(rocketTrailAnchor.gameObject);

        if (!givesReward)
        {
            specialSparkles = Instantiate(GD.Splasherdata.SpecialSparkles, spriteRenderer.bounds.center, Quaternion.identity) as GameObject;
            specialSparkles.transform.parent = transform;
            specialSparkles.AddComponent<ParticleDistanceCuller>();
        }

        backpack = backpackParent.GetComponentInChildren<Animator>();
        backpackSprite = backpack.GetComponent<SpriteRenderer>();

        letterTransform = transform.FindChild("Letter");
        // The position in the manager's splasher list picks this splasher's letter; index 0 shows
        // 'S' and index 2 'L', so the index must lie from 0 to 6.
        index = GM.VictimManager.splashers.IndexOf(this);
        letterTransform.GetComponent<TextMesh>().text = string.Empty + "SPLASH!"[index];
    }

    protected override bool IsReskined()
    {
        return givesReward ? false : true;
    }

    /// <summary>
    /// Empty on purpose: the base update runs from LateUpdate instead, behind the distance gate.
    /// </summary>
    protected override void Update()
    {
    }

    private IEnumerator OptimizedDistanceActivation()
    {
        while (true)
        {
            // Checked every frame; out of range, updates stop and the rigidbody is put to sleep so
            // distant splashers cost no physics.
            if (PlayerController.Instance != null && (transform.position - PlayerController.Instance.transform.position).sqrMagnitude < SPLASHER_SQR_DISTANCE_ACTIVATION)
            {
                DEBUG_UPDATE_ENABLED = true;
            }
            else
            {
                DEBUG_UPDATE_ENABLED = false;
                if (!rigBody.IsSleeping())
                    rigBody.Sleep();
            }
            yield return null;
        }
    }

    protected override void LateUpdate()
    {
        if (!DEBUG_UPDATE_ENABLED)
            return;

        if (!Rescued)
        {
            // The base update and icon alignment stop once rescued, leaving the flight coroutine
            // in control.
            base.Update();
            icon.transform.rotation = Quaternion.identity;

			if (!isDocteur)
			    letterTransform.localScale = (transform.rotation != Quaternion.identity) ? _scaleVec1 : _scaleVec2;
        }
        base.LateUpdate();
        UpdateAnimation();
    }

    void UpdateAnimation()
    {
        if (Rescued)
            return;

        if (CurrentState == State.Idle || CurrentState == State.Aiming)
            PlayAnim((OnGround && !OnGeyser) ? ((bounceControl != 1) || waterSplash || OnWind ? "WaterSplash" : "Idle_Stand") : rigBody.velocity.y > 0 ? "Jump" : "Fall");
    }

    IEnumerator Coroutine_WaterSplash()
    {
        waterSplash = true;

        // Any water bullet restarts this, so the splash animation lasts 0.5 s after the last hit.
        yield return new WaitForSeconds(0.5f);

        waterSplash = false;
    }

    protected override void UpdateRotation()
    {
        // Rescued splashers stop turning to face the player.
        if (!Rescued)
        {
            WatchPlayer();
        }
    }
    
    public override void ReceivePaintBullet(PaintBullet bullet)
    {
        base.ReceivePaintBullet(bullet);

        switch (bullet.PaintType)
        {
            case PaintType.Water:
                StopCoroutine("Coroutine_WaterSplash");
                StartCoroutine("Coroutine_WaterSplash");
                break;
        }
    }

    protected override void Exit_Aiming(State newState)
    {
    }

    protected override void Exit_Idle(State newState)
    {
    }
    
    protected override void Enter_Dead()
    {
        GameAchievements.Instance.UnlockAchievement(GameAchievements.EAchievement.ACH_SMASH_ME);
        GameAchievements.Instance.Check_15();

        Dead = true;
        aimingAssist.enabled = false;
        spriteRenderer.enabled = false;
        if (!givesReward)
            specialSparkles.SetActive(false);
        PlayAnim("Die");
        if (icon)
            icon.cullingMode = AnimatorCullingMode.AlwaysAnimate;
        icon.Play("Death");

        // Killed by a liquid, the splash and the death potato are placed on the liquid's top
        // surface at this x; otherwise a blood paint burst is created.
        if (!killedByLiquid)
            GM.CreatePaintExplosion(DropCount, 20f, 50f, PaintType.BloodPlayer, gameObject, colliderComponent.bounds.center, true);
        else
        {
            AntiwaterSplash.Play(new Vector3(transform.position.x, killedByLiquid.bounds.max.y, 0), null, true);
            deathPotato.transform.position = new Vector3(transform.position.x, killedByLiquid.bounds.max.y, 0);
            killedByLiquid = null;
        }
        PlayDieSound();

        // Death also raises Rescue, so listeners get the same event whether the splasher dies or
        // is saved.
        Rescue(this);
        rigBody.constraints = RigidbodyConstraints.FreezeAll;

        base.Enter_Dead();
    }

    protected override void Enter_Glued()
    {
        base.Enter_Glued();
        PlayAnim("Glued");
        GD.CommonEnemyData.PaintFreeParticles.Play(spriteRenderer.bounds.center, transform, true);
    }

    protected override void Exit_Glued(State newState)
    {
        base.Exit_Glued(newState);
        spriteRenderer.color = Color.white;
        if (newState != State.Idle)
        {
            GD.CommonEnemyData.PaintFreeParticles.Play(spriteRenderer.bounds.center, transform, true);
        }
    }
    
    protected override IEnumerator Coroutine_Idle()
    {
        yield return null;
    }

    protected override void OnCollisionEnter(Collision c)
    {
        // The docteur only reacts to collisions on the collision layers.
        if (isDocteur && !GM.IsLayerInMask(c.collider, GameManager.LM_COLLISIONS))
            return;
        
        if (c.collider == PlayerController.Instance.Capsule)
        {
            // Touching the player rescues the splasher, and the base collision handling is
            // skipped.
            Collect();
            return;
        }
        else if (c.gameObject.tag == "Deadly")
        {
            DeadPotato deadpotato = c.collider.GetComponentInParent<DeadPotato>();
            // The achievement counts only when the deadly object belongs to the player's own death
            // potato.
            if (deadpotato == PlayerController.Instance.DeathPotato)
                GameAchievements.Instance.UnlockAchievement(GameAchievements.EAchievement.ACH_FRIENDLY_FIRE);
        }
        else if (c.gameObject.tag == "Splasher")
            GameAchievements.Instance.UnlockAchievement(GameAchievements.EAchievement.ACH_TOGETHER);

        base.OnCollisionEnter(c);
    }

    protected override void OnCollisionStay(Collision c)
    {
        if (c.gameObject.tag == "Enemy")
        {
            // Any lasting contact with an enemy kills it; for the docteur Die does nothing.
            Die();
        }
        else
        {
            base.OnCollisionStay(c);
        }
    }

	public override void Die()
	{
		if (!isDocteur)
			base.Die();
	}

    public override void OnCheckpoint(Checkpoint p)
    {
        // Marking NoReset here makes later resets return early, so a saved or dead splasher is not
        // brought back.
        if (Dead || Rescued)
            NoReset = true;
    }

    protected override void SetOnGeyserSpeed()
    {
        // Geyser lift is a fixed upward speed of 15; x is kept and z zeroed.
        rigBody.velocity = new Vector3(rigBody.velocity.x, 15, 0);
    }

    public void Collect()
    {
        GameAchievements.Instance.ResetTimeSinceRescue();
        // Stops the help calls, distance gating and water splash timer so nothing restarts
        // animations during the rescue.
        StopAllCoroutines();
        backpack.Play("Start");
        wind_particles_em.enabled = false;
        PlayAnim("Collect");
        PlayCollectSound();
        colliderComponent.enabled = false;
        aimingAssist.enabled = false;
        // Frozen until TakeOff restores the initial constraints.
        rigBody.constraints = RigidbodyConstraints.FreezeAll;
        Rescued = true;
    }

    IEnumerator Coroutine_Help()
    {
        // A random start offset of up to 2 s keeps nearby splashers from calling in sync.
        yield return new WaitForSeconds(Random.Range(0f, 2f));
        while (CurrentState != State.Dead && !Rescued)
        {
            if (givesReward)
                GD.Splasherdata.CallFx.Play(colliderComponent.bounds.center, transform, true);
            else
                GD.Splasherdata.CallFxGolden.Play(colliderComponent.bounds.center, transform, true);
            yield return new WaitForSeconds(GD.Splasherdata.HelpDelay);
        }
    }

    IEnumerator Coroutine_Rescued()
    {
        GD.Splasherdata.RocketTrail_Explosion.Play(rocketTrail.transform.position, transform, true);
        rocketTrail_em.enabled = true;
        spriteRenderer.sortingLayerName = "ForegroundParticles2";        
        backpackSprite.sortingLayerName = "ForegroundParticles2";
        GD.Splasherdata.SoundEffect_Rocket.Setup(audioSource, 0, true);

        rigBody.constraints = RigidbodyConstraints.FreezeRotation;

        float elapsedTime = 0;
        float elapsedTime2 = 0;
        float angle = 0;

        while (elapsedTime < 3f)
        {
            elapsedTime2 += Time.deltaTime;
            elapsedTime += Time.deltaTime;
            if (elapsedTime2 > 0.25f)
            {
                // After 0.25 s the tilt swings between -30 and 90 degrees twice per second; at
                // 0.375 s sin(1.5π) is -1, giving 90, and at 0.5 s it is back to 30.
                angle = 30 - Mathf.Sin(elapsedTime2 * Mathf.PI*4) * 60;
            }
            // Multiplying by transform.right.x mirrors the tilt for the facing direction; lerping
            // by deltaTime eases toward a steep climb that also pulls toward negative z.
            rigBody.velocity = Vector3.Lerp(rigBody.velocity, (Quaternion.AngleAxis(angle * transform.right.x, Vector3.back) * Vector3.up * 400) + Vector3.back * 100, Time.deltaTime);
            yield return null;
        }

        // After 3 s of flight everything visible is hidden and the body frozen, without destroying
        // the object.
        spriteRenderer.enabled = false;
        rigBody.Sleep();
        rigBody.constraints = RigidbodyConstraints.FreezeAll;
        anim.enabled = false;
        rocketTrail_em.enabled = false;
        backpackParent.gameObject.SetActive(false);
        letterTransform.gameObject.SetActive(false);
		
        if (!givesReward)
            specialSparkles.SetActive(false);
    }

    void DetachLetter()
    {
        StartCoroutine(Coroutine_DetachLetter());
    }

    IEnumerator Coroutine_DetachLetter()
    {
        HUD.Instance.ShowSplasherIcons();
        letterFeedback = Instantiate(GD.Splasherdata.LetterFeedback, rocketTrail.transform.position, Quaternion.identity) as SplasherLetterFeedback;
        letterFeedback.splasherIndex = index;
        // Reward splashers throw their essences; golden ones only show a double-sized gold
        // particle burst.
        if (givesReward)
			        Essence.AddExplosion(CollectableCount, rocketTrail.transform.position, 360);
		    else
        {
            Essence.CreateExplosionParticles(CollectableCount * 2, rocketTrail.transform.position, GD.GetPaintColor(PaintType.Goldink));
        }

        // Rescue is raised only once the letter feedback reports it is done.
        while (!letterFeedback.done)
            yield return null;

      	Rescue(this);
    }

    void TakeOff()
    {
        // Undoes the FreezeAll from Collect while the flight keeps rotation frozen.
        rigBody.constraints = initConstraints;
        StartCoroutine(Coroutine_Rescued());
    }

    void PlayDieSound()
    {
        GM.AudioManager.PlayFX(GD.Splasherdata.SoundEffect_Die);
    }

    void PlayCollectSound()
    {
        GM.AudioManager.PlayFX(GD.Splasherdata.SoundEffect_Collect);
        // The starter sound plays on the splasher's own source in addition to the shared collect
        // effect.
        GD.Splasherdata.SoundEffect_Starter.Setup(audioSource, 0, true);
    }
}
