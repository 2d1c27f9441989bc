/*
 * Pooled paint projectiles. Static arrays hold pre-made bullets for each paint type:
 * InitializeBulletPools fills them once, GetBullet or GetSmallAntiwaterBullet hands them out, and
 * deactivating the GameObject returns them. A caller sets PaintType to build the type's look, then
 * Launch activates the bullet. Update then grows it in, moves it, steers it toward Target and, for
 * player-fired shots, raycasts ahead to paint surfaces. Trigger callbacks handle contact with the
 * player, liquid, enemies and devices for every shot, while OnDisable tears down per-shot state,
 * including the trail, so the next reuse rebuilds it.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class PaintBullet : MonoBehaviour {

	/// <summary>
	/// Widens the antiwater trail relative to the bullet's scale; at full scale 1 the width
	/// multiplier is 2.4, and 1.68 for small antiwater shots at 0.7.
	/// </summary>
	const float AntiwaterTrailSize = 2.4f;

	#region Static


	/// <summary>
	/// One array per paint type; an element counts as free while its GameObject is inactive, and
	/// the arrays are only replaced if InitializeBulletPools runs again.
	/// </summary>
	static PaintBullet[] waterbulletPool;
	static PaintBullet[] antiwaterBulletPool;
	static PaintBullet[] smallAntiwaterBulletPool;
	static PaintBullet[] bouncinkBulletPool;
	static PaintBullet[] stickinkBulletPool;
	static PaintBullet[] bloodBulletPool;

	public static GameData GD{get{return GameData.Instance;}}
	public static GameManager GM{get{return GameManager.Instance;}}

	/// <summary>
	/// Ends every live shot in both antiwater pools through Kill with false, so each plays the
	/// normal antiwater impact effect with no parent rather than the cancel effect.
	/// </summary>
	public static void KillAntiwaters() {
		foreach (PaintBullet pb in antiwaterBulletPool) {
			if (pb.gameObject.activeInHierarchy) {
				pb.Kill(null, false);
			}
		}
		foreach (PaintBullet pb in smallAntiwaterBulletPool) {
			if (pb.gameObject.activeInHierarchy) {
				pb.Kill(null, false);
			}
		}
	}

	/// <summary>
	/// With an active reset group, only bullets whose position lies inside that group's bounds are
	/// deactivated; without one, every live bullet in all six pools is. This bypasses Kill, so no
	/// impact effect plays.
	/// </summary>
	public static void ResetPool() {
		if(GM.CurrentResetGroup) {
			foreach (PaintBullet pb in waterbulletPool) {
				if (pb.gameObject.activeInHierarchy && GM.CurrentResetGroup.BoundsContainsPosition(pb.transform.position)) {
					pb.gameObject.SetActive(false);
				}
			}
			foreach (PaintBullet pb in antiwaterBulletPool) {
				if (pb.gameObject.activeInHierarchy && GM.CurrentResetGroup.BoundsContainsPosition(pb.transform.position)) {
					pb.gameObject.SetActive(false);
				}
			}
			foreach (PaintBullet pb in smallAntiwaterBulletPool) {
				if (pb.gameObject.activeInHierarchy && GM.CurrentResetGroup.BoundsContainsPosition(pb.transform.position)) {
					pb.gameObject.SetActive(false);
				}
			}
			foreach (PaintBullet pb in bouncinkBulletPool) {
				if (pb.gameObject.activeInHierarchy && GM.CurrentResetGroup.BoundsContainsPosition(pb.transform.position)) {
					pb.gameObject.SetActive(false);
				}
			}
			foreach (PaintBullet pb in stickinkBulletPool) {
				if (pb.gameObject.activeInHierarchy && GM.CurrentResetGroup.BoundsContainsPosition(pb.transform.position)) {
					pb.gameObject.SetActive(false);
				}
			}
			foreach (PaintBullet pb in bloodBulletPool) {
				if (pb.gameObject.activeInHierarchy && GM.CurrentResetGroup.BoundsContainsPosition(pb.transform.position)) {
					pb.gameObject.SetActive(false);
				}
			}
		}
		else {
			foreach (PaintBullet pb in waterbulletPool) {
				if (pb.gameObject.activeInHierarchy) {
					pb.gameObject.SetActive(false);
				}
			}
			foreach (PaintBullet pb in antiwaterBulletPool) {
				if (pb.gameObject.activeInHierarchy) {
					pb.gameObject.SetActive(false);
				}
			}
			foreach (PaintBullet pb in smallAntiwaterBulletPool) {
				if (pb.gameObject.activeInHierarchy) {
					pb.gameObject.SetActive(false);
				}
			}
			foreach (PaintBullet pb in bouncinkBulletPool) {
				if (pb.gameObject.activeInHierarchy) {
					pb.gameObject.SetActive(false);
				}
			}
			foreach (PaintBullet pb in stickinkBulletPool) {
				if (pb.gameObject.activeInHierarchy) {
					pb.gameObject.SetActive(false);
				}
			}
			foreach (PaintBullet pb in bloodBulletPool) {
				if (pb.gameObject.activeInHierarchy) {
					pb.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Must run before any GetBullet call, since both the scans and the prefabs and counts come
	/// from here and from GameData. The four standard pools share BulletPoolCount and are filled in
	/// one loop; both antiwater pools use AntiwaterBulletPoolCount and the antiwater prefab.
	/// </summary>
	public static void InitializeBulletPools() {

		waterbulletPool = new PaintBullet[GD.BulletPoolCount];
		antiwaterBulletPool = new PaintBullet[GD.AntiwaterBulletPoolCount];
		smallAntiwaterBulletPool = new PaintBullet[GD.AntiwaterBulletPoolCount];
		bouncinkBulletPool = new PaintBullet[GD.BulletPoolCount];
		stickinkBulletPool = new PaintBullet[GD.BulletPoolCount];
		bloodBulletPool = new PaintBullet[GD.BulletPoolCount];

		for (int i = 0; i < waterbulletPool.Length; i++) {
			// Setting PaintType builds a trail; if the prefab is active, the following
			// SetActive(false) runs OnDisable, which destroys that trail, so the bullet waits in
			// the pool without one.
			waterbulletPool[i] = Instantiate(GD.PrefabPaintBullet);
			waterbulletPool[i].PaintType = PaintType.Water;
			waterbulletPool[i].gameObject.SetActive(false);
			
			bouncinkBulletPool[i] = Instantiate(GD.PrefabPaintBullet);
			bouncinkBulletPool[i].PaintType = PaintType.BouncyPaint;
			bouncinkBulletPool[i].gameObject.SetActive(false);
			
			stickinkBulletPool[i] = Instantiate(GD.PrefabPaintBullet);
			stickinkBulletPool[i].PaintType = PaintType.StickyPaint;
			stickinkBulletPool[i].gameObject.SetActive(false);
			
			bloodBulletPool[i] = Instantiate(GD.PrefabPaintBullet);
			bloodBulletPool[i].PaintType = PaintType.BloodPlayer;
			bloodBulletPool[i].gameObject.SetActive(false);
		}

		for (int i = 0; i < antiwaterBulletPool.Length; i++) {
			antiwaterBulletPool[i] = Instantiate(GD.PrefabPaintBullet_Antiwater);
			antiwaterBulletPool[i].PaintType = PaintType.AntiWater;
			antiwaterBulletPool[i].gameObject.SetActive(false);
		}
		for (int i = 0; i < smallAntiwaterBulletPool.Length; i++) {
			smallAntiwaterBulletPool[i] = Instantiate(GD.PrefabPaintBullet_Antiwater);
			// Small antiwater shots grow toward 0.7 instead of 1, which also scales their trail
			// width.
			smallAntiwaterBulletPool[i].targetScale = 0.7f;
			smallAntiwaterBulletPool[i].PaintType = PaintType.AntiWater;
			smallAntiwaterBulletPool[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Scans the whole pool without stopping, so the last inactive element wins. Returns null when
	/// every bullet of that type is active, or when the type has no pool here, such as Blood or
	/// None.
	/// </summary>
	public static PaintBullet GetBullet(PaintType p) {
		PaintBullet ReturnValue = null;

		switch (p) {
			case PaintType.Water:
				for (int i = 0; i < waterbulletPool.Length; i++) {
					if (!waterbulletPool[i].gameObject.activeInHierarchy) {
						ReturnValue = waterbulletPool[i];
					}
				}
				break;
			case PaintType.AntiWater:
				for (int i = 0; i < antiwaterBulletPool.Length; i++) {
					if (!antiwaterBulletPool[i].gameObject.activeInHierarchy) {
						ReturnValue = antiwaterBulletPool[i];
					}
				}
				break;
			case PaintType.StickyPaint:
				for (int i = 0; i < stickinkBulletPool.Length; i++) {
					if (!stickinkBulletPool[i].gameObject.activeInHierarchy) {
						ReturnValue = stickinkBulletPool[i];
					}
				}
				break;
			case PaintType.BouncyPaint:
				for (int i = 0; i < bouncinkBulletPool.Length; i++) {
					if (!bouncinkBulletPool[i].gameObject.activeInHierarchy) {
						ReturnValue = bouncinkBulletPool[i];
					}
				}
				break;
		case PaintType.BloodPlayer:
			for (int i = 0; i < bloodBulletPool.Length; i++) {
				if (!bloodBulletPool[i].gameObject.activeInHierarchy) {
					ReturnValue = bloodBulletPool[i];
				}
			}
			break;
		}

		// A bullet released through OnDisable has no trail, so reassigning the same type rebuilds
		// trail, sprite and colors before the caller launches it.
		if (ReturnValue != null) {
			if (!ReturnValue.trailRenderer) {
				ReturnValue.PaintType = p;
			}
		}

		return ReturnValue;
	}

	/// <summary>
	/// Same last-free-wins scan as GetBullet, limited to the reduced-scale antiwater pool.
	/// </summary>
	public static PaintBullet GetSmallAntiwaterBullet() {
		PaintBullet ReturnValue = null;
		for (int i = 0; i < smallAntiwaterBulletPool.Length; i++) {
			if (!smallAntiwaterBulletPool[i].gameObject.activeInHierarchy) {
				ReturnValue = smallAntiwaterBulletPool[i];
				if (ReturnValue != null) {
					if (!ReturnValue.trailRenderer) {
						ReturnValue.PaintType = PaintType.AntiWater;
					}
				}
			}
		}
		return ReturnValue;
	}
	#endregion


	/// <summary>
	/// Final uniform scale reached by the grow-in in Update.
	/// </summary>
	float targetScale = 1f;
	public Collider Target{get;set;}
	/// <summary>
	/// Compared with elapsedTime in OnTriggerStay, which may start at 0.1 rather than 0.
	/// </summary>
	public float NoTriggerDelay{get;set;}

	bool senderIsPlayer;
	GameObject sender;



	/// <summary>
	/// Assigning the player only records it and excludes no colliders. Any other sender has its
	/// enabled child colliders excluded from collision with this bullet. Assigning null restores
	/// collision with a previous non-player sender's colliders, including disabled ones.
	/// senderIsPlayer keeps its last value after a null assignment.
	/// </summary>
	public GameObject Sender {
		get {
			return sender;
		}
		set {
			if (value) {
				senderIsPlayer = value == PlayerController.Instance.gameObject;
				if (senderIsPlayer) {
					sender = value;
				}
				else {
					Collider[] senderColliders = value.GetComponentsInChildren<Collider>();
					foreach (Collider c in senderColliders) {
						if (c.enabled) {
							Physics.IgnoreCollision(colliderComponent, c);
						}
					}
				}

				
			}
			else {
				if (sender && !senderIsPlayer) {
					Collider[] senderColliders = sender.GetComponentsInChildren<Collider>();
					foreach (Collider c in senderColliders) {
						Physics.IgnoreCollision(colliderComponent, c, false);
					}
				}
				sender = value;
			}
			sender = value;
		}
	}



	/// <summary>
	/// Derived from the current velocity, so it reflects gravity and any speed boost.
	/// </summary>
	public Vector3 Direction{get{return velocityVector.normalized;}}
	float targetTrailTime;
	public TrailRenderer trailRenderer{get;private set;}
	SpriteRenderer spriteRenderer;
	public SpriteRenderer SpRenderer{get{return spriteRenderer;}}

	PaintType _paintType = PaintType.None;

	/// <summary>
	/// Assign only while trailRenderer is null, as GetBullet does, because each assignment
	/// instantiates another trail child.
	/// </summary>
	public PaintType PaintType {
		get {
			return _paintType;
		}
		set {
			_paintType = value;
			spriteRenderer = GetComponent<SpriteRenderer>();



			trailRenderer = _paintType == PaintType.AntiWater ? Instantiate(GD.CanonData.BulletTrail_Antiwater) : Instantiate(GD.CanonData.BulletTrail);
			trailRenderer.transform.parent = transform;
			trailRenderer.transform.localPosition = zeroVector;
			this.trailRenderer = trailRenderer;
			// The prefab's trail time is the full length that the grow-in in Update scales up to.
			this.targetTrailTime = trailRenderer.time;

			if (_paintType == PaintType.Water) {
				trailRenderer.material = GD.WaterBulletTrailMaterial;
				spriteRenderer.sprite = GD.WaterBulletSprite;
			}
			else if (_paintType != PaintType.AntiWater) {
				spriteRenderer.color = GD.GetPaintColor(_paintType);
				trailRenderer.endColor = spriteRenderer.color;
				trailRenderer.startColor = spriteRenderer.color;
				// Blood shots get 0.02 to 0.06 s more trail time and player blood gets 0.05 to 0.1
				// s, so their trails vary in length.
				if (_paintType == PaintType.Blood) {
					targetTrailTime += UnityEngine.Random.Range(0.02f, 0.06f);
				}
				else if (PaintType == PaintType.BloodPlayer) {
					targetTrailTime += UnityEngine.Random.Range(0.05f, 0.1f);
				}
			}

		}
	}

	/// <summary>
	/// Also selects the move path in UpdatePosition.
	/// </summary>
	public bool useGravity = true;

	bool IsOnScreen = true;

	public Collider Collider{get{return colliderComponent;}}


	/// <summary>
	/// Activating first runs OnEnable, which zeroes the scale and restarts LowPriorityUpdate.
	/// Velocity is dir times vel: dir (1,0,0) with vel 20 gives (20,0,0). dir is stored as given,
	/// so a non-unit dir changes the speed.
	/// </summary>
	public void Launch(Vector3 dir, float vel) {
		gameObject.SetActive(true);
		baseVelocity = vel;
		direction = dir;
		velocityVector = direction * baseVelocity;
		UpdateAngle();
		__right = transform.right;
	}

	Vector3 velocityVector;

	float baseVelocity;

	Vector3 direction;
	float elapsedTime;




	Collider colliderComponent;

	float lev_bounds_x_min;
	float lev_bounds_y_min;
	float lev_bounds_x_max;
	float lev_bounds_y_max;

	/// <summary>
	/// Caches the level's bounding box from GameManager's collider once per instance, so that
	/// collider must exist before bullets are created; Update deactivates the bullet as soon as it
	/// leaves this box.
	/// </summary>
	void Awake() {
		colliderComponent = GetComponent<Collider>();
		lev_bounds_x_min = GM.Collider.bounds.min.x;
		lev_bounds_y_min = GM.Collider.bounds.min.y;
		lev_bounds_x_max = GM.Collider.bounds.max.x;
		lev_bounds_y_max = GM.Collider.bounds.max.y;
		__body = GetComponent<Rigidbody>();
		__right = transform.right;
	}

	/// <summary>
	/// Scale starts at zero for the grow-in. Player and antiwater shots start elapsedTime at 0.
	/// Others that already have a trail start at 0.1, so their 0.15 s grow-in begins two thirds
	/// done. Otherwise elapsedTime keeps the value from its previous use.
	/// </summary>
	void OnEnable () {
		transform.localScale = zeroVector;
		if (senderIsPlayer || PaintType == PaintType.AntiWater) {
			elapsedTime = 0f;
		}
		else if (trailRenderer) {
			elapsedTime = 0.1f;
		}
		colliderComponent.enabled = true;

		StartCoroutine(LowPriorityUpdate());
	}
	/// <summary>
	/// Clearing Sender restores collisions with a non-player sender before the bullet returns to
	/// the pool. Destroying the trail is what makes GetBullet rebuild it.
	/// </summary>
	void OnDisable() {
		StopAllCoroutines();
		Target = null;
		Sender = null;
		lastCollided = null;
		colliderComponent.enabled = false;

		Destroy(trailRenderer.gameObject);
		trailRenderer = null;
	}

	/// <summary>
	/// The collider goes off at once, which stops further trigger handling and painting. The bullet
	/// stays visible for one more end of frame, or two for a player shot while the player is not
	/// facing a wall, before deactivation.
	/// </summary>
	IEnumerator Coroutine_Disable() {
		colliderComponent.enabled = false;
		if (senderIsPlayer && !PlayerController.Instance.FacesWall) {
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
		}
		else {
			yield return new WaitForEndOfFrame();
		}
		
		gameObject.SetActive(false);
	}

	float AccDt;

	/// <summary>
	/// Toggles the trail only when the on-screen state changes; WasOnScreen starts false, so a
	/// bullet that first appears on screen enables its trail. While off screen, Update skips
	/// movement and this loop moves the bullet after the yield instead, using that frame's delta
	/// because AccDt is reset each pass.
	/// </summary>
	IEnumerator LowPriorityUpdate() {
		bool WasOnScreen = false;
		while (true) {
			IsOnScreen = PlayerCamera.Instance != null ? GM.IsOnScreen(transform.position) : true;
			if (IsOnScreen != WasOnScreen && trailRenderer) {
				if (IsOnScreen) {
					trailRenderer.enabled = true;
				}
				else {
					trailRenderer.enabled = false;
				}
			}

			WasOnScreen = IsOnScreen;
			yield return null;
			AccDt += Time.deltaTime;

			if (!IsOnScreen) {
				UpdatePosition(AccDt);
			}

			AccDt = 0f;
		}
	}

	void Update() {
		Vector3 p = transform.position;
		// Leaving the cached level box, or any control lock for a player shot, deactivates the
		// bullet without an impact effect.
		if (p.x < lev_bounds_x_min || p.x > lev_bounds_x_max || p.y < lev_bounds_y_min || p.y > lev_bounds_y_max || (GameManager.LockControl != LockControlType.None && senderIsPlayer)) {
			gameObject.SetActive(false);
			return;
		}
		elapsedTime += Time.deltaTime;

		UpdateTargeting();

		// Grow-in lasts 0.25s for antiwater and 0.15s for others; e.g. at 0.075s a normal shot is
		// at half scale and half trail time. Once t reaches 1 the full values are set once, then kept.
		float t = Mathf.Min(elapsedTime / (PaintType == PaintType.AntiWater ? 0.25f : 0.15f), 1f);
		if (t != 1f || transform.localScale.x != targetScale) {
			float s = targetScale * t;
			_localScale.x = _localScale.y = _localScale.z = s;
			transform.localScale = _localScale;

			// Antiwater trails are 2.4 times the scale, e.g. scale 0.5 gives width 1.2.
			trailRenderer.widthMultiplier = PaintType == PaintType.AntiWater ? s * AntiwaterTrailSize : s;

			trailRenderer.time = t * targetTrailTime;
		}

		if (IsOnScreen) {
			UpdatePosition();
		}

		if (useGravity || _paintType == PaintType.Blood) {
			UpdateAngle();
		}
		// Only player shots raycast ahead and expire after more than 0.5 s off screen; other shots
		// rely on triggers and the level box.
		if (!senderIsPlayer) {
			return;
		}
		CheckCollisions();

		if (!IsOnScreen) {
			outOfScreenElapsedTime += Time.deltaTime;
			if (outOfScreenElapsedTime > 0.5f) {
				gameObject.SetActive(false);
			}
		}
		else {
			outOfScreenElapsedTime = 0f;
		}
	}

	/// <summary>
	/// A value of -1 means this frame's Time.deltaTime. For a live player's shot the velocity is
	/// rebuilt from direction every frame. If the player moves along x or y with the same sign as
	/// the shot, speed becomes baseVelocity plus the player's speed: base 20 while running right at
	/// 5 gives 25 for a rightward shot. Because of this rebuild, gravity below only affects that
	/// frame's step.
	/// </summary>
	void UpdatePosition(float forcedDelta = -1f) {
		float deltaTime = forcedDelta == -1f ? Time.deltaTime : forcedDelta;
		if (senderIsPlayer && PlayerController.Instance.State != PlayerState.Dead) {
			float vX = velocityVector.x != 0f ? Mathf.Sign(velocityVector.x) : 0f;
			float vY = velocityVector.y != 0f ? Mathf.Sign(velocityVector.y) : 0f;
			if ((PlayerController.Instance.Velocity.x != 0f && Mathf.Sign(PlayerController.Instance.Velocity.x) == vX) || PlayerController.Instance.Velocity.y != 0f && Mathf.Sign(PlayerController.Instance.Velocity.y) == vY) {
				velocityVector = direction * (baseVelocity + PlayerController.Instance.Velocity.magnitude);
			}
			else {
				velocityVector = direction * baseVelocity;
			}
		}

		if (useGravity || _paintType == PaintType.Blood) {
			velocityVector.y += Physics.gravity.y * deltaTime;
		}

		// Gravity shots move the transform directly; others move through the Rigidbody's position.
		if (useGravity) {
			transform.position += velocityVector * deltaTime;
		}
		else {
			__body.position += velocityVector * deltaTime;
		}
	}
	Rigidbody __body;


	Vector3 __right;

	static Vector3 zeroVector = Vector3.zero;
	Vector3 _localScale;

	/// <summary>
	/// Points the sprite's right axis along travel and caches it in __right, which CheckCollisions
	/// and the antiwater impact effect use as the flight direction. Update calls this only for
	/// gravity or blood shots; others keep the angle set at Launch.
	/// </summary>
	void UpdateAngle() {
		Vector3 dirNorm = velocityVector.normalized;
		if (dirNorm != __right) {
			__right = dirNorm;
			transform.right = dirNorm;
		}
	}

	/// <summary>
	/// Homing: each frame, direction points at the target's bounds center, and the target is
	/// dropped once its collider is disabled or its center is off screen. direction reaches
	/// velocity only in Launch and in UpdatePosition's branch for a live player's shot, so homing
	/// steers only those.
	/// </summary>
	void UpdateTargeting() {
		if (!Target) {
			return;
		}

		if (!Target.enabled || !GM.IsOnScreen(Target.bounds.center)) {
			Target = null;
			return;
		}
		
		Vector3 dirToTarget = (Target.bounds.center - transform.position).normalized;

		// A bouncy shot aimed downward at an enemy while the player is airborne flattens to
		// horizontal, keeping its x sign, and stops homing.
		if (PaintType == PaintType.BouncyPaint && Target.tag == "Enemy" && (PlayerController.Instance.State == PlayerState.Jumping || PlayerController.Instance.State == PlayerState.Falling) && dirToTarget.y < 0f) {
			direction = Vector3.right * Mathf.Sign(direction.x);
			Target = null;
			return;
		}
		
		direction = dirToTarget;
	}

	/// <summary>
	/// Last thin collider the raycast passed through, so a crossable surface is painted once while
	/// the bullet crosses it; cleared on disable.
	/// </summary>
	Collider lastCollided;
	float outOfScreenElapsedTime;

	/// <summary>
	/// When set, PlayImpactFx plays nothing.
	/// </summary>
	internal bool __noFX;
	internal bool __optimFlag;
	internal bool __optimFlagMax;

	/// <summary>
	/// Casts from half the ray length behind the bullet along __right over the full length,
	/// covering a span centered on the bullet; a length of 2 checks from 1 unit behind to 1 unit
	/// ahead. Returns whether anything was hit.
	/// </summary>
	bool CheckCollisions() {
		RaycastHit hit;
		
		if 	((UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "A_Boss" && this.Sender && (this.Sender.name == "LD_PaintCanon (2)" || this.Sender.name == "LD_PaintCanon (17)")
			? Physics.SphereCast(transform.position - GD.BulletRaycastLength*0.5f*__right, 0.5f, __right, out hit, GD.BulletRaycastLength, GameManager.LM_COLLISIONS)
			: Physics.Raycast(transform.position - GD.BulletRaycastLength*0.5f*__right, __right, out hit, GD.BulletRaycastLength, GameManager.LM_COLLISIONS)))
		{
			Physics.queriesHitTriggers = true;

			if (lastCollided == hit.collider) {
				return true;
			}

			Vector3 fxPos = Vector3.zero;
			bool thinCollider = hit.collider.tag == "Grid" || hit.collider.gameObject.layer == GameManager.LAYER_CROSSABLE;
			if (hit.collider.tag != "NoSplash") {
				// Non-antiwater shots play the cancel effect on Sticky or Bouncy surfaces, or on
				// NoPaint surfaces that are not thin.
				PlayImpactFx(hit.point, hit.collider.transform, thinCollider, ((PaintType != PaintType.AntiWater) && (( hit.collider.tag == "NoPaint" && !thinCollider) || (hit.collider.tag == "Sticky") || (hit.collider.tag == "Bouncy"))));
			}
			fxPos = hit.point;


			// Coroutine_Disable turns the collider off, so repeated hits during its wait frames do
			// not paint again.
			if (colliderComponent.enabled) {
				switch (PaintType) {
					case PaintType.Water:
					case PaintType.AntiWater:
						// Water and antiwater paint a radius only on paintable colliders; other
						// types paint a spot on whatever was hit.
						if (GM.Paintable(hit.collider)) {
							GM.PaintWaterRadius(fxPos);
						}
						break;
					default:
						GM.PaintSpot(fxPos, PaintType);
					break;
				}
			}

			// Solid hits end the bullet; thin ones are recorded and the bullet passes through.
			if (!thinCollider) {
				StartCoroutine(Coroutine_Disable());
			}
			else {
				lastCollided = hit.collider;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Entry and every stay frame take the same path.
	/// </summary>
	void OnTriggerEnter(Collider col) {
		OnTriggerStay(col);
	}


	/// <summary>
	/// Checks run in priority order and the first match returns, so reordering changes which object
	/// consumes the bullet. Several early branches return without ending it, such as Player contact
	/// by a non-antiwater shot.
	/// </summary>
	void OnTriggerStay(Collider col) {



		if (!colliderComponent.enabled) {
			return;
		}

		if (col.tag == "Player") {
			if (_paintType == PaintType.AntiWater) {
				PlayerController.Instance.Die();
				Kill(null, false);
			}
			return;
		}



		// For solid level geometry, player shots do nothing here because they already raycast in
		// Update. Other shots end unless their own raycast hit something or the collider is
		// crossable.
		if (GM.IsLayerInMask(col, GameManager.LM_COLLISIONS)) {
			if (!senderIsPlayer && !CheckCollisions() && !GM.IsLayerInMask(col, GameManager.LM_CROSSABLECOLLISIONS)) {
				StartCoroutine(Coroutine_Disable());
			}
			return;
		}
		

		// During NoTriggerDelay only liquid ends the bullet, silently; every other contact is
		// ignored.
		if (elapsedTime < NoTriggerDelay) {
			if (col.sharedMaterial == GD.LiquiMaterial) {
				gameObject.SetActive(false);
			}
			return;
		}

		if (col.sharedMaterial == GD.LiquiMaterial) {
			
			if (PaintType != PaintType.AntiWater) {
				GD.FeedbackData.AntiwaterSplash_Tiny.Play(new Vector3(transform.position.x, col.bounds.max.y, 0f));
			}
			else {
				GD.FeedbackData.AntiwaterSplash.Play(new Vector3(transform.position.x, col.bounds.max.y, 0f));
			}
			
			gameObject.SetActive(false);
			return;
		}

		// Static enemies end the bullet with the cancel effect, which Kill downgrades to the
		// normal effect for antiwater.
		if (col.gameObject.layer == GameManager.LAYER_STATIC_ENEMIES) {
			Kill(col.transform, true);
			return;
		}

		if (col.tag == "Laser") {
			LaserTrap laser = col.GetComponent<LaserTrap>();
			if (!laser || !laser.Sleeping) {
				GD.FeedbackData.LaserSmoke.Play(transform.position);
				gameObject.SetActive(false);
			}
			return;
		}

		// Off screen, only antiwater shots go on to affect the objects below.
		if (!GM.IsOnScreen(transform.position) && PaintType != PaintType.AntiWater) {
			return;
		}
		if (col.gameObject.layer == GameManager.LAYER_AIM_ASSIST) {
			if (col.tag == "Splasher") {
				col.GetComponent<Splasher>().ReceivePaintBullet(this);
				Kill(col.transform, false);
			}
			return;
		}

		bool forceKill = false;

		// Water hitting a waterproof trigger is forced to end with the cancel effect. Otherwise
		// water and antiwater vanish without an effect, while other paints continue to the later
		// checks. Antiwater never calls BulletTake.
		if (GD.SentinelMaterials.Contains(col.sharedMaterial)) {
			ElectronicTrigger t = col.GetComponent<ElectronicTrigger>();
			Sentinel s = col.GetComponent<Sentinel>();
			s.ReceivePaintBullet(this);
			forceKill = PaintType == PaintType.Water && t.Waterproof;
			if (PaintType != PaintType.AntiWater) {
				t.BulletTake(this);
			}
			if (!forceKill) {
				if (PaintType == PaintType.Water || PaintType == PaintType.AntiWater) {
					gameObject.SetActive(false);
					return;
				}
			}
		}

		if (col.sharedMaterial == GD.ElectroMaterial) {
			ElectronicTrigger s = col.GetComponent<ElectronicTrigger>();
			s.BulletTake(this);
			
			if (!forceKill) {
				if (PaintType == PaintType.Water || PaintType == PaintType.AntiWater) {
					gameObject.SetActive(false);
					return;
				}
			}
		}

		// Blood types never feed a Splasher.
		if (PaintType != PaintType.Blood && PaintType != PaintType.BloodPlayer && col.tag == "Splasher") {
			col.GetComponent<Splasher>().ReceivePaintBullet(this);
		}

		if (col.tag == "Moulin") {
			col.GetComponent<Moulin>().Hit();
			forceKill = true;
		}

		// forceKill selects the cancel effect; ordinary hits end with the normal impact effect
		// parented to what was hit.
		Kill(col.transform, forceKill);
	}

	/// <summary>
	/// Chooses one effect in priority order: cancel, then a player shot on a non-thin surface, then
	/// a thin surface, then antiwater, then the default impact. Cancel effects and a null result
	/// skip the setup below; otherwise the first particle system gets the water, antiwater or
	/// tinted paint look.
	/// </summary>
	void PlayImpactFx(Vector3 position, Transform parent, bool thin, bool cancel) {
		if (__noFX) {
			return;
		}

		FeedbackObject fb = 
			cancel
			? 
			GD.FeedbackData.PaintImpactCancel.Play(position, parent)
			:
			(
				senderIsPlayer && !thin
				?
				GD.FeedbackData.PaintImpactFromPlayer.Play(position, parent)
				:
				(
					thin
					?
					GD.FeedbackData.PaintImpactThin.Play(position, parent)
					:
					(		
						PaintType == PaintType.AntiWater
						?
						GD.FeedbackData.PaintImpactAntiwater.Play(position, parent)
						:
						GD.FeedbackData.PaintImpact.Play(position, parent)
					)
				)
			);

		if (!fb || cancel) {
			return;
		}

		ParticleSystem ps = fb.GetParticleSystem(0);

		if (PaintType == PaintType.AntiWater) {
			if (thin) {
				ps.GetComponent<Renderer>().material = GD.AntiwaterBulletMaterial;
			}
			else {
				// Non-thin antiwater impacts orient the particles using the reversed flight
				// direction cached in __right.
				ps.transform.up = ps.transform.rotation * -__right;
			}
		}
		else if (PaintType == PaintType.Water) {
			ps.GetComponent<Renderer>().material = GD.WaterBulletMaterial;
		}
		else {
			ps.GetComponent<Renderer>().material = GD.BulletMaterial;
			ps.startColor = spriteRenderer.color;
		}
	}

	/// <summary>
	/// The cancel effect plays only for non-antiwater shots when requested, then deactivation runs
	/// OnDisable.
	/// </summary>
	public void Kill(Transform parent, bool playCancelFx) {
		PlayImpactFx(transform.position, parent, false, PaintType != PaintType.AntiWater && playCancelFx);
		gameObject.SetActive(false);
	}


}
