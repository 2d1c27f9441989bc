/*
 * Base for actors that call Execute when triggered, at once or after delay seconds. Nothing
 * happens while the object is inactive in the hierarchy, and a reset cancels pending delayed
 * executions.
 */
using UnityEngine;
using System.Collections;

public abstract class Receiver : GameActor
{
	public float delay;
	
	public override void ResetActor()
	{
		StopAllCoroutines();
	}

	public override void OnGenericTriggerEnter()
	{
		if (!gameObject.activeInHierarchy)
			return;
		if (delay > 0)
		{
			StartCoroutine(Coroutine_DelayedExecution());
		}
		else
		{
			Execute();
		}
	}
	protected abstract void Execute();

	IEnumerator Coroutine_DelayedExecution()
	{
		yield return new WaitForSeconds(delay);
		Execute();
	}
}
