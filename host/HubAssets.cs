// The hub's sub-assets of the GameData asset, with blank placeholders for art: the mode change sounds, the hub
// HUD prefab (splasher count, mode, arrow), the vortex animation the vortexes instantiate (its "Out" clip gives
// the player back, its "Appear" clip opens the collider again) and, in the HUD prefab's canvas, the mode
// description. (The score panel and the level selection are the pause menu's, PauseAssets.)
using System;
using UnityEngine;
using UnityEngine.UI;

public static class HubAssets
{
	public static void Fill(GameData gd)
	{
		HUDData hud = gd.HUDData;
		hud.modeChangeSounds = Array.ConvertAll(Enum.GetNames(typeof(GameMode)), Sound);

		HubHUD hub = new GameObject("HubHUD").AddComponent<HubHUD>();
		hub.splasherCount = GameAssets.Child(hub.gameObject, "SplasherCount");
		hub.splasherText = GameAssets.Child(hub.splasherCount, "Text").AddComponent<TextMesh>();
		hub.mode = GameAssets.Child(hub.gameObject, "Mode");
		hub.modeText = GameAssets.Child(hub.mode, "Text").AddComponent<TextMesh>();
		hub.arrow = GameAssets.Child(hub.gameObject, "Arrow");
		hub.arrow.AddComponent<SpriteRenderer>().sprite = GameAssets.BlankSprite;
		hud.hubMenu = hub;

		GameObject vortex = new GameObject("VortexAnimation");
		Animator anim = vortex.AddComponent<Animator>();
		vortex.AddComponent<ParentExecuteFunction>();
		anim.SetStateClip("Out", LevelAssets.Clip("Out", 0.5f, LevelAssets.Parent("UnfreezePlayer", 0.5f)));
		anim.SetStateClip("Appear", LevelAssets.Clip("Appear", 0.5f, LevelAssets.Parent("ActivateCollider", 0.5f)));
		gd.CommonEnemyData.VortexAnimation = anim;

		UIModeDescription desc = GameAssets.Child(hud.HUDPrefab.canvasDescritor.gameObject, "UIModeDescription").AddComponent<UIModeDescription>();
		desc.modeText = GameAssets.Child(desc.gameObject, "Mode").AddComponent<Text>();
		desc.modeDesc = GameAssets.Child(desc.gameObject, "Description").AddComponent<Text>();
		desc.desc_timeAttack = Text("DescTimeAttack");
		desc.desc_speedrunSelfish = Text("DescSpeedrunSelfish");
		desc.desc_speedrunFull = Text("DescSpeedrunFull");
		desc.desc_speedrunAny = Text("DescSpeedrunAny");
	}

	public static LocalizedString Text(string entry)
	{
		return new LocalizedString { id = "Hub." + entry };
	}

	public static SoundEffect Sound(string name)
	{
		SoundEffect sound = ScriptableObject.CreateInstance<SoundEffect>();
		sound.name = name;
		GameAssets.Blank(sound, 1);
		return sound;
	}
}
