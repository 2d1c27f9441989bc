/*
 * Turns gameplay events into progress on platform achievements named "ACH" plus a number, through
 * the CysaTra leaderboard API. Game code calls a Check method at each event, and that method
 * either unlocks at once, adds one to a counter, or tests fields this class keeps. Some checks
 * need a setup call first: InitStuckGoombases before AddStuckGoombase and Check_20, and
 * InitGluedList before Check_23. Update must run every frame so the timers advance.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class GameAchievements {

	private const string prefixe = "ACH";
	public const int AchievementCount = 50;

	/// <summary>
	/// Named ids for UnlockAchievement, in the same "ACH" plus number numbering.
	/// </summary>
	public static class EAchievement {
		public const int ACH_TOGETHER = 4;
		public const int ACH_SMASH_ME = 13;
		public const int ACH_FRIENDLY_FIRE = 14;
	}

	/// <summary>
	/// Set by the constructor to the newest instance.
	/// </summary>
	public static GameAchievements Instance;
	private int deathCount;
	private float timeSinceRescue;
	private int juggleCount;
	private GameCharacter juggleCharacter;
	private float timeSinceJuggle;
	private List<Goombase> stuckGoombases;
	private int deadsByWind;
	private int killedByLasertrap;
	private List<Sentinel> gluedList;
	private bool jumplessLevel;
	private float timeInEquilibriumZone;
	private bool deathlessSpeedrun;

// INITIALISATION

	public GameAchievements() {
		Instance = this;
		CysaTra.Leaderboards.Achievements.UnlockedAchievementEvent += Achievements_UnlockedAchievementEvent;
	}

	public void UnlockAchievement (int id) {
		SetValueForID(id, 1, 1);
	}


	private void Achievements_UnlockedAchievementEvent (CysaTra.Leaderboards.GameAchievementData result) {
		// Each unlock the platform reports adds one to "ACH50", which completes at 46.
		IncrValueForID(AchievementCount, 46);
		Debug.Log(result.AchievementID);
		AudioManager.Instance.PlayFX(GameData.Instance.HUDData.sound_secretaire_tadaaa, 6);
	}


	/// <summary>
	/// Looks the achievement up by name and maximum, then sets its progress; a null lookup or any
	/// exception is dropped, and both numbers are cast to ushort.
	/// </summary>
	private void SetValueForID (int id, int max, int value) {
		try {
		CysaTra.Leaderboards.GameAchievementData data = CysaTra.Leaderboards.Achievements.GetAchievement(prefixe + id, (ushort)max);
		if (data != null)
			CysaTra.Leaderboards.Achievements.SetAchievementProgress(data, (ushort)value);
		} catch (Exception) {}
	}

	// (int id, int max)
	private void IncrValueForID (int id, int max) {
		try {
		// Writes the current Value plus one, with the same null and exception handling as
		// SetValueForID.
		CysaTra.Leaderboards.GameAchievementData data = CysaTra.Leaderboards.Achievements.GetAchievement(prefixe + id, (ushort)max);
		if (data != null)
			CysaTra.Leaderboards.Achievements.SetAchievementProgress(data, (ushort)(data.Value + 1));
		} catch (Exception) {}
	}

	public void ResetAchievements() {
		// Covers ACH1 to ACH50, and acts only when the Steam core exists and Steam is available.
		for (int i = 0; i < AchievementCount; i++) {
			var s = prefixe + (i + 1);
			if(CysaTra.PlatformSpecific.Steam.SteamCore.instance != null && CysaTra.PlatformSpecific.Steam.SteamCore.instance.IsSteamAvailable()) {
				CysaTra.PlatformSpecific.Steam.SteamCore.instance.RemoveAchievement(s);
				CysaTra.PlatformSpecific.Steam.SteamCore.instance.SetStat("AchievementProgress_" + s, 0);
			}
		}
	}

// UPDATE

	public void Update() {
		timeSinceRescue += Time.deltaTime;
		timeSinceJuggle += Time.deltaTime;

		// Cleared every frame, so Check_21 unlocks only when two laser trap kills fall between the
		// same two Update calls.
		killedByLasertrap = 0;

		if (Hub.IsLoaded) {
			// The player must stay in the zone for over 3 seconds without leaving; stepping out
			// resets the timer.
			if (Hub.Instance.equilibriumZone.PlayerInside) {
				timeInEquilibriumZone += Time.deltaTime;
				if (timeInEquilibriumZone > 3f)
					UnlockAchievement(33);
			} else {
				timeInEquilibriumZone = 0f;
			}
		}
	}


// CHECKS

	public void Check_01() {
		if (Hub.IsLastLevelLoaded) {
			UnlockAchievement(1);
		}
	}

	public void Check_02 () {
		if (GameManager.Mode != GameMode.Standard)
			return;
		// Standard mode only, and every splasher of the current level must be rescued.
		if (GameData.Instance.CurrentLevelData.GetRescuedSplashersCount() == VictimeManager.SplasherCount)
			UnlockAchievement(2);
	}

	public void Check_03() {
		if (GameManager.Mode != GameMode.Standard)
			return;
		SetValueForID(3, 154, GameData.Instance.GetGameRescuedSplashersCount());
	}

	public void Check_05 () {
		// Passes only if Check_11 has not run since ResetDeathCount.
		if (deathCount == 0)
			UnlockAchievement(5);
	}

	public void Check_10(Collider c) {
		// Unity's bool conversion makes this false for a null or destroyed collider.
		if (c && c.name.Contains("Door"))
			UnlockAchievement(10);
	}

	public void ResetDeathCount() {
		deathCount = 0;
	}

	public void Check_11() {
		deathCount++;
		if (deathCount > 19)
			UnlockAchievement(11);
	}

	public void ResetTimeSinceRescue() {
		timeSinceRescue = 0f;
	}

	public void Check_12() {
		if (timeSinceRescue < 1f)
			UnlockAchievement(12);
	}

	public void Check_15() {
		IncrValueForID(15, 20);
	}

	public void Check_16(GameCharacter c) {
		// A hit on the same character within 2 seconds of the last one extends the chain; the
		// count starts at 1, so the tenth hit in a row unlocks. Another character or a longer gap
		// restarts the chain at 1.
		if (timeSinceJuggle < 2f && c == juggleCharacter) {
			juggleCount++;
			if (juggleCount > 9)
				UnlockAchievement(16);
			timeSinceJuggle = 0f;
		} else {
			juggleCharacter = c;
			timeSinceJuggle = 0f;
			juggleCount = 1;
		}
	}

	public void Check_17() {
		IncrValueForID(17, AchievementCount);
	}

	public void Check_18() {
		IncrValueForID(18, AchievementCount);
	}

	public void Check_19() {
		IncrValueForID(19, AchievementCount);
	}

	public void InitStuckGoombases() {
		if (stuckGoombases == null)
			stuckGoombases = new List<Goombase>();
		else
			stuckGoombases.Clear();
	}

	public void AddStuckGoombase(Goombase g) {
		stuckGoombases.Add(g);
	}

	public void Check_20(Goombase g) {
		// No method in this class resets this counter, so the tenth in-wind death of a registered
		// stuck goombase unlocks, counted over all time.
		if (g.OnWind && stuckGoombases.Contains(g))
			deadsByWind++;
		if (deadsByWind > 9)
			UnlockAchievement(20);
	}

	public void Check_21() {
		killedByLasertrap++;
		if (killedByLasertrap > 1)
			UnlockAchievement(21);
	}

	public void InitGluedList() {
		if (gluedList == null)
			gluedList = new List<Sentinel>();
		else
			gluedList.Clear();
	}

	public void Check_23(Sentinel s) {
		// Each sentinel counts once until InitGluedList clears the list.
		if (!gluedList.Contains(s)) {
			gluedList .Add(s);
			IncrValueForID(23, 100);
		}
	}

	public void Check_25() {
		IncrValueForID(25, 300);
	}

	public void Check_26() {
		IncrValueForID(26, 37);
	}

	public void Check_28() {
		IncrValueForID(28, 150);
	}

	public void SetJumplessLevel(bool j) {
		jumplessLevel = j;
	}

	public void Check_30() {
		if (jumplessLevel)
			UnlockAchievement(30);
	}

	public void Check_31() {
		if (StarFillTrigger.Instance.StarCount == 699)
			UnlockAchievement(31);
	}

	public void Check_34(float elapsed) {
		if (elapsed > 5f) {
			UnlockAchievement(34);
			Debug.Log("FLY");
		}
	}

	public void SetDeathlessSpeedrun(bool b) {
		deathlessSpeedrun = b;
	}

	public void Check_45() {
		if (deathlessSpeedrun)
			UnlockAchievement(45);
	}

	public void CheckMedalColor(Medal m) {
		// Counts the time attack levels and the three speedrun modes whose best earns medal m or
		// better, then writes the total as progress on id 45 plus the medal's integer value, out
		// of 25.
		int count = 0;
		float pb;
		foreach(LevelMetaData l in GameData.Instance.LevelMetaDataList) {
			pb = GameData.Instance.GetLevelData(l.SceneName).GetPersonalBest(GameMode.TimeAttack);
			if (l.GetMatchingMedal(pb) >= m)
				count++;
		}
		if (GameData.Instance.GetSpeedrunMetaData(GameMode.SpeedrunSelfish).GetMatchingMedal(GameData.Instance.CurrentPlayerData.GetPersonalBestInSpeedrunMode(GameMode.SpeedrunSelfish)) >= m)
			count++;
		if (GameData.Instance.GetSpeedrunMetaData(GameMode.SpeedrunAny).GetMatchingMedal(GameData.Instance.CurrentPlayerData.GetPersonalBestInSpeedrunMode(GameMode.SpeedrunAny)) >= m)
			count++;
		if (GameData.Instance.GetSpeedrunMetaData(GameMode.SpeedrunFull).GetMatchingMedal(GameData.Instance.CurrentPlayerData.GetPersonalBestInSpeedrunMode(GameMode.SpeedrunFull)) >= m)
			count++;
		SetValueForID(45 + (int)m, 25, count);
	}
}
