/*
 * Asset describing a level: its scene name, localized name, progression, and medal thresholds
 * written as time strings.
 */
using UnityEngine;

public class LevelMetaData : ScriptableObject {

	public string SceneName;
	public string Dev = "00:10:00";
	public string Gold = "00:15:00";
	public string Silver = "00:20:00";
	public string Bronze = "00:25:00";

	public LocalizedString LevelName;
	public GameProgression progression;

	public string GetMedalTime(Medal medal) {
		string res = string.Empty;
		switch (medal) {
		case Medal.Bronze:
			return Bronze;
		case Medal.Silver:
			return Silver;
		case Medal.Gold:
			return Gold;
		case Medal.Dev:
			return Dev;
		}
		return res;
	}

	public Medal GetMatchingMedal(float personalBest) {
		// Tests thresholds from best to worst and returns the first one the time meets, ties
		// included; float.MaxValue (no record) falls through to None for finite thresholds.
		if (personalBest <= GameData.StringTimeToSeconds(Dev))
			return Medal.Dev;
		if (personalBest <= GameData.StringTimeToSeconds(Gold))
			return Medal.Gold;
		if (personalBest <= GameData.StringTimeToSeconds(Silver))
			return Medal.Silver;
		if (personalBest <= GameData.StringTimeToSeconds(Bronze))
			return Medal.Bronze;
		return Medal.None;
	}

}
