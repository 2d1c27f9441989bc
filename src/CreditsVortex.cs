/*
 * A two-way portal that exists only once the "C_Boss" level is finished: touching it freezes
 * control, shrinks and spins the player into its center, teleports them, then grows them back.
 * Whether the player is inside depends on the static Instance. UnfreezePlayer is the only method
 * that sets or clears Instance. Until it runs, control stays frozen and the vortex still treats
 * the player as being on the side they came from. The vortex moves with the player between
 * basePosition and destination, so one object serves as both entrance and exit. A reset while the
 * player is inside replays the exit spin at basePosition instead of the normal idle state.
 */
using UnityEngine;
using System.Collections;
using Rewired;
using UnityEngine.SceneManagement;

public class CreditsVortex : Trigger {
	public static CreditsVortex Instance { get; private set; }
	/// <summary>
	/// After each teleport, CoroutineReapear waits until the player's box center has stayed at
	/// least this far from the vortex for 0.5 s before the vortex reappears.
	/// </summary>
	public const int ReapearRadius = 4;
	
	[Header("References")]
	public Transform destination;
	Animator vortexAnimation;
		
	Vector3 basePosition;
	
	[Header("Options")]
	public bool inEject = true;
	public bool outEject = true;
	public bool autoOpen = true;
	
	/// <summary>
	/// True while any vortex holds the player, through Unity's implicit bool conversion of
	/// Instance.
	/// </summary>
	public static bool ResetAtVortex { get { return Instance; }}
	bool playerIn { get { return Instance == this; }}
	/// <summary>
	/// Teleport can leave the vortex at destination, so a reset first moves it back to basePosition
	/// and stops any running teleport or reappear coroutine. With the player inside, it then
	/// replays the exit. Otherwise it re-arms the trigger and idles.
	/// </summary>
	public override void ResetActor () {
		if (GameActor.GD.GetLevelData("C_Boss").State != HubDoorState.Finished)
			return;
		
		if (NoReset)
			return;
		
		base.ResetActor ();
		
		StopAllCoroutines ();
		transform.position = basePosition;
		
		if (playerIn) {
			GameManager.LockControl = LockControlType.FreezeAll;
			Collider.enabled = false;
			StartCoroutine (Coroutine_ExitAtReset ());
			AudioManager.Instance.SetInWarpzone (false);
		} else {
			Collider.enabled = true;
			vortexAnimation.Play ("On");
		}
	}

	/// <summary>
	/// Hides the vortex for the whole scene unless the boss level's ActualState is Finished.
	/// </summary>
	protected override void Awake () {
		base.Awake ();
		if (GameActor.GD.GetLevelData("C_Boss").ActualState != HubDoorState.Finished) {
			gameObject.SetActive (false);
		}
	}
	
	protected override void Start () {
		base.Start ();
		
		basePosition = transform.position;
		// Reparenting keeps destination in place when the vortex itself is moved onto it in
		// Teleport.
		destination.parent = transform.parent;
		
		// The animation object is a child of the vortex, so it follows every position change. Its
		// ParentExecuteFunction is pointed back at this game object.
		vortexAnimation = Instantiate (GameActor.GD.CommonEnemyData.VortexAnimation, transform.position, Quaternion.identity) as Animator;
		vortexAnimation.transform.parent = transform;
		vortexAnimation.GetComponent<ParentExecuteFunction>().parentObject = gameObject;
		if (autoOpen)
			vortexAnimation.Play ("On");
	}
	
	public void Open () { vortexAnimation.Play ("Appear"); }
	
	protected override bool IsColliderValid (Collider col) { return true; }
	/// <summary>
	/// The collider is disabled here so the trigger cannot fire again mid-teleport. Base clients
	/// are notified only on entry, from inside CoroutineTeleport.
	/// </summary>
	protected override void NotifyClients () {
		GameManager.LockControl = LockControlType.FreezeAll;
		Collider.enabled = false;
		StartCoroutine (CoroutineTeleport ());
	}
	IEnumerator CoroutineTeleport () {
		// The direction must be captured now, because Instance changes later and playerIn would
		// flip with it.
		bool outsideToInside = !playerIn;
		
		vortexAnimation.Play ("In");
		AudioManager.Instance.PlayFX(GameActor.GD.SoundData.VortexClose);
		
		if (outsideToInside)
			base.NotifyClients ();
		else
			GameActor.GM.CurrentResetGroup = null;
		
		PlayerCamera.Instance.PlayVortexEffect();
		float elapsedTime = 0;
		float ratio;
		// The shrink ends when the camera effect reaches Half, not on a timer. The ratio caps at 1
		// after 0.5 s and holds the player at zero scale. Example: after 0.25 s the ratio is 0.5,
		// so the scale is 0.5 and the rotation is 180°.
		while (PlayerCamera.Instance.VortexState != VortexEffectState.Half) {
			elapsedTime = Mathf.Min (elapsedTime + Time.deltaTime, 0.5f);
			ratio = elapsedTime / 0.5f;
			PlayerController.Instance.transform.position = Vector3.Lerp (PlayerController.Instance.transform.position, transform.position, ratio);
			PlayerController.Instance.transform.localScale = Vector3.one * (1 - ratio);
			PlayerController.Instance.transform.localEulerAngles = Vector3.forward * 360 * ratio;
			PlayerController.Instance.DisplayCanon (false);
			yield return null;
		}
		
		PlayerController.Instance.transform.localEulerAngles = Vector3.zero;
		AudioManager.Instance.SetInWarpzone (outsideToInside);

		Teleport ();
		
		yield return new WaitForEndOfFrame ();
		vortexAnimation.Play ("Out");
		AudioManager.Instance.PlayFX(GameActor.GD.SoundData.VortexOpen);
		
		elapsedTime = 0;
		// The exact comparison terminates because Mathf.Min clamps elapsedTime to exactly 0.5f.
		while (elapsedTime != 0.5f) {
			elapsedTime = Mathf.Min (elapsedTime + Time.deltaTime, 0.5f);
			ratio = elapsedTime / 0.5f;
			PlayerController.Instance.transform.localScale = Vector3.one * ratio;
			PlayerController.Instance.transform.localEulerAngles = Vector3.forward * 360 * ratio;
			yield return null;
		}
		
		PlayerController.Instance.transform.localEulerAngles = Vector3.zero;
		PlayerController.Instance.DisplayCanon (true);
		
		if (outsideToInside) {
			while (PlayerCamera.Instance.VortexState != VortexEffectState.Finish)
				yield return null;
		}
	}
	
