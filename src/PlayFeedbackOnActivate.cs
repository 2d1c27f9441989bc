/*
 * Plays a feedback at this object when ActivationTrigger switches it on or off. Before a
 * deactivation, it also frees the player if the player is parented to this object.
 */
using UnityEngine;
using System.Collections;

public class PlayFeedbackOnActivate : MonoBehaviour 
{
	public Feedback activateFeedback;
	public Feedback deactivateFeedback;

	#region methods
	void Awake () 
	{
		StartCoroutine(Coroutine_Enable());
	}
	IEnumerator Coroutine_Enable()
	{
		yield return new WaitForEndOfFrame();
	}
	public void OnActivate(bool active)
	{
		if( active == false)
		{
			// The player is unparented first so deactivating this object does not also deactivate
			// the player.
			if (PlayerController.Instance.transform.parent == transform)
				PlayerController.Instance.transform.parent = null;
			
			if (deactivateFeedback != null)
				deactivateFeedback.Play(transform.position, null, true, false);
		}
		else
		{
			if (activateFeedback != null)
				activateFeedback.Play(transform.position, null, true, false);
		}
	}
	#endregion
}
