/*
 * A checkpoint that toggles the player's control lock when notified. If a different lock is set,
 * it applies lockType, zeroes the player's velocity, freezes animation for FreezeAll and can
 * teleport the player to PlayerPosition. If the same lock is already set, it releases it instead.
 * It acts as a real checkpoint only when isCheckpoint is set.
 */
using UnityEngine;

public class LockControlTrigger : Checkpoint
{
	#region fields
	public LockControlType lockType;
	public bool teleportPlayer;	
	public bool isCheckpoint;
	[Header("A1 Special case")]
	public bool A1SpecialCase;
	public bool instantCameraFocus = true;
	public bool cutsceneEffect = true;
	#endregion

	#region overrides
	public override void ResetActor()
	{
		base.ResetActor();
		forceTrigger = false;
        // A reset releases any lock unless ArenaVortex.ResetAtVortex is set.
        if (GameManager.LockControl != LockControlType.None && !ArenaVortex.ResetAtVortex)
            GameManager.LockControl = LockControlType.None;
	}
	protected override void Start ()
	{
		// Set before base.Start so the base setup sees the trigger as having no visual.
		visual = false;
		base.Start();
	}
	protected override void NotifyClients ()
	{
		base.NotifyClients ();
		// In TimeAttack and SpeedrunSelfish an A1SpecialCase trigger still notifies clients but
		// leaves control untouched.
		if(A1SpecialCase && (GameManager.Mode == GameMode.TimeAttack || GameManager.Mode == GameMode.SpeedrunSelfish))
			return;
		
		LockControl();
	}
	#endregion

	#region methods
	protected virtual void LockControl()
	{
		// cutsceneEffect applies only while the lock changes, and is set back to true afterward.
		GameManager.CutsceneEffect = cutsceneEffect;
		if (GameManager.LockControl != lockType)
		{			
			GameManager.LockControl = lockType;
			PlayerController.Instance.Velocity = Vector3.zero;
			if (lockType == LockControlType.FreezeAll)
				PlayerController.Instance.FreezeAnim(true);
			if (teleportPlayer)
			{
				PlayerController.Instance.TeleportTo(PlayerPosition);
				// The player faces along the sign of this trigger's right axis.
				PlayerController.Instance.SetDirection(transform.right.x);
				if (instantCameraFocus)
					PlayerCamera.Instance.InstantFocusTarget(false);
			}
		}
		else
		{
			// Reached when this lock type is already set, so the same trigger acts as its own
			// release.
			GameManager.LockControl = LockControlType.None;
			PlayerController.Instance.FreezeAnim(false);
		}
		GameManager.CutsceneEffect = true;
	}
	protected override void Validate ()
	{
		if(isCheckpoint)
			base.Validate();
	}
	#endregion
}
