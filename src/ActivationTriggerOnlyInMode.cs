/*
 * Applies activation changes, including reset restores, only in the game modes listed in modes,
 * and drops them in any other mode.
 */
using UnityEngine;
using System.Linq;

public class ActivationTriggerOnlyInMode : ActivationTrigger 
{
	public GameMode[] modes;

	protected override void SetBool(int clientIndex, bool val, bool initOrReinit) 
	{
		if(modes.Contains(GameManager.Mode))
			base.SetBool(clientIndex, val, initOrReinit);
	}
}
