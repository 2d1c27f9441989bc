/*
 * Receiver that toggles arena audio. The first execution plays the fight-start effect, mutes
 * layers and restarts the arena layer after 1.5 seconds. Every later execution stops that layer,
 * unmutes, applies slow motion and kills antiwaters.
 */
using UnityEngine;
using System.Collections;

public class ArenaSounds : Receiver
{
	bool isOn = false;

	Coroutine debutCoroutine;
	
	public override void ResetActor()
	{
		base.ResetActor();
		isOn = false;
	}

	protected override void Execute()
	{
		if (!isOn)
		{
			GM.AudioManager.PlayFX(GD.SoundData.SoundEffect_FightStarts,1);
			GM.AudioManager.MuteLayers(2f);
			debutCoroutine = StartCoroutine(CoroutineArenaMusicStart());
			isOn = true;
		}
		else
		{
			StopCoroutine(debutCoroutine);
			GM.AudioManager.StopLayer(MusicLayerID.ARENA);
			GM.AudioManager.UnmuteLayers(2f);
			GM.SlowMotion(1f, 0.3f);
			PaintBullet.KillAntiwaters();
		}
	}

	IEnumerator CoroutineArenaMusicStart()
	{
		yield return new WaitForSeconds(1.5f);
		GM.AudioManager.RestartLayer(MusicLayerID.ARENA);
	}
}
