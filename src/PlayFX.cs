/*
 * Receiver that plays a feedback effect at its position, optionally parented and rotated with it.
 * With fxDurationFromTween, the effect lasts as long as the first tweener of the parent
 * HOTweenComponent. While that tween moves upward, it pins a player just below to the object's
 * height. When the tween completes, it plays the arrival effect, stops particles and sound, and
 * returns the instance to the pooler after the particles' lifetime.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class PlayFX : Receiver
{
	public Feedback fx;
	public bool parentFX = true;
	public bool copyParentRotation;
	public bool fxDurationFromTween;
	
	private ParticleSystem particles;
	private FeedbackObject feedbackObj;
	private Tweener tweener;
	private bool goingUp;
	
	protected override void Execute()
	{
		if (!gameObject.activeSelf)
			return;
		feedbackObj = fx.Play(transform.position, parentFX ? transform : null, !fxDurationFromTween, copyParentRotation);

		if (feedbackObj && fxDurationFromTween)
		{
			particles = feedbackObj.GetParticleSystem();
			HOTweenComponent theTween = GetComponentInParent<HOTweenComponent>();
			tweener = theTween.generatedTweeners[0];
			goingUp = theTween.tweenDatas[0].propDatas[0].endValVector3.y > 0;
			StartCoroutine(CoroutineDestroyParticles());
		}
	}

	IEnumerator CoroutineDestroyParticles()
	{
		while (!tweener.isComplete)
		{
			if (goingUp)
			{
				// The window spans 3 units either side and 10 below, e.g. object at (0,5) and
				// player at (1,-2) puts the player at y=5.
				if (PlayerController.Instance.transform.position.x > transform.position.x - 3f && PlayerController.Instance.transform.position.x < transform.position.x + 3f)
				{
					if (PlayerController.Instance.transform.position.y < transform.position.y && PlayerController.Instance.transform.position.y > transform.position.y - 10f)
						PlayerController.Instance.Position(PlayerController.Instance.transform.position.x, transform.position.y);
				}
			}
			yield return null;
		}

		GD.FeedbackData.PlatformArrival.Play(transform.position,transform);
		particles.Stop();
		if (feedbackObj.audioSource)
			feedbackObj.audioSource.Stop();
		yield return new WaitForSeconds(particles.startLifetime + 0.1f);
		FeedbackPooler.Instance.RemoveInstance(feedbackObj, FeedbackPooler.Instance.IsPooled(fx));
	}
}
