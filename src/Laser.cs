/*
 * Draws a beam along `transform.right`. `LateUpdate` recasts a sphere and stretches the line, box
 * collider and contact particles to the hit. It also pulses the line width and keeps the ray sound
 * at the beam point nearest the player. The `State` setter runs `SetOn` or `SetOff` and restarts
 * `OptimizedDistanceActivation`, which turns the laser off when it is far from both player and
 * camera, and back on when near only if `wasSetOn` is true. `Start` must build the line,
 * particles, sound sources and collider references before it applies `initialState`, because
 * `SetOn` uses them all.
 */
using UnityEngine;
using System.Collections;

public class Laser : GameActor {
	public enum LaserState {
		On,
		Off,
		None
	}

	/// <summary>
	/// Starts as `None`, so the first `On` or `Off` assignment differs from it, and on an active
	/// object that assignment starts the distance routine.
	/// </summary>
	private LaserState _state = LaserState.None;

	public LaserState initialState = LaserState.On;
	/// <summary>
	/// True until the end of the first `LateUpdate`. This forces one ray update and one animation
	/// and sound pass even if nothing moved or the player is outside `activeZone`.
	/// </summary>
	protected bool forceUpdate = true;

	/// <summary>
	/// The default activation range is 200 units, stored squared so it can be compared with
	/// `sqrMagnitude` without taking a square root.
	/// </summary>
	private static float LASER_SQR_DISTANCE_ACTIVATION = 200f * 200f;
	/// <summary>
	/// The squared range used by this instance, chosen from scene and object names each time
	/// `OptimizedDistanceActivation` starts.
	/// </summary>
	private float CUSTOM_LASER_DISTANCE_ACT;

	public float RayRadius { get { return GD.LaserData.RayRadius; } }

	[Header("Update")]
	public Transform[] dynOcclusions;
	private Vector3[] prev_dynOcclusions;

	/// <summary>
	/// When set, both colliders and the ray sound are enabled only while the player is inside this
	/// zone.
	/// </summary>
	public PlayerDetectZone activeZone;

	private Coroutine LaserRoutine;

	protected LineRenderer line;
	protected Animator anim;
	protected ParticleSystem contactParticles;
	protected ParticleSystem.EmissionModule contactParticles_em;
	protected BoxCollider box;
	protected DoubleCollider doubledCol;
	protected AudioSource impactSoundLoop;
	protected AudioSource raySoundLoop;
	protected SpriteRenderer spriteRenderer;

	private Animator Anims;

	public GameObject LaserLine { get { return Get_LaserLine(); } }
	protected virtual GameObject Get_LaserLine() {
		return GD.LaserData.LaserLine;
	}

	public GameObject ContactParticles { get { return Get_ContactParticles(); } }
	protected virtual GameObject Get_ContactParticles() {
		return GD.LaserData.ContactParticles;
	}

	/// <summary>
	/// Remembers the last `On` or `Off` request made through `State`. The distance routine writes
	/// `_state` directly, so it reads this flag to know whether it may turn the laser back on.
	/// </summary>
	protected bool wasSetOn;

	/// <summary>
	/// `SetOn` and `SetOff` run before `_state` changes, so their early return compares against the
	/// old state. Setting `Off` stops every coroutine, but when the value differs from the current
	/// state the distance routine is started again. An `On`-to-`Off` change therefore keeps the
	/// routine running, while `Off`-to-`Off` leaves it stopped. `None` matches neither case and
	/// only updates `_state` and the routine.
	/// </summary>
	public LaserState State {
		get { return _state; }
		set {
			switch(value) {
				case LaserState.On: SetOn(); wasSetOn = true; break;
				case LaserState.Off: SetOff(); StopAllCoroutines(); wasSetOn = false; break;
			}

			if(value != _state) {
				if(gameObject.activeInHierarchy) {
					if(LaserRoutine != null) {
						StopCoroutine(LaserRoutine);
					}

					LaserRoutine = StartCoroutine(OptimizedDistanceActivation());
				}

				_state = value;
			}
		}
	}

	public virtual bool IsDeadly { get { return State == LaserState.On; } }

	#region Misc Methods
	/// <summary>
	/// Returns at once when already `On`. Otherwise it shows the line and enables emission, both
	/// colliders and the sound loops.
	/// </summary>
	protected virtual void SetOn() {
		if(State == LaserState.On)
			return;

		anim.Play("On");
		line.enabled = true;
		contactParticles_em.enabled = true;
		box.enabled = true;
		doubledCol.col.enabled = true;

		PlaySound(true);
	}

