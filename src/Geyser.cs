/*
 * Runs a toggleable geyser actor. Awake builds the parts: it detaches the head and collision
 * plane, spawns a trunc collider and a base-liquid effect, and adds distance cullers. Start then
 * raycasts down from the head's start position to snap the geyser base onto the ground and learns
 * whether that ground is liquid. Each LateUpdate stretches the trunc and its paired collider to
 * span from base to head, and moves a looping sound to the point on that span nearest the player.
 * Trigger events switch the geyser on or off through SetOn, which re-enables colliders two frames
 * late.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class Geyser : GameActor
{
    /// <summary>
    /// Becomes the on/off state whenever OnGenericTriggerInit resets the geyser, unless NoReset is
    /// set.
    /// </summary>
    public bool forceOn = false;

    //Body parts
    BoxCollider trunc;
    Transform head;
    SpriteRenderer baseSprite;
    ParticleSystem baseLiquidParticles;
    /// <summary>
    /// Emission modules are kept as fields so that setting enabled later switches emission on the
    /// matching particle system.
    /// </summary>
    ParticleSystem.EmissionModule baseLiquidParticles_em;
    ParticleSystem truncParticles;
    ParticleSystem.EmissionModule truncParticles_em;
    ParticleSystem headParticles;
    ParticleSystem.EmissionModule headParticles_em;
    AudioSource soundLoop;
    
    Transform collisionPlane;
    Transform truncLimit;

    /// <summary>
    /// Paired collider taken from the trunc's DoubleCollider in Start; UpdateTrunc gives it the
    /// same size and center as the trunc.
    /// </summary>
    BoxCollider doubleCol;

    public bool IsOn { get; private set; }

    public override void ResetActor()
    {
        StartCoroutine(Coroutine_EnableBaseParticles());
    }

    /// <summary>
    /// Waits about one 60 fps frame, then stops and clears the base liquid and moves it to the base
    /// or one unit above. It resets every culler and waits two end-of-frames before emission
    /// resumes, so no particles spawn at the old position.
    /// </summary>
    IEnumerator Coroutine_EnableBaseParticles()
    {
        yield return new WaitForSeconds(0.016f);
        
        baseLiquidParticles_em.enabled = false;
        baseLiquidParticles.Clear();
        baseLiquidParticles.transform.position = initialyTouchLiquid ? transform.position : transform.position + Vector3.up;

        if (baseLiquidParticles != null)
        {
            ParticleDistanceCuller baseLiquidParticlesDistanceCuller = baseLiquidParticles.GetComponent<ParticleDistanceCuller>();
            if (baseLiquidParticlesDistanceCuller != null)
            {
                baseLiquidParticlesDistanceCuller.ResetElement();
            }
        }
        if (truncParticles != null)
        {
            ParticleDistanceCuller truncParticlesCuller = truncParticles.GetComponent<ParticleDistanceCuller>();

            if (truncParticlesCuller != null)
            {
                truncParticlesCuller.ResetElement();
            }

        }
        if (headParticles != null)
        {
            ParticleDistanceCuller headParticlesCuller = headParticles.GetComponent<ParticleDistanceCuller>();

            if (headParticlesCuller != null)
            {
                headParticlesCuller.ResetElement();
            }
        }

        yield return new WaitForEndOfFrame(); // Force the os to update the position of the particle system
        yield return new WaitForEndOfFrame(); // Force the os to update the position of the particle system

        if (IsOn)
        {
            baseLiquidParticles_em.enabled = true;
        }
    }

    void Awake()
    {
        baseSprite = GetComponent<SpriteRenderer>();
        // The head is detached from the geyser, so its localPosition is a world position from here
        // on; LateUpdate's change check depends on that.
        head = transform.FindChild("Geyser");
		head.parent = null;
        headInitPos = head.position;

        headParticles = head.GetComponent<ParticleSystem>();
        headParticles_em = headParticles.emission;
        
        lastHeadPosition = head.localPosition;

        // The "Deadly" tag picks the deadly trunc prefab and the antiwater base liquid; any other
        // tag uses the water versions.
        GameObject truncPrefab = tag == "Deadly" ? GD.GeyserData.PrefabDeadlyTrunc : GD.GeyserData.PrefabWaterTrunc;
        trunc = (Instantiate(truncPrefab, transform.position, GD.GeyserData.PrefabWaterTrunc.transform.localRotation) as GameObject).GetComponent<BoxCollider>();

        truncParticles = trunc.GetComponent<ParticleSystem>();
        truncParticles_em = truncParticles.emission;

        //Only configure the PlayerDetectZone if it's the trunc and not the plane :-S
        if (trunc.GetComponent<PlayerDetectZone>())
        {
            trunc.GetComponent<PlayerDetectZone>().PlayerGoes += OnPlayerTruncGoes;
        }

        trunc.transform.parent = transform;
        collisionPlane = head.FindChild("CollisionPlane");
		collisionPlane.parent = null;
        truncLimit = trunc.transform.FindChild("Limit");

        GameObject baseLiquidPrefab = tag == "Deadly" ? GD.GeyserData.PrefabAntiwaterBaseLiquid : GD.GeyserData.PrefabWaterBaseLiquid;
        baseLiquidParticles = (Instantiate(baseLiquidPrefab, transform.position + Vector3.up, GD.GeyserData.PrefabAntiwaterBaseLiquid.transform.rotation) as GameObject).GetComponent<ParticleSystem>();
        baseLiquidParticles_em = baseLiquidParticles.emission;

        ParticleDistanceCuller particlesDistanceCuller;
        particlesDistanceCuller = truncParticles.gameObject.AddComponent<ParticleDistanceCuller>();
        // All three systems get the same custom distance, 150 squared = 22500.
        particlesDistanceCuller.SetCustomDistance(Mathf.Pow(150, 2));
        particlesDistanceCuller = headParticles.gameObject.AddComponent<ParticleDistanceCuller>();
        particlesDistanceCuller.SetCustomDistance(Mathf.Pow(150, 2));
        particlesDistanceCuller = baseLiquidParticles.gameObject.AddComponent<ParticleDistanceCuller>();
        particlesDistanceCuller.SetCustomDistance(Mathf.Pow(150, 2));

        CreateSoundLoop();
        // Starts on; Start builds colliders and particles from this value.
        IsOn = true;
    }

    protected override void Start()
    {
		base.Start ();

        doubleCol = trunc.GetComponent<DoubleCollider>().col.GetComponent<BoxCollider>();

        if (tag == "WaterGeyser")
        {
            doubleCol.gameObject.layer = GameManager.LAYER_GEYSERCAST;
        }

		// Runs before UpdateTrunc, which reads doubleCol's layer and may change it.
		EnableColliders(IsOn);

        if (IsOn)
        {
            PrewarmTruncParticles();
            truncParticles.Play();
        }

        UpdateTrunc(true, true);

        // Must follow UpdateTrunc(true, true), because touchesLiquid is only set by its raycast;
        // the base sprite is hidden when the base sits in liquid.
        initialyTouchLiquid = touchesLiquid;
        baseSprite.enabled = !touchesLiquid;
    }

    void PrewarmTruncParticles()
    {
        // Advances the trunc particles by 4 seconds so the jet already looks full on the first
        // frame.
        truncParticles.Simulate(4);
    }

    bool crossingChaser
    {
        get
        {
            // True only when a Chaser exists and its height lies between the geyser base and the
            // head, both ends included.
            return Chaser.Instance && Chaser.Instance.PositionY >= transform.position.y && Chaser.Instance.PositionY <= head.position.y;
        }
    }

    void LateUpdate()
    {
        if (!IsOn)
        {
            return;
        }

		// No raycast here, so the base stays where Start put it and only a moved head resizes the
		// trunc.
		UpdateTrunc(false, false);
        lastHeadPosition = head.localPosition;
    }

    #region Update trunc
    //Movement
    Vector3 lastHeadPosition, headInitPos;

    // debug
    float DEBUG_INITIAL_TRUNK_RATE;
    float DEBUG_INITIAL_HEAD_RATE;
    float DEBUG_INITIAL_BASE_RATE;

    RaycastHit groundHit;
    bool initialyTouchLiquid;
    bool touchesLiquid = false;       // If it's touching water/antiwater
    Vector3 groundPos;
    Vector3 truncSize, truncCenter;
    void UpdateTrunc(bool raycast, bool forcePosition)
    {
        if (raycast)
        {
            // Non-water geysers keep their colliders on the static-enemies layer, which the
            // raycast mask may hit. They move to the ignore-raycast layer for the cast, so the ray
            // cannot stop on the geyser's own trunc, and are put back afterwards.
            if (tag != "WaterGeyser") // ignore damaging collinder
            {
                doubleCol.gameObject.layer = GameManager.LAYER_IGNORE_RAYCAST;
                trunc.gameObject.layer = GameManager.LAYER_IGNORE_RAYCAST;
            }

            // Casts from half a unit above the head's start position, so the cast still starts
            // outside a surface that touches the head's start position. Nothing changes when no
            // hit is found within GeyserMaxHeight.
            if (Physics.Raycast(headInitPos + Vector3.up * 0.5f, Vector3.down, out groundHit, GD.GeyserData.GeyserMaxHeight, GameManager.LM_COLLISIONS_NO_CROSSABLE_NO_GRID_StaticENEMIES))
            {
                // Ground counts as liquid when the hit collider has a Liquid or a Chaser in its
                // parents.
                touchesLiquid = groundHit.collider.GetComponentInParent<Liquid>() || groundHit.collider.GetComponentInParent<Chaser>();
                groundPos.x = transform.position.x;
                groundPos.y = groundHit.point.y;

                if (forcePosition)
                {
                    transform.position = groundPos;
                    collisionPlane.position = groundPos;
                }

                baseLiquidParticles.transform.position = touchesLiquid ? groundPos : transform.position + Vector3.up;
            }

            if (tag != "WaterGeyser") // restore static enemies layer
            {
                doubleCol.gameObject.layer = GameManager.LAYER_STATIC_ENEMIES;
                trunc.gameObject.layer = GameManager.LAYER_STATIC_ENEMIES;
            }
        }

        // Head position has changed
        if (raycast || lastHeadPosition != head.localPosition)
        {
            truncLimit.position = head.position;

            // Distance
            float distance = 0;
            distance = Vector3.Distance(transform.position, head.position);

            //siZe
            truncSize.x = trunc.size.x;
            truncSize.y = trunc.size.y;
            // The box's local z axis runs from base to head. For a head 6 units away, size.z is 6
            // and center.z is 3, so the box spans 0 to 6; truncCenter's x and y are never set and
            // stay zero.
            truncSize.z = distance;
            trunc.size = truncSize;

            //Center
            truncCenter.z = trunc.size.z / 2f;
            trunc.center = truncCenter;

            // Update collider
            doubleCol.size = trunc.size;
            doubleCol.center = trunc.center;
        }

        UpdateSoundPosition();
    }
    #endregion

    void CreateSoundLoop()
    {
        GameObject go = new GameObject("GeyserSoundLoop");
        soundLoop = go.AddComponent<AudioSource>();
        soundLoop.transform.position = head.position;
        GD.GeyserData.SoundLoop.ForceSetup(soundLoop);
    }

    Vector3 soundPosition;
    Vector2 AP, AB;
    public void UpdateSoundPosition()
    {
        // Returns early when head and base coincide, since AB would then be zero and t would
        // divide by zero.
        if (head.position == groundPos)
        {
            return;
        }

        // Projects the player onto the base-to-head segment in the XY plane. Ground (0,0), head
        // (0,10) and player (3,4) give t = 40/100 = 0.4, so the sound sits at (0,4). A player at
        // (0,15) gives t = 1.5, which is clamped to 1, so the sound sits at the head.
        AP.x = PlayerController.Instance.transform.position.x - groundPos.x;
        AP.y = PlayerController.Instance.transform.position.y - groundPos.y;
        AB.x = head.position.x - groundPos.x;
        AB.y = head.position.y - groundPos.y;

        float ab2 = AB.x * AB.x + AB.y * AB.y;
        float ap_ab = AP.x * AB.x + AP.y * AB.y;
        float t = ap_ab / ab2;
        if (t < 0)
        {
            t = 0;
        }
        else if (t > 1)
        {
            t = 1;
        }
        soundPosition.x = groundPos.x + AB.x * t;
        soundPosition.y = groundPos.y + AB.y * t;
        soundLoop.transform.position = soundPosition;
    }

	/// <summary>
	/// Triggered when the trigger detect a player, fish or box
	/// </summary>
	public override void OnGenericTriggerInit(Trigger source)
    {
        // Clears the head particles as well, so a reset shows no leftover spray.
        if (!NoReset)
        {
            SetOn(forceOn, true);
        }
    }

	/// <summary>
	/// Switches the geyser on or off. Switching on plays the burst effect and sends the head from
	/// the base back up to its starting position.
	/// </summary>
	public override void OnGenericTriggerEnter ()
	{
        if (!IsOn)
        {
            FeedbackObject fbo = GD.GeyserData.ExplosionFeedback.Play(transform.position);
            if (fbo)
            {
                ParticleSystem ps = fbo.GetParticleSystem(0);
                ParticleSystem.CollisionModule col = ps.collision;
                col.enabled = false; // Set it to false, doesn't make sense, we left X as gravity.
                // Turns the effect by the geyser's rotation so the burst follows the geyser's
                // direction; the material comes from the tag.
                ps.transform.rotation = transform.rotation * ps.transform.rotation;
                if (tag == "WaterGeyser")
                {
                    ps.GetComponent<Renderer>().material = GD.WaterBulletMaterial;
                }
                else
                {
                    ps.GetComponent<Renderer>().material = GD.AntiwaterBulletMaterial;
                }
            }

            SetOn(true, false);

            //Deploy the Geiser with a little animation
            TweenParms parms = new TweenParms();
            // Measured before the head is moved to the base, so the tween length is the head's
            // current height above the base. A height of 8 with a DeploySpeed of 4 gives a
            // 2-second tween.
            float lenght = head.position.y - transform.position.y;
            parms.Prop("position", headInitPos);
            head.position = transform.position;
            parms.Loops(1);
            parms.UpdateType(UpdateType.Update);
            parms.Ease(EaseType.EaseOutSine);
            HOTween.To(head, lenght / GD.GeyserData.DeploySpeed, parms);
        } else
        {
            SetOn(false, false);
        }
	}

	void SetOn(bool on,  bool clear)
	{
		IsOn = on;

        if (clear)
        {
            headParticles.Clear();
        }

        headParticles_em.enabled = IsOn;
        trunc.GetComponent<ParticleSystem>().Clear();
        truncParticles_em.enabled = IsOn;

		soundLoop.enabled = IsOn;

		// Colliders are switched off at once when turning off. Turning on leaves them to
		// EnableColDeferred, which runs in both cases and applies IsOn as it is two frames later.
		if (!IsOn)
        {
			EnableColliders(IsOn);
        }
        StartCoroutine(EnableColDeferred());

        baseLiquidParticles.Clear();
        baseLiquidParticles_em.enabled = IsOn;

        if (IsOn)
        {
            // The splash plays only when switching on, and only if the base started in liquid or
            // the chaser is currently within the geyser's height.
            if (initialyTouchLiquid || crossingChaser)
            {
                GD.FeedbackData.AntiwaterSplash_BigNoSound.Play(baseLiquidParticles.transform.position);
            }
        }
        
    }

    IEnumerator EnableColDeferred()
    {
        yield return new WaitForEndOfFrame(); // Force the os to update the position of the particle system
        yield return new WaitForEndOfFrame(); // Force the os to update the position of the particle system

        EnableColliders(IsOn);
    }

	void EnableColliders(bool val)
	{
		// Always sets the trunc's collider; the DoubleCollider's col is set only when assigned.
		trunc.GetComponent<Collider>().enabled = val;
		DoubleCollider dc = trunc.GetComponent<DoubleCollider>();
		if (dc.col)
        {
            dc.col.enabled = val;
        }
	}

    /// <summary>
    /// Called by the trunc's PlayerDetectZone; when the player is reported inside, the player
    /// becomes a child of the geyser.
    /// </summary>
    void OnPlayerTruncGoes(PlayerDetectZone sender)
    {
        if (sender.PlayerInside)
        {
            PlayerController.Instance.transform.parent = transform;
        }
    }
}
