/*
 * Forces the player to run right at full speed while triggered. A trigger applies the configured
 * operation to the triggered flag. When the flag is true, a coroutine zeroes horizontal speed,
 * faces the player right and optionally waits standDelay. It then sets maximum run speed every
 * frame until the flag clears or another instance takes over, and finally stops horizontal
 * movement.
 */
using System.Collections;

public class ForcePlayerMove : GameActor {
	static ForcePlayerMove Instance;
	public float standDelay;
	public BoolOperation operation;

	public bool standOnlyInAir = true;

	bool triggered;

	public override void ResetActor() {
		StopAllCoroutines();
		triggered = false;
	}

	IEnumerator CoroutineMovePlayer() {
		float elapsedTime = 0;
		if (standDelay != 0) {
			PlayerController.Instance.Velocity = new UnityEngine.Vector3(0, PlayerController.Instance.Velocity.y, 0);
			PlayerController.Instance.LastOrientation = 1;
			// With standOnlyInAir the wait ends early as soon as the player is jumping or falling;
			// otherwise it lasts the full standDelay.
			while ((!standOnlyInAir || (PlayerController.Instance.State != PlayerState.Jumping && PlayerController.Instance.State != PlayerState.Falling)) && elapsedTime < standDelay) {
				elapsedTime += UnityEngine.Time.deltaTime;
				yield return null;
			}
		}

		// Instance is static, so the most recently triggered ForcePlayerMove takes control and
		// older loops end on their next frame.
		while (triggered && Instance == this) {
			PlayerController.Instance.Velocity = new UnityEngine.Vector3(PlayerController.Instance.MaxRunSpeed, PlayerController.Instance.Velocity.y, 0);
			yield return null;
		}

		PlayerController.Instance.Velocity = new UnityEngine.Vector3(0, PlayerController.Instance.Velocity.y, 0);
	}

	public override void OnGenericTriggerEnter() {
		Instance = this;
		switch (operation) {
			case BoolOperation.Switch:
				triggered = !triggered;
				break;
			case BoolOperation.ForceFALSE:
				triggered = false;
				break;
			case BoolOperation.ForceTRUE:
				triggered = true;
				break;
		}

		if (triggered)
			StartCoroutine(CoroutineMovePlayer());
	}
}
