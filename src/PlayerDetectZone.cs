/*
 * Trigger that tracks whether the player's transform position lies inside its collider bounds and
 * raises PlayerGoes on each change. Enter and stay run the same check; the first frame inside also
 * forwards the player's box to the base trigger enter. Exit clears the flag only if the position
 * has really left the bounds.
 */
using UnityEngine;

public class PlayerDetectZone : Trigger
{
	public delegate void OnPlayerGoes(PlayerDetectZone sender);
	public event OnPlayerGoes PlayerGoes;


	private enum ZoneType
	{
		PlayerDetectZone,
		CameraZone,
		CheckPoint
	}
	ZoneType ZType;


	public override void ResetActor()
	{
		base.ResetActor();
		PlayerInside = false;
	}

	public bool PlayerInside { get; protected set; }

	protected override bool IsColliderValid(Collider col) { return true; }

	void OnTriggerStay(Collider col)
	{
		if (colliderComponent.bounds.Contains(PlayerController.Instance.transform.position))
		{
			if (!PlayerInside)
			{
				base.OnTriggerEnter(PlayerController.Instance.Box);
				SetPlayerIn(true);
			}
		}
		else
		{
			if (PlayerInside)
				SetPlayerIn(false);
		}
	}
	void OnTriggerExit()
	{
		if (PlayerInside && !colliderComponent.bounds.Contains(PlayerController.Instance.transform.position))
			SetPlayerIn(false);
	}
	protected override void OnTriggerEnter(Collider col)
	{
		OnTriggerStay(col);
	}

	protected virtual void SetPlayerIn(bool val)
	{
		PlayerInside = val;
		if (PlayerGoes != null)
			PlayerGoes(this);
	}
	protected override void DrawIcon()
	{
		Gizmos.DrawIcon(transform.position, "PlayerZoneIcon.png");
	}
}
