// The chrono modes' sub-assets of the GameData asset: the ChronoHUD prefab that the HUD instantiates in time attack
// and speedruns (the timer, the mode and level texts, the quick restart tip, the split delta prefab), the speedrun
// message that the end of an incomplete full run shows in the HUD prefab's canvas, and the medal times. The
// texts are ids of the "Chrono" language files.
using UnityEngine;

public static class TimeAttackAssets
{
	public static void Fill(GameData gd)
	{
		GameObject root = new GameObject("ChronoHUD");
		root.AddComponent<Animator>();
		ChronoHUD chrono = root.AddComponent<ChronoHUD>();
		chrono.quickResetTip = GameAssets.Child(root, "QuickResetTip");
		chrono.quickResetTip.transform.localPosition = new Vector3(20f, -13f, 10f);
		TextMesh tip = Text(chrono.quickResetTip, "Text", Vector3.zero);
		chrono.quickResetTip.AddComponent<LocalizedTexts>().locaObjects = new[] { new SerializedTextObject { textMesh = tip, localizedTxt = Loca("Chrono.QuickReset") } };
		chrono.chronoObjects = GameAssets.Child(root, "Chrono");
		chrono.chronoText = Text(chrono.chronoObjects, "Time", new Vector3(20f, 13f, 10f));
		chrono.modeText = Text(chrono.chronoObjects, "Mode", new Vector3(20f, 12f, 10f));
		chrono.levelName = Text(chrono.chronoObjects, "LevelName", new Vector3(20f, 11f, 10f));
		chrono.pbDeltaPrefab = Text(new GameObject("PBDelta"), "Text", Vector3.zero);
		chrono.pbDeltaPrefab.transform.position = new Vector3(20f, 10f, 10f);
		chrono.locaPBStr = Loca("Chrono.PB");
		chrono.locaReadyStr = Loca("Chrono.Ready");
		chrono.locaGoStr = Loca("Chrono.Go");
		gd.HUDData.chronoMenu = chrono;
		gd.HUDData.locaStr_level = Loca("Pause.Level");

		GameAssets.Child(gd.HUDData.HUDPrefab.canvasDescritor.gameObject, "NotEnoughMsg").AddComponent<UINotEnoughMsg>();

		// The class's times for the faster medals; a bronze that a valid run (50 s at least) can reach.
		foreach (LevelMetaData level in gd.LevelMetaDataList)
			level.Bronze = "01:00:00";
		// A speedrun's times are kept in the last level's data; it is valid from 30 minutes on.
		foreach (LevelMetaData run in gd.speedrunMetaDataList)
		{
			run.SceneName = Hub.SceneName_LastLevel;
			run.Dev = "35:00:00";
			run.Gold = "40:00:00";
			run.Silver = "50:00:00";
			run.Bronze = "60:00:00";
		}
	}

	static TextMesh Text(GameObject parent, string name, Vector3 position)
	{
		GameObject go = GameAssets.Child(parent, name);
		go.transform.localPosition = position;
		go.AddComponent<MeshRenderer>();
		return go.AddComponent<TextMesh>();
	}

	static LocalizedString Loca(string id)
	{
		return new LocalizedString { id = id };
	}
}
