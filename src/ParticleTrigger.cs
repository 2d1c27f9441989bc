/*
 * Toggles the emission of each linked particle system as a boolean trigger, and can prewarm it.
 */
using UnityEngine;

public class ParticleTrigger : BoolTrigger
{
	#region fields
	public float prewarmTime;
	#endregion

	#region methods
	protected override bool GetBool(int clientIndex) 
	{
		return toTrigger[clientIndex].GetComponent<ParticleSystem>().emission.enabled;
	}

	protected override void SetBool (int clientIndex, bool val, bool initOrReinit) 
	{
		ParticleSystem ps = toTrigger[clientIndex].GetComponent<ParticleSystem>();
		ParticleSystem.EmissionModule em = ps.emission;
		// On init or reset, particles already emitted are cleared.
		if(initOrReinit)
			ps.Clear();
		// A nonzero prewarmTime simulates that much time and restarts playback on every change,
		// not only at init.
		if(prewarmTime != 0f)
		{
			ps.Simulate(prewarmTime);
			ps.Play();
		}
		if(val)
			em.enabled = true;
		else
			em.enabled = false;
	}
	#endregion    
}
