/*
 * Fires pooled paint bullets along the cannon's right axis on a repeating timer, but only while it
 * is both triggered and the player is inside its detection zone. Zone events and the Triggered
 * setter both call CheckShooting and CheckMovement, which start or stop the shot coroutine and
 * play or pause an optional rotation tween. ShootCoroutine waits the fire delay and calls Fire,
 * which launches a bullet and schedules the next ShootCoroutine, so shots chain until
 * CheckShooting stops them. AntiWater cannons show a warning particle effect and play a sound
 * before each shot. ResetActor returns the cannon to idle and rewinds the tween.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class PaintCanon : GameActor
{
    /// <summary>
    /// Fraction of fireDelay cut from the first wait after shooting starts, e.g. fireDelay 0.2 and
    /// fireOffset 0.5 give a first wait of 0.1s, then 0.2s between later shots.
    /// </summary>
    [Range(0.0f, 1.0f)]
    public float fireOffset;
    public PaintType paintType;
    public Collider bulletExcluded = null;
    /// <summary>
    /// Seconds between shots; for non-AntiWater cannons the animator speed is also set to
    /// 1/fireDelay, and values of 0.03 or less set __optimFlagMax on each bullet.
    /// </summary>
    public float fireDelay = 0.2f;

    float sqrActiveDistance;
    /// <summary>
    /// Used in Awake as the radius of the child sphere zone when no activeZone is assigned.
    /// </summary>
    public float activeDistance = 100f;

    /// <summary>
    /// When set, defines the start direction of the sweep; its reverse flag swaps start and end,
    /// cycleOffset sets the starting phase and bigAngle sends the sweep the long way round.
    /// </summary>
    public AngleAnchor angleStart = null;
    public GameObject angleEnd = null;
    public PlayerDetectZone activeZone = null;

    [Header("Antiwater")]
    public bool hasLine = true;
    public bool hasLight = true;
    [Header("Feedback")]
    public SpriteRenderer point;

    /// <summary>
    /// Trigger-bound cannons start untriggered and go back to untriggered on reset; unbound ones
    /// keep _triggered true, so they fire as soon as the player enters the zone.
    /// </summary>
    bool boundToTrigger = false;
    bool _triggered = true;

    ParticleSystem anounce;
    ParticleSystem.EmissionModule anounce_em;
    Tweener tweener = null;
    protected LineRenderer line;
    Animator anim;
    AudioSource audioSource;
    /// <summary>
    /// Mirrors the zone's PlayerInside; it changes only in ActiveZone_PlayerGoes and is cleared on
    /// reset.
    /// </summary>
    bool m_isInActiveZone = false;

    #region Destroying

    /// <summary>
    /// The line renderer's GameObject is destroyed explicitly along with the cannon, if a line
    /// exists.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (line)
            Destroy(line.gameObject);
    }

    #endregion

    #region Resetting

    public override void ResetActor()
    {
        // This runs before the NoReset check, so AntiWater emission and line visibility are
        // restored even on cannons that otherwise skip resetting.
        if (paintType == PaintType.AntiWater)
        {
            anounce_em.enabled = false;
            if (line)
                line.enabled = hasLine;
        }

        if (NoReset)
            return;

        // Cancels any pending shot or pending CoroutineSetTriggered; shootCoroutine is nulled
        // below so the next CheckShooting starts a fresh chain.
        StopAllCoroutines();

        if (boundToTrigger)
            _triggered = false;

        m_isInActiveZone = false;

        PlayshootAnim(false);
        point.enabled = false;

        if (tweener != null)
            {
                StartCoroutine(CoroutineResetTween());
            }

        shootCoroutine = null;
    }

    /// <summary>
    /// After the frame ends, jumps the tween to cycleOffset × duration (e.g. 0.25 × 4s = 1s) or to
    /// its start, then pauses it so only CheckMovement can resume it.
    /// </summary>
    IEnumerator CoroutineResetTween()
    {
        yield return new WaitForEndOfFrame();

        if (angleStart)
        {
            tweener.GoTo(angleStart.cycleOffset * tweener.duration);
        }
        else
        {
            tweener.GoTo(0f);
        }
        tweener.Pause();
    }

    #endregion

    /// <summary>
    /// With no assigned zone, the child SphereActiveZone gets radius activeDistance and is
    /// unparented so it no longer follows the cannon's transform; with an assigned zone the child
    /// is disabled. Subscribing here means zone events can arrive before Start.
    /// </summary>
    void Awake()
    {
        if (!activeZone)
        {
            activeZone = transform.FindChild("SphereActiveZone").GetComponent<PlayerDetectZone>();
            activeZone.GetComponent<SphereCollider>().radius = activeDistance;
            activeZone.transform.parent = null;
        }
        else
        {
            transform.FindChild("SphereActiveZone").gameObject.SetActive(false);
        }
        activeZone.PlayerGoes += ActiveZone_PlayerGoes;
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        sqrActiveDistance = Mathf.Pow(activeDistance, 2);

        anim = GetComponent<Animator>();

        //changing color
        Color c = GD.GetPaintColor(paintType);
        point.color = c;

        // A 0.2s fireDelay gives an animator speed of 5.
        if (paintType != PaintType.AntiWater)
        {
            anim.speed = 1f / fireDelay;
        }

        //AngleAnchor
        HOTweenComponent comp = GetComponent<HOTweenComponent>();
        if (angleStart)
        {
            // Unparenting keeps the anchors fixed in the world while the cannon rotates, since a
            // child would move with it.
            angleStart.transform.parent = null;
            if (angleEnd)
            {
                angleEnd.transform.parent = null;
            }
            //Orientando la flecha
            transform.right = (angleStart.reverse && angleEnd) ? (angleEnd.transform.position - transform.position).normalized : (angleStart.transform.position - transform.position).normalized;

            // Configurando el tween de movimiento
            if (comp && angleEnd)
            {
                TweenParms parms = new TweenParms();
                float angle = Vector3.Angle(transform.right, (angleStart.reverse ? angleStart.transform.position - transform.position : angleEnd.transform.position - transform.position).normalized);

                Vector3 dirStart;
                Vector3 dirEnd;

                // Reverse swaps which anchor the sweep begins at, matching the initial facing set
                // just above.
                if (angleStart.reverse)
                {
                    dirStart = (angleEnd.transform.position - transform.position);
                    dirEnd = (angleStart.transform.position - transform.position);
                }
                else
                {
                    dirStart = (angleStart.transform.position - transform.position);
                    dirEnd = (angleEnd.transform.position - transform.position);
                }

                // Only the XY components are used because the sweep rotates around the forward
                // axis.
                float long1 = Mathf.Sqrt((dirStart.x * dirStart.x) + (dirStart.y * dirStart.y));
                float long2 = Mathf.Sqrt((dirEnd.x * dirEnd.x) + (dirEnd.y * dirEnd.y));

                // The cosine comes from the normalized dot product; sinA is the unnormalized 2D
                // cross product, and only its sign is used. Example: start (1,0), end (0,1) gives
                // cos 0 and positive sin, so +90°; with bigAngle this becomes 90 − 360 = −270°.
                float cosA = ((dirStart.x * dirEnd.x) + (dirStart.y * dirEnd.y)) / (long1 * long2);
                float sinA = (dirStart.x * dirEnd.y) - (dirStart.y * dirEnd.x);

                angle = (Mathf.Rad2Deg * Mathf.Sign(sinA) * Mathf.Acos(cosA));

                if (angleStart.bigAngle)
                {
                    angle -= Mathf.Sign(sinA) * 360f;
                }

                // The rotation end value is given as relative, so the sweep is added to the start
                // facing set above.
                parms.Prop("localRotation", new PlugQuaternion(Vector3.forward * angle, true));
                // Timing settings come from the component's first tween data, and its first
                // generated tweener is rebuilt with the computed rotation.
                parms.Delay(comp.tweenDatas[0].delay);
                parms.TimeScale(comp.tweenDatas[0].timeScale);
                parms.Loops(comp.tweenDatas[0].loops, comp.tweenDatas[0].loopType);
                parms.UpdateType(comp.tweenDatas[0].updateType);
                parms.Ease(comp.tweenDatas[0].easeType);
                tweener = comp.generatedTweeners[0];
                tweener.ResetAndChangeParms(TweenType.To, comp.tweenDatas[0].duration, parms);

                if (angleStart.cycleOffset != 0f)
                {
                    tweener.GoToAndPlay(angleStart.cycleOffset * tweener.duration);
                }

                // The tween stays paused unless the cannon is already triggered and the player is
                // already in the zone.
                if (!Triggered || !m_isInActiveZone)
                {
                    tweener.Pause();
                }
            }
        }
        else
        {
            // Without angleStart the existing tween is kept as it is, and angleEnd only aims the
            // cannon.
            if (comp)
                tweener = comp.generatedTweeners[0];
            if (angleEnd)
                transform.right = (angleEnd.transform.position - transform.position).normalized;
        }

        if (paintType == PaintType.AntiWater)
        {
            // The announce particles are parented to the cannon and their emission module is
            // cached so shots can switch it on and off; the audio source plays the attack sound.
            anounce = Instantiate(GD.ShooterData.PrefabAnounce, transform.position, Quaternion.identity) as ParticleSystem;
            anounce.transform.parent = transform;
            anounce_em = anounce.emission;

            audioSource = gameObject.AddComponent<AudioSource>();
        }
    }

    void ActiveZone_PlayerGoes(PlayerDetectZone sender)
    {
        m_isInActiveZone = sender.PlayerInside;

        CheckShooting();
        CheckMovement();
    }

    #region Trigger

    public override void OnGenericTriggerInit(Trigger source)
    {
        boundToTrigger = true;
        _triggered = false;
    }

    public override void OnGenericTriggerEnter()
    {
        // The toggle is applied at the end of the frame; two enters in the same frame both read
        // the current value and set the same result.
        StartCoroutine(CoroutineSetTriggered(!Triggered));
    }

    IEnumerator CoroutineSetTriggered(bool t)
    {
        yield return new WaitForEndOfFrame();

        Triggered = t;
    }

    #endregion

    #region State

    public bool Triggered
    {
        get { return _triggered; }
        // Each assignment immediately re-evaluates shooting and movement.
        set
        {
            _triggered = value;

            CheckShooting();
            CheckMovement();
        }
    }

    /// <summary>
    /// A non-null shootCoroutine means a shot is pending. Losing either condition stops it and
    /// hides the feedback; gaining both starts a chain with applyOffset true, so the first wait is
    /// shortened by fireOffset.
    /// </summary>
    void CheckShooting()
    {
        if (shootCoroutine != null)
        {
            if (!Triggered || !m_isInActiveZone)
            {
                StopCoroutine(shootCoroutine);
                shootCoroutine = null;

                point.enabled = false;
                PlayshootAnim(false);

                if (paintType == PaintType.AntiWater)
                {
                    anounce_em.enabled = false;
                }
            }
        }
        else if (shootCoroutine == null && Triggered && m_isInActiveZone)
        {
            point.enabled = true;
            shootCoroutine = StartCoroutine(ShootCoroutine(true));
        }
    }

    /// <summary>
    /// The tween plays only while triggered with the player in the zone, and is paused in every
    /// other case.
    /// </summary>
    void CheckMovement()
    {
        if (tweener != null)
        {
            if (Triggered)
            {
                if (tweener.isPaused && m_isInActiveZone)
                {
                    tweener.Play();
                }
                else if (!tweener.isPaused && !m_isInActiveZone)
                {
                    tweener.Pause();
                }
            }
            else if (!tweener.isPaused)
            {
                tweener.Pause();
            }
        }
    }

    /// <summary>
    /// When set, Fire skips effects on some bullets and limits shot feedback to once per
    /// __shotDelayFX.
    /// </summary>
    internal bool __optimizedFrequency;
    
    #endregion

    internal float __lastShotTime, __shotDelayFX = 0.2f;
    internal int __shotCount = 0;
    
    void Fire()
    {
        if (!animIsPlaying)
        {
            PlayshootAnim(true);
        }

        // Below the chaser's surface, Fire returns before scheduling the next shot.
        if (Chaser.Instance)
        {
            if (transform.position.y < Chaser.Instance.SurfaceY)
            {
                return;
            }
        }

        // The next shot is scheduled before the bullet is taken from the pool, so the chain
        // continues even when no bullet is available.
        shootCoroutine = StartCoroutine(ShootCoroutine(false));

        Vector3 offset = transform.rotation * GD.CanonData.ProjectileOffset;

        // create bullet
        PaintBullet bullet = PaintBullet.GetBullet(paintType);
        if (!bullet)
        {
            return;
        }
        bullet.transform.position = transform.position + offset;
        bullet.Sender = gameObject;

        // In optimized mode Water alternates no-effect and effect bullets (count 0→1 with no
        // effects, then 1 is not below 1, so effects play and count resets); other types fire two
        // without effects, then one with effects. AntiWater always gets effects.
        int reqShots = (paintType == PaintType.Water ? 1 : 2);
        
        if (paintType != PaintType.AntiWater && __optimizedFrequency && __shotCount < reqShots)
        {
            __shotCount++;

            bullet.__noFX = true;
        }
        else
        {
            __shotCount = 0;

            bullet.__noFX = false;
        }

        bullet.__optimFlag = __optimizedFrequency;
        bullet.__optimFlagMax = fireDelay <= 0.03f;

        if (bulletExcluded)
            Physics.IgnoreCollision(bullet.Collider, bulletExcluded);
        
        bullet.Launch(transform.right, (paintType == PaintType.AntiWater ? GD.CanonData.ProjectileVelocity_Antiwater : GD.CanonData.ProjectileVelocity));
        // sort layer
        bullet.SpRenderer.sortingLayerName = "BackgroundNoFog";
        bullet.trailRenderer.sortingLayerName = "BackgroundNoFog";

        // Unoptimized cannons always play feedback; optimized ones at most once per __shotDelayFX,
        // e.g. last 1.0, delay 0.2: a shot at 1.1 is skipped and one at 1.25 plays.
        if (!__optimizedFrequency || __lastShotTime + __shotDelayFX < Time.time)
        {
            __lastShotTime = Time.time;

            if (paintType != PaintType.AntiWater)
            {
                // play feedback
                FeedbackObject fb = GD.CanonData.PaintShot.Play(bullet.transform.position, transform, true);
                if (fb == null)
                {
                    return;
                }

                ParticleSystem ps = fb.GetParticleSystem(0);
                // The particle rotation is combined with the cannon's rotation so the spray
                // follows the shot direction.
                ps.transform.rotation = transform.rotation * ps.transform.rotation;

                // change material
                if (paintType == PaintType.Water)
                {
                    ps.GetComponent<Renderer>().material = GD.WaterBulletMaterial;
                }
                else
                {
                    ps.GetComponent<Renderer>().material = GD.BulletMaterial;
                    ps.startColor = GD.GetPaintColor(paintType);
                }
            }
            else
            {
                // play feedback
                FeedbackObject fb = GD.CanonData.PaintShot_Antiwater.Play(bullet.transform.position, transform, true);
                if (fb == null)
                {
                    return;
                }

                ParticleSystem ps = fb.GetParticleSystem(0);
                ps.transform.rotation = transform.rotation * ps.transform.rotation;
            }
        }
    }

    /// <summary>
    /// The total wait stays about equal to delay: AntiWater first waits delay minus the announce
    /// time, then announces. With delay 1.0 and announce 0.5 it waits 0.5 and announces for 0.5;
    /// with delay 0.2 the −0.3 deficit is counted as already elapsed, so the announce lasts only
    /// 0.2.
    /// </summary>
    IEnumerator ShootCoroutine(bool applyOffset)
    {
        yield return new WaitForEndOfFrame();
        
        float delay = applyOffset ? fireDelay - (fireOffset * fireDelay) : fireDelay;
        if (paintType == PaintType.AntiWater)
        {
            point.enabled = true;
            float newDelay = delay - GD.CanonData.AniwaterAnounceDelay;
            float elapsedTime = 0f;

            if (newDelay > 0f)
                yield return new WaitForSeconds(newDelay);
            else
                elapsedTime = -newDelay;
            
            if (hasLight)
            {
                anounce_em.enabled = hasLight;
                GD.ShooterData.SoundEffect_Attack.Setup(audioSource, 0, true);
            }

            anim.Play("ShootAntiwater");
            newDelay = GD.CanonData.AniwaterAnounceDelay;
            while (elapsedTime < newDelay)
            {
                elapsedTime += Time.deltaTime;
                yield return null;
            }
            anounce_em.enabled = false;
        }
        else
        {
            yield return new WaitForSeconds(delay);
        }
        Fire();
    }

    /// <summary>
    /// Lets Fire avoid restarting the Shoot clip on every shot; the ShootAntiwater clip played in
    /// ShootCoroutine does not change it.
    /// </summary>
    bool animIsPlaying = false;
    Coroutine shootCoroutine = null;

    void PlayshootAnim(bool yes)
    {
        if (yes)
        {
            anim.Play("Shoot");
            animIsPlaying = true;
        }
        else
        {
            // Stopping blends back to Idle over 0.5 seconds instead of cutting.
            anim.CrossFadeInFixedTime("Idle", 0.5f);
            animIsPlaying = false;
        }
    }

    /// <summary>
    /// The line ends at the first hit on the collision mask, or at GD.RaycastMaxDist when the ray
    /// hits nothing (hit.collider stays null).
    /// </summary>
    void UpdateAntiwaterLine()
    {
        line.SetPosition(0, transform.position);
        RaycastHit hit;

        Physics.Raycast(transform.position, transform.right, out hit, GD.RaycastMaxDist, GameManager.LM_COLLISIONS_StaticENEMIES_NO_CROSSABLE_NO_GRID);
        if (hit.collider)
        {
            Vector3 finalPoint = transform.position + (transform.right * hit.distance);
            line.SetPosition(1, finalPoint);
        }
        else
        {
            Vector3 finalPoint = transform.position + (transform.right * GD.RaycastMaxDist);
            line.SetPosition(1, finalPoint);
        }
    }
}
