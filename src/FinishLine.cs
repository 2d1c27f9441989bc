/*
 * In chrono modes, places a finish flag on the ground below this object and stretches the trigger
 * box from the floor up to the ceiling. When the player crosses it, it plays the flag's appear
 * animation, mutes the audio layers and ends the level through Exit. When the chrono mode does not
 * ask for a finish line, the object deactivates itself and does nothing else.
 */
using UnityEngine;

public class FinishLine : LockControlTrigger {
	private Animator flag;

	#region GameActor

	override public void ResetActor() { }

	override protected void Start() {
		if (!ChronoHUD.MustActivateFinishLine) {
			gameObject.SetActive(false);
			return;
		}
		base.Start();

		flag = Instantiate(GD.CheckpointData.ChronoVisual).GetComponent<Animator>();
		Physics.Raycast(transform.position, Vector3.up, out RaycastHit upHit, GD.RaycastMaxDist, GameManager.LM_COLLISIONS);
		Physics.Raycast(transform.position, Vector3.down, out RaycastHit downHit, GD.RaycastMaxDist, GameManager.LM_COLLISIONS);
		if (downHit.collider) {
			transform.position = downHit.point;
			flag.transform.position = downHit.point;
		} else {
			flag.transform.position = transform.position;
		}

		// The box height is the floor-to-ceiling distance between the two hits, or RaycastMaxDist
		// when nothing is found above.
		Box.size = new Vector3(colliderComponent.bounds.size.x, upHit.collider ? (upHit.point.y - downHit.point.y) : GD.RaycastMaxDist, 1);
		Box.center = new Vector3(1f, colliderComponent.bounds.size.y * 0.5f - 0.5f);
		flag.GetComponentInChildren<LineRenderer>().SetPosition(1, Vector3.up * colliderComponent.bounds.size.y);
	}

	override public int GetCollectableCount() { return 0; }

	override protected void NotifyClients() {
		base.NotifyClients();
		flag.Play("Appear");
		GM.AudioManager.MuteLayers(0.1f);
		// Relies on Exit.Start having already set Exit.Instance.
		Exit.Instance.OnGenericTriggerEnter();
	}

	#endregion
}
