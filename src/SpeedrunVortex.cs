/*
 * Hub vortex trigger that starts a speedrun mode and plays a return sequence when a run ends.
 * Awake deactivates the object unless the mode is Standard or lower or the speedrun is finished,
 * and unless this vortex's mode requirement is met, then spawns the vortex Animator as a child.
 * When the trigger fires, NotifyClients freezes controls, and Coroutine_EnterSpeedrun shrinks and
 * spins the player into the vortex before switching GameManager.Mode and going to the first level.
 * ExitSpeedrun runs the reverse, growing the player back out, and UnfreezePlayer later returns
 * control. Update publishes the vortex the player stands in front of through the static
 * PlayerInFront.
 */
using UnityEngine;
using System.Collections;

public class SpeedrunVortex : Trigger
{
	public GameMode speedrunMode;

	[Header("Panels offset")]
	public Vector3 offset_ScorePanel;

	Animator vortexAnimation;
	float groundY;

	/// <summary>
	/// Backing field; assigning through PlayerInFront also passes the vortex position to the hub
	/// HUD.
	/// </summary>
	public static SpeedrunVortex plFront = null;
	public static SpeedrunVortex PlayerInFront
	{
		get
		{
			return plFront;
		}
		set
		{
			plFront = value;
			if(plFront)
			{
				// Only a non-null value sends a position, so clearing leaves the HUD with the last
				// one.
				HubHUD.Instance.playerInFrontPosition = plFront.transform.position;
			}
		}
	}

	/// <summary>
	/// Set by ExitSpeedrun and cleared again by UnfreezePlayer.
	/// </summary>
	public static bool Exiting = false;

	public override void ResetActor ()
	{
		// Same requirements as Awake; if any one fails, the reset leaves the vortex as it is.
		if(!Hub.IsSpeedrunFinished && GameManager.Mode > GameMode.Standard) return;
		if(speedrunMode == GameMode.SpeedrunAny && GameActor.GD.GetLevelData("C_Boss").State != HubDoorState.Finished) return;
		if(speedrunMode == GameMode.SpeedrunFull && GameActor.GD.GetGameRescuedSplashersCount() != GameActor.GD.GetTotalSplashersToRescueInGame()) return;

		if(!NoReset)
		{
			base.ResetActor();

			StopAllCoroutines();
			Collider.enabled = true;
			vortexAnimation.Play("On");
		}
	}

	protected override void Awake ()
	{
		// game mode and is speedrun started?
		if(!Hub.IsSpeedrunFinished && GameManager.Mode > GameMode.Standard)
		{
			gameObject.SetActive(false);
			return;
		}

		// any% requirement
		if(speedrunMode == GameMode.SpeedrunAny && GameActor.GD.GetLevelData("C_Boss").ActualState != HubDoorState.Finished)
		{
			gameObject.SetActive(false);
			return;
		}

		// full render requirement
		if(speedrunMode == GameMode.SpeedrunFull && GameActor.GD.GetGameRescuedSplashersCount() != GameActor.GD.GetTotalSplashersToRescueInGame())
		{
			gameObject.SetActive(false);
			return;
		}

		base.Awake();

		// instantiate vortex
		vortexAnimation = (Animator)Instantiate(GameActor.GD.CommonEnemyData.VortexAnimation, transform.position, Quaternion.identity);
		vortexAnimation.transform.parent = transform;
		vortexAnimation.GetComponent<ParentExecuteFunction>().parentObject = gameObject;

		// On is skipped only when the speedrun is finished and the current mode equals
		// speedrunMode, so that vortex starts without it and ExitSpeedrun plays Out.
		if(!Hub.IsSpeedrunFinished || speedrunMode != GameManager.Mode) vortexAnimation.Play("On");
	}

	protected override void Start ()
	{
		base.Start();

		RaycastHit hit;
		if(Physics.Raycast(transform.position, Vector3.down, out hit, GameActor.GD.RaycastMaxDist, GameManager.LM_COLLISIONS))
		{
			groundY = hit.point.y;
		}
	}

	protected override bool IsColliderValid (Collider col)
	{
		// Accepts every collider that reaches the trigger.
		return true;
	}

	protected override void NotifyClients ()
	{
		GameManager.LockControl = LockControlType.FreezeAll;
		// Disabling the collider stops the trigger from firing again while the entry coroutine
		// runs.
		Collider.enabled = false;

		StartCoroutine(Coroutine_EnterSpeedrun());
	}

