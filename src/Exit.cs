/*
 * Ends the level when its trigger is entered. It plays the end sound, freezes controls and starts
 * a coroutine that marks the current level finished. In non-speedrun, non-time-attack modes that
 * coroutine also saves the score, unlocks the next level, raises the saved progression and, in
 * Standard mode, checks achievements and saves. It then loads the next scene. In a chrono mode it
 * shows the chrono end screen instead and skips the scene load. Start publishes the component in
 * Instance so FinishLine can end the level through it, and resets MustSaveProgression, which is
 * read when the level ends.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class Exit : GameActor {
	public Trigger doorTrigger;
	public static Exit Instance;
	public static GameProgression MustSaveProgression;
	private Coroutine endLevel;

	#region GameActor

	override public void ResetActor() { }

	override protected void Start() {
		base.Start();
		Instance = this;
		MustSaveProgression = GameProgression.None;
	}

	/// <summary>
	/// Becomes true once the end coroutine is started and is never cleared in this class, so every
	/// later trigger entry is ignored.
	/// </summary>
	public bool LevelEnded => endLevel != null;

	void OnTriggerEnter(Collider col) {
		if (LevelEnded) return;
		GameActor.GM.AudioManager.PlayFX(GameActor.GD.HUDData.sfx_chronoEnd);
		// In a chrono mode the end screen appears after a one-second delay, and
		// CoroutineEndLevel(false) records the results without calling ExitLevel.
		if (ChronoHUD.IsInAChronoMode) {
			StartCoroutine(CoroutineShowEndScreen());
			endLevel = StartCoroutine(CoroutineEndLevel(false));
		}
		else {
			GameManager.CutsceneEffect = false;
			endLevel = StartCoroutine(CoroutineEndLevel());
		}
		GameManager.LockControl = LockControlType.FreezeAll;
		GameManager.CutsceneEffect = true;

		// Outside time attack a linked door trigger is fired and the player is pushed 4 units to
		// the right.
		if (GameManager.Mode != GameMode.TimeAttack) {
			if (doorTrigger) {
				doorTrigger.OnGenericTriggerEnter();
				PlayerController.Instance.transform.position += Vector3.right * 4;
			}
		}
	}

	IEnumerator CoroutineShowEndScreen() {
		ChronoHUD.Instance.RoundChronoValue();
		yield return new WaitForSeconds(1);
		ChronoHUD.Instance.ShowEndScreen();
	}

	public void ExitLevel() {
		// Selfish speedrun loads the next build index directly; every other mode passes -1 with
		// the opposite pair of flags.
		if (GameManager.Mode == GameMode.SpeedrunSelfish)
			HUD.Instance.LoadSceneWithRitual(SceneManager.GetActiveScene().buildIndex + 1, true, false);
		else
			HUD.Instance.LoadSceneWithRitual(-1, false, true);
	}

	IEnumerator CoroutineEndLevel(bool exit = true) {
		yield return new WaitForEndOfFrame();

		GameActor.GD.CurrentLevelData.State = HubDoorState.Finished;
		if (GameManager.Mode != GameMode.SpeedrunSelfish && GameManager.Mode != GameMode.TimeAttack) {
			GameActor.GM.VictimManager.SaveScore();

			if (!Hub.IsLastLevelLoaded) {
				string nextSceneName = GameActor.GD.GetNextSceneName();
				LevelData nextLevelData = GameActor.GD.GetLevelData(nextSceneName);
				// Only a locked next level is unlocked and recorded in Hub.UnlockingLevel; an
				// already unlocked or finished level is left unchanged.
				if (nextLevelData.State == HubDoorState.Locked) {
					nextLevelData.State = HubDoorState.Unlocked;
					Hub.UnlockingLevel = nextSceneName;
				}
			}
			// Progression only moves forward: a MustSaveProgression lower than the saved value
			// never overwrites it.
			if (MustSaveProgression != GameProgression.None && GameActor.GD.CurrentPlayerData.Progression < MustSaveProgression) {
				GameActor.GD.CurrentPlayerData.Progression = MustSaveProgression;
			}
			if (GameManager.Mode == GameMode.Standard) {
				GameAchievements.Instance.Check_01();
				GameAchievements.Instance.Check_02();
				GameAchievements.Instance.Check_05();
				GameAchievements.Instance.Check_30();
				GameAchievements.Instance.Check_31();
				// After SaveGame the following loop polls waitingToSaveGame once per frame, so
				// ExitLevel runs only when the save has completed.
				GameActor.GM.SaveGame();
				//wait for the game to pseudo save
				while (GameActor.GM.waitingToSaveGame) yield return null;
			}
		}

		if (exit) ExitLevel();
	}

	#endregion
	#region GenericTrigger interface

	/// <summary>
	/// Passes a null collider, which works because OnTriggerEnter never reads its argument.
	/// </summary>
	public override void OnGenericTriggerEnter() {
		OnTriggerEnter(null);
	}

	#endregion
}
