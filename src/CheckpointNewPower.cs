/*
 * Checkpoint that gives the player a paint power. One frame after Start it checks whether the
 * player's machine already has that power. If it does, it hides the beam, notifies clients and
 * marks no-reset actors at once; otherwise it shows the matching capsule sprite. Reaching it
 * freezes input and physics, snaps the player to the ground, sets the progression to save, grants
 * the power, fades a music layer and fires a power explosion at the reward point.
 */
using UnityEngine;
using System.Collections;

public class CheckpointNewPower : Checkpoint
{
	public enum PaintPower
	{
		Water,
		Sticky,
		Bouncy,
		Speedink,
		Antiwater
	}

	public PaintPower power;

	private Transform beam;
	private bool givePower = true;

	protected override void Start()
	{
		base.Start();
		StartCoroutine(CoroutineEnablePower());
	}
	IEnumerator CoroutineEnablePower()
	{
		yield return new WaitForEndOfFrame();
		// Speedink and Antiwater have no case, so givePower stays true for them.
		switch (power)
		{
			case PaintPower.Water:
				givePower = !PlayerController.Instance.Machine.water;
				break;
			case PaintPower.Sticky:
				givePower = !PlayerController.Instance.Machine.stickyPaint;
				break;
			case PaintPower.Bouncy:
				givePower = !PlayerController.Instance.Machine.bouncyPaint;
				break;
		}

		beam = transform.FindChild("Visual");

		if (givePower)
		{
			// Water gets WaterCaps, Sticky gets StickyCaps, and any other power gets BouncyCaps.
			beam.FindChild("Capsule").GetComponent<SpriteRenderer>().sprite = power == PaintPower.Water ?
				PlayerController.Instance.CD.WaterCaps :
				power == PaintPower.Sticky ? PlayerController.Instance.CD.StickyCaps :
				PlayerController.Instance.CD.BouncyCaps;
		}
		else
		{
			beam.gameObject.SetActive(false);
			RawNotifyClients();
			NotifyNoResets();
		}
	}
	public override int GetCollectableCount()
	{
		return 20;
	}
	protected override void NotifyClients()
	{
		base.NotifyClients();
		if (!givePower)
			return;

		StartCoroutine(CoroutineGivePower());
	}

	IEnumerator CoroutineGivePower()
	{
		GameManager.LockControl = LockControlType.NoInputNoPhysics;
		PlayerController.Instance.SnapToGround(transform.position.x);
		beam.gameObject.SetActive(false);
		GM.AudioManager.MuteLayers(0f);
		GM.AudioManager.PlayFX(GD.SoundData.PowerPlug);

		// Stays Water unless Sticky or Bouncy replaces it; used for the explosion's paint.
		PaintType newPaint = PaintType.Water;

		switch (power)
		{
			case PaintPower.Water:
				Exit.MustSaveProgression = GameProgression.Water;
				PlayerController.Instance.GetWaterPower();
				// Fades MUSIC1 from its current volume to 0 for Water and Sticky; Bouncy fades
				// MUSIC2 instead.
				GM.AudioManager.VolumeFade(MusicLayerID.MUSIC1, GM.AudioManager.GetVolumeofSet(MusicLayerID.MUSIC1), 0f);
				GM.AudioManager.SaveLayers();
				break;
			case PaintPower.Sticky:
				newPaint = PaintType.StickyPaint;
				Exit.MustSaveProgression = GameProgression.Stickink;
				PlayerController.Instance.GetStickyPower();
				GM.AudioManager.VolumeFade(MusicLayerID.MUSIC1, GM.AudioManager.GetVolumeofSet(MusicLayerID.MUSIC1), 0f);
				GM.AudioManager.SaveLayers();
				break;
			case PaintPower.Bouncy:
				newPaint = PaintType.BouncyPaint;
				Exit.MustSaveProgression = GameProgression.Bouncink;
				PlayerController.Instance.GetBouncyPower();
				GM.AudioManager.VolumeFade(MusicLayerID.MUSIC2, GM.AudioManager.GetVolumeofSet(MusicLayerID.MUSIC2), 0f);
				GM.AudioManager.SaveLayers();
				break;
		}

		GM.AudioManager.SaveLayers();
		yield return new WaitForEndOfFrame();
		Essence.PowerExplosion(40, PlayerController.Instance.RewardTransform.position, 120, newPaint);
	}
}
