/*
 * Asset that bundles the HUD prefab, menu prefabs, interface sound effects and localized strings,
 * plus a helper that picks a font for the current language; GameAchievements plays
 * sound_secretaire_tadaaa on each unlock.
 */
using UnityEngine;

public class HUDData : ScriptableObject {

	public HUD					HUDPrefab;

	public SoundEffect			sound_titleAppear;
	public SoundEffect			sound_modeSwitch;

	public ChronoHUD			chronoMenu;
	public SoundEffect			sfx_chronoEnd;
	public SoundEffect			sfx_chronoEnd_newRecord;
	public SoundEffect			sfx_ready;
	public SoundEffect			sfx_go;

	public SoundEffect			sound_secretaire_confirmation;
	public SoundEffect			sound_secretaire_speedrunOK;
	public SoundEffect			sound_secretaire_speedrunNOTOK;
	public SoundEffect			sound_secretaire_tadaaa;

	public PauseHUD				pauseMenu;
	public HubHUD				hubMenu;

	public SoundEffect[]		modeChangeSounds;
	public LocalizedString[]	ModeStrings;

	public SoundEffect			sound_itemClick;
	public SoundEffect			sound_itemClickBack;
	public SoundEffect			sound_itemSelect;
	public SoundEffect			sound_panelAppear;

	public LocalizedString locaStr_level;

	/// <summary>
	/// Loads a font from Resources on every call for Japanese, Chinese, Korean or Russian, and
	/// returns null for any other language, so callers must handle null.
	/// </summary>
	public static Font GetFont() {
		if (LanguageMgr.GetLangEnum() == GameLanguages.Japanese)
			return Resources.Load("Fonts/Japanese") as Font;
		else if (LanguageMgr.GetLangEnum() == GameLanguages.Chinese)
			return Resources.Load("Fonts/Chinese") as Font;
		else if (LanguageMgr.GetLangEnum() == GameLanguages.Korean)
			return Resources.Load("Fonts/Korean") as Font;
		else if (LanguageMgr.GetLangEnum() == GameLanguages.Russian)
			return Resources.Load("Fonts/Russian") as Font;
		return null;
	}
}
