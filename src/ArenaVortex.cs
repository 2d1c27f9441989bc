/*
 * Two-way vortex trigger that moves the player between a stage position and an arena destination,
 * with a shrink, spin and grow animation and music changes. The static Instance holds the vortex
 * the player is inside. UnfreezePlayer sets it on the way in and clears it on the way out, so
 * playerIn picks the direction of each trip. Entering records the score and sets the current reset
 * group. Leaving, unless the rescue set NoReset, restores that score, soft-resets the group and
 * waits to reappear. A coroutine watches the splasher and reopens the vortex once it is rescued or
 * dead.
 */
using UnityEngine;
using System.Collections;

public class ArenaVortex : Trigger
{
	/// <summary>
	/// Distance from the player's box centre that holds back the reappearance in CoroutineReapear.
	/// </summary>
	public const int ReapearRadius = 4;
	public static ArenaVortex Instance { get; private set; }
	/// <summary>
	/// True while the player is inside any vortex; the Unity object-to-bool conversion also reads a
	/// destroyed Instance as false.
	/// </summary>
	public static bool ResetAtVortex
	{
		get {
			return Instance;
		}
	}

	[Header("Options")]
	public bool inEject = true;
	public bool outEject = true;
	public bool autoOpen = true;

	[Header("References")]
	public Splasher splasher;
	public Transform destination;
	public ResetGroup resetGroup;
	public bool stayInAllModes;

	// Private attributes
	private Animator vortexAnimation;
	private Vector3 basePosition;
	/// <summary>
	/// Score when the player entered; used to roll back or count stars gained inside the arena.
	/// </summary>
	private int collectablesOnEnter;

	private Coroutine coroutineHelp;
	
	private bool playerIn { get { return Instance == this; } }

	public override void ResetActor()
	{
		if (NoReset)
			return;

		base.ResetActor();
		StopAllCoroutines();
		transform.position = basePosition;

		// When the reset happens inside the arena and the splasher wasn't rescued, Add gets the
		// negative gain, e.g. entered at 30 and now at 42 gives Add(-12). The player is then
		// brought back out through Coroutine_ExitAtReset.
		if (playerIn)
		{
			if(!splasher.Rescued)
				GameActor.GM.StarManager.Add(collectablesOnEnter - GameActor.GM.StarManager.CurrentScore);
			GameManager.LockControl = LockControlType.FreezeAll;
			Collider.enabled = false;
			StartCoroutine(Coroutine_ExitAtReset());

			AudioManager.Instance.SetInWarpzone(false);
		}
		else if (autoOpen)
		{
			if (playerIn)
			{
				Instance = null;
			}
			Collider.enabled = true;
			vortexAnimation.Play("On");
			coroutineHelp = StartCoroutine(Coroutine_Help());
		}
		
		collectablesOnEnter = 0;
	}
	protected override void Awake()
	{
		// Returning before base.Awake means a disabled vortex is never added to its reset group.
		if (!stayInAllModes && !GameManager.HasCollectables)
		{
			gameObject.SetActive(false);
			return;
		}
		base.Awake();
		if (resetGroup)
		{
			resetGroup.actors.Add(this);
		}
	}
	/// <summary>
	/// The animator always animates for the first 2 seconds after Start and is then culled
	/// completely.
	/// </summary>
	IEnumerator ToggleCullModeDelayed()
	{
		yield return new WaitForSeconds(2f);
		vortexAnimation.cullingMode = AnimatorCullingMode.CullCompletely;
	}
	protected override void Start()
	{
		base.Start();

		basePosition = transform.position;
		// Reparenting keeps destination in place when the vortex itself is moved onto it during
		// Teleport.
		destination.parent = transform.parent;

		StartCoroutine(ToggleCullModeDelayed());
		vortexAnimation = Instantiate<Animator>(GD.CommonEnemyData.VortexAnimation, transform.position, Quaternion.identity);
		vortexAnimation.cullingMode = AnimatorCullingMode.AlwaysAnimate;
		vortexAnimation.transform.parent = transform;
		vortexAnimation.GetComponent<ParentExecuteFunction>().parentObject = gameObject;
		if (autoOpen)
		{
			vortexAnimation.Play("On");
			coroutineHelp = StartCoroutine(Coroutine_Help());
		}
	}
	public void Open()
	{
		vortexAnimation.Play("Appear");
		coroutineHelp = StartCoroutine(Coroutine_Help());
	}

