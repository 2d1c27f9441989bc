/*
 * Drives the hub scene: static helpers load the hub or the first level, report which scene is
 * active and whether the first level or a speedrun is finished, and the scene instance, on Start,
 * replays boss unlocks earned since the last rescued-splasher count and then reports progress,
 * medal and speedrun records through XBPlatform. The static RescuedCount holds the total seen at
 * the last refresh. CoroutineRefreshUnlocks compares the fresh total against it to choose between
 * an animated camera reveal and a silent unlock, then refreshes it. UnlockingLevel and OldMedal
 * lengthen the wait before a reveal, and UnlockingLevel is cleared once the pass ends.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using CysaTra.Save;

public class Hub : GameActor
{
    public const string SceneName_Hub = "Hub";
    public const string SceneName_FirstLevel = "A1";
    public const string SceneName_LastLevel = "C_Boss";

    public static Hub Instance;

    public static GameProgression ProgressionFrom;
    public SetCameraTarget SetCamTarget { get; private set; }
    public static string UnlockingLevel = string.Empty;

    public static Sprite OldMedal;

    // Static Load
    public static void Load()
    {
        // A pending DontResetInFirstLevel flag is consumed once here, and if the current level's
        // door is still Locked it is moved to Unlocked before the hub loads.
        if (ChronoHUD.DontResetInFirstLevel)
        {
            ChronoHUD.DontResetInFirstLevel = false;

            if (GD.CurrentLevelData.State == HubDoorState.Locked)
            {
                GD.CurrentLevelData.State = HubDoorState.Unlocked;
            }
        }

        // With a HUD present, StartUILoading runs and the load goes through DeferLoad on the HUD's
        // coroutine runner; otherwise the hub scene loads at once.
        if (HUD.Instance != null)
        {
            GameData.StartUILoading();
            HUD.Instance.StartCoroutine(DeferLoad(SceneName_Hub));
        }
        else
        {
            SceneManager.LoadScene(SceneName_Hub);
        }

        CysaTra.Main.Core.SetRichPresence("At the hub", null);
    }

    /// <summary>
    /// Waits one frame and then loads the named scene in Single mode, so the load starts on the
    /// frame after the caller's StartUILoading call.
    /// </summary>
    static IEnumerator DeferLoad(string lvl)
    {
        yield return null;
        SceneManager.LoadScene(lvl);
    }
    public static bool IsLoaded
    {
        get { return SceneManager.GetActiveScene().name == SceneName_Hub; }
    }

    public static bool IsFirstLevelLoaded
    {
        get { return SceneManager.GetActiveScene().name == SceneName_FirstLevel; }
    }

    public static bool IsFirstLevelFinished
    {
        get { return GD.GetLevelData(SceneName_FirstLevel).State == HubDoorState.Finished; }
    }

    /// <summary>
    /// Picks a coroutine host in order: the HUD, then SaveBridgeManager, each with the UI loading
    /// screen and a one-frame delay. With neither, it unloads the active scene by build index and
    /// starts an async Single-mode load of the first level.
    /// </summary>
    public static void GotoFirstLevel()
    {
        if (HUD.Instance != null)
        {
            GameData.StartUILoading();
            HUD.Instance.StartCoroutine(DeferLoad(SceneName_FirstLevel));
        }
        else if (SaveBridgeManager.instance != null)
        {
            GameData.StartUILoading();
            SaveBridgeManager.instance.StartCoroutine(DeferLoad(SceneName_FirstLevel));
        }
        else
        {
            SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene().buildIndex);
            SceneManager.LoadSceneAsync(SceneName_FirstLevel, LoadSceneMode.Single);
        }
    }

    public static bool IsLastLevelLoaded
    {
        get { return SceneManager.GetActiveScene().name == SceneName_LastLevel; }
    }

    public static bool IsInAWindLevel
    {
        get { return GD.CurrentLevelMetaData.SceneName == "B6" || GD.CurrentLevelMetaData.SceneName == "C3"; }
    }

    public static bool IsSpeedrunFinished
    {
        // Relies on GameMode order: any mode declared after TimeAttack counts as a speedrun here,
        // and the run is over once the last level's door state reads Finished.
        get { return GameManager.Mode > GameMode.TimeAttack && GD.GetLevelData(SceneName_LastLevel).State == HubDoorState.Finished; }
    }

    public static void EndSpeedrun()
    {
        // Marking the last level Finished makes IsSpeedrunFinished true while GameManager.Mode is
        // still a speedrun mode.
        GD.GetLevelData(SceneName_LastLevel).State = HubDoorState.Finished;
    }

    /// <summary>
    /// Rescued-splasher total at the last RefreshRescuedCount. Because it is static it survives
    /// scene loads, so the next hub visit can tell which boss thresholds were crossed since then.
    /// </summary>
    public static int RescuedCount;

    public static void RefreshRescuedCount()
    {
        RescuedCount = GD.GetGameRescuedSplashersCount();
    }

    public Door[] doors;
    public BossUnlock[] bossUnlocks;
    public SpeedrunVortex[] speedrunVortexes;
    public TextMesh progressionTxt;
    public GameObject fakeSplashers;

    [Header("Achievement")]
    public PlayerDetectZone equilibriumZone;
    
    public override void ResetActor()
    {
    }

    void Awake()
    {
        // Instance and SetCamTarget are set in Awake so they already exist when Start launches the
        // unlock coroutine that reads SetCamTarget.
        Instance = this;
        SetCamTarget = GetComponent<SetCameraTarget>();
    }

    protected override void Start()
    {
        base.Start();
        
        // A zero count or a finished speedrun resyncs RescuedCount to the current total before the
        // unlock pass, so every threshold already reached takes the silent path instead of the
        // animated reveal.
        if(RescuedCount == 0 || IsSpeedrunFinished)
        {
            RefreshRescuedCount();
        }

        // Clearing UnlockingLevel after a speedrun removes the level-unlock part of the reveal
        // delay.
        if (IsSpeedrunFinished)
            Hub.UnlockingLevel = string.Empty;

        StartCoroutine(CoroutineRefreshUnlocks());

        if (IsSpeedrunFinished)
        {
            // Maps the speedrun mode to a vortex index by its offset from SpeedrunSelfish, so
            // speedrunVortexes must follow the enum order with SpeedrunSelfish first.
            int i = GameManager.Mode - GameMode.SpeedrunSelfish;
            // The vortex for the finished mode is shown and told to exit. Mode then returns to
            // Standard, which also makes IsSpeedrunFinished false from here on.
            speedrunVortexes[i].gameObject.SetActive(true);
            speedrunVortexes[i].ExitSpeedrun();

            GameManager.Mode = GameMode.Standard;
        }

        GameAchievements.Instance.Check_03();
    }

    public static bool UnlockingBoss = false;

    /// <summary>
    /// For each boss unlock, writes its threshold to the label and, when the current total reaches
    /// it, fires its trigger with NoReset set. Thresholds newly crossed since RescuedCount get the
    /// camera reveal, one after another in array order. Example: with RescuedCount 40 and a total
    /// of 52, a 50 threshold is revealed, a 30 threshold is triggered silently and a 60 threshold
    /// is left alone.
    /// </summary>
    IEnumerator CoroutineRefreshUnlocks()
    {
        float newTotal = GD.GetGameRescuedSplashersCount();

        foreach(BossUnlock u in bossUnlocks)
        {
            u.countText.text = "" + u.count;

            if (newTotal >= u.count)
            {
                if (RescuedCount < u.count)
                {
                    UnlockingBoss = true;
                    PlayerCamera.Instance.IgnoreZoneContraints = true;

                    while (!HUD.Instance.levelTitleFinished) // wait end of title
                    {
                        yield return null;
                    }

                    // Delay before the reveal: a 1 s base, or 1.5 s when OldMedal is set, plus
                    // inDuration + autoTimer when UnlockingLevel is non-empty. With inDuration 1
                    // and autoTimer 2, both set gives 4.5 s, only UnlockingLevel gives 4 s and
                    // only OldMedal gives 1.5 s.
                    yield return new WaitForSeconds(OldMedal !=null && UnlockingLevel != string.Empty ? 1.5f + SetCamTarget.inDuration + SetCamTarget.autoTimer : (UnlockingLevel != string.Empty ? 1f + SetCamTarget.inDuration + SetCamTarget.autoTimer : (OldMedal != null ? 1.5f : 1f)));

                    // cam go to  target
                    SetCamTarget.target = u.toTrigger.transform;
                    // The override offset applies only during the reveal and is reset to zero at
                    // its end.
                    PlayerCamera.Instance.OverridenTargetOffset = Door.UnlockCamOffset;
                    SetCamTarget.OnGenericTriggerEnter();
                    // The creature fires half a second after the camera has moved in. The later
                    // wait of autoTimer - 0.5 + outDuration makes the whole shot last inDuration +
                    // autoTimer + outDuration.
                    yield return new WaitForSeconds(SetCamTarget.inDuration + 0.5f);

                    // Creature happen
                    u.toTrigger.OnGenericTriggerEnter();
                    u.toTrigger.NoReset = true;

                    GD.HubData.feedback_doorUnlock.Play(u.toTrigger.transform.position, null, true, false);
                    GM.AudioManager.PlayFX(GD.SoundData.SoundEffect_Unlock_Short, 1);
                    GM.AudioManager.SetFxLayerPitch(1, GD.SoundData.SoundEffect_Unlock_Short.maxPitch);

                    yield return new WaitForSeconds(SetCamTarget.autoTimer - 0.5f + SetCamTarget.outDuration);

                    PlayerCamera.Instance.OverridenTargetOffset = Vector3.zero;
                    // Control is released and the zone constraints restored only after the camera
                    // has moved back out.
                    GameManager.LockControl = LockControlType.None;
                    UnlockingBoss = false;
                    PlayerCamera.Instance.IgnoreZoneContraints = false;
                }
                else
                {
                    yield return new WaitForEndOfFrame(); // wait for control lock
                    u.toTrigger.OnGenericTriggerEnter();
                    u.toTrigger.NoReset = true;
                }
            }
        }

        // After all unlocks, RescuedCount is resynced so the next hub load animates only
        // thresholds crossed after this point.
        yield return new WaitForEndOfFrame();
        RefreshRescuedCount();
        UnlockingLevel = string.Empty;

        // Update XB1 stats
        int splasherCount = GD.GetGameRescuedSplashersCount();

        int medalCount = GD.CurrentPlayerData.GetMedalCount();

        // Percentage floored to an integer: (splashers + medals) / (total splashers + 88) * 100.
        // Example: 100 splashers, 44 medals and 200 total give 144 / 288, which is 50.
        float Completion = Mathf.FloorToInt(((float)(splasherCount + medalCount) / (GD.GetTotalSplashersToRescueInGame() + 88)) * 100f);
        

        XBPlatform.SendGameProgress(Completion);
        // Each XBPlatform report is followed by a wait until end of frame, so the reports go out
        // on separate frames.
        yield return new WaitForEndOfFrame();    

        // A medal count of zero is not reported.
        if(GD.CurrentPlayerData.GetBronzeMedalCounts() != 0)
            XBPlatform.SendBronzeMedalsCount(GD.CurrentPlayerData.GetBronzeMedalCounts());
        yield return new WaitForEndOfFrame();    

        if (GD.CurrentPlayerData.GetSilverMedalCounts() != 0)
            XBPlatform.SendSilverMedalsCount(GD.CurrentPlayerData.GetSilverMedalCounts());
        yield return new WaitForEndOfFrame();    

        if (GD.CurrentPlayerData.GetGoldMedalCounts() != 0)
            XBPlatform.SendGoldMedalsCount(GD.CurrentPlayerData.GetGoldMedalCounts());
        yield return new WaitForEndOfFrame();    

        if (GD.CurrentPlayerData.GetPlatinumMedalsCounts() != 0){
            XBPlatform.SendPlatinumMedalsCount(GD.CurrentPlayerData.GetPlatinumMedalsCounts());
        }
        yield return new WaitForEndOfFrame();    

        // A personal best of 0 or float.MaxValue is not sent. Any other value is multiplied by
        // 1000 and truncated to long, so 83.4567 becomes 83456.
        if (GD.CurrentPlayerData.GetPersonalBestInSpeedrunMode(GameMode.SpeedrunAny) != 0 && GD.CurrentPlayerData.GetPersonalBestInSpeedrunMode(GameMode.SpeedrunAny) != float.MaxValue)
            XBPlatform.SendStandardSpeedrunTime((long)(GD.CurrentPlayerData.GetPersonalBestInSpeedrunMode(GameMode.SpeedrunAny) * 1000));
        yield return new WaitForEndOfFrame();    

        if (GD.CurrentPlayerData.GetPersonalBestInSpeedrunMode(GameMode.SpeedrunSelfish) != 0 && GD.CurrentPlayerData.GetPersonalBestInSpeedrunMode(GameMode.SpeedrunSelfish) != float.MaxValue)
            XBPlatform.SendEgoistSpeedrunTime((long)(GD.CurrentPlayerData.GetPersonalBestInSpeedrunMode(GameMode.SpeedrunSelfish) * 1000));
        yield return new WaitForEndOfFrame();    

        if (GD.CurrentPlayerData.GetPersonalBestInSpeedrunMode(GameMode.SpeedrunFull) != 0 && GD.CurrentPlayerData.GetPersonalBestInSpeedrunMode(GameMode.SpeedrunFull) != float.MaxValue)
            XBPlatform.SendFullSpeedrunTime((long)(GD.CurrentPlayerData.GetPersonalBestInSpeedrunMode(GameMode.SpeedrunFull) * 1000));
        yield return new WaitForEndOfFrame();    
    }
}