	protected virtual void SetOff() {
		if(State == LaserState.Off)
			return;

		line.enabled = false;
		anim.Play("Off");
		PlaySound(false);
		box.enabled = false;
		doubledCol.col.enabled = false;
		contactParticles_em.enabled = false;
	}

	/// <summary>
	/// Does nothing while the ray sound object is inactive in the hierarchy. Otherwise it enables
	/// and starts both the ray and impact sources, or stops and disables them.
	/// </summary>
	protected virtual void PlaySound(bool yes) {
		if(!raySoundLoop.gameObject.activeInHierarchy)
			return;

		if(yes) {
			raySoundLoop.enabled = true;
			impactSoundLoop.enabled = true;
			impactSoundLoop.Play();
			raySoundLoop.Play();
		}

		else {
			impactSoundLoop.Stop();
			raySoundLoop.Stop();
			impactSoundLoop.enabled = false;
			raySoundLoop.enabled = false;
		}
	}

	/// <summary>
	/// The impact source sits on the contact particles object, so it follows the beam end. The ray
	/// source gets its own child object, which `UpdateSoundPosition` moves along the beam. Both are
	/// stopped after setup, so only `PlaySound` starts them.
	/// </summary>
	protected virtual void CreateSoundLoop() {
		impactSoundLoop = contactParticles.gameObject.AddComponent<AudioSource>();
		GD.LaserData.ContactSoundLoop.ForceSetup(impactSoundLoop, -1f);
		impactSoundLoop.Stop();

		raySoundLoop = new GameObject(name + "_SoundLoop").AddComponent<AudioSource>();
		raySoundLoop.transform.position = transform.position;
		raySoundLoop.transform.parent = transform;
		GD.LaserData.RaySoundLoop.ForceSetup(raySoundLoop, -1f);
		raySoundLoop.Stop();
	}

	protected override void OnDestroy() {
		base.OnDestroy();

		if(line)
			Destroy(line.gameObject);
	}
	#endregion

	/// <summary>
	/// Restarts the distance routine from scratch. Then, unless `NoReset` is set, it clears the
	/// contact particles, shows the sprite again and reapplies `initialState` through the `State`
	/// setter.
	/// </summary>
	public override void ResetActor() {
		StopAllCoroutines();

		if(gameObject.activeInHierarchy) {
			LaserRoutine = StartCoroutine(OptimizedDistanceActivation());
		}

		if(!NoReset) {
			contactParticles.Clear();
			spriteRenderer.enabled = true;

			State = initialState;
		}
	}

	protected virtual void Awake() {
		// `AutoSnap` runs only for objects at the root of the hierarchy.
		if(!transform.parent) {
			AutoSnap();
		}

		// `prev_dynOcclusions` is allocated only when there are occluders; `LateUpdate` checks the
		// length before indexing it.
		if(dynOcclusions.Length != 0)
			prev_dynOcclusions = new Vector3[dynOcclusions.Length];
	}

	protected override void Start() {
		base.Start();

		spriteRenderer = GetComponent<SpriteRenderer>();

		// Both prefabs come from virtual getters, so a subclass can supply its own. Both instances
		// are parented to the laser, so they move with it.
		line = Instantiate(LaserLine, transform.position, Quaternion.identity).GetComponent<LineRenderer>();
		line.transform.parent = transform;

		contactParticles = Instantiate(ContactParticles).GetComponent<ParticleSystem>();
		// The contact particles face along `-right`, back toward the laser.
		contactParticles.transform.forward = -transform.right;
		contactParticles.transform.position = transform.position;
		contactParticles.transform.parent = transform;
		contactParticles_em = contactParticles.emission;

		// Quarters the emission rate copied from the prefab.
		contactParticles.emissionRate /= 4f;

		anim = GetComponent<Animator>();

		box = GetComponent<BoxCollider>();
		doubledCol = GetComponent<DoubleCollider>();

		CreateSoundLoop();

		// Everything `SetOn` touches has been created or fetched above, so `initialState` can be
		// applied safely at this point.
		State = initialState;

		// The sound starts silent. `LateStartSound` starts the loop from `LateUpdate` once the
		// laser is `On`.
		PlaySound(false);
	}