	protected override bool IsColliderValid(Collider col) { return true; }
	/// <summary>
	/// Instead of notifying clients at once, this freezes control and runs the teleport;
	/// base.NotifyClients runs only at the end of an inward trip.
	/// </summary>
	protected override void NotifyClients()
	{
		GameManager.LockControl = LockControlType.FreezeAll;
		Collider.enabled = false;
		StartCoroutine(CoroutineTeleport());
	}
	IEnumerator CoroutineTeleport()
	{
		// The direction is captured before UnfreezePlayer changes Instance.
		bool outsideToInside = !playerIn;

		vortexAnimation.Play("In");
		AudioManager.Instance.PlayFX(GD.SoundData.VortexClose);

		if (outsideToInside)
		{
			GM.AudioManager.MuteLayers(1f);
			GM.AudioManager.IgnoreLayerMuting = true;
			collectablesOnEnter = GM.StarManager.CurrentScore;
			GM.CurrentResetGroup = resetGroup;
			StopCoroutine(coroutineHelp);
		}
		else
		{
			GM.CurrentResetGroup = null;
		}
		
		// GET IN
		PlayerCamera.Instance.PlayVortexEffect();

        // Runs until the camera effect is half done. The ratio stops at 1 after 0.5 s; at 0.25 s
        // it is 0.5, giving scale 0.5 and 180 degrees of spin. Lerp starts from the current
        // position each frame, so the player closes in faster than linearly.
        float elapsedTime = 0f, ratio;
		const float MaxTime = 0.5f;
        while (PlayerCamera.Instance.VortexState!= VortexEffectState.Half)
		{
			elapsedTime = Mathf.Min(elapsedTime + Time.deltaTime, MaxTime);
			ratio = elapsedTime / MaxTime;

			PlayerController.Instance.transform.position = Vector3.Lerp(PlayerController.Instance.transform.position, transform.position, ratio);
			PlayerController.Instance.transform.localScale = Vector3.one * ( 1f - ratio );
			PlayerController.Instance.transform.localEulerAngles = Vector3.forward * 360f * ratio;
			PlayerController.Instance.DisplayCanon(false);
			yield return null;
		}

		// ORIENTATION
		PlayerController.Instance.transform.localEulerAngles = Vector3.zero;

		if(outsideToInside)
			AudioManager.Instance.SetInWarpzone(true);
		else
		{
			// A rescued splasher marks the vortex NoReset, so Teleport skips the score rollback
			// and the soft reset.
			if(splasher.Rescued)
				NoReset = true;
			
			AudioManager.Instance.SetInWarpzone(false);
		}

		Teleport();
		yield return new WaitForEndOfFrame();

		AudioManager.Instance.PlayFX(GD.SoundData.VortexOpen);

		vortexAnimation.Play("Out");
		elapsedTime = 0f;
		// An exact comparison works here because Mathf.Min clamps elapsedTime to exactly MaxTime.
		while (elapsedTime != MaxTime)
		{
			elapsedTime = Mathf.Min(elapsedTime + Time.deltaTime, MaxTime);
			ratio = elapsedTime / MaxTime;
			PlayerController.Instance.transform.localScale = Vector3.one * ratio;
			PlayerController.Instance.transform.localEulerAngles = Vector3.forward * 360f * ratio;
			yield return null;
		}

		// ORIENTATION
		PlayerController.Instance.transform.localEulerAngles = Vector3.zero;
		PlayerController.Instance.DisplayCanon(true);

		if (!outsideToInside)
		{
			GM.AudioManager.IgnoreLayerMuting = false;
			GM.AudioManager.UnmuteLayers(1f);
		}
		else
		{
			// On the inward trip, clients are notified only once the camera effect is finished.
			while (PlayerCamera.Instance.VortexState != VortexEffectState.Finish)
				yield return null;

            base.NotifyClients();
		}
	}
	void Teleport()
	{
		Essence.CollectAll();

		if (!playerIn)
		{
			// TELEPORT TO ARENA
			PlayerController.Instance.TeleportTo(destination.position);
			PlayerCamera.Instance.InstantFocusTarget(false);
			transform.position = destination.position;
			StartCoroutine(Coroutine_WaitForSplasher());
			PlayerCamera.Instance.PlayArenaAddEffect();
			HUD.Instance.ShowArenaOverlay(true);
		}
		else
		{
			// TELEPORT BACK TO STAGE
			PlayerController.Instance.TeleportTo(basePosition);
			PlayerCamera.Instance.InstantFocusTarget(false);
			transform.position = basePosition;
			PlayerCamera.Instance.StopEffect(1);
			HUD.Instance.ShowArenaOverlay(false);
			if (!NoReset)
			{
				GM.StarManager.Add(collectablesOnEnter - GM.StarManager.CurrentScore);
				StartCoroutine(CoroutineReapear());

				// The vortex is removed from its group during the soft reset so its own ResetActor
				// doesn't run, and it is re-added afterwards.
				resetGroup.RemoveImmediate(this);
				GM.CurrentResetGroup = resetGroup;
				GM.SoftReset();
				resetGroup.ResetActors();
				GM.CurrentResetGroup = null;
				resetGroup.AddActor(this);
			}
		}
	}

