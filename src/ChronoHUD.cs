/*
 * Runs the level chronometer for the chrono game modes. Start decides whether the clock waits for
 * a ready/go sequence or runs at once, and LateUpdate adds unscaled time while State is Running;
 * in time attack it also watches for the LB+RB quick restart. Checkpoint callbacks record split
 * times and spawn colored PB delta labels. ShowEndScreen freezes the clock, checks whether the run
 * is legit, fills the end panel, saves new personal bests and unlocks medal achievements. State
 * and elapsedTime are static, so they outlive each scene, while every scene's instance replaces
 * Instance in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using CysaTra;
using CysaTra.Inputs;
using Rewired;



public class ChronoHUD : HUDLayer, CheckpointListener
{
    /// <summary>
    /// When set, Start skips the ready sequence in the first hub level and sets the current level's
    /// data state to Locked instead.
    /// </summary>
    public static bool DontResetInFirstLevel;
    public GameObject quickResetTip;

    [Header("Chrono")]
    public GameObject chronoObjects;
    private const string ButtonName_Continue = "Button_Continue";
    private const string ButtonName_NewRun = "Button_NewRun";
    private const string ButtonName_RestartLevel = "Button_ReplayLevel";
    private const string ButtonName_StopRunning = "Button_StopRunning";
    private const string ButtonName_InkorpHall = "Button_InkorpHall";
    public TextMesh chronoText;
    public TextMesh modeText;
    public TextMesh pbDeltaPrefab;

    public TextMesh levelName;



    [Header("Localized Texts")]
    public LocalizedString locaPBStr;
    public LocalizedString locaReadyStr;
    public LocalizedString locaGoStr;

    /// <summary>
    /// Off until Go is called when a ready message is shown, Running while time accumulates, and
    /// Finished after ShowEndScreen, which makes LateUpdate drive the end panels instead of the
    /// clock.
    /// </summary>
    public static ChronometerState State;
    /// <summary>
    /// Last checkpoint index taken from GameActor.GM; it starts at -1 so that index 0 still counts
    /// as a change in OnCheckpoint.
    /// </summary>
    private int checkpointIndex = -1;
    /// <summary>
    /// Static, so a multi-level run keeps counting across scene loads; it is zeroed only in Start
    /// when the ready message shows, or by ResetActor for time attack at checkpoint 0.
    /// </summary>
    private static float elapsedTime = 0f;
    private List<TextMesh> pbTexts;
    private string text;
    private Animator anim;

    private bool showMedals;

    public static ChronoHUD Instance = null;

    /// <summary>
    /// Relies on GameMode ordering: outside the hub any mode above Standard counts, but inside the
    /// hub only modes above TimeAttack do.
    /// </summary>
    public static bool IsInAChronoMode
    {
        get
        {
            return (!Hub.IsLoaded && GameManager.Mode > GameMode.Standard) || (Hub.IsLoaded && GameManager.Mode > GameMode.TimeAttack);
        }
    }
    /// <summary>
    /// True for every time attack level; for speedruns it is true only in the first level while
    /// that level is unfinished, unless DontResetInFirstLevel is set.
    /// </summary>
    public static bool ShowReadyMessage
    {
        get
        {
            return IsInAChronoMode && (GameManager.Mode == GameMode.TimeAttack || (!DontResetInFirstLevel && Hub.IsFirstLevelLoaded && !Hub.IsFirstLevelFinished));
        }
    }
    /// <summary>
    /// The finish line is armed for every time attack level, but in a speedrun only in the last
    /// level.
    /// </summary>
    public static bool MustActivateFinishLine
    {
        get
        {
            return IsInAChronoMode && (GameManager.Mode == GameMode.TimeAttack || Hub.IsLastLevelLoaded);
        }
    }

    /// <summary>
    /// Only a time attack restart at checkpoint 0 zeroes the clock; speedruns keep their cumulative
    /// time across restarts.
    /// </summary>
    public override void ResetActor()
    {
        // Reset chrono on level restart
        if (GameManager.Mode == GameMode.TimeAttack && checkpointIndex == 0)
            elapsedTime = 0f;
    }

    void Awake()
    {
        Instance = this; // pas de DontDestroyOnLoad(this); => singleton pour chaque niveau

        // The label is read from HUDData.ModeStrings by the enum's integer value, so the array
        // order must match GameMode.
        modeText.text = Data.ModeStrings[(int)GameManager.Mode].GetString();

        pbTexts = new List<TextMesh>();

        anim = GetComponent<Animator>();
        quickResetTip.SetActive(false);
    }

    protected override void Start()
    {
        base.Start();

        // Standard mode never registers, so OnCheckpoint is never called there.
        if (GameManager.Mode != GameMode.Standard)
            Checkpoint.Register(this);


        // Builds "<prefix> 3/12 - <name>" from the localized prefix, the level number,
        // LevelData.LevelCount and the level's localized name.
        levelName.text = Data.locaStr_level.GetString() + " " + GameActor.GD.GetLevelNumber(GameActor.GD.CurrentLevelMetaData) + "/" + LevelData.LevelCount + " - " + GameActor.GD.CurrentLevelMetaData.LevelName.GetString();

        // Outside the hub, the current level's stored times are reinitialized before any
        // checkpoint records new ones.
        if (!Hub.IsLoaded)
            GameActor.GD.CurrentLevelData.ReinitCurrentTimes();

        // With a ready message the clock stays Off and at zero until Go is called, and the
        // deathless speedrun flag is set at this start.
        if (ShowReadyMessage)
        {
            GameAchievements.Instance.SetDeathlessSpeedrun(true);
            State = ChronometerState.Off;
            elapsedTime = 0f;
            StartCoroutine(CoroutineReady());
        }
        else
        {
            if (ChronoHUD.DontResetInFirstLevel)
                GameActor.GD.CurrentLevelData.State = HubDoorState.Locked; // Set Current level locked to avoid "Arret OTP"

            UpdateText();
            State = ChronometerState.Running;
        }
    }

    /// <summary>
    /// Waits one frame at a time until the HUD level title finishes, then plays the ready sound and
    /// shows the ready text where the time normally appears.
    /// </summary>
    IEnumerator CoroutineReady()
    {
        while (!HUD.Instance.levelTitleFinished)
            yield return null;

        GameActor.GM.AudioManager.PlayFX(Data.sfx_ready);
        SetChronoText(locaReadyStr.GetString());
    }

    /// <summary>
    /// Time starts adding up from the next LateUpdate.
    /// </summary>
    public void Go()
    {
        State = ChronometerState.Running;

        HUD.Instance.PlayShowUpFast(locaGoStr.GetString());
        GameActor.GM.AudioManager.PlayFX(Data.sfx_go);
    }

    void LateUpdate()
    {
        // While a save is pending nothing here updates, including the clock.
        if (GameActor.GM.waitingToSaveGame)
            return;

        if (GameManager.Mode == GameMode.TimeAttack)
        {
            // In time attack the quick reset tip hides once the level ends and shows once more
            // than one second has elapsed.
            if (Exit.Instance.LevelEnded && quickResetTip.activeInHierarchy)
            {
                quickResetTip.SetActive(false);
            }
            else if (elapsedTime > 1 && !Exit.Instance.LevelEnded)
            {
                if (!quickResetTip.activeInHierarchy)
                {
                    quickResetTip.SetActive(true);
                }

                // Either button order triggers the restart: one shoulder button held while the
                // other is pressed this frame.
                if( (InputGamePadMgr.GetButton(InputGamepadButton.LB) && InputGamePadMgr.GetButtonDown(InputGamepadButton.RB))
                 || (InputGamePadMgr.GetButtonDown(InputGamepadButton.LB) && InputGamePadMgr.GetButton(InputGamepadButton.RB)))
                {
                    // The screen is blacked out and the level intro skipped before the reload; the
                    // return also skips the clock update for this frame.
                    HUD.Instance.SetBlackscreenAlpha(1, true);
                    HUD.SkipLevelIntro = true;
                    GameData.StartUILoading();
                    StartCoroutine(DeferLoad(SceneManager.GetActiveScene().buildIndex));

                    return;
                }
            }
        }

        if (State == ChronometerState.Running)
        {
            // Time does not advance while controls are locked or while the time scale equals 0 or
            // 0.000001; unscaled delta keeps other time scales from slowing the chrono.
            if (GameManager.LockControl == LockControlType.None && GameData.fTimeScale != 0 && GameData.fTimeScale != 0.000001f)
            {
                elapsedTime += Time.unscaledDeltaTime;
                UpdateText();
            }
        }
        else if (State == ChronometerState.Finished)
        {
            // Checked every frame, so the panels reopen as soon as HUD.WaitingConfirmation clears.
            if (!HUD.WaitingConfirmation && !UIEndRunPanel.Instance.IsActive)
            {   // Show chrono panels
                UIEndRunPanel.Instance.Show( true );
                if (showMedals && !UIScorePanel.Instance.IsActive)
                    UIScorePanel.Instance.Show( true );
            }
            else if( HUD.WaitingConfirmation && UIEndRunPanel.Instance.IsActive)
            {   // Hide chrono panels to let user see finish fx and reward
                UIEndRunPanel.Instance.Show( false );
                if (showMedals && UIScorePanel.Instance.IsActive)
                    UIScorePanel.Instance.Show( false );
            }
        }
    }


    /// <summary>
    /// Waits one frame, then unloads the active scene and loads the given build index in Single
    /// mode.
    /// </summary>
    IEnumerator DeferLoad(int idx)
    {
        yield return null;

        SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene().buildIndex);
        SceneManager.LoadSceneAsync(idx, LoadSceneMode.Single);
    }

    void UpdateText()
    {
        // The formatted string is kept in text because ShowEndScreen passes it to the end panel.
        text = GameData.FloatTimeToString(elapsedTime);
        SetChronoText(text);
    }

    public void SetChronoText(string txt)
    {
        chronoText.text = txt;
    }

    public void ShowPBTexts(bool show)
    {
        // Applies to every split label that DisplayDelta has spawned.
        foreach (TextMesh pbT in pbTexts)
            pbT.gameObject.SetActive(show);

    }

    /// <summary>
    /// Truncates toward zero at millisecond precision: 12.34567 s becomes (int)12345.67 = 12345,
    /// then 12.345 s.
    /// </summary>
    public void RoundChronoValue()
    {
        elapsedTime = (int)(elapsedTime * 1000) / 1000f;
        UpdateText();
    }

    /// <summary>
    /// Ends the run: sets Finished, stores the level time, checks legitimacy, fills UIEndRunPanel,
    /// then either plays the speedrun feedback (no medals) or saves a new PB and unlocks medal
    /// achievements.
    /// </summary>
    public void ShowEndScreen()
    {
        Cursor.visible = true;
        HUD.Instance.SetBlackscreenAlpha(0.25f);
        ShowPBTexts(false);
        State = ChronometerState.Finished;
        chronoObjects.SetActive(false);

        // Relies on enum order: only modes declared after SpeedrunSelfish show the splasher icons.
        if (GameManager.Mode > GameMode.SpeedrunSelfish)
        {
            HUD.Instance.ShowSplasherIcons();
        }

        // Medals show for time attack, and for speedruns only on the last level, where a full
        // speedrun also needs VictimManager.FullScore.
        showMedals = GameManager.Mode == GameMode.TimeAttack || (Hub.IsLastLevelLoaded && (GameManager.Mode != GameMode.SpeedrunFull || GameActor.GM.VictimManager.FullScore));
        GameActor.GD.CurrentLevelData.SetLevelTime(elapsedTime);

        bool invalidate = false;
        if(showMedals)
        {
            if( GameManager.Mode == GameMode.TimeAttack )
                invalidate = !GameActor.GD.CurrentLevelData.IsTimeAttackLegit();
            else 
                invalidate = !GameActor.GD.CurrentPlayerData.IsSpeedrunLegit();
        }

        // Hack pour remettre le total elapsedTime du speedrun à un chrono valide
        // Via IsSpeedrunLegit remplit la liste Times avec ceux des meilleurs LevelData en cas d'invalidité
        if( invalidate )
        {
            elapsedTime = GameActor.GD.CurrentLevelData.GetPersonalBest(GameManager.Mode);
            // The end panel receives this label instead of the formatted time.
            text = "INVALID RUN";
        }

        // An invalid run gets a delta of +1 so it never counts as a new PB below; a delta of -0.5
        // gives the PB string, "-" and 0.5 formatted, while a delta of 0 gives empty text.
        float pbDelta = invalidate ? 1f : GameActor.GD.CurrentLevelData.GetPBDelta(GameManager.Mode);
        string diffText = pbDelta == 0 || invalidate ? "" : locaPBStr.GetString() +" " + (pbDelta < 0 ? "-" : "+") + GameData.FloatTimeToString(Mathf.Abs(pbDelta));

        UIEndRunPanel.Instance.SetValues(levelName.text, modeText.text, text, diffText, pbDelta, showMedals);

        // Without medals only the speedrun feedback plays, and the method returns before any PB is
        // validated or saved.
        if (!showMedals)
        {
            UIEndRunPanel.Instance.GetButton(ButtonName_InkorpHall).gameObject.SetActive(false);
            if (GameManager.Mode == GameMode.SpeedrunFull)
            {
                if (GameActor.GM.VictimManager.FullScore)
                {   // valide
                    UIEnoughMsg.Instance.Show(true);
                }
                else
                {   // invalide
                    UINotEnoughMsg.Instance.Show(true);
                    // An incomplete full speedrun cannot continue: the Continue button is disabled
                    // and the method returns.
                    UIEndRunPanel.Instance.GetButton(ButtonName_Continue).GetComponent<Button>().interactable = false;
                    GameActor.GM.AudioManager.PlayFX(Data.sound_secretaire_speedrunNOTOK);
                    return;
                }
            }
            GameActor.GM.AudioManager.PlayFX(Data.sound_secretaire_speedrunOK);
            return;
        }

        // With medals, the Continue, Stop Running and Replay Level buttons are hidden.
        UIEndRunPanel.Instance.GetButton(ButtonName_Continue).gameObject.SetActive(false);
        UIEndRunPanel.Instance.GetButton(ButtonName_StopRunning).gameObject.SetActive(false);
        UIEndRunPanel.Instance.GetButton(ButtonName_RestartLevel).gameObject.SetActive(false);

        // A zero or negative delta means the time equals or beats the personal best; time attack
        // validates this level's bests, speedruns validate all of the player's bests, and the game
        // is then saved.
        if (pbDelta <= 0)
        {
            GameActor.GM.AudioManager.PlayFX(GameActor.GD.HUDData.sfx_chronoEnd_newRecord);
            Debug.Log("New PB ! (Run validated) - " + GameManager.Mode);
            if( GameManager.Mode == GameMode.TimeAttack )
                GameActor.GD.CurrentLevelData.ValidatePersonnalBests(GameManager.Mode);
            else
                GameActor.GD.CurrentPlayerData.ValidateAllPersonnalBests(GameManager.Mode);
            GameActor.GM.SaveGame();
        }
        else
        {
            GameActor.GM.AudioManager.PlayFX(Data.sound_secretaire_speedrunOK);
        }

        // The score panel grades the run against the level's metadata in time attack or the
        // speedrun's metadata otherwise and returns the medal earned.
        Medal medal = UIScorePanel.Instance.Refresh(GameManager.Mode == GameMode.TimeAttack ? GameActor.GD.CurrentLevelMetaData : GameActor.GD.GetSpeedrunMetaData(GameManager.Mode), GameManager.Mode, true);
        // Relies on Medal ordering: a higher medal also unlocks the lower ones, and
        // CheckMedalColor runs from the highest medal reached down to Bronze; Silver gets a color
        // check but no achievement call of its own.
        if (medal > Medal.None)
        {
            if (GameManager.Mode == GameMode.TimeAttack)
                GameAchievements.Instance.UnlockAchievement(36);
            else
                GameAchievements.Instance.UnlockAchievement(42);

            if (medal > Medal.Bronze)
            {
                if (medal > Medal.Silver)
                {
                    if (GameManager.Mode == GameMode.TimeAttack)
                        GameAchievements.Instance.UnlockAchievement(37);
                    else
                        GameAchievements.Instance.UnlockAchievement(43);

                    if (medal > Medal.Gold)
                    {
                        if (GameManager.Mode == GameMode.TimeAttack)
                            GameAchievements.Instance.UnlockAchievement(38);
                        else
                            GameAchievements.Instance.UnlockAchievement(44);

                        GameAchievements.Instance.CheckMedalColor(Medal.Dev);
                    }

                    GameAchievements.Instance.CheckMedalColor(Medal.Gold);
                }
                
                GameAchievements.Instance.CheckMedalColor(Medal.Silver);
            }

            GameAchievements.Instance.CheckMedalColor(Medal.Bronze);
        }

        // Time attack stops here; the remaining checks are for finished speedruns only.
        if (GameManager.Mode == GameMode.TimeAttack)
            return;

        GameAchievements.Instance.Check_45();

        if (GameManager.Mode == GameMode.SpeedrunSelfish)
        {
            GameAchievements.Instance.UnlockAchievement(39);
        }
        else if (GameManager.Mode == GameMode.SpeedrunAny)
        {
            GameAchievements.Instance.UnlockAchievement(40);
        }
        else if (GameManager.Mode == GameMode.SpeedrunFull)
        {
            GameAchievements.Instance.UnlockAchievement(41);
        }
    }

    /// <summary>
    /// Acts only when GameManager's checkpoint index differs from the last one seen, so triggering
    /// the same checkpoint again records nothing.
    /// </summary>
    public void OnCheckpoint(Checkpoint checkpoint)
    {
        if (Hub.IsLoaded)
            return;

        float delta = 0;
        if (checkpointIndex != GameActor.GM.CheckpointIndex)
        {
            checkpointIndex = GameActor.GM.CheckpointIndex;

            // In time attack, checkpoint 0 stores a time of 0 and shows no delta.
            if (GameManager.Mode == GameMode.TimeAttack && checkpointIndex == 0)
            {
                GameActor.GD.CurrentLevelData.SetTimeAtCheckpoint(checkpointIndex, 0); // refresh clock pour affichage pbDelta
            }
            else
            {
                // Records the split and compares it with the personal best split for this mode.
                GameActor.GD.CurrentLevelData.SetTimeAtCheckpoint(checkpointIndex, elapsedTime);

                delta = GameActor.GD.CurrentLevelData.GetPBDeltaAtCheckpoint(GameManager.Mode, checkpointIndex);
                DisplayDelta(checkpoint, delta);
            }
        }
    }

    /// <summary>
    /// Skips a zero delta. In time attack labels are offset from checkpoint 1, so checkpoint 1 sits
    /// at the prefab position and checkpoint 3 sits 2 × 0.7 = 1.4 units lower; speedruns offset by
    /// the full index.
    /// </summary>
    private void DisplayDelta(Checkpoint checkpoint, float delta)
    {
        if (delta == 0)
            return;

        int first = GameManager.Mode == GameMode.TimeAttack ? checkpointIndex - 1 : checkpointIndex;
        TextMesh pbDelta = Instantiate<TextMesh>(pbDeltaPrefab);
        pbDelta.transform.parent = transform;
        pbDelta.transform.localPosition = pbDeltaPrefab.transform.position + Vector3.down * first * 0.7f;
        pbDelta.text = locaPBStr.GetString() + " " + ( delta < 0 ? "-" : "+" ) + GameData.FloatTimeToString(Mathf.Abs(delta));
        // Green when ahead of the personal best (negative delta), red when behind.
        pbDelta.color = delta < 0 ? Color.green : Color.red;
        pbTexts.Add(pbDelta);

        // With hideSplits the label is created and tracked but hidden, and the checkpoint arrow
        // keeps its sprite.
        if (GameActor.GD.CurrentPlayerData.Options.hideSplits)
        {
            pbDelta.gameObject.SetActive(false);
            return;
        }
        if (checkpoint.visual)
            checkpoint.Arrow.sprite = delta < 0 ? GameActor.GD.CheckpointData.goodArrow : GameActor.GD.CheckpointData.badArrow;
    }

}
