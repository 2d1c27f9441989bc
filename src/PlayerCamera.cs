/*
 * A follow camera for a Unity scene. Each LateUpdate it builds world-space limits from the
 * registered CameraZone objects around the followed point, eases its limits, offset and depth
 * toward those goals, then clamps its position so the view stays inside the limits. Zones must
 * call RegisterZone after Awake has created the list. SetTarget and TargetPlayerController start a
 * coroutine that owns targetPosition while its handle is non-null, and LateUpdate stops copying
 * the target's position during that time. The same component also switches post effects from the
 * player options and plays named animator states for screen effects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityStandardAssets.ImageEffects;


/// <summary>
/// Because of this attribute, Awake, Start and LateUpdate also run in the editor, so the code
/// checks Application.isPlaying to snap instead of easing and to avoid PlayerController there.
/// </summary>
[ExecuteInEditMode]
public class PlayerCamera : GameActor
{
	/// <summary>
	/// Assigned in Awake, so it holds the most recently awakened camera.
	/// </summary>
	public static PlayerCamera Instance;


	[Header("Default Values")]
	public float defaultZ = -35.0f;


	private Transform			target				= null;					// what is the camera following
	private Vector3				targetPosition			= Vector3.zero;				// origin position target
	/// <summary>
	/// This is the followed point: the target's position, or an interpolated point while a target
	/// transition runs.
	/// </summary>
	public Vector3 TargetPosition { get { return targetPosition; } }

	/// <summary>
	/// These four are written only in UpdateConstraints, when a goal limit changes.
	/// </summary>
	private float				topScreen				= 0.0f;						// upper screen boundary
	private float				leftScreen			= 0.0f;						// left screen boundary
	private float				rightScreen			= 0.0f;						// right screen boundary
	private float				bottomScreen		= 0.0f;						// lower screen boundary

	/// <summary>
	/// RegisterZone does not check for duplicates, so a zone registered twice is tested twice every
	/// frame.
	/// </summary>
	private List<CameraZone>	sceneCamZones		= null;						// zone trigger object

	public void RegisterZone(CameraZone zone)
	{
		sceneCamZones.Add(zone);
	}

	/// <summary>
	/// This is added to the x and y position after the eased offset, with no easing of its own, and
	/// InstantFocusTarget zeroes it unless offsetOnly is set.
	/// </summary>
	private Vector2				_addOffset			= Vector2.zero;						// player offset
	public Vector2 AdditionnalOffset
	{
		get	{ return _addOffset; }
		set	{ _addOffset = value; }
	}

	/// <summary>
	/// This is multiplied by deltaTime and capped at 1 to give the per-frame lerp factor, for
	/// example speed 2 at 60 fps gives about 0.033. It is replaced whenever the current zone
	/// changes.
	/// </summary>
	private float				transitionSpeed				= 2.0f;					// camera move/zoom speed
	/// <summary>
	/// These are the eased limits actually used for clamping, and LateUpdate moves them toward
	/// targetConstraint* each frame.
	/// </summary>
	public float constraintMinX { get; private set; }					// min x-position
	public float constraintMinY { get; private set; }					// min y-position
	public float constraintMaxX { get; private set; }					// max x-position
	public float constraintMaxY { get; private set; }					// max y-position

	/// <summary>
	/// This is reset to 0 on a zone change and climbs by deltaTime back to 1, so for about one
	/// second the offset easing starts slowly instead of lurching.
	/// </summary>
	private float				offset_TransitionStrength			= 1.0f;					// offset interpolator values
	/// <summary>
	/// This is the eased offset from the followed point, and its z is the camera depth that is
	/// used.
	/// </summary>
	private Vector3				offset						= Vector3.zero;			// overall camera offset
	/// <summary>
	/// When true, zones still compete to become CurrentZone but add no limits, so the goals stay at
	/// 0..GM.Width and 0..GM.Height.
	/// </summary>
	public bool IgnoreZoneContraints { get; set; }												// for dynamic cam

	private float				constraintMinX_TransitionStrength	= 1.0f;					// min x interpolator value
	private float				constraintMinY_TransitionStrength	= 1.0f;					// min y interpolator value
	private float				constraintMaxX_TransitionStrength	= 1.0f;					// max x interpolator value
	private float				constraintMaxY_TransitionStrength	= 1.0f;					// max y interpolator value

	/// <summary>
	/// When true, LateUpdate copies the target's position and rotation directly, and ClampPosition
	/// takes depth from targetPosition.z instead of offset.z.
	/// </summary>
	public bool TargetIsACamera { get; set; }													// if target is a camera
	
	/// <summary>
	/// This is the goal that offset eases toward, and UpdateConstraints rewrites it on every zone
	/// change.
	/// </summary>
	private Vector3				targetOffset				= Vector3.zero;					// offset
	public Vector3 TargetOffset { get { return targetOffset; } }

	/// <summary>
	/// A zero component means that axis is not overridden. Z is given as a positive distance and
	/// negated where it is applied.
	/// </summary>
	private Vector3				_ovTargetOffset				= Vector3.zero;					// overrided offset
	public Vector3 OverridenTargetOffset
	{
		get	{ return _ovTargetOffset; }
		set
		{
			_ovTargetOffset		= value;
			// Setting the override forces the next UpdateConstraints to reapply offsets even when
			// the zone has not changed.
			forceCheckOffset	= true;
		}
	}

	private bool				forceCheckOffset			= false;

	/// <summary>
	/// These are the goal limits from the last setup, and a difference from them triggers a new
	/// transition setup. Because they start at 0, the first nonzero goal also triggers one.
	/// </summary>
	private float				prev_TargetMinX				= 0.0f;					// previous frame
	private float				prev_TargetMinY				= 0.0f;					// previous frame
	private float				prev_TargetMaxX				= 0.0f;					// previous frame
	private float				prev_TargetMaxY				= 0.0f;					// previous frame
	
	/// <summary>
	/// These are rebuilt from scratch on every UpdateConstraints call.
	/// </summary>
	private float				targetConstraintMinX		= 0.0f;					// min x-position
	private float				targetConstraintMinY		= 0.0f;					// min y-position
	private float				targetConstraintMaxX		= 0.0f;					// max x-position
	private float				targetConstraintMaxY		= 0.0f;					// max y-position

	/// <summary>
	/// This holds only the x and y of targetPosition and is used for the zone tests inside the
	/// loop.
	/// </summary>
	private Vector2				zoneCheckPosition;

	public CameraZone CurrentZone { get; set; }												// current camera zone
	
	public Camera Camera														// native cam
	{
		get	{ return cam; }
		set { cam = value; }
	}
	private Camera				cam							= null;					// native cam
	public CameraShaker CamShaker { get; private set; }								// shake script

	/// <summary>
	/// Stopping all coroutines also ends any target transition, which is why its handle is cleared
	/// so LateUpdate resumes following. Clearing the override through the property also forces an
	/// offset recheck. The target returns to the player.
	/// </summary>
	public override void ResetActor()
	{
		base.StopAllCoroutines();
		StopEffect(1);

		OverridenTargetOffset = Vector3.zero;

		CamShaker.transform.position = Vector3.zero;

		transform.localRotation = Quaternion.identity;
		TargetIsACamera = false;
		target = PlayerController.Instance.transform;
		targetPosition = target.transform.position;
		targetTransitionCoroutine = null;
	}

	/// <summary>
	/// This also resets the shaker, which ResetActor leaves alone.
	/// </summary>
	public void ManualResetActor()
	{
		ResetActor();
		CamShaker.ResetActor();
	}
	/// <summary>
	/// Awake calls ReadOptions(false) before this list exists, so only later calls may pass true.
	/// </summary>
	public List<CameraForceAspect> ForcedAspectCameras { get; private set; } 				// list of camera force ratio cameras
	private UnityEngine.Animator effectAnimator = null;
	/// <summary>
	/// When true, LateUpdate disables __bloomOpt every frame, even while paused.
	/// </summary>
	private bool deactivateBloom = false;

	private void Awake()
	{
		Instance					= this;
		sceneCamZones				= new List<CameraZone>();
		cam							= GetComponent<Camera>();
		effectAnimator				= GetComponent<Animator>();

		cam.transparencySortMode	= TransparencySortMode.Orthographic;
		targetOffset.z				= defaultZ;

		CamShaker					= GetComponent<CameraShaker>();
		CamShaker.enabled			= true;

		ReadOptions(false);

		ForcedAspectCameras			= new List<CameraForceAspect>();

		// Only the bloom on this object is cached here, whereas ReadOptions switches every bloom
		// in the children.
		__bloomOpt = GetComponent<BloomOptimized>();
	}

	/// <summary>
	/// A GetComponent&lt;Antialiasing&gt;() result of null throws here, so this object needs that
	/// component.
	/// </summary>
	public void ReadOptions(bool refreshAspect)
	{
		deactivateBloom = !GameActor.GD.CurrentPlayerData.Options.postProcess;
		BloomOptimized[] bloomEffect = GetComponentsInChildren<BloomOptimized>();
		for(int i = 0; i < bloomEffect.Length; ++i)
			bloomEffect[i].enabled = GameActor.GD.CurrentPlayerData.Options.postProcess;
		
		GetComponent<Antialiasing>().enabled = GameActor.GD.CurrentPlayerData.Options.postProcess;

		if( refreshAspect )
		{
			foreach( CameraForceAspect forceAspect in ForcedAspectCameras )
			{
				forceAspect.Refresh(GameData.Instance.CurrentPlayerData.Options.ResolutionWidth, GameData.Instance.CurrentPlayerData.Options.ResolutionHeight);
			}
		}
	}

	/// <summary>
	/// In play mode the camera follows the player and takes its default speed from
	/// PlayerController. In the editor a fixed speed of 1 is used.
	/// </summary>
	protected override void Start ()
	{
		if(Application.isPlaying)
		{
			base.Start();
			target						= PlayerController.Instance.transform;
			targetPosition				= target.transform.position;
			transitionSpeed				= PlayerController.Instance.CD.CameraDefaultTransitionSpeed;
		}
		else
		{
			transitionSpeed				= 1.0f;
		}
	}
	
	/// <summary>
	/// The order matters. UpdateConstraints sets the zone and goals first, then the limits and
	/// offset ease, then the position moves, and ClampPosition runs last with fresh extents. When
	/// GM.Paused is true the camera freezes.
	/// </summary>
	public void LateUpdate()
	{
		if( deactivateBloom )
		{
			__bloomOpt.enabled = false;
		}
		if( GM.Paused )
			return;

		UpdateConstraints();

		// While a transition runs, the coroutine writes targetPosition, and overwriting it here
		// would cancel the blend.
		if(targetTransitionCoroutine == null)
			targetPosition				= target.transform.position;

		if(Application.isPlaying)
		{
			offset_TransitionStrength			= Mathf.Min(offset_TransitionStrength + Time.deltaTime, 1.0f);							// strenght go 0->1 in 1 sec
			constraintMinX_TransitionStrength	= Mathf.Min(constraintMinX_TransitionStrength + Time.deltaTime, 1.0f);					// strenght go 0->1 in 1 sec
			constraintMinY_TransitionStrength	= Mathf.Min(constraintMinY_TransitionStrength + Time.deltaTime, 1.0f);					// strenght go 0->1 in 1 sec
			constraintMaxX_TransitionStrength	= Mathf.Min(constraintMaxX_TransitionStrength + Time.deltaTime, 1.0f);					// strenght go 0->1 in 1 sec
			constraintMaxY_TransitionStrength	= Mathf.Min(constraintMaxY_TransitionStrength + Time.deltaTime, 1.0f);					// strenght go 0->1 in 1 sec
			
			// The cap stops a long frame from overshooting the goal, since a lerp factor above 1
			// is clamped anyway.
			float	time						= Mathf.Min(transitionSpeed * Time.deltaTime, 1.0f);

			// constraints are lerped, allowing cam lag
			constraintMinX						= Mathf.Lerp(constraintMinX, targetConstraintMinX, time * constraintMinX_TransitionStrength);
			// Each factor is scaled by its own strength, so a limit that has just changed starts
			// moving slowly.
			constraintMaxX						= Mathf.Lerp(constraintMaxX, targetConstraintMaxX, time * constraintMaxX_TransitionStrength);
			constraintMinY						= Mathf.Lerp(constraintMinY, targetConstraintMinY, time * constraintMinY_TransitionStrength);
			constraintMaxY						= Mathf.Lerp(constraintMaxY, targetConstraintMaxY, time * constraintMaxY_TransitionStrength);
			
			if(TargetIsACamera)
			{
				transform.localPosition			= targetPosition;
				transform.localRotation			= target.transform.localRotation;
			}
			else
			{
				// The goal depth is kept between -MaxDistance from the previous clamp and -1, so
				// the camera never reaches the plane and never backs off past the point where the
				// limits fill the view.
				Vector3	targetOffsetWithoutClamping = targetOffset;
				targetOffsetWithoutClamping.z						= Mathf.Clamp(targetOffsetWithoutClamping.z, -MaxDistance, -1.0f);
				offset							= Vector3.Lerp(offset, targetOffsetWithoutClamping, time * offset_TransitionStrength);

				Vector3	targetPos					= targetPosition;
				// Here x and y are the followed point plus the eased offset plus the additional
				// offset, clamped to the extents computed on the previous frame.
				targetPos							= new Vector3(
					Mathf.Clamp(targetPosition.x + offset.x + AdditionnalOffset.x, PosClampMin.x, PosClampMax.x),
					Mathf.Clamp(targetPosition.y + offset.y + AdditionnalOffset.y, PosClampMin.y, PosClampMax.y),
					Mathf.Clamp(offset.z, -MaxDistance, -1.0f));
				// A zone flagged noMoveX or noMoveY freezes that axis. Otherwise x and y lerp by
				// deltaTime times CameraResponsiveness, which is not capped, while z is set
				// directly.
				transform.localPosition				= new Vector3(
					(CurrentZone && CurrentZone.noMoveX)?transform.localPosition.x:Mathf.Lerp(transform.localPosition.x, targetPos.x, Time.deltaTime * PlayerController.Instance.CD.CameraResponsiveness),
					(CurrentZone && CurrentZone.noMoveY)?transform.localPosition.y:Mathf.Lerp(transform.localPosition.y, targetPos.y, Time.deltaTime * PlayerController.Instance.CD.CameraResponsiveness),
					targetPos.z);
			}
		}
		else
		{
			// Outside play mode everything snaps to its goal. Z is left as it is here, and
			// ClampPosition settles it.
			constraintMinX						= targetConstraintMinX;
			constraintMaxX						= targetConstraintMaxX;
			constraintMinY						= targetConstraintMinY;
			constraintMaxY						= targetConstraintMaxY;
			offset								= targetOffset;

			transform.localPosition				= new Vector3(
				(CurrentZone && CurrentZone.noMoveX)?transform.localPosition.x:targetPosition.x + offset.x + AdditionnalOffset.x,
				(CurrentZone && CurrentZone.noMoveY)?transform.localPosition.y:targetPosition.y + offset.y + AdditionnalOffset.y,
				transform.localPosition.z);
		}

		ClampPosition();
	}

	/// <summary>
	/// With offsetOnly set, only the limits and the target offset snap, and LateUpdate then eases
	/// the position toward them. Without it, the position, offset and depth also snap.
	/// </summary>
	public void InstantFocusTarget(bool offsetOnly = false)
	{

		targetPosition		= target.transform.position;

		UpdateConstraints();

		constraintMinX		= targetConstraintMinX;
		constraintMinY		= targetConstraintMinY;
		constraintMaxX		= targetConstraintMaxX;
		constraintMaxY		= targetConstraintMaxY;

		// A zero override axis keeps the offset that the zone set up.
		if( OverridenTargetOffset.x != 0 )
			targetOffset.x	= OverridenTargetOffset.x;
		if( OverridenTargetOffset.y != 0 )
			targetOffset.y	= OverridenTargetOffset.y;
		if( OverridenTargetOffset.z != 0 )
			targetOffset.z	= -OverridenTargetOffset.z;

		if(!offsetOnly)
		{
			AdditionnalOffset	= Vector2.zero;
			// The position is set first because ComputeMinMaxPosition reads transform z, so the
			// extents come from this point's depth.
			transform.localPosition	= targetPosition;
			ComputeMinMaxPosition();
			ComputeMaxDist();
			Vector3	targetOffsetWithoutClamping = targetOffset;
			targetOffsetWithoutClamping.z						= Mathf.Clamp(targetOffsetWithoutClamping.z, -MaxDistance, -1.0f);
			offset				= targetOffsetWithoutClamping;
			transform.localPosition = new Vector3(
				Mathf.Clamp(targetPosition.x + offset.x, PosClampMin.x, PosClampMax.x),
				Mathf.Clamp(targetPosition.y + offset.y, PosClampMin.y, PosClampMax.y),
				Mathf.Clamp(offset.z, -MaxDistance, -1.0f));
		}
	}

	public float MaxDistance { get; private set; }

	/// <summary>
	/// For an ordinary perspective matrix, projecting a height h and halving it gives h/2 divided
	/// by tan(fov/2), which is the distance at which h fills the view. For example, fov 60 and h 20
	/// give 10/0.577 ≈ 17.3. The smaller of the width and height results wins, capped at 100.
	/// </summary>
	private void ComputeMaxDist()
	{
		float	ratioHeight		= constraintMaxY - constraintMinY;
		float	ratioWidth		= constraintMaxX - constraintMinX;

		// make equation dist max with fov 
		float	distHeightMax	= Camera.projectionMatrix.MultiplyVector(new Vector3(0, ratioHeight, 0)).magnitude / 2.0f;
		float	distWidthMax	= Camera.projectionMatrix.MultiplyVector(new Vector3(ratioWidth, 0, 0)).magnitude / 2.0f;

		// return the min
		MaxDistance				= Mathf.Min(Mathf.Min(distHeightMax, distWidthMax), 100.0f);
	}

	private Vector2 posClampMin = Vector2.zero;
	public Vector2 PosClampMin { get { return posClampMin; } }
	private Vector2 posClampMax = Vector2.zero;
	public Vector2 PosClampMax { get { return posClampMax; } }

	/// <summary>
	/// Depth uses Max with -MaxDistance, so the camera can come closer but never backs off past the
	/// distance at which the limits fill the view.
	/// </summary>
	private void ClampPosition()
	{
		ComputeMinMaxPosition();
		ComputeMaxDist();
		
		if(TargetIsACamera)
		{
			transform.localPosition	= new Vector3(
				Mathf.Clamp(transform.localPosition.x, posClampMin.x, posClampMax.x),
				Mathf.Clamp(transform.localPosition.y, posClampMin.y, posClampMax.y),
				Mathf.Max(targetPosition.z, -MaxDistance));
		}
		else
		{
			transform.localPosition	= new Vector3(
				Mathf.Clamp(transform.localPosition.x, posClampMin.x, posClampMax.x),
				Mathf.Clamp(transform.localPosition.y, posClampMin.y, posClampMax.y),
				Mathf.Max(offset.z, -MaxDistance));
		}
	}

	/// <summary>
	/// Inverse-projecting (-z, -z) gives the view's half extents at depth |z|. For example, z -35
	/// and fov 60 give a half height of about 20.2. Adding them to the minimum limits and
	/// subtracting them from the maximum ones yields the range of centre positions that keeps the
	/// view's edges inside the limits.
	/// </summary>
	private void ComputeMinMaxPosition()
	{
		Vector3		posClampMinV	;
		posClampMinV						= (cam.projectionMatrix.inverse).MultiplyVector(new Vector3(-transform.localPosition.z, -transform.localPosition.z, 0));
		posClampMinV.x						+= constraintMinX;
		posClampMinV.y						+= constraintMinY;

		Vector3		posClampMaxV	;
		posClampMaxV						= (cam.projectionMatrix.inverse).MultiplyVector(new Vector3(transform.localPosition.z, transform.localPosition.z, 0));
		posClampMaxV.x						+= constraintMaxX;
		posClampMaxV.y						+= constraintMaxY;

		posClampMin							= new Vector2(posClampMinV.x, posClampMinV.y);
		posClampMax							= new Vector2(posClampMaxV.x, posClampMaxV.y);
	}

	/// <summary>
	/// A non-null handle means a transition owns targetPosition.
	/// </summary>
	private Coroutine targetTransitionCoroutine = null;
	public void SetTarget(Transform newTarget, float transitionDuration, bool ignoreOffset)
	{
		if(targetTransitionCoroutine != null)
			StopCoroutine(targetTransitionCoroutine);

		// This is set before starting, because the coroutine reads it at once to pick its entry
		// point.
		TargetIsACamera				= ignoreOffset;
		targetTransitionCoroutine	= StartCoroutine(CoroutineTargetTransition(newTarget, transitionDuration));
	}

	/// <summary>
	/// TargetIsACamera is left untouched here, and the coroutine clears it anyway because the new
	/// target is the player.
	/// </summary>
	public void TargetPlayerController(float transitionDuration)
	{
		if(targetTransitionCoroutine != null)
			StopCoroutine(targetTransitionCoroutine);

		targetTransitionCoroutine	= StartCoroutine(CoroutineTargetTransition(PlayerController.Instance.transform, transitionDuration));
	}

	/// <summary>
	/// The entry point stays fixed while the destination is re-read every frame, so a moving target
	/// is tracked. For example, with duration 0.5, after 0.25 s the point is halfway from the entry
	/// point to wherever the target is at that moment.
	/// </summary>
	private IEnumerator CoroutineTargetTransition(Transform newTarget, float transitionDuration)
	{
		float elapsedTime			= 0.0f;
		Vector3 entryPos			;
		if(TargetIsACamera)
			entryPos				= transform.localPosition;
		else
			entryPos				= targetPosition;

		// Returning to the player sets offset.z to the current camera depth, so the depth eases
		// from where the camera is instead of jumping.
		if(newTarget == PlayerController.Instance.transform)
		{
			TargetIsACamera			= false;
			offset.x				= 0f;
			offset.y				= 0f;
			offset.z				= transform.position.z;
			transform.localRotation	= Quaternion.identity;
		}
		target						= newTarget;

		while(elapsedTime < transitionDuration)
		{
			// The cap makes the last step reach a factor of exactly 1.
			elapsedTime				= Mathf.Min(elapsedTime + Time.deltaTime, transitionDuration);
			Vector3 destination		= target.transform.position;
			targetPosition			= Vector3.Lerp(entryPos, destination, elapsedTime / transitionDuration);
			yield return null;
		}

		// With no loop the handle is stored after this returns, so wait one frame before clearing it.
		if(transitionDuration <= 0.0f)
		{
			targetPosition			= target.transform.position;
			yield return null;
		}

		targetTransitionCoroutine	= null;
	}

	/// <summary>
	/// The default limits are the whole level from 0 to GM.Width and GM.Height, and zones can only
	/// raise a minimum or lower a maximum, so the tightest limit wins.
	/// </summary>
	private void UpdateConstraints()
	{
		targetConstraintMinX			= 0.0f;
		targetConstraintMinY			= 0.0f;
		targetConstraintMaxX			= GM.Width;
		targetConstraintMaxY			= GM.Height;

		// The current zone is kept while it is active and still contains the point. Another zone
		// replaces it only if its priority is higher, and among candidates the highest priority
		// wins, with the first registered winning ties.
		bool							isInTheZone	= CurrentZone && CurrentZone.gameObject.activeSelf && CurrentZone.PrecalcBounds.Contains(targetPosition);
		CameraZone						maxZone	= isInTheZone?CurrentZone:null;
		zoneCheckPosition.x				= targetPosition.x;
		zoneCheckPosition.y				= targetPosition.y;
		foreach(CameraZone zone in sceneCamZones)
		{
			if(!zone.gameObject.activeSelf)
				continue;

			if(zone != maxZone)
				if(zone.PrecalcBounds.Contains(zoneCheckPosition))
					if(!isInTheZone || zone.priority > CurrentZone.priority)
						if(!maxZone || zone.priority > maxZone.priority)
							maxZone = zone;

			if(IgnoreZoneContraints)
				continue;

			// left and right constraints
			if((zoneCheckPosition.y < zone.boundsMaxY && zoneCheckPosition.y > zone.boundsMinY) || zone.absoluteConstraint)
			{
				if(zone.leftConstraint && zone.boundsMinX > targetConstraintMinX
				&& (zone.absoluteConstraint || (zoneCheckPosition.x > zone.boundsMinX && (zoneCheckPosition.x < zone.boundsMaxX || !zone.rightConstraint))))
				{
					targetConstraintMinX = zone.boundsMinX;
				}
				else if(zone.doubleSided && zone.rightConstraint && zone.boundsMaxX > targetConstraintMinX
				&& zoneCheckPosition.x > zone.boundsMaxX)
				{
					targetConstraintMinX = zone.boundsMaxX;
				}
				if(zone.rightConstraint && zone.boundsMaxX < targetConstraintMaxX
				&& (zone.absoluteConstraint || (zoneCheckPosition.x < zone.boundsMaxX && (zoneCheckPosition.x > zone.boundsMinX || !zone.leftConstraint))))
				{
					targetConstraintMaxX = zone.boundsMaxX;
				}
				else if(zone.doubleSided && zone.leftConstraint && zone.boundsMinX < targetConstraintMaxX
				&& zoneCheckPosition.x < zone.boundsMinX)
				{
					targetConstraintMaxX = zone.boundsMinX;
				}
			}

			// top and bottom constraints
			if((zoneCheckPosition.x < zone.boundsMaxX && zoneCheckPosition.x > zone.boundsMinX) || zone.absoluteConstraint)
			{
				if(zone.bottomConstraint && zone.boundsMinY > targetConstraintMinY
				&& (zone.absoluteConstraint || (zoneCheckPosition.y > zone.boundsMinY && (zoneCheckPosition.y < zone.boundsMaxY || !zone.topConstraint))))
				{
					targetConstraintMinY = zone.boundsMinY;
				}
				else if(zone.doubleSided && zone.topConstraint && zone.boundsMaxY > targetConstraintMinY 
				&& zoneCheckPosition.y > zone.boundsMaxY)
				{
					targetConstraintMinY = zone.boundsMaxY;
				}
				if(zone.topConstraint && zone.boundsMaxY < targetConstraintMaxY
				&& (zone.absoluteConstraint || (zoneCheckPosition.y < zone.boundsMaxY && (zoneCheckPosition.y > zone.boundsMinY || !zone.bottomConstraint))))
				{
					targetConstraintMaxY = zone.boundsMaxY;
				}
				else if(zone.doubleSided && zone.bottomConstraint && zone.boundsMinY < targetConstraintMaxY
				&& zoneCheckPosition.y < zone.boundsMinY)
				{
					targetConstraintMaxY = zone.boundsMinY;
				}
			}
		}

		// On a zone change or a forced recheck, depth comes from a positive override, else a
		// nonzero zone distance, else defaultZ. Without instantDistance, offset.z restarts from
		// the current camera depth.
		if(maxZone != CurrentZone || forceCheckOffset)
		{
			CurrentZone					= maxZone;
			forceCheckOffset			= false;

			if(Application.isPlaying)
				transitionSpeed				= CurrentZone?CurrentZone.transitionSpeed:PlayerController.Instance.CD.CameraDefaultTransitionSpeed;
			else
				transitionSpeed		= CurrentZone?CurrentZone.transitionSpeed:1.0f;
			offset_TransitionStrength		= 0.0f;

			// disgusting, but should work
			targetOffset.z					= OverridenTargetOffset.z > 0?-OverridenTargetOffset.z:(CurrentZone && CurrentZone.distance != 0.0f?-CurrentZone.distance:defaultZ);
			if(CurrentZone && CurrentZone.instantDistance)
				offset.z					= targetOffset.z;
			else
				offset.z					= transform.position.z;

			if(CurrentZone)
			{
				// A nonzero override axis beats the zone offset, and instantOffset snaps the
				// offset instead of easing it.
				targetOffset.x					= OverridenTargetOffset.x != 0f?OverridenTargetOffset.x:CurrentZone.offset.x;
				targetOffset.y					= OverridenTargetOffset.y != 0f?OverridenTargetOffset.y:CurrentZone.offset.y;

				if(CurrentZone.instantOffset)
				{
					offset.x = targetOffset.x;
					offset.y = targetOffset.y;
				}
			}
			else
			{
				// no zone ? default value, or overridden !
				targetOffset.x					= OverridenTargetOffset.x != 0f?OverridenTargetOffset.x:0f;
				targetOffset.y					= OverridenTargetOffset.y != 0f?OverridenTargetOffset.y:0f;
			}
		}

		// Since z is negative, this is (0, 0, |z|), so the viewport lookups below use the camera's
		// current depth distance.
		Vector3 camOffsetForSize = Vector3.back * transform.localPosition.z;

		// top and bottom setup & transition
		if(targetConstraintMinY != prev_TargetMinY)
		{
			if(CurrentZone && CurrentZone.instantConstraints)
			{
				constraintMinY					= targetConstraintMinY;
			}
			else
			{
				bottomScreen					= cam.ViewportToWorldPoint(Vector3.zero + camOffsetForSize).y;

				if(bottomScreen < targetConstraintMinY)
					constraintMinY				= bottomScreen;
				else
					constraintMinY				= targetConstraintMinY;

				constraintMinY_TransitionStrength	= 0.0f;
			}
			// Recording the goal makes this setup run once per change instead of every frame.
			prev_TargetMinY					= targetConstraintMinY;
		}
		// top and bottom setup & transition
		if(targetConstraintMaxY != prev_TargetMaxY)
		{
			if(CurrentZone && CurrentZone.instantConstraints)
			{
				constraintMaxY					= targetConstraintMaxY;
			}
			else
			{
				topScreen						= cam.ViewportToWorldPoint(Vector3.up + camOffsetForSize).y;

				if(topScreen > targetConstraintMaxY)
					constraintMaxY				= topScreen;
				else
					constraintMaxY				= targetConstraintMaxY;

				constraintMaxY_TransitionStrength	= 0.0f;
			}
			prev_TargetMaxY					= targetConstraintMaxY;
		}

		if(targetConstraintMinX != prev_TargetMinX)//left and right setup & transition
		{
			if(CurrentZone && CurrentZone.instantConstraints)
			{
				constraintMinX					= targetConstraintMinX;
			}
			else
			{

				leftScreen						= cam.ViewportToWorldPoint(Vector3.zero + camOffsetForSize).x;

				if(leftScreen < targetConstraintMinX)
					constraintMinX				= leftScreen;
				else
					constraintMinX				= targetConstraintMinX;

				constraintMinX_TransitionStrength	= 0.0f;
			}
			prev_TargetMinX					= targetConstraintMinX;
		}
		if(targetConstraintMaxX != prev_TargetMaxX)//left and right setup & transition
		{
			if(CurrentZone && CurrentZone.instantConstraints)
			{
				constraintMaxX					= targetConstraintMaxX;
			}
			else
			{

				rightScreen						= cam.ViewportToWorldPoint(Vector3.right + camOffsetForSize).x;

				if(rightScreen > targetConstraintMaxX)
					constraintMaxX				= rightScreen;
				else
					constraintMaxX				= targetConstraintMaxX;
			
				constraintMaxX_TransitionStrength	= 0.0f;
			}
			prev_TargetMaxX					= targetConstraintMaxX;
		}
	}
	/// <summary>
	/// Shaking is handled entirely by CameraShaker.
	/// </summary>
	public void Shake(ShakeCameraParams shakeParams)
	{
		CamShaker.Shake(shakeParams);
	}

	/// <summary>
	/// Each effect is an animator state name played on a layer, and the state must exist in
	/// effectAnimator's controller.
	/// </summary>
	public void PlayDeathEffect()
	{
		PlayEffect("Death", 0);
	}
	public void PlayRespawnEffect()
	{
		PlayEffect("Respawn", 0);
	}
	public void PlayPauseEffect()
	{
		PlayEffect("Pause", 0);
	}
	public void PlayVortexEffect()
	{
		// VortexState goes back to None before the clip starts and otherwise changes only through
		// SetVoretxEffectState.
		VortexState = VortexEffectState.None;
		PlayEffect("Vortex", 0);
	}
	public void PlayVortexEffectOnlyIn()
	{
		VortexState = VortexEffectState.None;
		PlayEffect("VortexOnlyIn", 0);
	}

	public VortexEffectState VortexState { get; private set; }
	private void SetVoretxEffectState(VortexEffectState s)
	{
		VortexState						= s;
	}


	/// <summary>
	/// This plays on layer 1, which ResetActor stops through StopEffect(1).
	/// </summary>
	public void PlayArenaAddEffect()
	{
		PlayEffect("Arena", 1);
	}

	/// <summary>
	/// HUD.Instance must exist when this runs.
	/// </summary>
	private void ScreenFadeOut(float duration)
	{
		HUD.Instance.ScreenFadeOut(duration, false);

	}
	private void ScreenFadeIn(float duration)
	{
		HUD.Instance.ScreenFadeIn(duration);
	}
	private BloomOptimized __bloomOpt;
	


	public void PlayEffect(string effect, int layer)
	{
		effectAnimator.Play(effect, layer);
	}

	/// <summary>
	/// Stopping means playing a state named None on that layer.
	/// </summary>
	public void StopEffect(int layer)
	{
		PlayEffect("None", layer);
	}
}
