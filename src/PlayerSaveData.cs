/*
 * Whole save record: one LevelData per level, the options, and campaign progression kept apart for
 * normal play and speedruns. Speedrun results are read from the last level's entry, whose times
 * and personal bests cover the full run. The medal methods pair each level with the
 * LevelMetaDataList entry of the same index, then add the three speedrun modes. IsSpeedrunLegit
 * checks the last run's splits across every level.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerSaveData {

	public LevelData[] LevelDataList;
	public OptionsData Options;

	public PlayerSaveData () {
		// Always LevelCount entries, each with splasher arrays sized at construction.
		LevelDataList = new LevelData[LevelData.LevelCount];
		for (int i = 0; i < LevelData.LevelCount; i++) {
			LevelDataList[i] = new LevelData();
		}
		Options = new OptionsData();
	}


	public GameProgression Progression {
		get {
			// Same mode rule as LevelData.State: TimeAttack and below use the normal copy.
			if (GameManager.Mode <= GameMode.TimeAttack)
				return ActualProgression;
			else
				return SpeedrunProgression;
		}
		set {
			if (GameManager.Mode <= GameMode.TimeAttack)
				ActualProgression = value;
			else
				SpeedrunProgression = value;
		}
	}
	public GameProgression ActualProgression = GameProgression.None;
	GameProgression SpeedrunProgression = GameProgression.None;

	public void ReinitSpeedrunProgression() {
		// Resets speedrun progression and each level's speedrun door state and splashers;
		// normal-play data is untouched.
		SpeedrunProgression = GameProgression.None;
		foreach (LevelData l in LevelDataList) {
			l.ReinitSpeedrunData();
		}
	}

	public void ValidateAllPersonnalBests(GameMode mode) {
		foreach (LevelData l in LevelDataList) {
			// Copies each level's current times into that mode's personal best block; the
			// Unvalidate method below resets those blocks to float.MaxValue.
			l.ValidatePersonnalBests(mode);
		}
	}
	public void UnvalidateAllPersonnalBests(GameMode mode) {
		foreach (LevelData l in LevelDataList) {
			l.UnvalidatePersonnalBests(mode);
		}
	}

	public LevelData GetLevelData(int levelIndex) {
		return LevelDataList[levelIndex];
	}

	public float GetPersonalBestInSpeedrunMode(GameMode mode) {
		// Speedrun personal bests and run time come from the final level's last checkpoint.
		return LevelDataList[LevelDataList.Length - 1].GetPersonalBest(mode);
	}

	public float GetSpeedrunTime () {
		return LevelDataList[LevelDataList.Length - 1].GetLevelTime();
	}

	public int GetMedalCount () {
		int res = 0;
		for (int i = 0; i < LevelDataList.Length; i++) {
			// Sums the medals' integer values rather than counting them.
			res += (int)GameData.Instance.LevelMetaDataList[i].GetMatchingMedal(LevelDataList[i].GetPersonalBest(GameMode.TimeAttack));
		}
		res += (int)GameData.Instance.GetSpeedrunMetaData(GameMode.SpeedrunAny).GetMatchingMedal(GetPersonalBestInSpeedrunMode(GameMode.SpeedrunAny));
		res += (int)GameData.Instance.GetSpeedrunMetaData(GameMode.SpeedrunFull).GetMatchingMedal(GetPersonalBestInSpeedrunMode(GameMode.SpeedrunFull));
		res += (int)GameData.Instance.GetSpeedrunMetaData(GameMode.SpeedrunSelfish).GetMatchingMedal(GetPersonalBestInSpeedrunMode(GameMode.SpeedrunSelfish));
		return res;
	}

	public int GetBronzeMedalCounts () {
		int res = 0;
		for (int i = 0; i < LevelDataList.Length; i++) {
			// (int)Clamp01(x) is 1 only when x is at least 1, so this counts entries whose medal
			// value is at least 1.
			res += (int)Mathf.Clamp01((float)GameData.Instance.LevelMetaDataList[i].GetMatchingMedal(LevelDataList[i].GetPersonalBest(GameMode.TimeAttack)));
		}
		res += (int)Mathf.Clamp01((float)GameData.Instance.GetSpeedrunMetaData(GameMode.SpeedrunAny).GetMatchingMedal(GetPersonalBestInSpeedrunMode(GameMode.SpeedrunAny)));
		res += (int)Mathf.Clamp01((float)GameData.Instance.GetSpeedrunMetaData(GameMode.SpeedrunFull).GetMatchingMedal(GetPersonalBestInSpeedrunMode(GameMode.SpeedrunFull)));
		res += (int)Mathf.Clamp01((float)GameData.Instance.GetSpeedrunMetaData(GameMode.SpeedrunSelfish).GetMatchingMedal(GetPersonalBestInSpeedrunMode(GameMode.SpeedrunSelfish)));
		return res;
	}

	public int GetSilverMedalCounts () {
		int res = 0;
		for (int i = 0; i < LevelDataList.Length; i++) {
			// Subtracting 1 first counts entries with a medal value of at least 2; for example,
			// value 3 gives clamp(2) = 1, and value 1 gives 0.
			res += (int)Mathf.Clamp01((float)GameData.Instance.LevelMetaDataList[i].GetMatchingMedal(LevelDataList[i].GetPersonalBest(GameMode.TimeAttack)) - 1f);
		}
		res += (int)Mathf.Clamp01((float)GameData.Instance.GetSpeedrunMetaData(GameMode.SpeedrunAny).GetMatchingMedal(GetPersonalBestInSpeedrunMode(GameMode.SpeedrunAny)) - 1f);
		res += (int)Mathf.Clamp01((float)GameData.Instance.GetSpeedrunMetaData(GameMode.SpeedrunFull).GetMatchingMedal(GetPersonalBestInSpeedrunMode(GameMode.SpeedrunFull)) - 1f);
		res += (int)Mathf.Clamp01((float)GameData.Instance.GetSpeedrunMetaData(GameMode.SpeedrunSelfish).GetMatchingMedal(GetPersonalBestInSpeedrunMode(GameMode.SpeedrunSelfish)) - 1f);
		return res;
	}

	public int GetGoldMedalCounts () {
		int res = 0;
		for (int i = 0; i < LevelDataList.Length; i++) {
			// Counts entries with a medal value of at least 3.
			res += (int)Mathf.Clamp01((float)GameData.Instance.LevelMetaDataList[i].GetMatchingMedal(LevelDataList[i].GetPersonalBest(GameMode.TimeAttack)) - 2f);
		}
		res += (int)Mathf.Clamp01((float)GameData.Instance.GetSpeedrunMetaData(GameMode.SpeedrunAny).GetMatchingMedal(GetPersonalBestInSpeedrunMode(GameMode.SpeedrunAny)) - 2f);
		res += (int)Mathf.Clamp01((float)GameData.Instance.GetSpeedrunMetaData(GameMode.SpeedrunFull).GetMatchingMedal(GetPersonalBestInSpeedrunMode(GameMode.SpeedrunFull)) - 2f);
		res += (int)Mathf.Clamp01((float)GameData.Instance.GetSpeedrunMetaData(GameMode.SpeedrunSelfish).GetMatchingMedal(GetPersonalBestInSpeedrunMode(GameMode.SpeedrunSelfish)) - 2f);
		return res;
	}

	public int GetPlatinumMedalsCounts () {
		int res = 0;
		for (int i = 0; i < LevelDataList.Length; i++) {
			// Counts entries with a medal value of at least 4.
			res += (int)Mathf.Clamp01((float)GameData.Instance.LevelMetaDataList[i].GetMatchingMedal(LevelDataList[i].GetPersonalBest(GameMode.TimeAttack)) - 3f);
		}
		res += (int)Mathf.Clamp01((float)GameData.Instance.GetSpeedrunMetaData(GameMode.SpeedrunAny).GetMatchingMedal(GetPersonalBestInSpeedrunMode(GameMode.SpeedrunAny)) - 3f);
		res += (int)Mathf.Clamp01((float)GameData.Instance.GetSpeedrunMetaData(GameMode.SpeedrunFull).GetMatchingMedal(GetPersonalBestInSpeedrunMode(GameMode.SpeedrunFull)) - 3f);
		res += (int)Mathf.Clamp01((float)GameData.Instance.GetSpeedrunMetaData(GameMode.SpeedrunSelfish).GetMatchingMedal(GetPersonalBestInSpeedrunMode(GameMode.SpeedrunSelfish)) - 3f);
		return res;
	}

	// la somme des temps par niveau correspond au temps final.
	public bool IsSpeedrunLegit() {
		float medalTime = GetSpeedrunTime();
		// A run under 1800 seconds fails at once.
		if (medalTime < 1800)
			return false;
		float n;
		float sum = 0f;
		int levelIndex = 0;
		foreach(LevelData l in LevelDataList) {
			int i = 0;
			// Times run on across levels, so slot 0 of each later level is a split unless the mode
			// is SpeedrunSelfish; for example, level 2's slot 0 time minus level 1's final time.
			// The first level always starts at slot 1.
			if (GameManager.Mode == GameMode.SpeedrunSelfish || levelIndex == 0)
				i = 1;
			levelIndex++;

			for(; i < l.CheckpointCount; i++) {
				n = l.GetTimeAtCheckpoint(i) - sum;
				if (n < 0.5f)
					return false;
				sum += n;
			}
		}
		if (sum != medalTime)
			return false;

		return true;
	}
}
