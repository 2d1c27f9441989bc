/*
 * Fires this Trigger once the Chaser's top passes its height. With fakeChaserHeight it polls after
 * 0.1 s until the screen bottom is more than 2 units above it, then teleports the Chaser up to its
 * height without saving a checkpoint position.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class ChaserTrigger : Trigger
{
	public bool fakeChaserHeight;

	private bool chaserHeightFaked;

	public override void ResetActor()
	{
		base.ResetActor();

		if(checkpointPassed || NoReset) return;

		if(fakeChaserHeight)
		{
			chaserHeightFaked = false;
			StartCoroutine(Coroutine_CheckScreenBottom());
		}
	}

	protected override void Start()
	{
		base.Start();
		if(fakeChaserHeight)
			StartCoroutine(Coroutine_CheckScreenBottom());
	}

	private void LateUpdate()
	{
		if(alreadyTriggered || checkpointPassed) return;
		
		if(!alreadyTriggered)
		{
			if(Chaser.Instance.PositionY > transform.position.y)
			{
				OnGenericTriggerEnter();
				return;
			}
		}
	}

	private IEnumerator Coroutine_CheckScreenBottom()
	{
		yield return new WaitForSeconds(0.1f);

		while(!chaserHeightFaked && !alreadyTriggered)
		{
			yield return new WaitForEndOfFrame();
            if(Chaser.Instance.WorldScreenBottom - transform.position.y > 2)
			{
				Chaser.Instance.TeleportAtHeight(transform.position.y, false);
				chaserHeightFaked = true;
			}
		}
	}
}
