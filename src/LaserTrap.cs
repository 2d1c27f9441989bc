/*
 * A laser that idles asleep: the line is drawn in the sleep colour with the sleep width pulse,
 * only the box collider is active, and it is not deadly. When the player's capsule or a collider
 * tagged Enemy or Splasher enters, `Coroutine_Trap` raises an alert for `GD.TrapDelay` seconds
 * with rising pitch. If all such colliders leave first, the alert is cancelled; otherwise
 * `Coroutine_BackToSleep` makes the laser deadly for `BackToSleepDelay` seconds and then puts it
 * back to sleep. The coroutines are started by name so that `StopCoroutine` with the same string
 * can cancel them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LaserTrap : Laser {
	public bool Sleeping { get; private set; }

	private bool trapOn;
	/// <summary>
	/// The `Sleeping` value applied by the last `SetOn`. It lets `State = On` reapply the visuals
	/// when only `Sleeping` changed.
	/// </summary>
	private bool wasSleeeping;

	private Collider lastTriggerer;
	/// <summary>
	/// Qualifying colliders currently inside the trigger. `collidersToRemove` buffers removals,
	/// because a `List` cannot be changed while it is being enumerated.
	/// </summary>
	private List<Collider> collidersInTrap;
	private List<Collider> collidersToRemove;

	protected override GameObject Get_LaserLine() {
		return GD.LaserData.LaserLine_Trap;
	}

	protected override GameObject Get_ContactParticles() {
		return GD.LaserData.ContactParticles_Trap;
	}

	protected override void Awake() {
		Sleeping = true;

		base.Awake();
	}

	/// <summary>
	/// Runs again while already `On` whenever `Sleeping` differs from the last applied value.
	/// Asleep, it plays "Off", stays silent, shows no contact particles and disables the second
	/// collider. Awake, it plays "On", starts the sound and enables the particles and both
	/// colliders.
	/// </summary>
	protected override void SetOn() {
		if(State == LaserState.On && Sleeping == wasSleeeping)
			return;

		line.enabled = true;

		if(Sleeping) {
			anim.Play("Off");
			PlaySound(false);
			contactParticles_em.enabled = false;
		}
		else {
			anim.Play("On");
			PlaySound(true);
			contactParticles_em.enabled = true;
		}

		box.enabled = true;
		doubledCol.col.enabled = !Sleeping;

		wasSleeeping = Sleeping;
	}

	/// <summary>
	/// `base.SetOff` calls the overridden `PlaySound`, so only the ray source is touched, and this
	/// class never creates an impact source.
	/// </summary>
	protected override void SetOff() {
		if(State == LaserState.Off)
			return;

		base.SetOff();
		StopTrapFXLoop();
	}

	public override bool IsDeadly { get { return State == LaserState.On && !Sleeping; } }

	#region Misc Methods
	void StopTrapFXLoop() {
		raySoundLoop.Stop();
	}

	/// <summary>
	/// Touches only the ray source, and refuses to start it while sleeping.
	/// </summary>
	protected override void PlaySound(bool yes) {
		if(yes) {
			if(Sleeping)
				return;

			raySoundLoop.Play();
		}

		else {
			raySoundLoop.Stop();
		}
	}

	/// <summary>
	/// Creates only the ray source, with no clip setup. The two coroutines configure it with
	/// `ForceSetup` before each use.
	/// </summary>
	protected override void CreateSoundLoop() {
		raySoundLoop = new GameObject(name + "_SoundLoop").AddComponent<AudioSource>();
		raySoundLoop.transform.parent = transform;
	}
	#endregion

	/// <summary>
	/// `Sleeping` is set before `base.ResetActor` so that reapplying `initialState` shows the
	/// sleeping visuals. Any running alert is then cancelled and the tracked colliders are
	/// forgotten.
	/// </summary>
	public override void ResetActor() {
		Sleeping = true;

		base.ResetActor();
		ResetLineColor();

		PlaySound(false);

		lastTriggerer = null;

		if(trapOn) {
			StopCoroutine("Coroutine_Trap");
			StopTrapFXLoop();
			ResetLineColor();
			anim.Play("Off");
			trapOn = false;
		}

		collidersInTrap.Clear();
		collidersToRemove.Clear();
	}

	protected override void Start() {
		collidersInTrap = new List<Collider>();
		collidersToRemove = new List<Collider>();

		base.Start();
		ResetLineColor();
	}

	/// <summary>
	/// Colliders that were disabled while inside are dropped through `RemoveColliderFromTrap`, so
	/// they can still end an alert.
	/// </summary>
	protected override void LateUpdate() {
		// LaserTrap.LateUpdate exécuté après LaserTrap.OnTriggerEnter.

		base.LateUpdate();

		if(collidersInTrap.Count == 0)
			return;

		foreach(Collider c in collidersInTrap) {
			if(!c.enabled) {
				collidersToRemove.Add(c);
			}
		}

		foreach(Collider c in collidersToRemove) {
			RemoveColliderFromTrap(c);
		}

		collidersToRemove.Clear();
	}

	/// <summary>
	/// Left empty, so the trap's sound is driven only by `SetOn` and its coroutines.
	/// </summary>
	protected override void LateStartSound() {
	}

	/// <summary>
	/// Ignores its argument and uses `Sleeping` to choose between the sleep width range and the
	/// normal one.
	/// </summary>
	protected override void UpdateAnimation(bool sleep = false) {
		base.UpdateAnimation(Sleeping);
	}

	protected override bool CanShowContactParticles() {
		return !Sleeping;
	}

	/// <summary>
	/// Only a sleeping trap that is `On` reacts, and not while an `activeZone` has the player
	/// inside. A collider is added once, the latest entrant becomes `lastTriggerer`, and the alert
	/// starts only if none is already running.
	/// </summary>
	void OnTriggerEnter(Collider col) {
		if(!Sleeping
			|| State == LaserState.Off
			|| (activeZone && activeZone.PlayerInside))
			return;

		if(col != PlayerController.Instance.Capsule
			&& col.tag != "Enemy"
			&& col.tag != "Splasher")
			return;

		if(!collidersInTrap.Contains(col)) {
			collidersInTrap.Add(col);
		}

		lastTriggerer = col;

		if(!trapOn) {
			StartCoroutine("Coroutine_Trap");
		}
	}

	/// <summary>
	/// Uses the same filter as `OnTriggerEnter`.
	/// </summary>
	void OnTriggerExit(Collider col) {
		if(col != PlayerController.Instance.Capsule && col.tag != "Enemy" && col.tag != "Splasher") {
			return;
		}
		if(collidersInTrap.Contains(col)) {
			RemoveColliderFromTrap(col);
		}
	}

	/// <summary>
	/// A running alert ends only when the last tracked collider leaves.
	/// </summary>
	void RemoveColliderFromTrap(Collider col) {
		collidersInTrap.Remove(col);

		if(lastTriggerer == col)
			lastTriggerer = null;

		if(trapOn && collidersInTrap.Count == 0) {
			StopCoroutine("Coroutine_Trap");
			StopTrapFXLoop();
			ResetLineColor();
			anim.Play("Off");
			trapOn = false;
		}
	}

	/// <summary>
	/// Pitch rises linearly from `minPitch` to `maxPitch` over `GD.TrapDelay`; with a 2 s delay it
	/// is halfway after 1 s. When the delay ends, the trap wakes through `Coroutine_BackToSleep`.
	/// </summary>
	IEnumerator Coroutine_Trap() {
		trapOn = true;
		anim.Play("Trap");
		line.SetColors(GD.LaserData.SleepColorAlerted, GD.LaserData.SleepColorAlerted);

		GD.SoundData.SoundEffect_Trap.ForceSetup(raySoundLoop, -1f);

		float elapsedTime = 0f;

		while(elapsedTime < GD.TrapDelay) {
			elapsedTime += Time.deltaTime;
			raySoundLoop.pitch = Mathf.Lerp(GD.SoundData.SoundEffect_Trap.minPitch, GD.SoundData.SoundEffect_Trap.maxPitch, elapsedTime / GD.TrapDelay);
			yield return null;
		}

		ResetLineColor();

		trapOn = false;

		StartCoroutine("Coroutine_BackToSleep");
	}

	void ResetLineColor() {
		line.SetColors(GD.LaserData.SleepColor, GD.LaserData.SleepColor);
	}

	IEnumerator Coroutine_BackToSleep() {
		line.SetColors(Color.white, Color.white);

		// Clearing `Sleeping` before `State = On` makes `SetOn` reapply the awake visuals, even
		// though `State` is already `On`.
		Sleeping = false;

		StopTrapFXLoop();
		GD.LaserData.TrapBlastSound.ForceSetup(raySoundLoop, -1f);

		State = LaserState.On;

		// Only a wake caused by the player's capsule can unlock the achievement.
		if(lastTriggerer == PlayerController.Instance.Capsule) {
			lastTriggerer = null;

			// La ligne est mise à jour une fois par frame (LateUpdate), pour eviter déclenchement d'hunt si le raycast va toucher le joueur
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			if(PlayerController.Instance.State != PlayerState.Dead) {
				GameAchievements.Instance.UnlockAchievement(SteamIDs.HUNT_THE_HUNTER);
				Debug.Log("HUNT");
			}
		}


		yield return new WaitForSeconds(GD.LaserData.BackToSleepDelay);

		// Setting `Sleeping` back and assigning `On` again makes `SetOn` switch to the sleep
		// visuals.
		Sleeping = true;
		State = LaserState.On;
		ResetLineColor();
	}
}
