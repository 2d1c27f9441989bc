/*
 * Receiver that, on execution, plays a configured state on each listed object's Animator; on
 * reset, unless NoReset is set, active objects return to their start state.
 */
using UnityEngine;

[System.Serializable]
public class AnimationSet
{
	public GameObject toAnimate;
	public string anim;
	public string startAnim;
	public int layer = 0;
}

public class Animate : Receiver
{
	public AnimationSet[] animSets;
	
	public override void ResetActor()
	{
		base.ResetActor();
		if (NoReset)
			return;
		
		foreach (AnimationSet set in animSets)
		{
			if (set.toAnimate.activeSelf)
				set.toAnimate.GetComponent<Animator>().Play(set.startAnim, set.layer);
		}
	}

	protected override void Execute()
	{
		foreach (AnimationSet set in animSets)
		{
			set.toAnimate.GetComponent<Animator>().Play(set.anim, set.layer);
		}
	}
}
