/*
 * Applies a new chase setting when the Chaser's top rises past this marker or when something
 * triggers it. It passes its speed range, delay, shake flag and an optional child destination to
 * StartChase, and may first teleport the Chaser to its height. Checkpoint passage keeps it
 * triggered across resets, and OnSetNoReset can schedule a re-trigger at the end of the reset
 * frame.
 */
using UnityEngine;
using System.Collections;

public class ChaserSpeedModifier : GameActor, CheckpointListener
{
	public float newSpeedMin = 6f;
	public float newSpeedMax = 14f;
	public float accelerationDelay = 0.5f;
	public bool allowShake = true;
	public bool triggerIsCondition;
    public bool teleportToPosition;
	public bool isCheckpoint;

	private bool triggered;
	private Transform destination;
	private bool checkpointPassed;
	private bool forceTrigger;
	
	protected override void Start()
	{
		base.Start();
		Checkpoint.Register(this);
	}

	public override void ResetActor()
	{
		StopAllCoroutines();
		// Triggers reached before a checkpoint stay consumed after a reset.
		triggered = checkpointPassed;

		if(forceTrigger)
		{
			StartCoroutine(Coroutine_ForceTrigger());
		}
	}

	private IEnumerator Coroutine_ForceTrigger()
	{
		yield return new WaitForEndOfFrame();
		OnGenericTriggerEnter();
	}

	private void Awake()
	{
		// A zero newSpeedMax plus a child makes the Chaser ease toward that child instead of
		// climbing at speed.
		if(newSpeedMax == 0f && transform.childCount > 0)
		{
			destination = transform.GetChild(0);
		}
	}

	private void Update()
	{
		if(triggered) return;
		// Only plain markers trigger themselves; a destination-less one below ReferenceHeight is
		// skipped.
		if(triggerIsCondition || isCheckpoint || teleportToPosition || (!destination && transform.position.y < Chaser.Instance.ReferenceHeight)) return;

		if(Chaser.Instance.PositionY > transform.position.y)
		{
			OnGenericTriggerEnter();
		}
	}

	public override void OnGenericTriggerEnter()
	{
		// Checkpoint markers teleport only before the chase has started.
		if((isCheckpoint && !Chaser.Instance.Started) || teleportToPosition)
		{
			Chaser.Instance.TeleportAtHeight(transform.position.y, isCheckpoint);
		}

		Chaser.Instance.WaitForPlayerMove = isCheckpoint;

		Chaser.Instance.StartChase(accelerationDelay, newSpeedMin, newSpeedMax, destination, allowShake);
		Chaser.Instance.ReferenceHeight = PlayerController.Instance.transform.position.y;
		triggered = true;
	}

	protected override void OnSetNoReset ()
	{
		base.OnSetNoReset ();

		if(!isCheckpoint && NoReset && !checkpointPassed)
			forceTrigger = true;
	}

	#region CheckpointListener implementation

	public void OnCheckpoint(Checkpoint checkpoint)
	{
		if(triggered)
			checkpointPassed = true;

		if(!isCheckpoint)
			forceTrigger = false;
	}

	#endregion
}
