/*
 * A checkpoint lock that opens only after every source registered on it has fired. Each source
 * registers through OnGenericTriggerInit during first initialisation. Each later NotifyClients
 * call advances count and plays Activate until the count matches, and then notifies clients and
 * plays Unlock. A startHidden lock uses its first notification to become visible, and
 * PlayPitchedSound raises the pitch with each call.
 */
using UnityEngine;

public class MultiTrigger : Checkpoint
{
	#region fields
	public bool isCheckpoint;
	public bool startHidden;
	
	public bool progressionSounds = true;

	/// <summary>
	/// Number of sources needed, which is one less when startHidden to match the uncounted reveal.
	/// </summary>
	int activations;
	int count;
	Animator animator;
	bool skipFirstDone;
	/// <summary>
	/// Pitched sounds played since the last reset; sets how far up the pitch range the next one
	/// sits.
	/// </summary>
	int soundCount;
	#endregion
	
	#region monobehaviour / gameactor methods
	public override void ResetActor()
	{
		base.ResetActor();
		if(NoReset)
			return;

		count = 0;
		soundCount = 0;
		animator.Play("Idle");
		skipFirstDone = false;
	}
	protected override void Start()
	{
		base.Start();
		animator = Instantiate(GD.ElectronicTriggerData.Prefab_Lock, transform.position, Quaternion.identity) as Animator;
		animator.transform.parent = transform;
		if(startHidden)
		{
			animator.gameObject.SetActive(false);
			// For example, three registered sources with startHidden leave activations at 2.
			activations--;
		}
	}
	#endregion

	#region methods
	protected override void NotifyClients ()
	{
		if(startHidden && !skipFirstDone)
		{
			animator.gameObject.SetActive(true);
			skipFirstDone = true;
			return;
		}
		// Notifications that arrive while the player is dead do not advance the count.
		if(PlayerController.Instance.State != PlayerState.Dead)
			count++;
		
		// Strict equality fires the unlock once, and later calls only play Activate.
		if(count == activations)
		{
			base.NotifyClients();
			animator.Play("Unlock");
			if(progressionSounds)
				GM.AudioManager.PlayFX(GD.SoundData.SoundEffect_UnlockComplete, 2);
		}
		else
			animator.Play("Activate");
	}
	#endregion

	public void PlayPitchedSound()
	{
		if(!progressionSounds)
			return;
		GM.AudioManager.PlayFX(GD.SoundData.SoundEffect_Unlock_Short, 1);
		// Pitch runs from minPitch toward maxPitch by soundCount/activations; with activations of
		// 4 the calls sit at 0, 0.25, 0.5 and 0.75 of the range.
		GM.AudioManager.SetFxLayerPitch(1, Mathf.Lerp(GD.SoundData.SoundEffect_Unlock_Short.minPitch, GD.SoundData.SoundEffect_Unlock_Short.maxPitch, (float)soundCount/(float)activations));
		soundCount++;
	}
	public override void OnGenericTriggerInit(Trigger source)
	{
		if(firstInitialisation)
			activations++;
	}

	protected override void Validate ()
	{
		if(isCheckpoint)
			base.Validate();
	}
}
