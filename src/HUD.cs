/*
 * Drives the in-game HUD. It creates the pause, chrono and hub menus on a camera-space canvas and
 * plays the level-title intro. It fades a full-screen black sprite in and out. When the level has
 * collectables, it shows the score and seven splasher icons. It also loads scenes behind a fade.
 * Start launches CoroutineAppear, which waits for LevelTitleFinished, fades in, and calls Appear
 * unless autoHudAppear is off. The fade routines share fadeDuration: it is nonzero while a fade
 * runs, which Fading reports and scene loading polls. Update stores the menu stick direction in
 * the static MenuInputAxis for menus to read.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using CysaTra.Inputs;
using Rewired;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HUD : GameActor
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened HUD.
    /// </summary>
    public static HUD Instance = null;
    public void ShowArenaOverlay(bool yes)
    {
        arenaOverlay.SetActive(yes);
    }

    /// <summary>
    /// Sizes the icon arrays and every icon loop, so splasherIconSprites needs at least this many
    /// sprites.
    /// </summary>
    const int SplasherCount = 7;

    [Header("Common")]
    public SpriteRenderer blackScreen;
    public Camera hudCamera;

    [Header("Score")]
    public AnimatedHUDElement dropCoins;
    public TextMesh score;
    public ParticleSystem maxScoreParticles;
    /// <summary>
    /// Cached emission module; its enabled flag marks the max-score state, which Update and Pause
    /// read back.
    /// </summary>
    ParticleSystem.EmissionModule maxScoreParticles_em;
    public Color maxScoreColor;

    SplasherIcon[] splasherIcons;
    Vector3[] splasherIconScreenPositions;
    public ChronoHUD chronoMenu { get; private set; }
    public PauseHUD pauseMenu { get; private set; }
    public HubHUD hubMenu { get; private set; }
    public static Vector2 MenuInputAxis;
    public Vector3 GetSplasherIconScreenPos(int index) { return splasherIconScreenPositions[index]; }
    public static bool WaitingConfirmation;

    [Header("Title")]
    public Animator levelName;
    public Animator titleAnim;
    public Sprite[] backpackSprites;
    public Animator modeChangeAnim;
    TextMesh levelNameText;
    public bool Fading
    {
        get { return fadeDuration != 0; }
    }

    float fadeDuration = 0f;
    Animator titleAnimInstance = null;

    [Header("Splasher icons")]
    public SplasherIcon splasherIcon;
    public AnimatedHUDElement splasherIconsParent;
    public Sprite[] splasherIconSprites;


    [Header("Warp Zones")]
    public GameObject arenaOverlay;
    /// <summary>
    /// With collectables, this also calls ResetHudElements, which stops every coroutine on this
    /// HUD, including a running fade or intro.
    /// </summary>
    public override void ResetActor()
    {
        ShowArenaOverlay(false);
        if (GameManager.HasCollectables)
        {
            foreach (var item in splasherIcons)
                item.RestartTween();
            ResetHudElements();
        }
    }

    [Header("UI ELements")]
    public UICanvasDescriptor canvasDescritor;
    public EventSystem eventSystem;

    public static bool SkipLevelIntro = false;

    const float SceneLoadFadeDuration = 0.5f;

    /// <summary>
    /// chronoMenu and hubMenu exist only in their modes, but pauseMenu is assumed to exist, so call
    /// this only after Start has run InstantiateMenusAndUI.
    /// </summary>
    public void ManualResetActor()
    {
        ResetActor();
        if (chronoMenu) chronoMenu.ResetActor();
        if (hubMenu) hubMenu.ResetActor();
        pauseMenu.ResetActor();
    }
    void Awake()
    {
        Instance = this;
        hudCamera.gameObject.SetActive(true);
        anim = GetComponent<Animator>();
        maxScoreParticles_em = maxScoreParticles.emission;

        ShowArenaOverlay(false);
        WaitingConfirmation = false;

        Cursor.visible = false;

        levelNameText = levelName.GetComponentInChildren<TextMesh>();
        levelTitleFinished = false;
    }
    protected override void Start()
    {
        base.Start();

        InstantiateMenusAndUI();

        // Show/Hide things
        if (GameManager.HasCollectables)
            InitializeSplasherIcons();
        else
            dropCoins.gameObject.SetActive(false);

        // Control
        GameManager.LockControl = LockControlType.NoInputsNoCamOffset;
        // Control stays locked from here until Appear releases it.
        StartCoroutine(CoroutineAppear());

        if (LanguageMgr.GetLangEnum() == GameLanguages.Russian)
        {
            levelNameText.characterSize = 0.8f;
        }
    }

    void InstantiateMenusAndUI()
    {
        // Swaps the prefab reference for a scene instance, so every later use of canvasDescritor
        // refers to the copy.
        canvasDescritor = Instantiate(canvasDescritor) as UICanvasDescriptor;
        canvasDescritor.canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvasDescritor.canvas.worldCamera = hudCamera;

        // Pause menu
        pauseMenu = Instantiate(GD.HUDData.pauseMenu) as PauseHUD;
        // Each menu is parented to the HUD at local origin and shares the canvas created above.
        pauseMenu.transform.parent = transform;
        pauseMenu.transform.localPosition = Vector3.zero;
        pauseMenu.panel = canvasDescritor.pausePanel;

        // Chrono menu (if in chrono mode)
        if (ChronoHUD.IsInAChronoMode && !Hub.IsSpeedrunFinished)
        {
            // The chrono menu is created only in a chrono mode while the speedrun is unfinished,
            // so chronoMenu can be null.
            chronoMenu = Instantiate(GD.HUDData.chronoMenu) as ChronoHUD;
            chronoMenu.transform.parent = transform;
            chronoMenu.transform.localPosition = Vector3.zero;
            chronoMenu.Show(true);
        }

        // Hub menu (if in hub)
        if (Hub.IsLoaded)
        {
            hubMenu = Instantiate(GD.HUDData.hubMenu) as HubHUD;
            hubMenu.transform.parent = transform;
            hubMenu.transform.localPosition = Vector3.zero;
            hubMenu.Show(true);
        }
    }

    public void SetUISelectedObject(GameObject obj)
    {
        StartCoroutine(CoroutineUISelectedObject(obj));
    }

    IEnumerator CoroutineUISelectedObject(GameObject obj)
    {
        // Selection is applied at the end of the frame. Clearing it first makes the EventSystem
        // treat obj as a new selection even if it was already selected.
        yield return new WaitForEndOfFrame();
        eventSystem.SetSelectedGameObject(null);
        eventSystem.SetSelectedGameObject(obj);
        UIEOEInputModule.instance.SetKeyboardFocus(obj);
    }

    public bool levelTitleFinished { get; private set; }

    IEnumerator CoroutineAppear()
    {
        // Level intro
        if (SkipLevelIntro == false
            && (!Hub.IsLoaded || !Hub.IsSpeedrunFinished)
            && (!Hub.IsFirstLevelLoaded || GameData.Instance.CurrentLevelData.ActualState == HubDoorState.Finished))
        {
            // The intro plays unless it is skipped, a finished speedrun is shown in the hub, or
            // the first hub level is loaded but not yet finished. Outside the hub the title reads,
            // for example, "<level word> 3 - <name>".
            PlayShowUp(
                Hub.IsLoaded
                ? GD.GetCurrentLevelName()
                : GD.HUDData.locaStr_level.GetString() + " " + GD.GetLevelNumber(GD.CurrentLevelMetaData) + " - " + GD.GetCurrentLevelName());
            yield return new WaitForSeconds(1);

            titleAnimInstance = Instantiate(titleAnim) as Animator;
            titleAnimInstance.transform.parent = transform;
            titleAnimInstance.transform.localPosition = Vector3.zero;
            GameProgression prevProgress;
            // Uses the player's overall progression in the hub or without level metadata,
            // otherwise the progression stored for this level.
            if (Hub.IsLoaded || GD.CurrentLevelMetaData == null)
                prevProgress = GD.CurrentPlayerData.Progression;
            else
                prevProgress = GD.CurrentLevelMetaData.progression;

            // Backpack sprites are indexed in reverse order of progression: None uses index 3 and
            // also hides the sprite's child, while Bouncink uses index 0.
            switch (prevProgress)
            {
                case GameProgression.None:
                    (titleAnimInstance.transform.GetChild(4).GetChild(0)).GetComponent<SpriteRenderer>().sprite = backpackSprites[3];
                    (titleAnimInstance.transform.GetChild(4).GetChild(0).GetChild(0)).gameObject.SetActive(false);
                    break;
                case GameProgression.Water:
                    (titleAnimInstance.transform.GetChild(4).GetChild(0)).GetComponent<SpriteRenderer>().sprite = backpackSprites[2];
                    break;
                case GameProgression.Stickink:
                    (titleAnimInstance.transform.GetChild(4).GetChild(0)).GetComponent<SpriteRenderer>().sprite = backpackSprites[1];
                    break;
                case GameProgression.Bouncink:
                    (titleAnimInstance.transform.GetChild(4).GetChild(0)).GetComponent<SpriteRenderer>().sprite = backpackSprites[0];
                    break;
            }

            // Blocks until LevelTitleFinished sets the flag.
            while (levelTitleFinished == false)
                yield return null;

            yield return new WaitForSeconds(.1f);

            // Skipping level intro
        } else {
            // When skipping, the screen starts fully black so the fade-in below still runs from
            // opaque.
            blackScreen.color = new Color(0f, 0f, 0f, 1f);
        }

        
        // Cleared so a skip request applies to a single scene load only.
        SkipLevelIntro = false;

        // The HUD animator then ignores Time.timeScale.
        anim.updateMode = AnimatorUpdateMode.UnscaledTime;

        if(Hub.IsLoaded)
        {
            if (Hub.IsSpeedrunFinished)
                yield return new WaitForSeconds(0.5f);
            GameManager.Instance.AudioManager.RestartLayer(MusicLayerID.MUSIC0);
            GameManager.Instance.AudioManager.SaveLayers(false);
        }

        // Set again here so the skip path also ends with the flag true.
        levelTitleFinished = true;
        if (Hub.IsLoaded || ChronoHUD.ShowReadyMessage)
        {
            titleAnimInstance = Instantiate(modeChangeAnim) as Animator;
            titleAnimInstance.transform.parent = transform;
            titleAnimInstance.transform.localPosition = Vector3.zero;
        }

        ScreenFadeIn(1f);

        if (GM.GameGUI.autoHudAppear)
            Appear();
    }

    public void Appear()
    {
        blackScreen.sortingOrder = -4;

        // Releases control outside the hub, or in the hub when there is no current level metadata
        // and no speedrun vortex exit is in progress.
        if (!Hub.IsLoaded || (!GD.CurrentLevelMetaData && !SpeedrunVortex.Exiting))
            GameManager.LockControl = LockControlType.None;

        if (ChronoHUD.ShowReadyMessage)
        {
            GM.GameGUI.LockIngameMenuInputsWhile(1);
            chronoMenu.Go();
        }

        if (GameManager.HasCollectables)
            StartCoroutine(CoroutineStart());
    }

    IEnumerator CoroutineStart()
    {
        dropCoins.ShowAndHide();

        if (GameManager.HasCollectables)
        {
            splasherIconsParent.ShowAndHide();

            // Splasher icons
            for (int i = 0; i < SplasherCount; i++)
            {
                // Icons appear 0.1 s apart, so the seventh shows 0.7 s after the coroutine starts.
                yield return new WaitForSeconds(0.1f);
                splasherIcons[i].Appear();
            }
        }
    }
    public void LoadSceneWithRitual(int index, bool freezeTime = true, bool delayed = false)
    {
        StartCoroutine(CoroutineLoadSceneRitual(index, freezeTime, delayed));
    }

    IEnumerator CoroutineLoadSceneRitual(int index, bool freezeTime, bool delayed)
    {
        // UI input stays disabled for the rest of the transition; nothing here turns it back on.
        eventSystem.enabled = false;
        if (freezeTime)
            GameData.fTimeScale = 0f;
        if (delayed)
            yield return new WaitForSecondsRealtime(1);
        ScreenFadeOut(SceneLoadFadeDuration, false);
        float musicFadeElapsed = 0f;
        // Polls the fade started above until CoroutineFadeOut resets fadeDuration to 0, which
        // takes about 0.5 s of unscaled time.
        while (Fading)
        {
            musicFadeElapsed += Time.unscaledDeltaTime;
            // Ramps music and SFX from the current music level to -40 dB. With musicVolume 0.75,
            // the ramp starts at -10 dB and halfway through is at -25 dB.
            float v = Mathf.Lerp((1f - GD.CurrentPlayerData.Options.musicVolume) * -40f, -40f, musicFadeElapsed / SceneLoadFadeDuration);
            GD.SoundData.master.SetFloat("MusicVolume", v);
            GD.SoundData.master.SetFloat("SFXVolume", v);
            yield return null;
        }

        // Time scale is restored before any load or quit. The negative indices below are special
        // targets; any other value is a build index.
        GameData.fTimeScale = 1f;
        // Hub
        if (index == -1)
            Hub.Load();
        // Titlescreen
        else if (index == -2)
            TitleScreen.Load();
        // First hub level
        else if (index == -3)
            Hub.GotoFirstLevel();
        // Quit
        else if (index == -4)
            Application.Quit();
        else
        {
            GameData.StartUILoading();
            // The load is deferred by one frame.
            StartCoroutine(DeferLoad(index));
        }
    }

    IEnumerator DeferLoad(int index)
    {
        yield return null;
        SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene().buildIndex);
        SceneManager.LoadSceneAsync(index, LoadSceneMode.Single);
    }

    public void SetLevelName(string name)
    {
        levelName.GetComponentInChildren<TextMesh>().text = name;
    }
    public void PlayShowUp(string name)
    {
        SetLevelName(name);
        levelName.Play("ShowUp");
    }
    public void PlayShowUpFast(string name) {
        SetLevelName(name);
        levelName.Play("ShowUpFast");

        // titleAnimInstance must already exist, as it does once CoroutineAppear has instantiated
        // an animator.
        titleAnimInstance.Play("ModeSwitch");
    }
    public void ShowMessage(string anim)
    {
        StartCoroutine(Coroutine_ShowMessage(anim));
    }
    IEnumerator Coroutine_ShowMessage(string anim)
    {
        levelName.Play(anim);
        // Menu inputs and player control are locked until Action is held. After that, control
        // returns at once, but menu inputs stay locked for two more seconds.
        GM.GameGUI.LockIngameMenuInputs();

        GameManager.LockControl = LockControlType.NoInputsNoCamOffset;
        while (!InputGamePadMgr.GetButton(InputGamepadButton.Action))
            yield return null;
        levelName.Play("Hidden");

        GameManager.LockControl = LockControlType.None;
        yield return new WaitForSeconds(2f);
        GM.GameGUI.UnlockIngameMenuInputs();
    }

    public void PlayCutSceneEnter()
    {
        anim.Play("CutSceneEnter");
    }
    public void PlayCutSceneIdle()
    {
        anim.Play("CutSceneIdle");
    }
    public void PlayCutSceneExit()
    {
        anim.Play("CutSceneExit");
    }
    public void PlayTitleAppearSound()
    {
        GM.AudioManager.PlayFX(GD.HUDData.sound_titleAppear);
    }
    public void PlayModeSwitchSound()
    {
        if (ChronoHUD.ShowReadyMessage == false)
            GM.AudioManager.PlayFX(GD.HUDData.sound_modeSwitch, 4);
    }
    public void PlayTitleDeappearSound()
    {
    }

    public void LevelTitleFinished()
    {
        // Makes the screen opaque, hides the title object, and releases the wait loop in
        // CoroutineAppear.
        blackScreen.color = new Color(0f, 0f, 0f, 1f);
        levelTitleFinished = true;
        titleAnimInstance.gameObject.SetActive(false);
    }
    public void InitializeSplasherIcons()
    {
        splasherIcons = new SplasherIcon[SplasherCount];
        splasherIconScreenPositions = new Vector3[SplasherCount];
        for (int i = 0; i < SplasherCount; i++)
        {
            splasherIcons[i] = Instantiate(splasherIcon) as SplasherIcon;
            splasherIcons[i].transform.parent = splasherIconsParent.transform;
            // Icons sit 3 units apart from x -25, so icon 0 is at -25 and icon 6 is at -7.
            splasherIcons[i].transform.localPosition = new Vector3(-25 + i * 3f, -3f, 0f);
            splasherIcons[i].reskinSprite = splasherIconSprites[i];

            // Screen positions are computed once, from the position each icon will have when the
            // parent's first tween reaches its end value. GetSplasherIconScreenPos returns these
            // cached positions.
            splasherIconScreenPositions[i] = hudCamera.WorldToScreenPoint(
                splasherIcons[i].transform.position
                + splasherIconsParent.GetComponent<HOTweenComponent>().tweenDatas[0].propDatas[0].endValVector3);
        }
    }
    public void SetScore(int val, bool animate)
    {
        if (!GameManager.HasCollectables)
            return;

        score.text = "" + val;
        if (animate)
        {
            // A value of zero refreshes the display without playing the collect animation.
            if (val != 0)
                dropCoins.GetComponent<Animator>().Play("Collect");
            dropCoins.ShowAndHide();
        }

        // Reaching StarFillCount or more switches the score colour and enables the particle
        // emission. For example, with a fill count of 10, scores of 10 and 11 both count as max.
        bool maxScore = val >= GD.CollectableData.StarFillCount;
        maxScoreParticles_em.enabled = maxScore;
        score.color = maxScore ? maxScoreColor : Color.white;
    }
    void Update()
    {
        // While paused, the particles are advanced by hand with unscaled time.
        if (maxScoreParticles_em.enabled && GM.Paused)
            maxScoreParticles.Simulate(Time.unscaledDeltaTime, false, false);

        // Cache the menu axis
        MenuInputAxis.x = Mathf.Abs(InputGamePadMgr.GetAxisRaw("LeftStickX")) > PlayerController.Instance.CD.JoystickMinimum ? InputGamePadMgr.GetAxisRaw("LeftStickX") : InputGamePadMgr.GetAxisRaw("DPadX") != 0 ? InputGamePadMgr.GetAxisRaw("DPadX") : InputGamePadMgr.GetAxisRaw("Horizontal") != 0 ? -InputGamePadMgr.GetAxisRaw("Horizontal") : 0;
        MenuInputAxis.y = Mathf.Abs(InputGamePadMgr.GetAxisRaw("LeftStickY")) > PlayerController.Instance.CD.JoystickMinimum ? InputGamePadMgr.GetAxisRaw("LeftStickY") : InputGamePadMgr.GetAxisRaw("DPadY") != 0 ? InputGamePadMgr.GetAxisRaw("DPadY") : InputGamePadMgr.GetAxisRaw("Vertical") != 0 ? -InputGamePadMgr.GetAxisRaw("Vertical") : 0;
    }
    public void ShowSplasherIcons()
    {
        splasherIconsParent.Show(true);
    }
    public void SetSplasherState(int splasherID, SplasherState state, bool transition)
    {
        if (GameManager.HasCollectables)
        {
            splasherIconsParent.ShowAndHide();
            // splasherID indexes the seven icons, 0 to 6.
            splasherIcons[splasherID].SetState(state, transition);
        }
    }
    public void ResetHudElements()
    {
        StopAllCoroutines();
        // Zeroed because the fade coroutine that would reset it has just been stopped; otherwise
        // Fading would stay true.
        fadeDuration = 0;
        if (!GameManager.HasCollectables)
            return;
        splasherIconsParent.ShowAndHide();
        // Each icon's tween jumps to 0.1 × its index, matching the stagger in CoroutineStart; icon
        // 0 is left as is.
        for (int i = 1; i < SplasherCount; i++)
            splasherIcons[i].GetComponent<HOTweenComponent>().generatedTweeners[0].GoTo(0.1f * i);
    }
    public void SetBlackscreenAlpha(float alpha, bool hideScore = false)
    {
        // Stopping by name works because the fades are started by name in ScreenFadeIn and
        // ScreenFadeOut.
        StopCoroutine("CoroutineFadeIn");
        StopCoroutine("CoroutineFadeOut");
        
        // -4 puts the black screen back at its normal order; the fades raise it to 100.
        blackScreen.sortingOrder = -4;

        blackScreen.color = new Color(0f, 0f, 0f, alpha);
        if (hideScore)
        {
            dropCoins.gameObject.SetActive(false);
            splasherIconsParent.gameObject.SetActive(false);
            UIEnoughMsg.Instance.Show(false);
            UIEnoughMsg.Instance.Show(false);
        }
    }
    public void Pause(bool pause)
    {
        // Pausing dims the screen to half opacity, and unpausing clears it fully.
        SetBlackscreenAlpha(pause ? 0.5f : 0f);
        splasherIconsParent.Show(pause);
        dropCoins.Show(pause);
        dropCoins.GetComponent<Animator>().enabled = !pause;
        // Resets the rotation of the coin's first child while its animator is toggled.
        dropCoins.transform.GetChild(0).transform.localRotation = Quaternion.identity;

        if (maxScoreParticles_em.enabled)
        {
            if (!pause)
                maxScoreParticles.Play();
        }
    }
    public void PauseTimeAttackRespawn(bool pause)
    {
        SetBlackscreenAlpha(pause ? 0.5f : 0f);

        // Also freezes the game-time scale and pauses audio while the respawn pause lasts.
        GameData.fTimeScale = (pause) ? 0f : 1f;

        AudioManager.Instance.Pause(pause, false);
    }

    public void ScreenFadeIn(float delay)
    {
        blackScreen.sortingOrder = 100;

        // fadeDuration marks Fading true until the coroutine finishes; a duration of 0 makes the
        // loop exit immediately.
        fadeDuration = delay;
        StopCoroutine("CoroutineFadeIn");
        StopCoroutine("CoroutineFadeOut");
        StartCoroutine("CoroutineFadeIn");
    }
    IEnumerator CoroutineFadeIn()
    {
        float elapsedTime = 0f;
        float initAlpha = blackScreen.color.a;

        // The fade waits two frame ends, then uses scaled deltaTime. The Min clamp makes
        // elapsedTime land exactly on fadeDuration so the != test can end the loop.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        while (elapsedTime != fadeDuration)
        {
            blackScreen.color = new Color(0f, 0f, 0f, Mathf.Lerp(initAlpha, 0f, elapsedTime / fadeDuration));
            elapsedTime = Mathf.Min(elapsedTime + Time.deltaTime, fadeDuration);
            yield return null;
        }
        fadeDuration = 0;
    }
    public void ScreenFadeOut(float delay, bool floodAnim = false)
    {
        if (floodAnim)
        {
            anim.Play("FloodAdd", 1);
            PlayTitleAppearSound();
        }

        blackScreen.sortingOrder = 100;


        fadeDuration = delay;
        StopCoroutine("CoroutineFadeIn");
        StopCoroutine("CoroutineFadeOut");
        StartCoroutine("CoroutineFadeOut");
    }
    IEnumerator CoroutineFadeOut()
    {
        float elapsedTime = 0f;
        float initAlpha = blackScreen.color.a;
        while (elapsedTime != fadeDuration)
        {
            // Uses unscaled time so the fade runs while time is frozen, and steps time before
            // setting alpha, so the last frame reaches 1. For example, a 0.5 s fade from alpha 0
            // is at 0.5 after 0.25 s.
            elapsedTime = Mathf.Min(elapsedTime + Time.unscaledDeltaTime, fadeDuration);
            blackScreen.color = new Color(0f, 0f, 0f, Mathf.Lerp(initAlpha, 1f, elapsedTime / fadeDuration));
            yield return null;
        }
        fadeDuration = 0;
    }

    Animator anim = null;
    GameObject selectedObject;
}
