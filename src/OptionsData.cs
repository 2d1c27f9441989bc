/*
 * Saved option values plus display settings, which live in the PlayerPrefsCrossPlatform store
 * under Unity's screen manager keys rather than in this object. LoadParameters must run first to
 * fill the cached width and height. The volume setters and loaders push levels to the master in
 * SoundData.
 */
using System;
using UnityEngine;

[Serializable]
public class OptionsData {

	public const float MinAttenuation = -40f;

	public bool forceWASD;
	public bool hideSplits;
	public float sfxVolume = 1f;
	public float musicVolume = 1f;
	public bool postProcess = true;

	public int ScreenWidth {
		get; private set;
	}

	public int ScreenHeight {
		get; private set;
	}

	public int Monitor {
		get { return PlayerPrefsCrossPlatform.GetInt("UnitySelectMonitor", 0); }
		set { PlayerPrefsCrossPlatform.SetInt("UnitySelectMonitor", value, true); }
	}

	public int ResolutionWidth {
		get { return ScreenWidth; }
		set { ScreenWidth = value; PlayerPrefsCrossPlatform.SetInt("Screenmanager Resolution Width", value, true); }
	}

	public int ResolutionHeight {
		get { return ScreenHeight; }
		set { ScreenHeight = value; PlayerPrefsCrossPlatform.SetInt("Screenmanager Resolution Height", value, true); }
	}

	public bool Fullscreen {
		// Stored as 1 for fullscreen; any other value reads as windowed.
		get { return PlayerPrefsCrossPlatform.GetInt("Screenmanager Is Fullscreen mode", 0) == 1 ? true: false; }
		set { PlayerPrefsCrossPlatform.SetInt("Screenmanager Is Fullscreen mode", value ? 1 : 0, true); }
	}

	public void ApplyDisplaySettings() {
		Screen.SetResolution(ResolutionWidth, ResolutionHeight, Fullscreen);
		// Needs PlayerCamera.Instance to exist.
		PlayerCamera.Instance.ReadOptions(true);
	}

	public void SetSFXVolume(float vol) {
		sfxVolume = vol;
		// Maps volume 1 to 0 and volume 0 to -40, linearly; for example, 0.5 gives -20.
		GameData.Instance.SoundData.master.SetFloat("SFXVolume", MinAttenuation * (1f - sfxVolume));
	}

	public void SetMusicVolume(float vol) {
		musicVolume = vol;
		GameData.Instance.SoundData.master.SetFloat("MusicVolume", MinAttenuation * (1f - musicVolume));
	}

	public void LoadParameters() {
		ScreenWidth = PlayerPrefsCrossPlatform.GetInt("Screenmanager Resolution Width", 0);
		ScreenHeight = PlayerPrefsCrossPlatform.GetInt("Screenmanager Resolution Height", 0);

		// lecture des options dans un registre non-cloud
		if (ScreenWidth == 0) {
			// A zero cross-platform width means nothing was stored there, so width, height,
			// fullscreen and monitor are copied in from Unity PlayerPrefs.
			ScreenWidth = PlayerPrefs.GetInt("Screenmanager Resolution Width");
			PlayerPrefsCrossPlatform.SetInt("Screenmanager Resolution Width", ScreenWidth, true);
			ScreenHeight = PlayerPrefs.GetInt("Screenmanager Resolution Height");
			PlayerPrefsCrossPlatform.SetInt("Screenmanager Resolution Height", ScreenHeight, true);
			PlayerPrefsCrossPlatform.SetInt("Screenmanager Is Fullscreen mode", PlayerPrefs.GetInt("Screenmanager Is Fullscreen mode"), true);
			PlayerPrefsCrossPlatform.SetInt("UnitySelectMonitor", PlayerPrefs.GetInt("UnitySelectMonitor"), true);
		}
		LoadVolumeParameters();
	}

	public void LoadVolumeParameters() {
		// Re-applies the stored volumes with the same mapping as the setters, without changing
		// them.
		GameData.Instance.SoundData.master.SetFloat("SFXVolume", MinAttenuation * (1f - sfxVolume));
		GameData.Instance.SoundData.master.SetFloat("MusicVolume", MinAttenuation * (1f - musicVolume));
	}
}