	/// <summary>
	/// This runs before UnfreezePlayer, so playerIn still describes the side the player came from.
	/// On entry, the vortex jumps to destination; on exit, it returns to basePosition, so it always
	/// sits where the player arrives.
	/// </summary>
	void Teleport () {
		Essence.CollectAll ();
		if (!playerIn) {
			// go into the vortex
			PlayerController.Instance.TeleportTo (destination.position);
			PlayerCamera.Instance.InstantFocusTarget (false);
			transform.position = destination.position;
			StartCoroutine (CoroutineReapear ());
			
			PlayerCamera.Instance.PlayArenaAddEffect();
		} else {
			// request send back to outside
			PlayerController.Instance.TeleportTo (basePosition);
			PlayerCamera.Instance.InstantFocusTarget (false);
			transform.position = basePosition;
			PlayerCamera.Instance.StopEffect (1);
			StartCoroutine (CoroutineReapear ());
		}
	}

	protected override void DrawIcon () {
		Gizmos.DrawIcon (transform.position, "PlayerZoneIcon.png");
	}
	
	// stuff when reset with player inside
	IEnumerator Coroutine_ExitAtReset () {
		// ResetActor has already returned the vortex to basePosition. The player is therefore
		// placed there at zero scale and grown back with the same 0.5 s spin as a normal exit.
		yield return new WaitForEndOfFrame ();
		
		PlayerController.Instance.DisplayCanon (false);
		
		PlayerController.Instance.TeleportTo (transform.position);
		PlayerCamera.Instance.InstantFocusTarget (false);
		PlayerController.Instance.transform.localScale = Vector3.zero;
		
		vortexAnimation.Play ("Out");
		AudioManager.Instance.PlayFX(GameActor.GD.SoundData.VortexOpen);
		
		float elapsedTime = 0;
		float ratio = 0;
		while (elapsedTime != 0.5f) {
			elapsedTime = Mathf.Min (elapsedTime + Time.deltaTime, 0.5f);
			ratio = elapsedTime / 0.5f;
			PlayerController.Instance.transform.localScale = Vector3.one * ratio;
			PlayerController.Instance.transform.localEulerAngles = Vector3.forward * 360 * ratio;
			yield return null;
		}
		
		PlayerController.Instance.transform.localEulerAngles = Vector3.zero;
		PlayerController.Instance.DisplayCanon (true);
		StartCoroutine (CoroutineReapear ());
	}

	/// <summary>
	/// Each frame the player spends within ReapearRadius resets the timer to zero. Example: leaving
	/// for 0.3 s and coming back restarts the count, so the player needs 0.5 s in a row outside the
	/// radius.
	/// </summary>
	IEnumerator CoroutineReapear () {
		float elapsedTime = 0;
		while (elapsedTime < 0.5f) {
			if (Vector3.Distance (PlayerController.Instance.BoxCenter, transform.position) < ReapearRadius)
				elapsedTime = 0;
			else
				elapsedTime += Time.deltaTime;
			yield return null;
		}
		
		vortexAnimation.Play ("Appear");
		AudioManager.Instance.PlayFX(GameActor.GD.SoundData.VortexOpen);
	}
	
	/// <summary>
	/// Entering ejects along destination.up and records this vortex in Instance; leaving ejects
	/// along transform.up and clears it. With ejection off, the velocity is zero. Mathf.Sign(0)
	/// returns 1, so the player then faces right.
	/// </summary>
	public void UnfreezePlayer () {
		GameManager.LockControl = LockControlType.None;
		if (!playerIn) {
			PlayerController.Instance.Velocity = inEject ? destination.up * GameActor.GD.CommonEnemyData.VortexEjectionSpeed : Vector3.zero;
			Instance = this;
		} else {
			PlayerController.Instance.Velocity = outEject ? transform.up * GameActor.GD.CommonEnemyData.VortexEjectionSpeed : Vector3.zero;
			Instance = null;
		}
		PlayerController.Instance.LastOrientation = Mathf.Sign (PlayerController.Instance.Velocity.x);
	}
	
	/// <summary>
	/// Re-arms the trigger that NotifyClients and ResetActor disable.
	/// </summary>
	public void ActivateCollider () {
		Collider.enabled = true;
	}
}