	void OnEnable() {
		LaserRoutine = StartCoroutine(OptimizedDistanceActivation());
	}

	void OnDisable() {
		StopAllCoroutines();
	}

	/// <summary>
	/// Waits four end-of-frame steps, then picks the squared range. It begins with the 200-unit
	/// default, and scene and object-name overrides are applied in order, so a later match wins.
	/// For example, in B2 the scene rule sets 100² = 10000, and a laser under "Tween (28)" is then
	/// raised back to 200² = 40000.
	/// </summary>
	IEnumerator OptimizedDistanceActivation() {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		CUSTOM_LASER_DISTANCE_ACT = LASER_SQR_DISTANCE_ACTIVATION;

		// 1000000 is 1000 units squared. In Hub it applies to every laser whose parent is missing
		// or has no "Tween" in its name.
		if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Hub") {
			if(!transform.parent || !transform.parent.name.Contains("Tween"))
				CUSTOM_LASER_DISTANCE_ACT = 1000000f; // ! tout les capteurs lasers ne sont pas placés en tween dans les scènes si on souhaite dimuniuer la distance d'activation
		}
		
		if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "A_Boss" ||
			UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "B_Boss" ||
			UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "C_Boss") {
			// Boss scenes narrow the range to 80 units, which is 6400 squared.
			CUSTOM_LASER_DISTANCE_ACT = 80f * 80f; 
		}

		if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "B7" ||
			UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "B2" ||
			UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "C4") {
			CUSTOM_LASER_DISTANCE_ACT = 100f * 100f; 
		}

		if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "B2") {
			if(transform.parent && transform.parent.name == "Tween (28)") {
				CUSTOM_LASER_DISTANCE_ACT = 200f * 200f;
			}
		}

		if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "C7") {
			if(name == "LD_LaserTrap (59)" || name == "LD_LaserTrap (58)") {
				CUSTOM_LASER_DISTANCE_ACT = 300f * 300f; 
			}
		}

		if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "C4") {
			if(name == "LD_Laser (22)" || name == "LD_Laser (24)" || name == "LD_Laser (9)" || name == "LD_Laser (47)" || name == "LD_Laser (48)" || name == "LD_Laser (97)" ||
				name == "LD_Laser (35)" || name == "LD_Laser (10)") {
				CUSTOM_LASER_DISTANCE_ACT = 200f * 200f; 
			}
		}

		if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "B7") {
			if(name == "LD_LaserTrap (29)" || name == "LD_Laser (4)" || name == "LD_LaserTrap (55)" || name == "LD_LaserTrap (107)" || name == "LD_LaserTrap (104)" ||
				name == "LD_LaserTrap (43)" || name == "LD_LaserTrap (120)" || name == "LD_LaserTrap (27)" || name == "LD_LaserTrap (114)" || name == "LD_LaserTrap (117)" ||
				name == "LD_Laser (22)" || name == "LD_LaserTrap (28)" || name == "LD_LaserTrap (32)" || name == "LD_LaserTrap(61)") {
				CUSTOM_LASER_DISTANCE_ACT = 300f * 300f; 
			}
		}

		if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "B_Boss") {
			if(name == "LD_Laser (4)" || name == "LD_Laser (3)" ||
				(transform.parent && transform.parent.name == "Wagon2" && name == "LD_LaserTrap")) {
				CUSTOM_LASER_DISTANCE_ACT = 200f * 200f; 
			}
		}

		if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "C_Boss") {
			if(name == "LD_LaserTrap" ||
				name == "LD_LaserTrap (1)" ||
				name == "LD_LaserTrap (3)" ||
				name == "LD_LaserTrap (6)" ||
				name == "LD_LaserTrap (11)" ||
				name == "LD_LaserTrap (15)" ||
				name == "LD_LaserTrap (2)" ||
				(transform.parent && transform.parent.name == "PlatformMoulinDouble (1)")) {
				CUSTOM_LASER_DISTANCE_ACT = 200f * 200f; 
			}
		}

		// Runs every 0.2 to 0.5 s. `_state` is written directly rather than through the setter, so
		// `wasSetOn` and this routine are left untouched. If either instance is missing, the laser
		// is switched off.
		while(true) {
			if(PlayerController.Instance != null && PlayerCamera.Instance != null) {
				// If either the player or the camera is within range, the laser turns on only when
				// `wasSetOn` is true; otherwise it turns off. With the default 40000, a player 150
				// units away gives 22500 and keeps it on, while 250 units gives 62500 and switches
				// it off.
				if((transform.position - PlayerController.Instance.transform.position).sqrMagnitude < CUSTOM_LASER_DISTANCE_ACT ||
					(transform.position - PlayerCamera.Instance.transform.position).sqrMagnitude < CUSTOM_LASER_DISTANCE_ACT) {

					if(wasSetOn) {
						SetOn();
						_state = LaserState.On;
					}
				}
				else {
					SetOff();
					_state = LaserState.Off;
				}
			}
			else {
				SetOff();
				_state = LaserState.Off;
			}

			yield return new WaitForSeconds(Random.Range(0.2f, 0.5f));
		}
	}

	/// <summary>
	/// Does nothing while `Off`. The ray is recast only when forced, when an occluder moved in x or
	/// y, or when the laser's own position or rotation changed since the last frame.
	/// </summary>
	protected virtual void LateUpdate() {
		if(State == LaserState.Off) {
			return;
		}

		bool dynChanged = false;
		if(dynOcclusions.Length != 0) {
			// The loop does not stop at the first change, so every stored occluder position is
			// refreshed each frame.
			for(int i = 0; i < dynOcclusions.Length; i++) {
				if(dynOcclusions[i].position.x != prev_dynOcclusions[i].x || dynOcclusions[i].position.y != prev_dynOcclusions[i].y)
					dynChanged = true;
				prev_dynOcclusions[i] = dynOcclusions[i].position;
			}
		}

		if(forceUpdate || dynChanged || prevPosition != transform.position || prevRotation != transform.rotation) {
			UpdateRay();
		}

		// These are stored after `UpdateRay`, so inside `UpdateRay` `prevPosition` and
		// `prevRotation` still hold last frame's transform.
		prevPosition = transform.position;
		prevRotation = transform.rotation;

		if(activeZone) {
			box.enabled = activeZone.PlayerInside;
			doubledCol.col.enabled = activeZone.PlayerInside;
			raySoundLoop.enabled = activeZone.PlayerInside;
		}

		// The width pulse and sound tracking run when there is no zone, when the player is inside
		// it, or on the forced first frame.
		if(!activeZone || activeZone.PlayerInside || forceUpdate) {
			UpdateAnimation();

			UpdateSoundPosition();
			LateStartSound();
		}

		forceUpdate = false;
	}

	/// <summary>
	/// Called on each qualifying `LateUpdate`; it starts the loop again whenever it is not playing.
	/// </summary>
	protected virtual void LateStartSound() {
		if(raySoundLoop.isPlaying)
			return;
		PlaySound(true);
	}

	Vector2 AP;
	Vector2 AB;
	Vector3 soundPosition;
	/// <summary>
	/// Projects the player onto the segment from the laser to the contact point, in x and y only,
	/// and clamps `t` to the range 0 to 1. For example, AB = (10,0) and AP = (4,3) give t = 40/100
	/// = 0.4, placing the sound 4 units along the beam. AP = (-2,0) gives t = -0.2, clamped to 0,
	/// which is the laser origin. `soundPosition.z` is never assigned and stays 0.
	/// </summary>
	public void UpdateSoundPosition() {
		AP.x = PlayerController.Instance.transform.position.x - transform.position.x;
		AP.y = PlayerController.Instance.transform.position.y - transform.position.y;

		AB.x = contactParticles.transform.position.x - transform.position.x;
		AB.y = contactParticles.transform.position.y - transform.position.y;

		float AB2 = AB.x * AB.x + AB.y * AB.y;
		float ABAP = AP.x * AB.x + AP.y * AB.y;
		float t = ABAP / AB2;

		if(t < 0f) t = 0f;
		else if( t > 1f) t = 1f;

		soundPosition.x = transform.position.x + AB.x * t;
		soundPosition.y = transform.position.y + AB.y * t;

		raySoundLoop.transform.position = soundPosition;
	}

	protected RaycastHit hit;

	/// <summary>
	/// The line starts at the sprite's edge, half its width along `right`. A sphere whose radius is
	/// half the box height is cast along `right`, against the given layer mask, up to
	/// `GD.RaycastMaxDist`. Without a hit, the beam runs that full distance.
	/// </summary>
	void UpdateRay() {
		posEnd = transform.position + transform.right * spriteRenderer.sprite.bounds.extents.x;
		line.SetPosition(0, posEnd);

		float maxRadius = box.size.y * 0.5f;

		GameManager.CheapSphereCast(transform.position, maxRadius, transform.right, out hit, GD.RaycastMaxDist, GameManager.LM_COLLISIONS_StaticENEMIES_NO_CROSSABLE_NO_GRID);

		dist = hit.collider ? hit.distance : GD.RaycastMaxDist;
		// Skips the rest when neither position, rotation nor hit distance changed, which also leaves the box
		// collider as it was.
		if(prevPosition == transform.position && prevRotation == transform.rotation && prevDist == dist)
			return;
		prevDist = dist;

		// On a hit, only the line end is pushed out by the sphere radius; the box keeps the
		// unpadded `prevDist`. For example, a hit at 10 with radius 0.5 puts the line end at 10.5,
		// the box `size.x` at 10 and `center.x` at 5.
		if(hit.collider) dist += maxRadius;

		posEnd = transform.position + transform.right * dist;
		line.SetPosition(1, posEnd);

		contactParticles.transform.position = posEnd;

		// The box spans from the laser origin to `prevDist` along local x, while the other axes
		// keep their size and centre. `DoubleCollider` is then told to follow the new box.
		if(box) {
			boxSize.x = prevDist;
			boxSize.y = box.size.y;
			boxSize.z = box.size.z;
			box.size = boxSize;

			boxCenter.x = prevDist / 2f;
			boxCenter.y = box.center.y;
			boxCenter.z = box.center.z;
			box.center = boxCenter;

			doubledCol.UpdateBoxCollider();
		}
	}

	Vector3 posEnd;
	Vector3 boxSize;
	Vector3 boxCenter;
	Vector3 prevPosition;
	Quaternion prevRotation;
	float dist, prevDist;

	float elapsedTime;
	float lineWidth;
	float LaserWidthDivider;
	/// <summary>
	/// `elapsedTime` wraps at `GD.LaserData.Frequency`. The sine maps one period to a 0-to-1 blend
	/// between minimum and maximum width, using the sleep pair when `sleep` is true. At a quarter
	/// of the period sin = 1, giving blend 1 and the maximum width; at three quarters the blend is
	/// 0, giving the minimum width.
	/// </summary>
	virtual protected void UpdateAnimation(bool sleep = false) {
		elapsedTime += Time.deltaTime;

		if(elapsedTime > GD.LaserData.Frequency)
			elapsedTime = 0f;

		lineWidth = Mathf.Lerp(
			sleep ? GD.LaserData.MinWidth_sleep : GD.LaserData.MinWidth,
			sleep ? GD.LaserData.MaxWidth_sleep : GD.LaserData.MaxWidth,
		(Mathf.Sin((elapsedTime / GD.LaserData.Frequency) * 2f * Mathf.PI) + 1f) * .5f);
		// The divider is read from the start of the width curve, so the multiplier makes the width
		// at that point equal `lineWidth`.
		if(LaserWidthDivider == 0) 
			LaserWidthDivider = line.widthCurve.Evaluate(0);
		var t = lineWidth / LaserWidthDivider;

		line.widthMultiplier = t;
	}


	virtual protected bool CanShowContactParticles() {
		return true;
	}

	/// <summary>
	/// Ignored while the sprite is hidden. A laser that is `Off` is switched `On`; one that is `On`
	/// or `None` is broken through `Destroy`.
	/// </summary>
	public override void OnGenericTriggerEnter() {
		if(!spriteRenderer.enabled)
			return;

		if(State == LaserState.Off)
			State = LaserState.On;
		else Destroy();
	}

	/// <summary>
	/// Switches off through the setter, which stops all coroutines and restarts the distance
	/// routine. Because `wasSetOn` becomes false, that routine keeps the laser off. It then plays
	/// "Broken" and parents an explosion to the laser. The off feedback is skipped only when `Hub`
	/// is loaded and the level started less than 0.1 s ago.
	/// </summary>
	protected void Destroy() {
		State = LaserState.Off;
		anim.Play("Broken");
		Essence.AddExplosion(0, transform.position).transform.parent = transform;
		if(!Hub.IsLoaded || Time.timeSinceLevelLoad > 0.1f)
			GD.LaserData.SetOffFeedback.Play(transform.position, transform);
	}
}
