/*
 * Per-level save record that keeps door state and rescued splashers apart for normal play and
 * speedruns, along with personal best and current times per checkpoint. State and RescuedSplashers
 * pick a copy by GameManager.Mode. SetCheckpointCount must run before the time methods, since it
 * allocates currentTimes and, once, the personal best table.
 */
using System;

[Serializable]
public class LevelData {

	public const int LevelCount = 22;
	public const int ModeCount = 4;

	public HubDoorState ActualState; HubDoorState SpeedrunState;

	public bool[] ActualRescuedSplashers;
	bool[] SpeedrunRescuedSplashers;


	// Directly written in the LEVEL files
	public float[] PersonalBestTimes;
	public int CheckpointCount;

	// Fields for current level
	float[] currentTimes;

	public LevelData () {
		ActualRescuedSplashers = new bool[VictimeManager.SplasherCount];
		SpeedrunRescuedSplashers = new bool[VictimeManager.SplasherCount];
		for (int i = 0; i < VictimeManager.SplasherCount; i++) {
			ActualRescuedSplashers[i] = false;
			SpeedrunRescuedSplashers[i] = false;
		}
	}

	/// <summary>
	/// Modes at or below TimeAttack use the Actual fields, and all later modes use the Speedrun
	/// fields.
	/// </summary>
	public HubDoorState State {
		get {
			if (GameManager.Mode <= GameMode.TimeAttack)
				return ActualState;
			else
				return SpeedrunState;
		}
		set {
			if (GameManager.Mode <= GameMode.TimeAttack)
				ActualState = value;
			else
				SpeedrunState = value;
		}
	}

	public bool[] RescuedSplashers {
		get {
			// Also returns the normal copy once Hub.IsSpeedrunFinished, a case the setter does not
			// check.
			if (GameManager.Mode <= GameMode.TimeAttack || Hub.IsSpeedrunFinished)
				return ActualRescuedSplashers;
			else
				return SpeedrunRescuedSplashers;
		}
		set {
			if (GameManager.Mode <= GameMode.TimeAttack)
				ActualRescuedSplashers = value;
			else
				SpeedrunRescuedSplashers = value;
		}
	}


	public void ReinitSpeedrunData() {
		SpeedrunState = HubDoorState.Locked;
		for (int i = 0; i < VictimeManager.SplasherCount; i++) {
			SpeedrunRescuedSplashers[i] = false;
		}
	}


	public void ReinitCurrentTimes() {
		// A finished level keeps its times outside TimeAttack; otherwise every slot returns to
		// float.MaxValue so checkpoints can be written again.
		if (State == HubDoorState.Finished && GameManager.Mode != GameMode.TimeAttack)
			return;
		for(int i = 0; i < currentTimes.Length; i++) {
			currentTimes[i] = float.MaxValue;
		}
	}

	public void SetCheckpointCount(int _checkpointCount) {
		if (currentTimes == null) {
			currentTimes = new float[_checkpointCount + 1];
		}
		if (CheckpointCount != 0)
			return;
		// One slot more than given: 3 gives CheckpointCount 4 and 16 personal best slots, one
		// block of 4 per mode. A nonzero count means the table already exists.
		CheckpointCount = _checkpointCount + 1;
		PersonalBestTimes = new float[ModeCount * CheckpointCount];
		for(int i = 0; i < PersonalBestTimes.Length; i++) {
			PersonalBestTimes[i] = float.MaxValue;
		}
	}


	public void ValidatePersonnalBests(GameMode mode) {
		for (int i = 0; i < CheckpointCount; i++) {
			if (currentTimes != null)
				PersonalBestTimes[((int)mode - 1) * CheckpointCount + i] = currentTimes[i];
		}
	}

	public void UnvalidatePersonnalBests(GameMode mode) {
		for (int i = 0; i < CheckpointCount; i++) {
			PersonalBestTimes[((int)mode - 1) * CheckpointCount + i] = float.MaxValue;
		}
	}

	public float GetPersonalBest(GameMode mode) {
		if (CheckpointCount == 0)
			return float.MaxValue;
		return GetPersonalBestAtCheckpoint (mode, CheckpointCount - 1);
	}

	public float GetPersonalBestAtCheckpoint(GameMode mode, int chekpointIndex) {
		return PersonalBestTimes[((int)mode - 1) * CheckpointCount + chekpointIndex];
	}

	// from zero
	public float GetPBDelta(GameMode mode) {
		return GetPBDeltaAtCheckpoint (mode, CheckpointCount - 1);
	}

	public float GetPBDeltaAtCheckpoint(GameMode mode, int chekpointIndex) {
		var pb = GetPersonalBestAtCheckpoint(mode, chekpointIndex);
		// No record gives 0; a negative result means the current run is ahead.
		if (pb == float.MaxValue)
			return 0;
		return currentTimes [chekpointIndex] - GetPersonalBestAtCheckpoint(mode, chekpointIndex);
	}

	public float GetLevelTime() {
		return GetTimeAtCheckpoint (CheckpointCount - 1);
	}
	public void SetLevelTime(float time) {
		SetTimeAtCheckpoint (CheckpointCount - 1, time);
	}


	public void SetTimeAtCheckpoint(int chekpointIndex, float time) {
		// Only a slot at float.MaxValue accepts a time, so a freshly allocated array of zeros
		// needs ReinitCurrentTimes before any time is recorded.
		if (currentTimes[chekpointIndex] != float.MaxValue)
			return;
		currentTimes[chekpointIndex] = time;
	}

	public float GetTimeAtCheckpoint(int chekpointIndex) {
		return currentTimes[chekpointIndex];
	}

	public int GetRescuedSplashersCount() {
		int res = 0;
		foreach(bool b in RescuedSplashers) {
			if (b)
				res++;
		}
		return res;
	}


	// les temps ne sont pas en dessous du reactiontime minimum (0.5);
	// la somme des temps par checkpoints correspond au temps final.
	public bool IsTimeAttackLegit() {
		float lastTime = GetLevelTime();
		if (lastTime < 50)
			return false;

		float n;
		float sum = 0f;
		// Times are cumulative, so each split is a checkpoint time minus the one before, starting
		// from slot 1; for example, 20, 45 and 60 give splits of 20, 25 and 15. A run under 50
		// seconds, or one with a single checkpoint, fails.
		for (int i = 1; i < CheckpointCount; i++) {
			n = currentTimes[i] - sum;
			if (n < 0.5f)
				return false;
			sum += n;
		}
		if (sum != lastTime)
			return false;

		return true;
	}
}
