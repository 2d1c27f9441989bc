/*
 * A projectile that flies from a destroyed ElectronicTrigger to one linked object at UnlockSpeed.
 * It bursts collectables on arrival and destroys itself, and that destruction is what lets the box
 * notify the object.
 */
using UnityEngine;

public class UnlockFeedback : GameActor 
{
	[HideInInspector]
	public Transform target;

	[HideInInspector]
	public bool GivesReward = true;

	#region Monobehavior / GameActor methods
	protected override void Start()
	{
		base.Start();
	}
	
	public override void ResetActor()
	{
		Destroy(gameObject);
	}

	void Update()
	{
		// On player death it vanishes without a reward burst.
		if(PlayerController.Instance.State == PlayerState.Dead)
		{
			Destroy(gameObject);
			return;
		}

		Vector3 toTarget = target.position - transform.position;
		// Counts as arrived within one unit; GivesReward picks UnlockCollectableCount or zero
		// essences.
		if( toTarget.magnitude < 1f )
		{
			Essence.AddExplosion(GivesReward ? GD.ElectronicTriggerData.UnlockCollectableCount : 0, transform.position, 360);
			Destroy(gameObject);
		}
		else
		{
			float deltaPos = Time.deltaTime * GD.ElectronicTriggerData.UnlockSpeed;
			// Snaps onto the target when the step would overshoot it.
			if(toTarget.magnitude < deltaPos)
				transform.position = target.position;
			else
				transform.position += deltaPos * toTarget.normalized;
		}
	}
	#endregion
}