	protected override void DrawIcon()
	{
		Gizmos.DrawIcon(transform.position, "PlayerZoneIcon.png");
	}

	// COROUTINES
	IEnumerator Coroutine_WaitForSplasher()
	{
		while (!splasher.Rescued && !splasher.Dead)
			yield return null;

		if (splasher.Rescued)
		{
			if (!splasher.AlreadySaved)
				GameAchievements.Instance.Check_26();
			splasher.NoReset = true;
			// Adds the stars gained inside plus the splasher's count, e.g. entered at 30, now at
			// 42, splasher worth 5, gives 17.
			GameActor.GM.StarManager.AddToLevelScore(GameActor.GM.StarManager.CurrentScore - collectablesOnEnter + splasher.GetCollectableCount());
		}
		vortexAnimation.Play("Appear");
		AudioManager.Instance.PlayFX(GD.SoundData.VortexOpen);
	}
	IEnumerator Coroutine_ExitAtReset()
	{
		// Places the player at the vortex with scale zero, then grows and spins it back over 0.5
		// s.
		yield return new WaitForEndOfFrame();
		PlayerController.Instance.DisplayCanon(false);
		PlayerController.Instance.TeleportTo(transform.position);
		PlayerCamera.Instance.InstantFocusTarget(false);
		PlayerController.Instance.transform.localScale = Vector3.zero;
		vortexAnimation.Play("Out");
		AudioManager.Instance.PlayFX(GD.SoundData.VortexOpen);

		float elapsedTime = 0, ratio = 0;
		const float MaxTime = 0.5f;
		while (elapsedTime != MaxTime)
		{
			elapsedTime = Mathf.Min(elapsedTime + Time.deltaTime, MaxTime);
			ratio = elapsedTime / MaxTime;
			PlayerController.Instance.transform.localScale = Vector3.one * ratio;
			PlayerController.Instance.transform.localEulerAngles = Vector3.forward * 360f * ratio;
			yield return null;
		}

		PlayerController.Instance.transform.localEulerAngles = Vector3.zero;
		PlayerController.Instance.DisplayCanon(true);

		if (splasher.Rescued)
			NoReset = true;
		else
			StartCoroutine(CoroutineReapear());
	}
	IEnumerator CoroutineReapear()
	{
		// WAIT for player to pass by
		float elapsedTime = 0f;
		// The timer restarts whenever the player is within ReapearRadius, so 0.5 s without
		// interruption away from the vortex is needed.
		while (elapsedTime < 0.5f)
		{
			if (Vector3.Distance(PlayerController.Instance.BoxCenter, transform.position) < ReapearRadius)
				elapsedTime = 0f;
			else elapsedTime += Time.deltaTime;
			yield return null;
		}

		vortexAnimation.Play("Appear");
		AudioManager.Instance.PlayFX(GD.SoundData.VortexOpen);

		coroutineHelp = StartCoroutine(Coroutine_Help());
	}
	public void UnfreezePlayer()
	{
		GameManager.LockControl = LockControlType.None;
		if(!playerIn)
		{
			PlayerController.Instance.Velocity = inEject ? destination.up * GD.CommonEnemyData.VortexEjectionSpeed : Vector3.zero;
			Instance = this;
		}
		else
		{
			PlayerController.Instance.Velocity = outEject ? transform.up * GD.CommonEnemyData.VortexEjectionSpeed : Vector3.zero;
			Instance = null;
		}
		// Faces the player along the ejection's x direction; Mathf.Sign(0) returns 1, so a zero
		// velocity faces right.
		PlayerController.Instance.LastOrientation = Mathf.Sign(PlayerController.Instance.Velocity.x);
	}
	public void ActivateCollider()
	{
		Collider.enabled = true;
	}
	IEnumerator Coroutine_Help()
	{
		// The first wait is random between 0 and 2 s for autoOpen, otherwise 2 s. The loop then
		// never ends on its own; only StopCoroutine on entry or StopAllCoroutines on reset halts
		// it.
		yield return new WaitForSeconds(autoOpen ? Random.Range(0f, 2f) : 2f);

		while (true)
		{
			yield return new WaitForSeconds(GD.Splasherdata.HelpDelay);

			GD.Splasherdata.CallFxVortex.Play(transform.position);
		}
	}
}
