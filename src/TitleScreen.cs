/*
 * Runs the title screen. Awake hides the press-to-play prompt and starts CoroutineInitialize,
 * which clones the music sources, waits for sign-in and player data, then plays the intro music.
 * Update handles sign-in and input. The first Action or Return press restarts the title animation,
 * and a later press, once secondStartAllowed is set, plays the fade-out and silences the audio.
 * The static Load returns to scene 0 from elsewhere.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class TitleScreen : MonoBehaviour
{
    public const float IntroDuration = 9.5f;

    public GameData gameData;
    public GameObject introScene;
    public AudioSource music;
    public AudioSource musicIntro;
    public AudioSource musicOneShot;
    public AudioSource ploufSound;
    public Animator titleScreenAnim;

    Animator anim;

    float musicLoopBaseVolume;
    float musicOneShotBaseVolume;

    GameObject _pressToPlay;
    GameObject _pressStart;

    bool gameStarted;

    public static void Load()
    {
        // Before leaving, ends the session if a user is signed in and regenerates the session id.
        if (CysaTra.Main.Core.IsInitialized())
        {
            if (CysaTra.Main.Core.IsSignedIn())
            {
                XBPlatform.SendSessionStop();
            }
            CysaTra.Main.Core.RegenSessionId();
        }
        // Making sure to get proper medals when going back to world map
        GameData.Instance.RefreshLevelData();

        // Set standard mode here to avoid leakage
        GameManager.Mode = GameMode.Standard;
        if (HUD.Instance != null)
        {
            GameData.StartUILoading();
            // The coroutine runs on HUD because this static method has no MonoBehaviour of its own
            // to start it from.
            HUD.Instance.StartCoroutine(DeferLoad(0));
        }
        else
        {
            // Without a HUD, the unload and the load are requested in the same frame.
            SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene().buildIndex);
            SceneManager.LoadSceneAsync(0, LoadSceneMode.Single);
        }
    }

    /// <summary>
    /// Each step follows an end-of-frame wait, so the unload and the load happen one frame apart.
    /// idx is the build index to load.
    /// </summary>
    static IEnumerator DeferLoad(int idx)
    {
        yield return new WaitForEndOfFrame();
        SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene().buildIndex);

        yield return new WaitForEndOfFrame();
        SceneManager.LoadSceneAsync(idx, LoadSceneMode.Single);
    }

    void Awake()
    {
        _pressToPlay = GameObject.Find("PressToPlay");
        _pressStart = GameObject.Find("PressStart");
        _pressToPlay.SetActive(false);

        GameData.StopUILoading();
        GameData.fTimeScale = 1;

		Application.runInBackground = true;
		StartCoroutine(CoroutineInitialize());
    }

    IEnumerator CoroutineInitialize()
    {
        secondStartAllowed = false;
        firstStartAllowed = true;
        // The assigned sources are replaced by instances, so all later Play and Stop calls,
        // including those from TitleScreenAnim, act on the clones. The base volumes are read from
        // the clones.
        music = Instantiate<AudioSource>(music);
        musicLoopBaseVolume = music.volume;
        musicIntro = Instantiate<AudioSource>(musicIntro);
        musicOneShot = Instantiate<AudioSource>(musicOneShot);
        musicOneShotBaseVolume = musicOneShot.volume;

        gameData.InstantiateHackCamera();

		yield return new WaitForEndOfFrame();
        
        gameData.SetInstance();

        AudioManager.SetSilence(false, 0f);
        // Both exposed mixer parameters are set to 0 before the player's options are loaded below.
        gameData.SoundData.master.SetFloat("MusicVolume", 0);
        gameData.SoundData.master.SetFloat("SFXVolume", 0);

        // Waits frame by frame for a signed-in user; meanwhile Update requests the sign-in check.
        while (!CysaTra.Main.Core.IsSignedIn())
            yield return null;
        
        // No need to redo the whole init process if platform gameData are already here !
        if (!GameData.Initialized)
        {            
            // Player data is requested only once the data store is idle, then polled each frame
            // until CurrentPlayerData is set.
            while (CysaTra.Save.DataStore.IsBusy())
            {
                yield return null;
            }

			gameData.InitializePlayerData (false);
            while (gameData.CurrentPlayerData == null)
            {
                yield return null;
            }
        }

        Debug.Log("Game Data initialized");

        gameData.CurrentPlayerData.Options.LoadVolumeParameters();
        
        musicIntro.Play();
        anim = GetComponent<Animator>();

        GameManager.showHud = true;

        GetComponent<LocalizedTexts>().Localize();
    }

    public bool secondStartAllowed { get; set; }
    public bool firstStartAllowed { get; set; }

    IEnumerator ControllerCheck()
    {
        _controllerBlockingRoutine = null;
        yield return null;
    }

    Coroutine _controllerBlockingRoutine = null;
    Coroutine m_blockingRoutine = null;

    void Update()
    {
        // The task pool runs every frame, even before the platform is available.
        GameData.UpdateTaskPool();

        if (!CysaTra.Main.Core.Avail())
			return;

        if (!CysaTra.Main.Core.IsSignedIn())
        {
            // isInSigninProcess keeps CheckSignIn from being requested again on every frame while
            // signed out.
            if (!GameData.isInSigninProcess)
            {
                GameData.isInSigninProcess = true;
                CysaTra.Main.Core.CheckSignIn();
            }

            return;
		}

        if (!GameData.Initialized)
            return;

        CysaTra.Inputs.InputGamePadMgr.LateUpdate();

        // After the start press, all input is ignored, including Escape.
        if (gameStarted)
            return;
        
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
            return;
        }

        if (CysaTra.Inputs.InputGamePadMgr.GetButtonDown(CysaTra.Inputs.InputGamepadButton.Action) ||
            Input.GetKeyDown(KeyCode.Return))
        {
            // Presses are ignored while the intro scene is active, while a blocking routine is
            // set, or while the TRC UI is locked.
            if (introScene.activeSelf)
                return;
            
            if (m_blockingRoutine != null)
                return;

            if (GameData.IsTRCUILocked)
                return;

            if (firstStartAllowed)
            {
                anim.Play("Idle");
                // The first press plays the Idle state and restarts the title animation's Intro
                // state 0.33 s in.
                PlayTitleScreenAnim(0.33f);
                firstStartAllowed = false;
            }
            else if (secondStartAllowed)
            {
                PrepareStartGame();
            }
        }
    }

    IEnumerator _PS4StartGame()
    {
        while (gameData.CurrentPlayerData == null)
        {
            yield return null;
        }

        // If the first level is finished, this goes to the hub with the loading UI. Otherwise it
        // stops the title music and activates the intro scene after 0.2 s.
        if (Hub.IsFirstLevelFinished)
        {
            GameData.StartUILoading();
            Hub.Load();
        }
        else
        {
            music.Stop();
            musicOneShot.Stop();
            AudioManager.SetSilence(false, 0);
            StartCoroutine(CoroutineActivateIntroScene());
        }
    }

    void StartGame()
    {
		// Unlike _PS4StartGame, this resets RescuedCount and does not wait for player data.
		Hub.RescuedCount = 0;

        if (Hub.IsFirstLevelFinished)
        {
            GameData.StartUILoading();
            Hub.Load();
        }
        else
        {
            music.Stop();
            musicOneShot.Stop();
            AudioManager.SetSilence(false, 0);
            StartCoroutine(CoroutineActivateIntroScene());
        }
    }

    IEnumerator CoroutineActivateIntroScene()
    {
        yield return new WaitForSeconds(0.2f);
        introScene.SetActive(true);
    }

    void PlayTitleScreenAnim( float offset = 0 )
    {
        firstStartAllowed = false;
        titleScreenAnim.PlayInFixedTime("Intro", 0, offset);
    }

    void PrepareStartGame()
    {
        // A session start is sent only when the current scene is not build index 0.
        if (SceneManager.GetActiveScene().buildIndex != 0)
        {
            XBPlatform.SendSessionStart();
        }
        gameStarted = true;
        ploufSound.time = 0;
        ploufSound.Play();
        anim.Play("StartFadeOut", 1);
        // Requests silence with argument 1 while the fade-out animation and the splash sound play.
        AudioManager.SetSilence(true, 1);
    }


    void OnDestroy()
    {
        
    }
}
