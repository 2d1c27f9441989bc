/*
 * Edits the current player's saved Options in place and applies each change at once. On enable it
 * reloads every control from the saved data and resets the change flag. Each handler writes its
 * option, reapplies display or camera settings where needed and sets paramChanged, so closing
 * saves the game only after an edit. While the music slider has focus the unpaused audio snapshot
 * is active so music can be heard; the paused snapshot returns when focus leaves or the panel
 * closes. Resolution choices come from Screen.resolutions and are stored as 'WIDTHxHEIGHT' labels.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;
using CysaTra.Inputs;

public class UIOptions : MonoBehaviour {

    public static UIOptions Instance;

    public GameObject defaultButton;

    public Slider sfxSlider;
    public Slider musicSlider;

    public Text text_monitor;

    public Toggle toggle_fullscreen;
    public Toggle toggle_postProcess;
    public Toggle toggle_hideSplits;

    public Text monitor_Text;
    public LocalizedString loca_monitor_Text;

    public Text resolution_Text;

    /// <summary>
    /// True while the unpaused snapshot is active because the music slider has focus.
    /// </summary>
    bool musicOn = false;
    /// <summary>
    /// Every handler sets this flag, and Action_Close saves only when it is set.
    /// </summary>
    bool paramChanged = false;
    int resIndex;
    /// <summary>
    /// One label such as '1920x1080' per entry of Screen.resolutions, in the same order.
    /// </summary>
    string[] resolutions;
    int monitorIndex;

    void Awake()
    {
        Instance = this;
        // The labels must exist before the first OnEnable, which looks up the current screen size
        // among them.
        SetupDisplayFields();

        Show(false);
    }

    void SetupDisplayFields()
    {
        resolutions = new string[Screen.resolutions.Length];
        for (int i = 0; i < resolutions.Length; i++)
            resolutions[i] = Screen.resolutions[i].width+"x"+Screen.resolutions[i].height;
    }

    void SetupFromSavedData()
    {
        sfxSlider.value = GameData.Instance.CurrentPlayerData.Options.sfxVolume;
        musicSlider.value = GameData.Instance.CurrentPlayerData.Options.musicVolume;

        // monitorIndex is zero-based; both texts show it plus one.
        monitorIndex = GameData.Instance.CurrentPlayerData.Options.Monitor;
        RefreshMonitorNumText();

        RefreshMonitorText();

        // If the current screen size is not among the labels, the first resolution is shown
        // instead.
        resIndex = resolutions.IndexOf(Screen.width + "x" + Screen.height);
        if (resIndex < 0)
            resIndex = 0;
        RefreshResolutionText();

        toggle_fullscreen.isOn = GameData.Instance.CurrentPlayerData.Options.Fullscreen;

        toggle_postProcess.isOn = GameData.Instance.CurrentPlayerData.Options.postProcess;

        toggle_hideSplits.isOn = GameData.Instance.CurrentPlayerData.Options.hideSplits;

        // The saved WASD choice goes straight to the input manager as well as to the toggle.
        wasdToggle.isOn = GameData.Instance.CurrentPlayerData.Options.forceWASD;
        InputGamePadMgr.ForceWASD = wasdToggle.isOn;
    }

    void RefreshMonitorNumText()
    {
            text_monitor.text = string.Empty+(monitorIndex+1);
    }

    void RefreshResolutionText()
    {
        resolution_Text.text = resolutions[resIndex];
    }

    void RefreshMonitorText()
    {
        monitor_Text.text = loca_monitor_Text.GetString()+" "+(monitorIndex+1);
    }

    void OnDestroy()
    {
    }

    void OnDisable()
    {
        HUD.WaitingConfirmation = false;
    }

    void OnEnable()
    {
        // The flag is reset before reloading, so each opening starts with no pending save.
        paramChanged = false;

        HUD.WaitingConfirmation = true;

        HUD.Instance.SetUISelectedObject(defaultButton);

        SetupFromSavedData();
    }

    public void Show(bool yes)
    {
        gameObject.SetActive(yes);
    }

    public void SwitchActive()
    {
        Show(!gameObject.activeInHierarchy);
    }

    void Update()
    {
        if (InputGamePadMgr.GetButtonDown(InputGamepadButton.Back) || Input.GetKeyDown(KeyCode.Backspace))
        {
            AudioManager.Instance.PlayFX(GameData.Instance.HUDData.sound_itemClick);

            Action_Close();
            return;
        }

        // The selected object is checked every frame, and musicOn makes each snapshot transition
        // happen once per change of focus.
        if (HUD.Instance.eventSystem.currentSelectedGameObject == musicSlider.gameObject && !musicOn)
        {
            musicOn = true;
            GameData.Instance.SoundData.UnpausedSnapshot.TransitionTo(0);
        }
        else if (HUD.Instance.eventSystem.currentSelectedGameObject != musicSlider.gameObject && musicOn)
        {
            musicOn = false;
            GameData.Instance.SoundData.PausedSnapshot.TransitionTo(0);
        }
    }

    public void ActionResolution_Right()
    {
        // The index is clamped to the last entry, so pressing right at the end reapplies the same
        // resolution.
        resIndex = Mathf.Min(resIndex + 1, resolutions.Length - 1);

        RefreshResolutionText();
        // Width and height are read back from the label: '1280x720' splits into 1280 and 720.
        string[] split = resolution_Text.text.Split(new char[]{'x'});

        GameData.Instance.CurrentPlayerData.Options.ResolutionWidth = int.Parse(split[0]);
        GameData.Instance.CurrentPlayerData.Options.ResolutionHeight = int.Parse(split[1]);
        GameData.Instance.CurrentPlayerData.Options.ApplyDisplaySettings();
        paramChanged = true;
    }

    public void ActionResolution_Left()
    {
        resIndex = Mathf.Max(resIndex - 1, 0);

        RefreshResolutionText();
        string[] split = resolution_Text.text.Split(new char[]{'x'});

        GameData.Instance.CurrentPlayerData.Options.ResolutionWidth = int.Parse(split[0]);
        GameData.Instance.CurrentPlayerData.Options.ResolutionHeight = int.Parse(split[1]);
        GameData.Instance.CurrentPlayerData.Options.ApplyDisplaySettings();
        paramChanged = true;
    }

    public void ActionMonitor_Right()
    {
        // The index is clamped between 0 and the number of connected displays minus one.
        monitorIndex = Mathf.Min(monitorIndex + 1, Display.displays.Length-1);

        RefreshMonitorText();
        RefreshMonitorNumText();

        GameData.Instance.CurrentPlayerData.Options.Monitor = monitorIndex;
        GameData.Instance.CurrentPlayerData.Options.ApplyDisplaySettings();
        paramChanged = true;
    }

    public void ActionMonitor_Left()
    {
        monitorIndex = Mathf.Max(monitorIndex - 1, 0);

        RefreshMonitorText();
        RefreshMonitorNumText();

        GameData.Instance.CurrentPlayerData.Options.Monitor = monitorIndex;
        GameData.Instance.CurrentPlayerData.Options.ApplyDisplaySettings();
        paramChanged = true;
    }
    
    public void SFXSliderValueChanged(float value)
    {
        GameData.Instance.CurrentPlayerData.Options.SetSFXVolume(value);
		// A select sound plays on every change so the new effects volume can be heard.
		AudioManager.Instance.PlayFX (GameData.Instance.HUDData.sound_itemSelect);
        paramChanged = true;
    }

    public void MusicSliderValueChanged(float value)
    {
        GameData.Instance.CurrentPlayerData.Options.SetMusicVolume(value);
        paramChanged = true;
    }

    public void Action_SetFullscreen(bool yes)
    {
        GameData.Instance.CurrentPlayerData.Options.Fullscreen = yes;
        GameData.Instance.CurrentPlayerData.Options.ApplyDisplaySettings();
        paramChanged = true;
    }

    public void Action_SetPostprocess(bool yes)
    {
        GameData.Instance.CurrentPlayerData.Options.postProcess = yes;
        PlayerCamera.Instance.ReadOptions(false);
        paramChanged = true;
    }

    public void Action_SetHideSplits(bool hide)
    {
        GameData.Instance.CurrentPlayerData.Options.hideSplits = hide;

        // The chrono HUD may be absent, so it is updated only when an instance exists.
        if (ChronoHUD.Instance)
            ChronoHUD.Instance.ShowPBTexts(!hide);

        paramChanged = true;
    }

    /// <summary>
    /// wasdToggle has its own inspector header here; SetupFromSavedData loads it along with the
    /// other toggles.
    /// </summary>
    [Header("Force WASD")]

    public Toggle wasdToggle;

    public void Action_SetForceWASD(bool yes)
    {
        InputGamePadMgr.ForceWASD = yes;
        GameData.Instance.CurrentPlayerData.Options.forceWASD = yes;
        paramChanged = true;
    }

    public void Action_Close()
    {
        if (paramChanged)
        {
            Debug.Log("Option saved");
            GameManager.Instance.SaveGame();
        }

        // The paused snapshot is restored here if the panel closes while the music slider still
        // has focus, because Update stops running once the panel is hidden.
        if (musicOn)
        {
            musicOn = false;
            GameData.Instance.SoundData.PausedSnapshot.TransitionTo(0);
        }

        Show(false);
    }
}
