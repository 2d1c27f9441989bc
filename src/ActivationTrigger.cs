/*
 * Shows or hides linked objects as a boolean trigger, and plays each object's activation feedbacks
 * just before its active state changes.
 */
using UnityEngine;
using System.Collections;

public class ActivationTrigger : BoolTrigger 
{
	#region methods
	protected override bool GetBool(int clientIndex) 
	{
		// Reads false for a missing or destroyed object; activeSelf ignores whether a parent is
		// inactive.
		return (bool)toTrigger[clientIndex] && toTrigger[clientIndex].activeSelf;
	}
	protected override void SetBool(int clientIndex, bool val, bool initOrReinit) 
	{
		StartCoroutine(CoroutineSetBool(clientIndex, val, initOrReinit));
	}
	private IEnumerator CoroutineSetBool(int clientIndex, bool val, bool initOrReinit)
	{
		// Targets holding a CameraZone switch at once, and all others wait for the end of the
		// frame.
		if(!toTrigger[clientIndex].GetComponent<CameraZone>())
			yield return new WaitForEndOfFrame();

		if(toTrigger[clientIndex])
		{
			// The true flag includes inactive children, so feedbacks are found on objects that are
			// about to be activated.
			PlayFeedbackOnActivate[] onActivate = toTrigger[clientIndex].GetComponentsInChildren<PlayFeedbackOnActivate>(true);
			foreach(PlayFeedbackOnActivate p in onActivate)
				p.OnActivate(val);

			toTrigger[clientIndex].SetActive(val);
		}
	}
	#endregion
}
