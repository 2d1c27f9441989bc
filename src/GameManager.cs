/*
 * Runs one level scene: it publishes shared tag, input, layer and sorting constants, builds
 * physics layer masks and keeps one paint overlay per active Basic or Grid BoxCollider. Awake
 * stores the static Instance, fills blank pixel arrays, schedules overlay creation in staggered
 * coroutines, and sets PhysicStarted and OverlayAvails only afterwards. PaintSpot and
 * PaintWaterRadius edit each overlay's color and mask through CPU caches, GetPaintType reads those
 * masks back, and CleanPaintOverlays blanks them on reset. Pause, freeze and slow motion all write
 * GameData.fTimeScale, and each stops a running slow motion before writing it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CysaTra.Inputs;
using CysaTra.Main;
using CysaTra.Save;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Awake stores this object in the static Instance, and Start passes it to Checkpoint.Register, so
/// checkpoint activations arrive through OnCheckpoint.
/// </summary>
public class GameManager : MonoBehaviour, CheckpointListener
{
    /// <summary>
    /// Tag strings are compared with collider tags in CreateOverlays, Paintable, IsSticky and
    /// GetPaintType; Player, Laser and Collectable are also passed to InitializeLayerMasks as layer
    /// names.
    /// </summary>
    public const string TAG_PLAYER = "Player";
    public const string TAG_NOPAINT = "NoPaint";
    public const string TAG_DEADLY = "Deadly";
    public const string TAG_ENEMY = "Enemy";
    public const string TAG_SPLASHER = "Splasher";
    public const string TAG_BASIC = "Basic";
    public const string TAG_GRID = "Grid";
    public const string TAG_BOUNCY = "Bouncy";
    public const string TAG_STICKY = "Sticky";
    public const string TAG_SPEEDY = "Speedy";
    public const string TAG_PAINT_BULLET = "PaintBullet";
    public const string TAG_LASER = "Laser";
    public const string TAG_WIND = "Wind";
    public const string TAG_WATERGEYSER = "WaterGeyser";
    public const string TAG_COLLECTABLE = "Collectable";
    public const string TAG_STARFILLTRIGGER = "StarFillTrigger";
    public const string TAG_NOWIND = "NoWind";
    public const string TAG_NOLINK = "NoLink";
    public const string TAG_MOULIN = "Moulin";

    /// <summary>
    /// Gamepad button roles, mapped onto the generic InputGamepadButton values.
    /// </summary>
    public const InputGamepadButton BUTTON_STICKY = InputGamepadButton.Back;
    public const InputGamepadButton BUTTON_JUMP = InputGamepadButton.Action;
    public const InputGamepadButton BUTTON_WATER = InputGamepadButton.AltAction;
    public const InputGamepadButton BUTTON_BOUNCY = InputGamepadButton.Menu;
    public const InputGamepadButton BUTTON_RB = InputGamepadButton.RB;
    public const InputGamepadButton BUTTON_LB = InputGamepadButton.LB;
    public const InputGamepadButton BUTTON_BACK = InputGamepadButton.Select;
    public const InputGamepadButton BUTTON_START = InputGamepadButton.Start;
    /// <summary>
    /// Axis names as plain strings, so they must match the names the input setup defines.
    /// </summary>
    public const string LEFTJOY_AXIS_X = "LeftStickX";
    public const string LEFTJOY_AXIS_Y = "LeftStickY";
    public const string RIGHTJOY_AXIS_X = "RightStickX";
    public const string RIGHTJOY_AXIS_Y = "RightStickY";
    public const string RIGHT_TRIGGER = "RightTrigger";
    public const string LEFT_TRIGGER = "LeftTrigger";
    public const string DPAD_X = "DPadX";
    public const string DPAD_Y = "DPadY";
    public const string HORIZONTAL = "Horizontal";
    public const string VERTICAL = "Vertical";

    public const float TileRevealSpeed = 15;
    public const float TilePaintSpeed = 30;

    /// <summary>
    /// Layer indices stay at the int default of zero until InitializeLayerMasks runs, which Awake
    /// does after CreateOverlays.
    /// </summary>
    public static int LAYER_COLLISIONS;
    public static int LAYER_TILE_COLLISIONS;
    public static int LAYER_GRID_COLLISIONS;
    public static int LAYER_TILE_GRID_COLLISIONS;
    public static int LAYER_ENEMIES;
    public static int LAYER_ENEMIES_NOKILL;
    public static int LAYER_STATIC_ENEMIES;
    public static int LAYER_PLAYER;
    public static int LAYER_CROSSABLE;
    public static int LAYER_GOOMBASE;
    public static int LAYER_GEYSERCAST;
    public static int LAYER_LASER;
    public static int LAYER_AIM_ASSIST;
    public static int LAYER_PLAYERZONE;
    public static int LAYER_TARGETABLE;
    public static int LAYER_COLLECTABLE;
    public static int LAYER_IGNORE_RAYCAST;
    public static int LAYER_SPLASHERS;
    public static int LAYER_LEVELART;
    public static int LAYER_LEVELART_FOREGROUND;

    /// <summary>
    /// Bit masks with bit n set for layer n, built from the LAYER_ indices in InitializeLayerMasks
    /// and passed to the Physics queries below.
    /// </summary>
    public static int LM_COLLISIONS;
    public static int LM_COLLISIONS_StaticENEMIES_NO_CROSSABLE_NO_GRID;
    public static int LM_CROSSABLECOLLISIONS;
    public static int LM_COLLISIONS_NO_CROSSABLE;
    public static int LM_COLLISIONS_NO_CROSSABLE_NO_GRID;
    public static int LM_COLLISIONS_NO_CROSSABLE_NO_GRID_StaticENEMIES;
    public static int LM_COLLISIONS_StaticENEMIES_GEYSERCAST_LASER;
    public static int LM_COLLISIONS_PLAYER_AllENEMIES_GEYSERCAST_LASER;
    public static int LM_COLLISIONS_AllENEMIES_GEYSERCAST_LASER;
    public static int LM_COLLISIONS_ENEMIES;
    public static int LM_PLAINCOL_PLAYER;
    public static int LM_PLAINCOL_CHARACTERS_PLAYER;
    public static int LM_MUCUS;
    public static int LM_AIMASSIST;
    public static int LM_ALL_AIM_ASSISTED;
    public static int LM_AIM_OBSTRUCTION;

    public const string SORTINGLAYER_BACKGROUND = "Background";
    public const string SORTINGLAYER_BACKGROUND_NOFOG = "BackgroundNoFog";
    public const string SORTINGLAYER_DEFAULT = "Default";
    public const string SORTINGLAYER_FOREGROUND_PARTICLES = "ForegroundParticles";
    public const string SORTINGLAYER_FOREGROUND_PARTICLES2 = "ForegroundParticles2";
    public const string SORTINGLAYER_FOREGROUND = "Foreground";
    public const string SORTINGLAYER_HUD = "Hud";

    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened GameManager.
    /// </summary>
    public static GameManager Instance;

    /// <summary>
    /// PIXEL_TO_UNIT is the pixels-per-unit given to Sprite.Create and used in the pixel-to-world
    /// conversions, so a 32-pixel tile spans 32 / 16 = 2 units, the value of BLOC_SIZE.
    /// </summary>
    public const int TILE_PIXEL_SIZE = 32;
    public const int PLATFORM_PIXEL_WIDTH = 96;
    public const int PLATFORM_PIXEL_HEIGHT = 16;
    public const int PIXEL_TO_UNIT = 16;
    public const int BLOC_SIZE = 2;
    public const int HALF_BLOC_SIZE = 1;

    public GameData gameData;
    public int gridHeight;
    public int gridWidth;
    /// <summary>
    /// CheckpointIndex indexes this list; it starts at 0, and OnCheckpoint never selects the first
    /// entry, so checkPoints[0] stays current until another checkpoint fires.
    /// </summary>
    public List<Checkpoint> checkPoints;

    private bool paused;
    /// <summary>
    /// False from Awake until DelayAllowPhysic runs after the last overlay has been scheduled;
    /// OverlayAvails is raised at the same moment.
    /// </summary>
    internal bool PhysicStarted;
    public bool OverlayAvails;

    /// <summary>
    /// When true, entering or leaving a control lock plays the HUD cutscene animation.
    /// </summary>
    public static bool CutsceneEffect = true;

    private static LockControlType _lockControl = LockControlType.None;
    /// <summary>
    /// Static, so the lock and its last value carry over between scenes until Awake sets it to None
    /// again.
    /// </summary>
    public static LockControlType LockControl
    {
        get { return _lockControl; }
        set
        {
            // Setting the same value is a no-op, so the HUD animation never replays for a repeated
            // assignment.
            if (value == _lockControl)
                return;

            // Only a change between None and a non-None lock plays an animation; changing from one
            // non-None lock to another only stores the value.
            if (_lockControl != LockControlType.None && value == LockControlType.None)
            {
                if (CutsceneEffect)
                    HUD.Instance.PlayCutSceneExit();
            }
            else if (_lockControl == LockControlType.None)
            {
                if (CutsceneEffect)
                    HUD.Instance.PlayCutSceneEnter();
            }

            _lockControl = value;
        }
    }

    public static GameMode Mode = GameMode.Standard;
    /// <summary>
    /// Collectables are off in SpeedrunSelfish and TimeAttack, and whenever the hub is loaded,
    /// whatever the mode.
    /// </summary>
    public static bool HasCollectables { get { return Mode != GameMode.SpeedrunSelfish && Mode != GameMode.TimeAttack && !Hub.IsLoaded; } }

    /// <summary>
    /// Keyed by the instance ID of the painted collider's GameObject. Overlay is a struct, so any
    /// change made on a fetched copy (painted flag, lazily built caches, renderer) is lost unless
    /// the copy is stored back, which is why the paint methods reassign the entry.
    /// </summary>
    private Dictionary<int, Overlay> overlayDictionary;

    public int CheckpointIndex { get; private set; }
    /// <summary>
    /// Throws when CheckpointIndex is outside the list, including when checkPoints is empty.
    /// </summary>
    public Checkpoint CurrentCheckpoint { get { return checkPoints[CheckpointIndex]; } }

    public delegate void OnReset();
    /// <summary>
    /// Raised by ResetGame only when no reset group is set.
    /// </summary>
    public event OnReset Reset;

    public delegate void OnPaintSpotAdded(Vector3 position, PaintType paintType);
    /// <summary>
    /// Raised once at the end of each PaintSpot call, whether or not any pixel changed.
    /// </summary>
    public event OnPaintSpotAdded PaintSpotAdded;

    /// <summary>
    /// Viewport position of world zero, refreshed each LateUpdate and used by IsSphereOnScreen to
    /// turn a world radius into a viewport distance.
    /// </summary>
    private Vector3 zeroToViewport;
    /// <summary>
    /// Trigger fired by CoroutineCheatSpecialBoss.
    /// </summary>
    public Trigger bossSpecialCase;

    /// <summary>
    /// Cleared by ControllerCheck half a second of scaled time after it starts.
    /// </summary>
    Coroutine _controllerBlockingRoutine;

    /// <summary>
    /// One overlay per paintable collider: a child sprite showing colorTexture, plus maskTexture,
    /// whose pixel colors mark the paint kind that GetPaintType counts. The caches are row-major
    /// copies of the texture pixels, read once and then kept in step by the Set methods so reads
    /// avoid GetPixels.
    /// </summary>
    public struct Overlay
    {
        public GameObject overlayObject;
        public Texture2D maskTexture;
        public Texture2D colorTexture;

        /// <summary>
        /// Created on first use by a Get or region Set call; the whole-texture Set32 methods write
        /// into them and need them to exist already.
        /// </summary>
        public Color[] maskCache;
        public Color[] colorCache;
        public int maskWidth;
        public int maskHeight;
        public int colorWidth;
        public int colorHeight;
        public bool painted;

        /// <summary>
        /// Scratch buffers of 32768 colors reused by every Get call on this overlay. The returned
        /// array is the buffer itself, so it is overwritten by the next call, and only its first
        /// blockWidth * blockHeight entries belong to the request.
        /// </summary>
        Color[] dynArrMask;
        Color[] dynArrColor;

        SpriteRenderer sr;
        /// <summary>
        /// The overlay sprite is created disabled, so the first paint turns it on; passing false
        /// clears only the flag and leaves the renderer enabled.
        /// </summary>
        public void SetPainted(bool p)
        {
            painted = p;

            // The renderer is looked up once and kept in this copy of the struct, which is another
            // reason callers store the struct back.
            if (sr == null)
                sr = overlayObject.GetComponent<SpriteRenderer>();

            if (sr != null)
            {
                if (!sr.enabled)
                    sr.enabled = true;
            }
        }

        /// <summary>
        /// Copies a blockWidth × blockHeight rectangle from the row-major cache into the scratch
        /// buffer with rows packed at stride blockWidth. For a 32-wide mask with x = 4, y = 2,
        /// blockWidth = 8, row 2 copies from index 2 * 32 + 4 = 68 to 0, and row 3 from 100 to 8.
        /// </summary>
        public Color[] GetPixelsMask(int x, int y, int blockWidth, int blockHeight, out int blocks)
        {
            if (maskCache == null)
            {
                maskCache = maskTexture.GetPixels();
                maskWidth = maskTexture.width;
                maskHeight = maskTexture.height;
            }

            if (dynArrMask == null)
                dynArrMask = new Color[32768];

            // blocks reports the full requested area even when rows past the top of the texture
            // are skipped below, leaving those buffer entries with older data.
            int size = blockWidth * blockHeight;
            blocks = size;
            int srcIdx = 0;
            int dstIdx = 0;
            // Only rows are clipped, to maskHeight; columns are not, so callers keep x +
            // blockWidth within maskWidth.
            for (int blockY = y; blockY < y + blockHeight && blockY < maskHeight; ++blockY)
            {
                // source index on the full block of the cache
                srcIdx = blockY * maskWidth + x; //position du debut de la ligne dans la texture
                dstIdx = (blockY - y) * blockWidth; //position du debut de la ligne dans la mini texture ou je met les datas
                Array.Copy(maskCache, srcIdx, dynArrMask, dstIdx, blockWidth);
            }
            return dynArrMask;
        }

        /// <summary>
        /// Same row copy as GetPixelsMask, from the color cache into its own scratch buffer.
        /// </summary>
        public Color[] GetPixelsColor(int x, int y, int blockWidth, int blockHeight, out int blocks)
        {
            if (colorCache == null)
            {
                colorCache = colorTexture.GetPixels();
                colorWidth = colorTexture.width;
                colorHeight = colorTexture.height;
            }

            if (dynArrColor == null)
                dynArrColor = new Color[32768];

            int size = blockWidth * blockHeight;
            blocks = size;
            int srcIdx = 0;
            int dstIdx = 0;
            for (int blockY = y; blockY < y + blockHeight && blockY < colorHeight; ++blockY)
            {
                // source index on the full block of the cache
                srcIdx = blockY * colorWidth + x; //position du debut de la ligne dans la texture
                dstIdx = (blockY - y) * blockWidth; //position du debut de la ligne dans la mini texture ou je met les datas
                Array.Copy(colorCache, srcIdx, dynArrColor, dstIdx, blockWidth);
            }
            return dynArrColor;
        }

        /// <summary>
        /// Writes the rectangle to the texture and uploads it with Apply, then mirrors the same
        /// rows into the cache so the next GetPixelsMask sees the write without reading the texture
        /// again. data uses rows packed at stride blockWidth, the layout the Get methods return.
        /// </summary>
        public void SetPixelsMask(int x, int y, int blockWidth, int blockHeight, Color[] data)
        {
            if (maskCache == null)
            {
                maskCache = maskTexture.GetPixels();
                maskWidth = maskTexture.width;
                maskHeight = maskTexture.height;
            }

            // Applied once per call, so a paint stroke uploads the whole texture once per overlay
            // per call.
            maskTexture.SetPixels(x, y, blockWidth, blockHeight, data);
            maskTexture.Apply();

            int srcIdx = 0;
            int dstIdx = 0;
            for (int blockY = y; blockY < y + blockHeight && blockY < maskHeight; ++blockY)
            {
                // source index on the full block of the cache
                srcIdx = blockY * maskWidth + x; //position du debut de la ligne dans la texture
                dstIdx = (blockY - y) * blockWidth; //position du debut de la ligne dans la mini texture ou je met les datas
                Array.Copy(data, dstIdx, maskCache, srcIdx, blockWidth);
            }
        }

        /// <summary>
        /// Replaces the whole mask; data must be as long as the cache, and the cache must already
        /// exist, which holds for painted overlays because PaintSpot read it through GetPixelsMask.
        /// Color32 entries convert to Color as they are copied.
        /// </summary>
        public void SetPixelsMask32(Color32[] data)
        {
            for (int i = 0; i < data.Length; ++i)
                maskCache[i] = data[i];

            maskTexture.SetPixels32(data);
            maskTexture.Apply();
        }

        /// <summary>
        /// Color-texture counterpart of SetPixelsMask, with the same texture-then-cache order.
        /// </summary>
        public void SetPixelsColor(int x, int y, int blockWidth, int blockHeight, Color[] data)
        {
            if (colorCache == null)
            {
                colorCache = colorTexture.GetPixels();
                colorWidth = colorTexture.width;
                colorHeight = colorTexture.height;
            }

            colorTexture.SetPixels(x, y, blockWidth, blockHeight, data);
            colorTexture.Apply();

            int srcIdx = 0;
            int dstIdx = 0;
            for (int blockY = y; blockY < y + blockHeight && blockY < colorHeight; ++blockY)
            {
                // source index on the full block of the cache
                srcIdx = blockY * colorWidth + x; //position du debut de la ligne dans la texture
                dstIdx = (blockY - y) * blockWidth; //position du debut de la ligne dans la mini texture ou je met les datas
                Array.Copy(data, dstIdx, colorCache, srcIdx, blockWidth);
            }
        }

        /// <summary>
        /// Whole-texture counterpart for color, with the same requirement that the cache was built
        /// by an earlier read.
        /// </summary>
        public void SetPixelsColor32(Color32[] data)
        {
            for (int i = 0; i < data.Length; ++i)
                colorCache[i] = data[i];

            colorTexture.SetPixels32(data);
            colorTexture.Apply();
        }
    }

    /// <summary>
    /// Only stops the coroutine and forgets its handle; the time scale it left behind stays until
    /// the caller writes a new one.
    /// </summary>
    public void InteruptSlowmo()
    {
        if (slowmoCoroutine != null)
        {
            StopCoroutine(slowmoCoroutine);
            slowmoCoroutine = null;
        }
    }

    /// <summary>
    /// Ignored while paused so the freeze cannot undo the pause's time scale.
    /// </summary>
    public void SwitchFreezeGame()
    {
        if (Paused)
            return;

        InteruptSlowmo();

        // Any scale other than exactly zero counts as running, so a freeze during slow motion at
        // 0.4 goes to 0, and the next call goes to 1.
        GameData.fTimeScale = GameData.fTimeScale == 0f ? 1f : 0f;
    }

    /// <summary>
    /// Platform session messages are sent only on a real change, but every assignment stops slow
    /// motion, pauses or resumes audio and resets the time scale, so unpausing always restores a
    /// scale of 1.
    /// </summary>
    public bool Paused
    {
        get
        {
            return paused;
        }
        set
        {
            if (value != paused)
            {
                if (value)
                {
                    XBPlatform.SendSessionPause();
                }
                else
                {
                    XBPlatform.SendSessionResume();
                }
            }

            paused = value;
            InteruptSlowmo();
            AudioManager.Pause(paused, false);
            GameData.fTimeScale = paused ? 0 : 1;
        }
    }

    /// <summary>
    /// Creates blank textures right away, but the overlay GameObjects and dictionary entries only
    /// after staggered delays, so painting code that indexes overlayDictionary must wait for
    /// OverlayAvails.
    /// </summary>
    public void CreateOverlays()
    {
        overlayDictionary = new Dictionary<int, Overlay>();

        BoxCollider[] boxes = GameObject.FindObjectsOfType<BoxCollider>();
        Overlay overlay;
        Texture2D colorTex, maskTex;
        int w, h;
        SpriteRenderer sr;

        float delay = 0.3f; // make sure we don't instantiate all textures at once
        // The step is added for every BoxCollider found, painted or not. With 100 boxes it is
        // 0.005 s, so box k is scheduled at 0.3 + 0.005k s and the loop ends with delay 0.8. With
        // no boxes the step is infinite but never used.
        float dtb = 0.5f / boxes.Length;

        foreach (BoxCollider b in boxes)
        {
            if (b.gameObject.activeInHierarchy)
            {
                // Same tag test as Paintable, so the colliders PaintSpot accepts are those that
                // receive overlays here, provided they are active BoxColliders at this moment.
                if (b.tag == TAG_BASIC || b.tag == TAG_GRID)
                {
                    sr = b.GetComponent<SpriteRenderer>();
                    w = (int)sr.sprite.rect.width;
                    h = (int)sr.sprite.rect.height;

                    colorTex = new Texture2D(w, h);
                    colorTex.wrapMode = TextureWrapMode.Clamp;
                    maskTex = new Texture2D(w, h);

                    // The blank arrays hold 1536 and 1024 pixels, so a paintable sprite must be 96
                    // × 16 or 32 × 32 for SetPixels32 to accept the array.
                    if (w == PLATFORM_PIXEL_WIDTH)
                    {
                        colorTex.SetPixels32(emptyPixels_Platform);
                        maskTex.SetPixels32(emptyPixels_Platform);
                    }
                    else
                    {
                        colorTex.SetPixels32(emptyPixels_Tile);
                        maskTex.SetPixels32(emptyPixels_Tile);
                    }

                    // colTex, maskTex, sr and delay are declared outside the loop and the lambda
                    // runs later, so without these per-iteration copies every delayed callback
                    // would see the last collider's values.
                    Texture2D localColorTex = colorTex;
                    Texture2D localMaskTex = maskTex;
                    Collider localCol = b;
                    SpriteRenderer localSr1 = sr;
                    GameData localGameData = gameData;
                    float localDelay = delay;

                    // The lambda runs after the delay on this component, so StopAllCoroutines (as
                    // in ResetGame) also cancels any overlay that has not been created yet.
                    StartCoroutine(DelayApplication(
                    () =>
                    {
                        localColorTex.Apply();
                        localMaskTex.Apply();

                        GameObject obj = Instantiate(localGameData.PrefabOverlay);
                        obj.transform.position = localCol.transform.position;
                        obj.transform.parent = localCol.transform;

                        SpriteRenderer sr2 = obj.GetComponent<SpriteRenderer>();
                        // Same pixels-per-unit as the level sprites so the overlay matches the
                        // tile's size; 96-pixel platforms use a top-centre pivot and tiles a
                        // centred one.
                        sr2.sprite = Sprite.Create(localColorTex, new Rect(0, 0, localColorTex.width, localColorTex.height), new Vector2(0.5f, localSr1.sprite.rect.width == PLATFORM_PIXEL_WIDTH ? 1f : 0.5f), PIXEL_TO_UNIT, 0, SpriteMeshType.FullRect);
                        // Kept hidden until SetPainted(true) is called on the first paint.
                        sr2.enabled = false;
                        sr2.sortingLayerName = localSr1.sortingLayerName;
                        // One sorting order above the tile so the paint draws on top of it in the
                        // same sorting layer.
                        sr2.sortingOrder = localSr1.sortingOrder + 1;

                        Overlay o = new Overlay() { overlayObject = obj, maskTexture = localMaskTex, colorTexture = localColorTex, painted = false };
                        // Add throws on a duplicate key, which cannot happen here because each
                        // collider's GameObject is handled once.
                        overlayDictionary.Add(localCol.gameObject.GetInstanceID(), o);
                    }, localDelay));
                }
            }
            // After the loop, delay equals the time of the last scheduled overlay plus one step.
            delay += dtb;
        }

        // Half a second after the last overlay is scheduled, the flags are raised.
        StartCoroutine(DelayAllowPhysic(delay + 0.5f));
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so the wait stretches if Unity's time scale is lowered.
    /// </summary>
    private IEnumerator DelayApplication(DelayedFunctionCallback cb, float del)
    {
        yield return new WaitForSeconds(del);
        cb();
    }

    private IEnumerator DelayAllowPhysic(float dt)
    {
        yield return new WaitForSeconds(dt);
        PhysicStarted = true;
        OverlayAvails = true;
    }

    private delegate void DelayedFunctionCallback();

    /// <summary>
    /// Reads the collider from this GameObject on every call instead of the Collider property
    /// cached in Awake.
    /// </summary>
    public float Height
    {
        get
        {
            return GetComponent<Collider>().bounds.size.y;
        }
    }

    public float Width
    {
        get
        {
            return GetComponent<Collider>().bounds.size.x;
        }
    }

    public Collider Collider
    {
        get;
        private set;
    }

    public GameGUI GameGUI
    {
        get;
        private set;
    }

    /// <summary>
    /// Used by ResetGame for the HUD screen fade-in.
    /// </summary>
    private float fadeInDuration = 0.3f;
    public float FadeInDuration
    {
        get { return fadeInDuration; }
        set { fadeInDuration = value; }
    }

    public AudioManager AudioManager
    {
        get;
        private set;
    }

    public StarManager StarManager
    {
        get;
        private set;
    }

    public GamepadManager GamepadManager
    {
        get;
        private set;
    }

    public VictimeManager VictimManager
    {
        get;
        private set;
    }

    public FeedbackPooler FeedbackPooler
    {
        get;
        private set;
    }

    static bool cheatInitialized = false;
    public static CheatMode cheatMode { get; private set; }
    public static bool showFPS { get; private set; }
    public static bool showHud { get; set; }

    /// <summary>
    /// True from a SaveGame call until that save has been written.
    /// </summary>
    public bool waitingToSaveGame { get; private set; }

    public void SaveGame()
    {
        StartCoroutine(CoroutineSaveGame());
    }

    /// <summary>
    /// Yields one frame at a time while DataStore reports busy, then saves once; two SaveGame calls
    /// run two coroutines, and the flag drops when the first one finishes.
    /// </summary>
    IEnumerator CoroutineSaveGame()
    {
        waitingToSaveGame = true;
        while (DataStore.IsBusy())
            yield return null;

        gameData.SavePlayerData();
        waitingToSaveGame = false;
    }

    public ResetGroup CurrentResetGroup { get; set; }

    public void ResetGame()
    {
        // Stops every coroutine this component started, including slow motion, pending saves and
        // the FPS loop, which is why slowmoCoroutine is cleared and the FPS loop restarted further
        // down.
        StopAllCoroutines();
        AudioManager.ResetAudio();
        AudioManager.MusicPitchFadeIn(1f);

        // Runs before CurrentResetGroup is cleared, because CleanPaintOverlays reads the group to
        // decide which overlays to blank.
        SoftReset();

        // Reset Actors
        if (!CurrentResetGroup)
        {
            // Without a reset group every subscriber of Reset is reset.
            Reset();
        }
        else
        {
            // With a group, the HUD and camera are reset directly and only the group's own actors
            // are reset; the group is then dropped, so the next reset is global unless a new group
            // is set.
            HUD.Instance.ManualResetActor();
            PlayerCamera.Instance.ManualResetActor();

            CurrentResetGroup.ResetActors();
            CurrentResetGroup = null;
        }

        PlayerController.Instance.ManualReset();

        if (showFPS)
            StartCoroutine(Coroutine_FPS());

        // The coroutine was stopped above; the time scale goes back to 1 unless
        // Core.IsConstrained() reports true.
        slowmoCoroutine = null;
        if (!Core.IsConstrained())
            GameData.fTimeScale = 1f;

        HUD.Instance.ScreenFadeIn(FadeInDuration);
        GameAchievements.Instance.InitGluedList();
    }

    /// <summary>
    /// Clears paint, pooled bullets, alert and enemy counters, feedbacks and victims, but leaves
    /// actors, audio and time scale to ResetGame.
    /// </summary>
    public void SoftReset()
    {
        PaintBullet.ResetPool();
        CleanPaintOverlays();
        Sentinel.AlertedEnemyCount = 0;
        EnemySpawner.AlertedSpawnerCount = 0;
        EnemySpawner.TotalEnemies = 0;
        FeedbackPooler.ResetFeedbacks();
        VictimManager.ResetActor();
    }

    public void OnCheckpoint(Checkpoint checkpoint)
    {
        // The first checkpoint and any activation while manualCheckpoint is set leave the index
        // unchanged.
        if (manualCheckpoint || checkpoint == checkPoints[0])
            return;

        // IndexOf returns the first matching position in checkPoints.
        CheckpointIndex = checkPoints.IndexOf(checkpoint);
    }

    bool manualCheckpoint;

    void Awake()
    {
        // Static state is reset first, since it survives scene loads.
        GameData.fTimeScale = 1f;
        Instance = this;
        PhysicStarted = false;
        cheatMode = CheatMode.None;
        showFPS = false;

        // The level bookkeeping, achievement counters and presence text run only when the hub is
        // not loaded.
        if (!Hub.IsLoaded)
        {
            gameData.RefreshLevelData();

            GameAchievements.Instance.ResetDeathCount();
            GameAchievements.Instance.InitGluedList();
            GameAchievements.Instance.SetJumplessLevel(true);
            if (Hub.IsInAWindLevel)
            {
                GameAchievements.Instance.InitStuckGoombases();
            }

            // Exactly one presence string matches the current mode; other modes set none.
            XBPlatform.SendCurrentLevel();
            if (Mode == GameMode.Standard)
                Core.SetRichPresence(string.Format("Playing level \"{0}\" in standard mode", GameData.Instance.CurrentLevelMetaData.LevelName.GetString()), null);
            if (Mode == GameMode.TimeAttack)
                Core.SetRichPresence(string.Format("Playing level \"{0}\" in time attack mode", GameData.Instance.CurrentLevelMetaData.LevelName.GetString()), null);
            if (Mode == GameMode.SpeedrunAny)
                Core.SetRichPresence(string.Format("Playing level \"{0}\" in standard speedrun", GameData.Instance.CurrentLevelMetaData.LevelName.GetString()), null);
            if (Mode == GameMode.SpeedrunSelfish)
                Core.SetRichPresence(string.Format("Playing level \"{0}\" in selfish speedrun", GameData.Instance.CurrentLevelMetaData.LevelName.GetString()), null);
            if (Mode == GameMode.SpeedrunFull)
                Core.SetRichPresence(string.Format("Playing level \"{0}\" in 100% speedrun mode", GameData.Instance.CurrentLevelMetaData.LevelName.GetString()), null);
        }

        // The blank arrays must exist before CreateOverlays copies them into new textures.
        InitializeEmptyTextures();
        CreateOverlays();
        InitializeLayerMasks();

        // Components are fetched after CreateOverlays; its delayed callbacks do not use them.
        Collider = GetComponent<Collider>();

        GameGUI = GetComponent<GameGUI>();
        AudioManager = GetComponent<AudioManager>();
        VictimManager = GetComponent<VictimeManager>();
        // These three are added at runtime, so the GameObject does not carry them beforehand.
        StarManager = gameObject.AddComponent<StarManager>();
        GamepadManager = gameObject.AddComponent<GamepadManager>();
        FeedbackPooler = gameObject.AddComponent<FeedbackPooler>();

        // A lock left by the previous scene is released here, which plays the exit animation when
        // CutsceneEffect is set.
        LockControl = LockControlType.None;

        // Static counter, so a value left by an earlier scene would carry over without this reset.
        EnemySpawner.AlertedSpawnerCount = 0;

        PaintBullet.InitializeBulletPools();

        if (showFPS)
            StartCoroutine(Coroutine_FPS());

        // Runs while the scene objects it searches by name are already loaded.
        OptimizeLevel();

        // Last step, so loading UI stops only after overlays are scheduled, masks are built and
        // the level is optimized.
        GameData.StopUILoading();
    }

    /// <summary>
    /// Registered in Start so that registration comes after the Awake setup above.
    /// </summary>
    void Start()
    {
        Checkpoint.Register(this);
    }

    /// <summary>
    /// Clears _controllerBlockingRoutine after half a second of scaled time.
    /// </summary>
    private IEnumerator ControllerCheck()
    {
        yield return new WaitForSeconds(0.5f);

        _controllerBlockingRoutine = null;
    }

    void LateUpdate()
    {
        GameData.UpdateTaskPool();
        // Refreshed every frame so IsSphereOnScreen converts radii with the camera's current
        // transform.
        zeroToViewport = PlayerCamera.Instance.Camera.WorldToViewportPoint(Vector3.zero);

        GameAchievements.Instance.Update();

        InputGamePadMgr.LateUpdate();
    }

    /// <summary>
    /// Waits two frame ends, briefly activates the boss trigger to run its enter handler, releases
    /// the control lock, then waits until the camera targets a camera before deactivating the
    /// trigger again and giving the camera back to the player.
    /// </summary>
    IEnumerator CoroutineCheatSpecialBoss()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        bossSpecialCase.gameObject.SetActive(true);
        bossSpecialCase.OnGenericTriggerEnter();
        bossSpecialCase.gameObject.SetActive(false);
        LockControl = LockControlType.None;

        // Polls once per frame with no timeout.
        while (!PlayerCamera.Instance.TargetIsACamera)
            yield return null;

        bossSpecialCase.gameObject.SetActive(false);
        PlayerCamera.Instance.TargetPlayerController(0f);
    }

    /// <summary>
    /// Static, so the blank arrays are built once and shared by every GameManager and scene.
    /// </summary>
    private static Color32[] emptyPixels_Tile;
    private static Color32[] emptyPixels_Platform;
    /// <summary>
    /// White with zero alpha: fully transparent, used as the unpainted value for both overlay color
    /// and mask.
    /// </summary>
    static Color clean = new Color(1, 1, 1, 0);
    static Color black = Color.black;
    /// <summary>
    /// 32 × 32 tile and 96 × 16 platform, matching TILE_PIXEL_SIZE and the PLATFORM_PIXEL
    /// constants.
    /// </summary>
    static int tilePixelCount = 1024; // 32*32
    static int platformPixelCount = 1536; // 96*16
    /// <summary>
    /// PaintSpot compares the brightest RGB channel of each sprite pixel and paint pixel against
    /// this limit.
    /// </summary>
    private const float maxForBlack = 0.02f; // tous les rgb des pixels de couleur doivent etre strictement superieurs pour une explosion noire

    private void InitializeEmptyTextures()
    {
        // Guarded so later scenes reuse the arrays built by the first one.
        if (emptyPixels_Tile != null)
            return;

        // TILE
        emptyPixels_Tile = new Color32[tilePixelCount];

        for (int i = 0; i < tilePixelCount; ++i)
            emptyPixels_Tile[i] = clean;

        // PLATFORM
        emptyPixels_Platform = new Color32[platformPixelCount];

        for (int i = 0; i < platformPixelCount; ++i)
            emptyPixels_Platform[i] = clean;
    }

    /// <summary>
    /// With no reset group every painted overlay is blanked; with a group only painted overlays
    /// whose object position lies inside the group's Bounds.
    /// </summary>
    public void CleanPaintOverlays()
    {
        // Also starts Unity's unloading of unreferenced assets on every reset.
        Resources.UnloadUnusedAssets();

        Overlay o;
        // Keys are copied first because assigning dictionary entries while enumerating Keys
        // invalidates the enumerator.
        int[] keys = overlayDictionary.Keys.ToArray();

        // Unpainted overlays are skipped, so a reset only uploads textures that PaintSpot has
        // touched.
        if (!CurrentResetGroup)
        {
            foreach (int key in keys)
            {
                o = overlayDictionary[key];

                if (!o.painted)
                    continue;

                if (o.colorTexture.width == PLATFORM_PIXEL_WIDTH)
                {
                    o.SetPixelsColor32(emptyPixels_Platform);
                    o.SetPixelsMask32(emptyPixels_Platform);
                }
                else
                {
                    o.SetPixelsColor32(emptyPixels_Tile);
                    o.SetPixelsMask32(emptyPixels_Tile);
                }

                o.SetPainted(false);
                // The struct copy holds the cleared painted flag, so it is written back.
                overlayDictionary[key] = o;
            }
        }
        else
        {
            foreach (int key in keys)
            {
                o = overlayDictionary[key];

                // Only the overlay's position is tested against the bounds, so an overlay whose
                // centre is outside is kept even when part of its tile is inside.
                if (!o.painted || !CurrentResetGroup.Bounds.Contains(o.overlayObject.transform.position))
                    continue;

                if (o.colorTexture.width == PLATFORM_PIXEL_WIDTH)
                {
                    o.SetPixelsColor32(emptyPixels_Platform);
                    o.SetPixelsMask32(emptyPixels_Platform);
                }
                else
                {
                    o.SetPixelsColor32(emptyPixels_Tile);
                    o.SetPixelsMask32(emptyPixels_Tile);
                }

                o.SetPainted(false);
                overlayDictionary[key] = o;
            }
        }
    }

    /// <summary>
    /// Scratch buffers of 32768 colors for the slice readers below; each reader returns its own
    /// buffer, overwritten on its next call.
    /// </summary>
    private Color[] _paintSmallCol_SliceCache;
    private Color[] _paintFullCol_SliceCache;
    private Color[] _paintMask_SliceCache;
    private Color[] _sprite_SliceCache;

    // on la garde en cache pour eviter de la GC a chaque appel
    Color[] GetSpritePixels(int x, int y, int blockWidth, int blockHeight, Texture2D datas, out int blocks)
    {
        // Keeps the full pixel array of each sprite texture by instance ID for the life of this
        // component; the first read needs a readable texture, because GetPixels fails otherwise.
        if (_sprite_SliceCache == null)
            _sprite_SliceCache = new Color[32768];

        if (_spritesCache == null)
            _spritesCache = new Dictionary<int, Color[]>();

        if (_spriteWidthCache == null)
            _spriteWidthCache = new Dictionary<int, int>();

        if (_spriteHeightCache == null)
            _spriteHeightCache = new Dictionary<int, int>();

        // Width, height and pixels share the same key, so all three caches gain an entry together.
        int datasID = datas.GetInstanceID();
        if (!_spritesCache.ContainsKey(datasID))
        {
            Texture2D tex = datas;
            _spritesCache.Add(datasID, tex.GetPixels());
            _spriteWidthCache.Add(datasID, tex.width);
            _spriteHeightCache.Add(datasID, tex.height);
        }

        int size = blockWidth * blockHeight;
        blocks = size;
        int srcIdx = 0;
        int dstIdx = 0;
        int texH = _spriteHeightCache[datasID];
        int texW = _spriteWidthCache[datasID];
        Color[] pixels = _spritesCache[datasID];

        // Row copy as in Overlay.GetPixelsMask; callers pass atlas coordinates, so x and y include
        // the sprite's textureRect offset.
        for (int blockY = y; blockY < y + blockHeight && blockY < texH; ++blockY)
        {
            // source index on the full block of the cache
            srcIdx = blockY * texW + x; //position du debut de la ligne dans la texture
            dstIdx = (blockY - y) * blockWidth; //position du debut de la ligne dans la mini texture ou je met les datas
            Array.Copy(pixels, srcIdx, _sprite_SliceCache, dstIdx, blockWidth);
        }

        return _sprite_SliceCache;
    }
    /// <summary>
    /// Sprite pixel caches keyed by texture instance ID, never cleared.
    /// </summary>
    Dictionary<int, Color[]> _spritesCache;
    Dictionary<int, int> _spriteWidthCache;
    Dictionary<int, int> _spriteHeightCache;

    // on la garde en cache pour eviter de la GC a chaque appel
    Color[] GetMaskPixels(int x, int y, int blockWidth, int blockHeight, PaintType TextureType, out int blocks)
    {
        // One slot per paint type: the mask texture is read once per PaintType and then reused.
        if (_paintMask_SliceCache == null)
            _paintMask_SliceCache = new Color[32768];

        if (_paintMasks == null)
            _paintMasks = new Color[9][];

        if (_paintMaskWidth == null)
            _paintMaskWidth = new int[9];

        if (_paintMaskHeight == null)
            _paintMaskHeight = new int[9];

        // The PaintType value is used directly as the array index, so it must be below 9.
        int PaintTextureIndex = (int)TextureType;

        // Each mask remembers its own size, so masks of different sizes can coexist.
        if (_paintMasks[PaintTextureIndex] == null)
        {
            Texture2D tex = gameData.GetPaintMaskTexture(TextureType);
            _paintMasks[PaintTextureIndex] = tex.GetPixels();
            _paintMaskWidth[PaintTextureIndex] = tex.width;
            _paintMaskHeight[PaintTextureIndex] = tex.height;
        }

        int size = blockWidth * blockHeight;
        blocks = size;
        int srcIdx = 0;
        int dstIdx = 0;
        int texW = _paintMaskWidth[PaintTextureIndex];
        int texH = _paintMaskHeight[PaintTextureIndex];

        for (int blockY = y; blockY < y + blockHeight && blockY < texH; ++blockY)
        {
            // source index on the full block of the cache
            srcIdx = blockY * texW + x; //position du debut de la ligne dans la texture
            dstIdx = (blockY - y) * blockWidth; //position du debut de la ligne dans la mini texture ou je met les datas
            Array.Copy(_paintMasks[PaintTextureIndex], srcIdx, _paintMask_SliceCache, dstIdx, blockWidth);
        }

        return _paintMask_SliceCache;
    }
    Color[][] _paintMasks;
    int[] _paintMaskWidth;
    int[] _paintMaskHeight;

    // on la garde en cache pour eviter de la GC a chaque appel
    Color[] GetPaintPixels(int x, int y, int blockWidth, int blockHeight, int TextureID, out int blocks)
    {
        // Reader for the large paint textures used by SpeedyPaint and BouncyPaint, indexed by the
        // texture ID that GameData.GetPaintTexture returned.
        if (_paintFullCol_SliceCache == null)
            _paintFullCol_SliceCache = new Color[32768];

        // Sized from GameData's texture count the first time, and not resized afterwards.
        if (_paintFullCol == null)
            _paintFullCol = new Color[gameData.GetPaintTexturesCount()][];

        int PaintTextureIndex = TextureID;

        if (_paintFullCol[PaintTextureIndex] == null)
        {
            Texture2D tex = gameData.GetPaintTexture(PaintTextureIndex);
            _paintFullCol[PaintTextureIndex] = tex.GetPixels();
            // Only one width and height are kept, taken from the most recently loaded texture, and
            // are used for every index.
            _paintFullColWidth = tex.width;
            _paintFullColHeight = tex.height;
        }

        int size = blockWidth * blockHeight;
        blocks = size;
        int srcIdx = 0;
        int dstIdx = 0;

        for (int blockY = y; blockY < y + blockHeight && blockY < _paintFullColHeight; ++blockY)
        {
            // source index on the full block of the cache
            srcIdx = blockY * _paintFullColWidth + x; //position du debut de la ligne dans la texture
            dstIdx = (blockY - y) * blockWidth; //position du debut de la ligne dans la mini texture ou je met les datas
            Array.Copy(_paintFullCol[PaintTextureIndex], srcIdx, _paintFullCol_SliceCache, dstIdx, blockWidth);
        }

        return _paintFullCol_SliceCache;
    }
    Color[][] _paintFullCol;
    int _paintFullColWidth;
    int _paintFullColHeight;

    // on la garde en cache pour eviter de la GC a chaque appel
    Color[] GetPaintSmallPixels(int x, int y, int blockWidth, int blockHeight, int TextureID, out int blocks)
    {
        // Same scheme as GetPaintPixels, for the small paint textures used by the other paint
        // types.
        if (_paintSmallCol_SliceCache == null)
            _paintSmallCol_SliceCache = new Color[32768];

        if (_paintSmallCol == null)
            _paintSmallCol = new Color[gameData.GetPaintTexturesSmallCount()][];

        int PaintTextureIndex = TextureID;

        if (_paintSmallCol[PaintTextureIndex] == null)
        {
            // As with the large set, the single width and height come from the last texture
            // loaded.
            Texture2D tex = gameData.GetPaintTextureSmall(PaintTextureIndex);
            _paintSmallCol[PaintTextureIndex] = tex.GetPixels();
            _paintSmallColWidth = tex.width;
            _paintSmallColHeight = tex.height;
        }

        int size = blockWidth * blockHeight;
        blocks = size;
        int srcIdx = 0;
        int dstIdx = 0;

        for (int blockY = y; blockY < y + blockHeight && blockY < _paintSmallColHeight; ++blockY)
        {
            // source index on the full block of the cache
            srcIdx = blockY * _paintSmallColWidth + x; //position du debut de la ligne dans la texture
            dstIdx = (blockY - y) * blockWidth; //position du debut de la ligne dans la mini texture ou je met les datas
            Array.Copy(_paintSmallCol[PaintTextureIndex], srcIdx, _paintSmallCol_SliceCache, dstIdx, blockWidth);
        }

        return _paintSmallCol_SliceCache;
    }

    Color[][] _paintSmallCol;
    int _paintSmallColWidth;
    int _paintSmallColHeight;

    /// <summary>
    /// Layer names resolve through LayerMask.NameToLayer, and composite masks are built from the
    /// ones above them, so the order of these assignments matters.
    /// </summary>
    public static void InitializeLayerMasks()
    {
        LAYER_COLLISIONS = LayerMask.NameToLayer("Collision");
        LAYER_TILE_COLLISIONS = LayerMask.NameToLayer("Tile_Collision");
        LAYER_GRID_COLLISIONS = LayerMask.NameToLayer("GridCollision");
        LAYER_TILE_GRID_COLLISIONS = LayerMask.NameToLayer("Tile_GridCollision");
        LAYER_ENEMIES = LayerMask.NameToLayer("Enemies");
        LAYER_ENEMIES_NOKILL = LayerMask.NameToLayer("Enemies_Nokill");
        LAYER_STATIC_ENEMIES = LayerMask.NameToLayer("StaticEnemy");
        LAYER_PLAYER = LayerMask.NameToLayer(GameManager.TAG_PLAYER);
        LAYER_CROSSABLE = LayerMask.NameToLayer("CrossableCols");
        LAYER_GEYSERCAST = LayerMask.NameToLayer("GeyserCast");
        LAYER_LASER = LayerMask.NameToLayer(GameManager.TAG_LASER);
        LAYER_AIM_ASSIST = LayerMask.NameToLayer("AimingAssist");
        LAYER_PLAYERZONE = LayerMask.NameToLayer("PlayerZone");
        LAYER_TARGETABLE = LayerMask.NameToLayer("Targetable");
        LAYER_COLLECTABLE = LayerMask.NameToLayer(GameManager.TAG_COLLECTABLE);
        LAYER_IGNORE_RAYCAST = LayerMask.NameToLayer("Ignore Raycast");
        LAYER_SPLASHERS = LayerMask.NameToLayer("Splashers");
        LAYER_LEVELART = LayerMask.NameToLayer("LEVEL_ART");
        LAYER_LEVELART_FOREGROUND = LayerMask.NameToLayer("LEVEL_ART_FOREGROUND");
        LAYER_GOOMBASE = LayerMask.NameToLayer("Goombase");

        // Example: if Collision were layer 8 and Tile_Collision layer 9, this would be 256 | 512 =
        // 768.
        LM_COLLISIONS_NO_CROSSABLE_NO_GRID = (1 << LAYER_COLLISIONS) | (1 << LAYER_TILE_COLLISIONS);
        LM_COLLISIONS_StaticENEMIES_NO_CROSSABLE_NO_GRID = LM_COLLISIONS_NO_CROSSABLE_NO_GRID | (1 << LAYER_STATIC_ENEMIES);
        LM_COLLISIONS_NO_CROSSABLE = LM_COLLISIONS_NO_CROSSABLE_NO_GRID | (1 << LAYER_GRID_COLLISIONS) | (1 << LAYER_TILE_GRID_COLLISIONS);
        // The widest solid mask: plain and tile collisions, both grid layers and the crossable
        // layer. PaintSpot, PaintWaterRadius and GetPaintType use it to find surfaces.
        LM_COLLISIONS = LM_COLLISIONS_NO_CROSSABLE | (1 << LAYER_CROSSABLE);
        LM_CROSSABLECOLLISIONS = (1 << LAYER_GRID_COLLISIONS) | (1 << LAYER_TILE_GRID_COLLISIONS) | (1 << LAYER_CROSSABLE);
        LM_COLLISIONS_ENEMIES = LM_COLLISIONS | (1 << LAYER_ENEMIES) | (1 << LAYER_GOOMBASE);
        LM_COLLISIONS_NO_CROSSABLE_NO_GRID_StaticENEMIES = LM_COLLISIONS_NO_CROSSABLE_NO_GRID | (1 << LAYER_STATIC_ENEMIES);
        LM_COLLISIONS_StaticENEMIES_GEYSERCAST_LASER = LM_COLLISIONS | (1 << LAYER_STATIC_ENEMIES);
        LM_COLLISIONS_AllENEMIES_GEYSERCAST_LASER = LM_COLLISIONS_StaticENEMIES_GEYSERCAST_LASER | (1 << LAYER_ENEMIES) | (1 << LAYER_GOOMBASE) | (1 << LAYER_ENEMIES_NOKILL);
        LM_COLLISIONS_PLAYER_AllENEMIES_GEYSERCAST_LASER = LM_COLLISIONS_AllENEMIES_GEYSERCAST_LASER | (1 << LAYER_PLAYER);
        LM_MUCUS = 1 << LAYER_GOOMBASE;

        // Solid geometry without grid or crossable layers, plus the player and static enemies.
        LM_PLAINCOL_PLAYER = (1 << LAYER_PLAYER) | (1 << LAYER_STATIC_ENEMIES) | LM_COLLISIONS_NO_CROSSABLE_NO_GRID;
        LM_PLAINCOL_CHARACTERS_PLAYER = LM_PLAINCOL_PLAYER | (1 << LAYER_SPLASHERS) | (1 << LAYER_ENEMIES) | (1 << LAYER_ENEMIES_NOKILL) | (1 << LAYER_GOOMBASE);

        // Aim assist masks: the assist layer alone, then every layer that aiming snaps to, then
        // those plus solid non-crossable walls that can block a shot.
        LM_AIMASSIST = (1 << LAYER_AIM_ASSIST);
        LM_ALL_AIM_ASSISTED = LM_AIMASSIST | (1 << LAYER_TARGETABLE) | (1 << LAYER_ENEMIES) | (1 << LAYER_ENEMIES_NOKILL) | (1 << LAYER_GOOMBASE);
        LM_AIM_OBSTRUCTION = LM_ALL_AIM_ASSISTED | LM_COLLISIONS_NO_CROSSABLE_NO_GRID_StaticENEMIES;
    } 

    public bool IsLayerInMask(Collider c, int layerMask)
    {
        // True when OR-ing the collider's bit leaves the mask unchanged, that is, when the bit is
        // already set: mask 0b1100 with layer 2 adds 0b0100 and stays 0b1100, giving true; layer 0
        // gives 0b1101, so false.
        return layerMask == (layerMask | (1 << c.gameObject.layer));
    }

    public DirtinkAssist PaintSpot(Vector3 contactPos, PaintType paintType)
    {
        // Shared by PaintSpot, PaintWaterRadius and GetPaintType, so its contents are only valid
        // until the next of them fills it.
        if (olsphere_colliders_lm == null)
            olsphere_colliders_lm = new Collider[16324];

        int hits = 0;

        // Goldink and BloodPlayer skip this step; every other paint uses each DirtinkAssist within
        // 0.25 units of the contact.
        if (paintType != PaintType.Goldink && paintType != PaintType.BloodPlayer)
        {
            //Assist Test
            hits = Physics.OverlapSphereNonAlloc(contactPos, 0.25f, olsphere_colliders_lm, LM_AIMASSIST);

            for (int i = 0; i < hits; i++)
            {
                Collider c = olsphere_colliders_lm[i];

                if (c.GetComponent<DirtinkAssist>())
                    c.GetComponent<DirtinkAssist>().Use();
            }
        }

        // pour Goldink
        DirtinkAssist da = null;

        // recupere les donnees de textures dans GameData
        int textureID;
        // SpeedyPaint and BouncyPaint use the large paint texture set, all others the small set;
        // textureID says which texture was picked and indexes the pixel caches below.
        Texture2D paintTex = paintType == PaintType.SpeedyPaint || paintType == PaintType.BouncyPaint ? gameData.GetPaintTexture(out textureID) : gameData.GetPaintTextureSmall(out textureID);
        // Integer division, so a 40-pixel stamp gives 2 units, not 2.5; the query sphere below
        // uses half of it.
        float contactRadius = paintTex.width / PIXEL_TO_UNIT;
        // The mask stamp for this paint type supplies the colors written into the overlay mask,
        // which GetPaintType later maps back to a paint index.
        Texture2D maskTex = gameData.GetPaintMaskTexture(paintType);

        // POUR CHAQUE OBJET TOUCHE ---------------------------------------
        hits = 0;
        hits = Physics.OverlapSphereNonAlloc(contactPos, contactRadius / 2, olsphere_colliders_lm, LM_COLLISIONS);
        Collider[] cols = Physics.OverlapSphere(contactPos, contactRadius / 2, LM_COLLISIONS);


        // Si il n'y a pas de collision on retourne null
        if (cols == null)
            return null;
        int paintLeft, paintUp, boxTexWidth, boxTexHeight, overlapMinX, overlapMinY, overlapMaxX, overlapMaxY;
        Texture2D overlayColTex, overlayMaskTex;
        int size;
        SpriteRenderer sr;
        Color paintColor = (Color32)gameData.GetPaintColor(paintType);

        // POUR CHAQUE COLLIDER
        foreach (Collider c in cols)
        {
            // Colliders without a SpriteRenderer, or not tagged Basic or Grid, are skipped.
            sr = c.GetComponent<SpriteRenderer>();

            // si l'objet n'a pas de sprite ou n'a pas le tag paintable, on airepasse a la prochaine iteration
            if (!sr || !Paintable(c))
                continue;

            // For Goldink, an assist is created only where no aim-assist collider lies within 0.1
            // units; with several colliders hit, the last one created is returned.
            if (paintType == PaintType.Goldink && Physics.OverlapSphere(contactPos, 0.1f, GameManager.LM_AIMASSIST).Length == 0)
            {
                // Create a Dirtink assist in the middle of the paint zone
                da = PaintSpawner.AddDirtinkAssist(contactPos, c.transform);
            }

            // calcule la position de la zone en pixel sur la texture de l'objet. 
            {
                // Maps the contact point to sprite pixels by its fraction across the collider
                // bounds, then moves left by half the stamp. Tile 32 px, bounds min.x 10, size 2,
                // contact x 11.5, stamp 16: 0.75 * 32 = 24, 24 - 8 = 16, overlap 16 to 32.
                boxTexWidth = (int)sr.sprite.rect.width;
                boxTexHeight = (int)sr.sprite.rect.height;
                paintLeft = (int)((contactPos.x - c.bounds.min.x) / c.bounds.size.x * boxTexWidth) - paintTex.width / 2;
                paintUp = (int)((contactPos.y - c.bounds.min.y) / c.bounds.size.y * boxTexHeight) - paintTex.height / 2;

                //for final
                int dataWidth = paintTex.width;
                int dataHeight = paintTex.height;
                // The overlap is the stamp rectangle clipped to the sprite. Contact x 10.25 in the
                // example above gives paintLeft -4, so overlapMinX is 0, overlapMaxX min(32, 12) =
                // 12, and stamp reading starts at column 4.
                overlapMinX = Mathf.Max(0, paintLeft);
                overlapMinY = Mathf.Max(0, paintUp);
                overlapMaxX = Mathf.Min(boxTexWidth, paintLeft + dataWidth);
                overlapMaxY = Mathf.Min(boxTexHeight, paintUp + dataHeight);
            }
            // --------------------------------------------------------------

            int blocks = 0;
            Color[] pixels = null;

            // When the stamp sticks out past the left or bottom edge, the read starts -paintLeft
            // or -paintUp pixels into the stamp; otherwise at its first column or row.
            if (paintType == PaintType.SpeedyPaint || paintType == PaintType.BouncyPaint)
                pixels = GetPaintPixels(overlapMinX > 0 ? 0 : -paintLeft, overlapMinY > 0 ? 0 : -paintUp, overlapMaxX - overlapMinX, overlapMaxY - overlapMinY, textureID, out blocks);
            else
                pixels = GetPaintSmallPixels(overlapMinX > 0 ? 0 : -paintLeft, overlapMinY > 0 ? 0 : -paintUp, overlapMaxX - overlapMinX, overlapMaxY - overlapMinY, textureID, out blocks);

            int blocksMask;
            // Reads the same clipped region from this paint type's mask stamp.
            Color[] pixelsMask = GetMaskPixels(overlapMinX > 0 ? 0 : -paintLeft, overlapMinY > 0 ? 0 : -paintUp, overlapMaxX - overlapMinX, overlapMaxY - overlapMinY, paintType, out blocksMask);
            Color[] pixelsSprite = null;
            // DXT5 sprites take the branch below that also checks the sprite's own alpha.
            bool Alpha8 = sr.sprite.texture.format == TextureFormat.DXT5;
            int blocksSprite = 0;
            // Sprite pixels are read at the atlas position given by textureRect, so a packed
            // sprite is sampled from its own region.
            pixelsSprite = GetSpritePixels(overlapMinX + (int)sr.sprite.textureRect.x, overlapMinY + (int)sr.sprite.textureRect.y, overlapMaxX - overlapMinX, overlapMaxY - overlapMinY, sr.sprite.texture, out blocksSprite);

            // The indexer throws KeyNotFoundException if this collider's overlay has not been
            // created yet by CreateOverlays' delayed callbacks.
            Overlay o = overlayDictionary[c.gameObject.GetInstanceID()];
            overlayColTex = o.colorTexture;
            overlayMaskTex = o.maskTexture;

            // Set before the reads so the renderer is on and the flag is stored with the
            // write-back below.
            o.SetPainted(true);

            /// Overlay
            bool dirtyOverlay = false;

            int oWidth = 0;
            int oHeight = 0;
            // Both reads return the overlay's scratch buffers for the same rectangle, in the same
            // packed layout as the stamp and sprite slices, so index i refers to one pixel in all
            // five arrays.
            Color[] oldPixels = o.GetPixelsColor(overlapMinX, overlapMinY, overlapMaxX - overlapMinX, overlapMaxY - overlapMinY, out oWidth);
            Color[] oldM = o.GetPixelsMask(overlapMinX, overlapMinY, overlapMaxX - overlapMinX, overlapMaxY - overlapMinY, out oWidth);

            // Stores the caches the reads may have just built and the painted flag, even if no
            // pixel ends up written.
            overlayDictionary[c.gameObject.GetInstanceID()] = o;

            // pixels is rewritten in place to become the new overlay color, and pixelsMask to
            // become the new mask.
            if (Alpha8)
            {
                for (int i = 0; i < blocks; ++i)
                {
                    Color srcPixel = pixels[i];
                    Color texturePixel = pixelsSprite[i];
                    Color pixelAlone = oldPixels[i];

                    float sprPix = texturePixel.a;
                    float maskPix = srcPixel.a;
                    float maskValue = pixelsMask[i].a;
                    float oldr = pixelAlone.r;
                    float oldg = pixelAlone.g;
                    float oldb = pixelAlone.b;
                    float alpha = pixelAlone.a;

                    // Where the sprite's alpha is 0.1 or below the overlay becomes transparent, so
                    // paint never shows outside the sprite's shape.
                    if (sprPix > 0.1f)
                    {
                        // A transparent stamp pixel, or an overlay pixel already exactly the paint
                        // color, keeps the old overlay pixel.
                        if (maskPix == 0f || (oldr == paintColor.r && oldg == paintColor.g && oldb == paintColor.b && alpha == paintColor.a))
                        {
                            pixels[i] = pixelAlone;
                            dirtyOverlay = true;
                        }
                        else
                        {
                            // Only fully opaque stamp pixels are recolored; a pixel with partial
                            // stamp alpha keeps the stamp's own color as read.
                            if (maskPix == 1)
                            {
                                float texCol = texturePixel.r > texturePixel.g ? texturePixel.r : texturePixel.g;
                                texCol = texCol > texturePixel.b ? texCol : texturePixel.b;

                                float srcCol = srcPixel.r > srcPixel.g ? srcPixel.r : srcPixel.g;
                                srcCol = srcCol > srcPixel.b ? srcCol : srcPixel.b;

                                // Sprite pixel (0.01, 0.01, 0.01) has brightest channel 0.01 <
                                // 0.02, so it turns black; otherwise a stamp pixel brighter than
                                // 0.02 takes the paint color, and a darker one keeps the stamp
                                // color.
                                if (texCol < maxForBlack)
                                {
                                    // black paint
                                    pixels[i] = black;
                                    dirtyOverlay = true;
                                }
                                else if (srcCol > maxForBlack)
                                {
                                    // other colors 
                                    pixels[i] = paintColor;
                                    dirtyOverlay = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        pixels[i] = clean;
                        dirtyOverlay = true;
                    }

                    // Where the mask stamp is transparent the old mask is kept, so earlier paint
                    // kinds survive around the new spot.
                    if (maskValue == 0f)
                    {
                        pixelsMask[i] = oldM[i];
                        dirtyOverlay = true;
                    }
                }
            }
            else
            {
                // Same rules for non-DXT5 sprites, except the sprite's alpha is not tested and
                // only RGB is compared with the paint color.
                for (int i = 0; i < blocks; ++i)
                {
                    Color srcPixel = pixels[i];
                    Color texturePixel = pixelsSprite[i];
                    Color pixelAlone = oldPixels[i];

                    float sprPix = texturePixel.a;
                    float maskPix = srcPixel.a;
                    float maskValue = pixelsMask[i].a;
                    float oldr = pixelAlone.r;
                    float oldg = pixelAlone.g;
                    float oldb = pixelAlone.b;

                    if (maskPix == 0f || (oldr == paintColor.r && oldg == paintColor.g && oldb == paintColor.b))
                    {
                        pixels[i] = oldPixels[i];
                        dirtyOverlay = true;
                    }
                    else
                    {
                        if (maskPix == 1f)
                        {
                            float texCol = texturePixel.r > texturePixel.g ? texturePixel.r : texturePixel.g;
                            texCol = texCol > texturePixel.b ? texCol : texturePixel.b;

                            float srcCol = srcPixel.r > srcPixel.g ? srcPixel.r : srcPixel.g;
                            srcCol = srcCol > srcPixel.b ? srcCol : srcPixel.b;


                            if (texCol < maxForBlack)
                            {
                                // black paint
                                pixels[i] = black;
                                dirtyOverlay = true;
                            }
                            else if (srcCol > maxForBlack)
                            {
                                // other colors 
                                pixels[i] = paintColor;
                                dirtyOverlay = true;
                            }
                        }
                    }

                    // As in the DXT5 branch, a transparent mask stamp keeps the old mask pixel.
                    if (maskValue == 0f)
                    {
                        pixelsMask[i] = oldM[i];
                        dirtyOverlay = true;
                    }
                }
            }

            // Writes color and mask through the overlay so texture and caches stay in step, then
            // stores the struct again.
            if (dirtyOverlay)
            {
                o.SetPixelsColor(overlapMinX, overlapMinY, overlapMaxX - overlapMinX, overlapMaxY - overlapMinY, pixels);
                o.SetPixelsMask(overlapMinX, overlapMinY, overlapMaxX - overlapMinX, overlapMaxY - overlapMinY, pixelsMask);
                overlayDictionary[c.gameObject.GetInstanceID()] = o;
            }
        }

        // Fires once per call after all colliders, even when none was painted.
        if (PaintSpotAdded != null)
            PaintSpotAdded(contactPos, paintType);

        // Null unless a Goldink hit created an assist.
        return da;
    }

    /// <summary>
    /// Washes paint off overlays around a point using the WaterMask stamp; overlays never painted
    /// are skipped, and each touched overlay keeps its painted flag.
    /// </summary>
    public void PaintWaterRadius(Vector3 contactPos, bool enqueue = false)
    {
        if (olsphere_colliders_lm == null)
            olsphere_colliders_lm = new Collider[16324];

        // Every DirtinkAssist within 1.5 units is used, whatever the stamp size.
        int hits = 0;

        //Assist Test
        hits = Physics.OverlapSphereNonAlloc(contactPos, 1.5f, olsphere_colliders_lm, LM_AIMASSIST);

        for (int i = 0; i < hits; i++)
        {
            Collider c = olsphere_colliders_lm[i];

            if (c.GetComponent<DirtinkAssist>())
                c.GetComponent<DirtinkAssist>().Use();
        }

        // recupere les donnees de textures dans GameData
        Texture2D paintTex = gameData.WaterMask;

        // POUR CHAQUE OBJET TOUCHE ---------------------------------------
        hits = 0;
        // Both divisions are integer: a 64-pixel stamp gives 32 / 16 = 2 units, and a 40-pixel
        // stamp gives 20 / 16 = 1.
        Collider[] cols = Physics.OverlapSphere(contactPos, paintTex.width / 2 / PIXEL_TO_UNIT, LM_COLLISIONS);

        // Si il n'y a pas de collision on retourne null
        if (cols == null)
            return;

        Color white = Color.white;

        // POUR CHAQUE COLLIDER
        foreach (Collider c in cols)
        {
            // Same skip rules as PaintSpot, plus unpainted overlays; the dictionary indexer throws
            // if a Basic or Grid collider has no overlay.
            SpriteRenderer sr = c.GetComponent<SpriteRenderer>();

            // si l'objet n'a pas de sprite ou n'a pas le tag paintable, on airepasse a la prochaine iteration
            if (!sr || !Paintable(c) || !overlayDictionary[c.gameObject.GetInstanceID()].painted)
                continue;

            // calcule la position de la zone en pixel sur la texture de l'objet. 
            int boxTexWidth = (int)sr.sprite.rect.width;
            int boxTexHeight = (int)sr.sprite.rect.height;
            int paintLeft = (int)((contactPos.x - c.bounds.min.x) / c.bounds.size.x * boxTexWidth) - paintTex.width / 2;
            int paintUp = (int)((contactPos.y - c.bounds.min.y) / c.bounds.size.y * boxTexHeight) - paintTex.height / 2;

            //for final
            int dataWidth = paintTex.width;
            int dataHeight = paintTex.height;
            int overlapMinX = Mathf.Max(0, paintLeft);
            int overlapMinY = Mathf.Max(0, paintUp);
            int overlapMaxX = Mathf.Min(boxTexWidth, paintLeft + dataWidth);
            int overlapMaxY = Mathf.Min(boxTexHeight, paintUp + dataHeight);
            //SPLASH COMPLETEMENT sur les blocs touches
            bool paint = false;
            // No overlap means the stamp falls entirely outside the sprite.
            if (overlapMinX >= overlapMaxX || overlapMinY >= overlapMaxY)
                continue;

            // Unlike PaintSpot, the stamp is read straight from the texture each call, so
            // WaterMask must be readable.
            Color[] pixels = paintTex.GetPixels(overlapMinX > 0 ? 0 : -paintLeft, overlapMinY > 0 ? 0 : -paintUp, overlapMaxX - overlapMinX, overlapMaxY - overlapMinY);

            // --------------------------------------------------------------
            Overlay o = overlayDictionary[c.gameObject.GetInstanceID()];
            Texture2D overlayTexture = overlayDictionary[c.gameObject.GetInstanceID()].colorTexture;
            Texture2D overlayMaskTexture = overlayDictionary[c.gameObject.GetInstanceID()].maskTexture;

            int olWidth = 0;
            int olHeight = 0;
            // Overlay reads return the scratch buffers; they are edited in place and written back
            // below.
            Color[] olPixels = o.GetPixelsColor(overlapMinX, overlapMinY, overlapMaxX - overlapMinX, overlapMaxY - overlapMinY, out olWidth);
            Color[] olM = o.GetPixelsMask(overlapMinX, overlapMinY, overlapMaxX - overlapMinX, overlapMaxY - overlapMinY, out olWidth);

            overlayDictionary[c.gameObject.GetInstanceID()] = o;

            // The loop length is the clipped stamp area, which matches the overlay rectangle read
            // above.
            for (int i = 0; i < pixels.Length; ++i)
            {
                Color P = pixels[i];
                float r = P.r;
                float g = P.g;
                float b = P.b;

                Color Ol = olPixels[i];
                float olr = Ol.r;
                float olg = Ol.g;
                float olb = Ol.b;

                // A black stamp pixel clears both overlay color and mask to transparent.
                if (r == black.r && g == black.g && b == black.b)
                {
                    olPixels[i] = clean;
                    olM[i] = clean;
                    paint = true;
                }
                else if (r != white.r && g != white.g && b != white.b)
                {
                    // A stamp pixel with none of its channels equal to 1 erases the mask and turns
                    // the overlay black wherever all of its channels differ from those of clean;
                    // white stamp pixels change nothing.
                    if (olr != clean.r && olg != clean.g && olb != clean.b)
                        olPixels[i] = black;

                    olM[i] = clean;
                    paint = true;
                }
            }

            // Written only when some pixel was washed, through the overlay so caches and textures
            // stay in step.
            if (paint)
            {
                o.SetPixelsColor(overlapMinX, overlapMinY, overlapMaxX - overlapMinX, overlapMaxY - overlapMinY, olPixels);
                o.SetPixelsMask(overlapMinX, overlapMinY, overlapMaxX - overlapMinX, overlapMaxY - overlapMinY, olM);
                overlayDictionary[c.gameObject.GetInstanceID()] = o;
            }
        }
    }
    Vector3 screenPos;
    Vector2 screenMin;
    Vector2 screenMax;

    /// <summary>
    /// Inclusive 0 to 1 test on both viewport axes; depth is not checked.
    /// </summary>
    public bool IsOnScreen(Vector3 position)
    {
        screenPos = PlayerCamera.Instance.Camera.WorldToViewportPoint(position);

        return screenPos.x >= 0f && screenPos.x <= 1f && screenPos.y >= 0f && screenPos.y <= 1f;
    }

    public bool IntersectsViewport(Bounds bounds)
    {
        screenMin = PlayerCamera.Instance.Camera.WorldToViewportPoint(bounds.min);
        screenMax = PlayerCamera.Instance.Camera.WorldToViewportPoint(bounds.max);
        // The rectangle is built with the y values swapped, giving a negative height; passing true
        // lets Overlaps accept it. It is compared with the camera's viewport rect.
        return Rect.MinMaxRect(screenMin.x, screenMax.y, screenMax.x, screenMin.y).Overlaps(PlayerCamera.Instance.Camera.rect, true);
    }

    public bool IsSphereOnScreen(Vector3 position, float radius)
    {
        screenPos = PlayerCamera.Instance.Camera.WorldToViewportPoint(position);

        // Converts the world radius into viewport units as the distance between the projections of
        // world zero and (radius, 0, 0); if 10 units span the view, radius 1 widens each bound by
        // 0.1.
        float screenRadius = Vector2.Distance(zeroToViewport, PlayerCamera.Instance.Camera.WorldToViewportPoint(Vector3.right * radius));

        return screenPos.x >= -screenRadius && screenPos.x <= 1f + screenRadius && screenPos.y >= -screenRadius && screenPos.y <= 1f + screenRadius;
    }

    /// <summary>
    /// Collider buffer for the NonAlloc queries, allocated on first use.
    /// </summary>
    Collider[] olsphere_colliders_lm;
    Vector2 _paintRect = default(Vector2);
    int[] pixelCountPerPaint = new int[6];

    /// <summary>
    /// This detects the dominant paint in a rectWidth × rectHeight area centred on posToCheck, in
    /// world units. Sticky, bouncy and foam (indices 0 to 2) are checked after each collider, in
    /// that order. Blood, BloodPlayer and Goldink are decided only at the end.
    /// </summary>
    public PaintType GetPaintType(Vector3 posToCheck, float rectWidth, float rectHeight, bool ignoreExitBlocks = false)
    {
        // Lazily created here too, since this can be called before any paint call.
        if (olsphere_colliders_lm == null)
            olsphere_colliders_lm = new Collider[16324];

        int hits = 0;
        _paintRect.x = rectWidth;
        _paintRect.y = rectHeight;
        // The search radius is the rectangle's diagonal with a minimum of 3 units: a 1 × 0.5
        // rectangle has diagonal about 1.12, so 3 is used.
        hits = Physics.OverlapSphereNonAlloc(posToCheck, Mathf.Max(_paintRect.magnitude, 3), olsphere_colliders_lm, LM_COLLISIONS);
        // Fresh counts per call, added up across colliders, so pixels from earlier colliders still
        // count when later ones are tested.
        int[] pixelCountPerPaint = new int[6];

        if (hits != 0)
        {
            int paintLeft, paintUp, dataWidth, dataHeight, overlapMinX, overlapMinY, overlapMaxX, overlapMaxY;
            Texture2D overlayMaskTexture = null;
            Color[] maskPixels;
            int dataXStart;
            int dataYStart;
            int overlapWidth;
            int overlapHeight;
            int paintPixelsInRange = 0;

            // Rectangle size in pixels at 16 per unit: 1 × 0.5 units gives 16 × 8.
            int dataSizeX = (int)(rectWidth * PIXEL_TO_UNIT);
            int dataSizeY = (int)(rectHeight * PIXEL_TO_UNIT);

            for (int i = 0; i < hits; i++)
            {
                Collider c = olsphere_colliders_lm[i];
                // Overlaid colliders are measured in their mask's pixels; tagged Bouncy or Sticky
                // colliders without an overlay are handled in the next branch.
                if (overlayDictionary.ContainsKey(c.gameObject.GetInstanceID()))
                {
                    overlayMaskTexture = overlayDictionary[c.gameObject.GetInstanceID()].maskTexture;
                    // Same fraction-of-bounds mapping as PaintSpot, centred on the query point.
                    paintLeft = (int)((posToCheck.x - c.bounds.min.x) / c.bounds.size.x * overlayMaskTexture.width) - dataSizeX / 2;
                    paintUp = (int)((posToCheck.y - c.bounds.min.y) / c.bounds.size.y * overlayMaskTexture.height) - dataSizeY / 2;

                    dataWidth = dataSizeX;
                    dataHeight = dataSizeY;
                    overlapMinX = Mathf.Max(0, paintLeft);
                    overlapMinY = Mathf.Max(0, paintUp);
                    overlapMaxX = Mathf.Min(overlayMaskTexture.width, paintLeft + dataWidth);
                    overlapMaxY = Mathf.Min(overlayMaskTexture.height, paintUp + dataHeight);

                    // No overlap means this collider does not reach the rectangle and adds
                    // nothing.
                    if (overlapMinX >= overlapMaxX || overlapMinY >= overlapMaxY)
                        continue;

                    dataXStart = overlapMinX > 0 ? 0 : -paintLeft;
                    dataYStart = overlapMinY > 0 ? 0 : -paintUp;
                    overlapWidth = overlapMaxX - overlapMinX;
                    overlapHeight = overlapMaxY - overlapMinY;

                    // Reads the texture directly; it matches the cache because SetPixelsMask
                    // applies every write to the texture.
                    maskPixels = overlayMaskTexture.GetPixels(overlapMinX, overlapMinY, overlapMaxX - overlapMinX, overlapMaxY - overlapMinY);
                    paintPixelsInRange = maskPixels.Length;
                    for (int maskPixelIndex = 0; maskPixelIndex < maskPixels.Length; ++maskPixelIndex)
                    {
                        // Only non-transparent mask pixels count, and GameData.MaskColorIndices
                        // turns each mask color into a paint index.
                        if (maskPixels[maskPixelIndex].a != 0f)
                            pixelCountPerPaint[GameData.MaskColorIndices[maskPixels[maskPixelIndex]]]++;
                    }
                }
                else if (c.tag == GameManager.TAG_BOUNCY || c.tag == GameManager.TAG_STICKY)
                {
                    // Exit blocks can be excluded on request.
                    if (ignoreExitBlocks && c.GetComponentInParent<Exit>())
                        continue;
                    // These colliders are treated as 32 × 32 pixels of solid paint of their tagged
                    // kind.
                    paintLeft = (int)((posToCheck.x - c.bounds.min.x) / c.bounds.size.x * TILE_PIXEL_SIZE /*tilemap don't have overlayMaskTexture*/) - dataSizeX / 2;
                    paintUp = (int)((posToCheck.y - c.bounds.min.y) / c.bounds.size.y * TILE_PIXEL_SIZE /*tilemap don't have overlayMaskTexture*/) - dataSizeY / 2;

                    dataWidth = dataSizeX;
                    dataHeight = dataSizeY;
                    overlapMinX = Mathf.Max(0, paintLeft);
                    overlapMinY = Mathf.Max(0, paintUp);
                    overlapMaxX = Mathf.Min(TILE_PIXEL_SIZE /*tilemap don't have overlayMaskTexture*/, paintLeft + dataWidth);
                    overlapMaxY = Mathf.Min(TILE_PIXEL_SIZE /*tilemap don't have overlayMaskTexture*/, paintUp + dataHeight);

                    if (overlapMinX >= overlapMaxX || overlapMinY >= overlapMaxY)
                        continue;

                    dataXStart = overlapMinX > 0 ? 0 : -paintLeft;
                    dataYStart = overlapMinY > 0 ? 0 : -paintUp;
                    overlapWidth = overlapMaxX - overlapMinX;
                    overlapHeight = overlapMaxY - overlapMinY;

                    // Every pixel of the overlap counts: Bouncy into index 1, Sticky into index 0.
                    paintPixelsInRange = (overlapMaxX - overlapMinX) * (overlapMaxY - overlapMinY);

                    if (c.tag == GameManager.TAG_BOUNCY)
                        pixelCountPerPaint[1] += paintPixelsInRange;

                    if (c.tag == GameManager.TAG_STICKY)
                        pixelCountPerPaint[0] += paintPixelsInRange;
                }
                // Tested after each collider that contributed pixels; the first index whose count
                // clears the threshold is returned.
                if (paintPixelsInRange != 0)
                {
                    for (int paintIndex = 0; paintIndex < 3; ++paintIndex)
                    {
                        // Bouncy also wins when its count equals the current collider's pixel
                        // total. With threshold 30 and a 24-pixel overlap that is all bouncy, 24
                        // == 24 still returns bouncy.
                        if (pixelCountPerPaint[paintIndex] > gameData.DetectionMinPxelCount || paintIndex == 1 && pixelCountPerPaint[paintIndex] == paintPixelsInRange)
                        {
                            return (PaintType)paintIndex;
                        }
                    }
                }

                // Reset so a later collider that adds no pixels does not repeat the test with this
                // collider's total.
                paintPixelsInRange = 0;
            }
        }


        // The fallback order is Blood, then BloodPlayer, then Goldink, and it returns None if none
        // passes the threshold.
        return pixelCountPerPaint[3] > gameData.DetectionMinPxelCount ? PaintType.Blood : pixelCountPerPaint[4] > gameData.DetectionMinPxelCount ? PaintType.BloodPlayer : pixelCountPerPaint[5] > gameData.DetectionMinPxelCount ? PaintType.Goldink : PaintType.None;
    }

    /// <summary>
    /// Only the StickyPaint type counts here.
    /// </summary>
    public static bool IsSticky(PaintType paintType)
    {
        return paintType == PaintType.StickyPaint;
    }

    /// <summary>
    /// The collider overload also counts Speedy-tagged colliders as sticky.
    /// </summary>
    public static bool IsSticky(Collider col)
    {
        return col.tag == GameManager.TAG_STICKY || col.tag == GameManager.TAG_SPEEDY;
    }

    /// <summary>
    /// Fires up to dropCount pooled bullets from one point, each with a random speed between
    /// minSpeed and maxSpeed.
    /// </summary>
    public void CreatePaintExplosion(int dropCount, float minSpeed, float maxSpeed, PaintType paintType, GameObject source, Vector3 position, bool randomDirection, bool useGravity = true, float angleOffset = 0f)
    {
        // With 4 drops and no offset the angles are 0, 90, 180 and 270; with zero drops the loop
        // does not run.
        float stepSize = 360f / dropCount;
        Vector3 dir;
        PaintBullet bullet;
        for (int i = 0; i < dropCount; ++i)
        {
            bullet = PaintBullet.GetBullet(paintType);

            // An empty pool ends the burst, so fewer drops than requested may be fired.
            if (!bullet)
                return;

            bullet.transform.position = position;
            bullet.Sender = source;
            bullet.useGravity = useGravity;

            if (paintType == PaintType.BloodPlayer || paintType == PaintType.Blood)
                bullet.NoTriggerDelay = 0.25f;

            // Rotating up about the back axis turns clockwise on screen, so 90 degrees points
            // right; randomDirection ignores the spacing and offset.
            dir = Quaternion.AngleAxis(randomDirection ? UnityEngine.Random.Range(0f, 360f) : angleOffset + i * stepSize, Vector3.back) * Vector3.up;

            bullet.Launch(dir, UnityEngine.Random.Range(minSpeed, maxSpeed));
        }
    }

    /// <summary>
    /// Fires dropCount bullets spread around one direction, always with gravity.
    /// </summary>
    public void CreateDirectionalPaintExplosion(int dropCount, float minSpeed, float maxSpeed, PaintType paintType, GameObject source, Vector3 position, Vector3 direction, float angleOffset)
    {
        PaintBullet bullet;

        for (int i = 0; i < dropCount; ++i)
        {
            bullet = PaintBullet.GetBullet(paintType);

            if (!bullet)
                return;

            bullet.transform.position = position;
            bullet.Sender = source;
            bullet.useGravity = true;

            if (paintType == PaintType.BloodPlayer || paintType == PaintType.Blood)
                bullet.NoTriggerDelay = 0.25f;

            // Spread is random within half of angleOffset on each side: 60 gives -30 to +30
            // degrees about the forward axis.
            bullet.Launch(Quaternion.AngleAxis(UnityEngine.Random.Range(-angleOffset / 2, angleOffset / 2), Vector3.forward) * direction, UnityEngine.Random.Range(minSpeed, maxSpeed));
        }
    }

    /// <summary>
    /// Null colliders are not paintable; otherwise the test is only the Basic or Grid tag.
    /// </summary>
    public bool Paintable(Collider c)
    {
        return c && (c.tag == GameManager.TAG_BASIC || c.tag == GameManager.TAG_GRID);
    }

    /// <summary>
    /// True for both tile layers, grid or not.
    /// </summary>
    public static bool IsTile(GameObject obj)
    {
        return (obj.layer == LAYER_TILE_COLLISIONS || obj.layer == LAYER_TILE_GRID_COLLISIONS);
    }

    // --------------------------------------------------------------------------------
    // SLOW MOTION

    Coroutine slowmoCoroutine;

    /// <summary>
    /// Ignored while paused, and while one is already running, so a second request neither restarts
    /// nor extends it.
    /// </summary>
    public void SlowMotion(float duration, float scale)
    {
        if (paused)
            return;

        if (slowmoCoroutine == null)
        {
            slowmoCoroutine = StartCoroutine(Coroutine_SlowMotion(duration, scale));
        }
    }

    /// <summary>
    /// Counts unscaled time so the effect lasts its full duration while it lowers the scale.
    /// Duration 1 and scale 0.2: at 0.25 s the scale is 1 - 0.8 * 0.707 ≈ 0.43, at 0.5 s it is 0.2.
    /// A duration of 0 skips the loop.
    /// </summary>
    private IEnumerator Coroutine_SlowMotion(float duration, float scale)
    {
        float elapsedTime = 0;

        // elapsedTime is clamped to duration, so the loop ends exactly. The scale dips along a
        // half sine to scale at the midpoint and returns to 1. slowmoCoroutine is cleared when
        // it ends.
        while (elapsedTime != duration)
        {
            // Clamped to duration so the equality test ends the loop on the last frame.
            elapsedTime = Mathf.Min(elapsedTime + Time.unscaledDeltaTime, duration);

            //sinus calculation
            GameData.fTimeScale = 1 - (1 - scale) * Mathf.Sin(Mathf.PI * (elapsedTime / duration));

            yield return null;
        }

        // Cleared so SlowMotion can start a new one.
        slowmoCoroutine = null;
    }

    // ----------------------------------------------------------------------------------------------------------------

    public static bool wipLevel = false;

    /// <summary>
    /// Direct wrapper around Physics.SphereCast with the same arguments.
    /// </summary>
    public static bool CheapSphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
    {
        return Physics.SphereCast(origin, radius, direction, out hitInfo, maxDistance, layerMask);
    }

    // ---------------------------------------------------------------------------------
    // FPS

    List<float> fpsList;
    int fps = 0;

    /// <summary>
    /// Samples unscaled frame times for about half a second, then restarts as a new coroutine,
    /// which is why StopAllCoroutines ends it and ResetGame starts it again.
    /// </summary>
    private IEnumerator Coroutine_FPS()
    {
        fpsList = new List<float>();
        float elapsedTime = 0;

        while (elapsedTime < 0.5f)
        {
            fpsList.Add(Time.unscaledDeltaTime);
            elapsedTime += Time.unscaledDeltaTime;

            yield return null;
        }

        // The mean frame time becomes frames per second: an average of 0.02 s gives 50.
        fps = (int)(1f / fpsList.Average());
        fpsList.Clear();

        StartCoroutine(Coroutine_FPS());
    }


    /// <summary>
    /// Clears rich presence and ends the platform session when the application quits.
    /// </summary>
    void OnApplicationQuit()
    {
        Core.ClearRichPresence();
        XBPlatform.SendSessionStop();
    }

    /// <summary>
    /// Tunes the loaded scene by object name: distance culling for heavy particle systems, animator
    /// culling modes, and a reduced firing frequency flag on listed paint cannons in scenes A1, A2,
    /// A3 and B4.
    /// </summary>
    void OptimizeLevel()
    {
        ParticleSystem[] allParticleSystems = GameObject.FindObjectsOfType<ParticleSystem>();
        for (int i = 0; i < allParticleSystems.Length; i++)
        {
            ParticleSystem p = allParticleSystems[i];
            //extremely high-particle ones only
            if (p.name.Contains("Skyland_FumeeChemine") || p.name.Contains("Geyser")
                || p.name.Contains("AqualandToxique_Baril2_particle") || p.name.Contains("Sparkles")
                || p.name.Contains("LiquideCoule_Particule") || p.name.Contains("MoveTrail")
                || p.name.Contains("GoldenSplasherSparkles") || p.name.Contains("Particle_BuzzsawAntiwater")
                || p.name.Contains("DropParticles") || p.name.Contains("LiquidBubbles") || p.name.Contains("LaserContactParticles"))
            {
                // Matching is by substring, so any object whose name contains one of these strings
                // gets the culler.
                p.gameObject.AddComponent<ParticleDistanceCuller>();
            }
        }
        Animator[] allAnimators = GameObject.FindObjectsOfType<Animator>();
        for (int i = 0; i < allAnimators.Length; i++)
        {
            Animator a = allAnimators[i];
            if (a.name.Contains("AqualandToxique_Robot3") || a.name.Contains("AqualandToxique_Fish")
                || a.name.Contains("CheckpointVisual") || a.name.Contains("Icon") || a.name.Contains("LockAnimation")
                || a.name.Contains("Aqualand_BG_Robot7") || a.name.Contains("LD_EnemySpawner") || a.name.Contains("CheckpointVisual")
                || a.name.Contains("LD_PaintCanon"))
            {
                // CullCompletely stops these animators entirely while they are not visible.
                a.cullingMode = AnimatorCullingMode.CullCompletely;
            }
            // Splashers only skip transform updates when not visible, so their state machine keeps
            // running.
            if (a.name.Contains("LD_Splasher"))
            {
                a.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
            }
        }
        if (SceneManager.GetActiveScene().name == "A2")
        {
            // Each A2 group is checked for null, and its first four children must each carry a
            // PaintCanon.
            GameObject a2paintersGO1 = GameObject.Find("Tween (4)");
            if (a2paintersGO1 != null)
            {
                a2paintersGO1.transform.GetChild(0).GetComponent<PaintCanon>().__optimizedFrequency = true;
                a2paintersGO1.transform.GetChild(1).GetComponent<PaintCanon>().__optimizedFrequency = true;
                a2paintersGO1.transform.GetChild(2).GetComponent<PaintCanon>().__optimizedFrequency = true;
                a2paintersGO1.transform.GetChild(3).GetComponent<PaintCanon>().__optimizedFrequency = true;
            }
            GameObject a2paintersGO2 = GameObject.Find("Tween (5)");
            if (a2paintersGO2 != null)
            {
                a2paintersGO2.transform.GetChild(0).GetComponent<PaintCanon>().__optimizedFrequency = true;
                a2paintersGO2.transform.GetChild(1).GetComponent<PaintCanon>().__optimizedFrequency = true;
                a2paintersGO2.transform.GetChild(2).GetComponent<PaintCanon>().__optimizedFrequency = true;
                a2paintersGO2.transform.GetChild(3).GetComponent<PaintCanon>().__optimizedFrequency = true;
            }
            GameObject a2paintersGO3 = GameObject.Find("Tween (6)");
            if (a2paintersGO3 != null)
            {
                a2paintersGO3.transform.GetChild(0).GetComponent<PaintCanon>().__optimizedFrequency = true;
                a2paintersGO3.transform.GetChild(1).GetComponent<PaintCanon>().__optimizedFrequency = true;
                a2paintersGO3.transform.GetChild(2).GetComponent<PaintCanon>().__optimizedFrequency = true;
                a2paintersGO3.transform.GetChild(3).GetComponent<PaintCanon>().__optimizedFrequency = true;
            }
        }
        else if (SceneManager.GetActiveScene().name == "A3")
        {
            // These lookups are not checked, so each named object must exist in the scene with a
            // PaintCanon component.
            GameObject.Find("LD_PaintCanon (33)").GetComponent<PaintCanon>().__optimizedFrequency = true;
            GameObject.Find("LD_PaintCanon (42)").GetComponent<PaintCanon>().__optimizedFrequency = true;
            GameObject.Find("LD_PaintCanon (43)").GetComponent<PaintCanon>().__optimizedFrequency = true;
            GameObject.Find("LD_PaintCanon (31)").GetComponent<PaintCanon>().__optimizedFrequency = true;
            GameObject.Find("LD_PaintCanon (30)").GetComponent<PaintCanon>().__optimizedFrequency = true;
            GameObject.Find("LD_PaintCanon (44)").GetComponent<PaintCanon>().__optimizedFrequency = true;
        }
        else if (SceneManager.GetActiveScene().name == "A1")
        {
            // Same unchecked lookups for scene A1.
            GameObject.Find("LD_PaintCanon (16)").GetComponent<PaintCanon>().__optimizedFrequency = true;
            GameObject.Find("LD_PaintCanon (17)").GetComponent<PaintCanon>().__optimizedFrequency = true;
            GameObject.Find("LD_PaintCanon (19)").GetComponent<PaintCanon>().__optimizedFrequency = true;
            GameObject.Find("LD_PaintCanon (15)").GetComponent<PaintCanon>().__optimizedFrequency = true;
            GameObject.Find("LD_PaintCanon (18)").GetComponent<PaintCanon>().__optimizedFrequency = true;
            GameObject.Find("LD_PaintCanon (14)").GetComponent<PaintCanon>().__optimizedFrequency = true;
            GameObject.Find("LD_PaintCanon (20)").GetComponent<PaintCanon>().__optimizedFrequency = true;
            GameObject.Find("LD_PaintCanon (34)").GetComponent<PaintCanon>().__optimizedFrequency = true;
            GameObject.Find("LD_PaintCanon (37)").GetComponent<PaintCanon>().__optimizedFrequency = true;
        }
        else if (SceneManager.GetActiveScene().name == "B4")
        {
            // Same unchecked lookups for scene B4.
            GameObject.Find("LD_PaintCanon (40)").GetComponent<PaintCanon>().__optimizedFrequency = true;
            GameObject.Find("LD_PaintCanon (39)").GetComponent<PaintCanon>().__optimizedFrequency = true;
            GameObject.Find("LD_PaintCanon (41)").GetComponent<PaintCanon>().__optimizedFrequency = true;
            GameObject.Find("LD_PaintCanon (42)").GetComponent<PaintCanon>().__optimizedFrequency = true;
            GameObject.Find("LD_PaintCanon (44)").GetComponent<PaintCanon>().__optimizedFrequency = true;
            GameObject.Find("LD_PaintCanon (43)").GetComponent<PaintCanon>().__optimizedFrequency = true;
            GameObject.Find("LD_PaintCanon (11)").GetComponent<PaintCanon>().__optimizedFrequency = true;
            GameObject.Find("LD_PaintCanon (18)").GetComponent<PaintCanon>().__optimizedFrequency = true;
            GameObject.Find("LD_PaintCanon (12)").GetComponent<PaintCanon>().__optimizedFrequency = true;
            GameObject.Find("LD_PaintCanon (13)").GetComponent<PaintCanon>().__optimizedFrequency = true;
            GameObject.Find("LD_PaintCanon (14)").GetComponent<PaintCanon>().__optimizedFrequency = true;
            GameObject.Find("LD_PaintCanon (24)").GetComponent<PaintCanon>().__optimizedFrequency = true;
            GameObject.Find("LD_PaintCanon (22)").GetComponent<PaintCanon>().__optimizedFrequency = true;
            GameObject.Find("LD_PaintCanon (21)").GetComponent<PaintCanon>().__optimizedFrequency = true;
        }
    }
}
