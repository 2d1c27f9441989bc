/*
 * Copies the collectable count from `GD.MineData` into its `ElectronicTrigger` on start, and
 * reports the same count. `LateUpdate` watches the trigger's `Destroyed` flag and plays the
 * explosion feedback once. The `destroyed` flag keeps it from repeating until `ResetActor` clears
 * it, unless `NoReset` is set.
 */
using UnityEngine;

public class Mine : GameActor {
	ElectronicTrigger electroTrigger;
	bool destroyed = false;

	public override void ResetActor() {
		if(!NoReset) {
			destroyed = false;
		}
	}

	protected override void Start() {
		base.Start();
		electroTrigger = GetComponent<ElectronicTrigger>();
		electroTrigger.CollectableCount = GD.MineData.CollectableCount;
	}

	void LateUpdate() {
		if(!destroyed && electroTrigger.Destroyed) {
			GD.FeedbackData.BulbExplode.Play(transform.position);
			destroyed = true;
		}
	}

	public override int GetCollectableCount() {
		return GD.MineData.CollectableCount;
	}
}
