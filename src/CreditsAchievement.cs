/*
 * Unlocks achievement 6 and logs when its generic trigger fires; reset does nothing.
 */
using UnityEngine;

public class CreditsAchievement : GameActor {


	override public void ResetActor() {
	}

	override public void OnGenericTriggerEnter() {
		GameAchievements.Instance.UnlockAchievement(6);
		Debug.Log("credits");
	}
}