	IEnumerator Coroutine_EnterSpeedrun ()
	{
		// close vortex
		vortexAnimation.Play("In");
		AudioManager.Instance.PlayFX(GameActor.GD.SoundData.VortexClose);
		AudioManager.SetSilence(true, 1.5f);
		PlayerCamera.Instance.PlayVortexEffectOnlyIn();

		// disable player
		float elapsedTime = 0;
		PlayerController.Instance.DisplayCanon(false);
		while(PlayerCamera.Instance.VortexState != VortexEffectState.Half)
		{
			// elapsedTime is capped at 0.5 s, so ratio runs from 0 to 1: at 0.25 s the player is
			// at half scale and turned 180 degrees, while the Lerp from the current position pulls
			// it toward the vortex centre each frame.
			elapsedTime = Mathf.Min(elapsedTime + Time.deltaTime, 0.5f);
			float ratio = elapsedTime / 0.5f;

			PlayerController.Instance.transform.position = Vector3.Lerp(PlayerController.Instance.transform.position, transform.position, ratio);
			PlayerController.Instance.transform.localScale = Vector3.one * (1 - ratio);
			PlayerController.Instance.transform.localEulerAngles = Vector3.forward * 360 * ratio;

			yield return null;
		}

		// This runs once the camera's vortex effect reports Half.
		yield return new WaitForSeconds(0.5f);

		// play story
		GameManager.Mode = speedrunMode;
		GameActor.GD.CurrentPlayerData.ReinitSpeedrunProgression();
		Hub.OldMedal = null;
		// The personal best for this mode is read before progression starts and is kept as the
		// score panel's starting reference.
		UIScorePanel.InitialPB = GameActor.GD.CurrentPlayerData.GetPersonalBestInSpeedrunMode(speedrunMode);
		Hub.GotoFirstLevel();
	}

	public void ExitSpeedrun ()
	{
		Exiting = true;
		StartCoroutine(Coroutine_ExitSpeedrun());
	}
	
	IEnumerator Coroutine_ExitSpeedrun ()
	{
		GameManager.LockControl = LockControlType.FreezeAll;
		// first wait for title animation to finish
		while(!HUD.Instance.levelTitleFinished) yield return null;

		Collider.enabled = false;
		yield return new WaitForEndOfFrame();

		// disable player
		PlayerController.Instance.DisplayCanon(false);
		PlayerController.Instance.TeleportTo(transform.position);
		PlayerCamera.Instance.OverridenTargetOffset = new Vector3(0, 1.0f, 25f);
		PlayerCamera.Instance.InstantFocusTarget(false);
		PlayerController.Instance.transform.localScale = Vector3.zero;

		// open vortex
		vortexAnimation.Play("Out");
		AudioManager.Instance.PlayFX(GameActor.GD.SoundData.VortexOpen);

		// grow player
		float elapsedTime = 0;
		// The exact comparison can end the loop because Mathf.Min clamps elapsedTime to exactly
		// 0.5 on the last step.
		while(elapsedTime != 0.5f)
		{
			elapsedTime = Mathf.Min(elapsedTime + Time.deltaTime, 0.5f);
			float ratio = elapsedTime / 0.5f;

			PlayerController.Instance.transform.localScale = Vector3.one * ratio;
			PlayerController.Instance.transform.localEulerAngles = Vector3.forward * 360 * ratio;
			
			yield return null;
		}

		PlayerCamera.Instance.OverridenTargetOffset = Vector3.zero;
		PlayerController.Instance.transform.localEulerAngles = Vector3.zero;
		// After this the coroutine waits until the player's box centre is at least 4 units from
		// the vortex before playing Appear.
		PlayerController.Instance.DisplayCanon(true);

		while(Vector3.Distance(PlayerController.Instance.BoxCenter, transform.position) < 4) yield return null;

		// play appear animation
		vortexAnimation.Play("Appear");
		AudioManager.Instance.PlayFX(GameActor.GD.SoundData.VortexOpen);
	}

	// named called by delegates on title screen animation
	public void UnfreezePlayer()
	{
		GameManager.LockControl = LockControlType.None;
		SpeedrunVortex.Exiting = false;
	}

	public void ActivateCollider()
	{
		Collider.enabled = true;
	}

	void Update()
	{
		// Together the four checks form a box: from 2 below the ground up to 2 above the vortex
		// origin, and within 4 units of it on x.
		if(PlayerController.Instance.transform.position.y >= groundY - 2) // player need to be on the ground
		{
			if(PlayerController.Instance.transform.position.y < transform.position.y + 2) // player need to be below the vortex top
			{
				if(PlayerController.Instance.transform.position.x > transform.position.x - 4) // left exclusion
				{
					if(PlayerController.Instance.transform.position.x < transform.position.x + 4) // right exclusion
					{
						PlayerInFront = this;
						return;
					}
				}
			}
		}

		// Only the vortex that set PlayerInFront clears it, so a vortex far from the player can't
		// wipe another vortex's value.
		if(PlayerInFront == this)
		{
			PlayerInFront = null;
		}
	}
}
