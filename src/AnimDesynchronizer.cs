/*
 * On Start, plays animName on every child Animator from a random normalized time, offsetting their
 * cycles.
 */
using UnityEngine;

public class AnimDesynchronizer : MonoBehaviour
{
	public string animName = "Idle";

	void Start ()
	{
		Animator[] anims = GetComponentsInChildren<Animator>();
		foreach(Animator an in anims)
		{
			an.Play(animName, 0, Random.Range(0f, 1f));
		}
	}
	
}
