/*
 * Holds the game's configuration assets and acts as the central store for the player's save, the
 * current level and platform events. SetInstance must run first. It publishes Instance and builds
 * MaskColorIndices, and on the first platform initialization it creates the task pool mutex and
 * subscribes to the platform, save store and gamepad events. The save and sign-in handlers queue
 * their work through QueueTask, and that work runs when UpdateTaskPool is called, under the same
 * mutex. InitializePlayerData then loads or creates the player save, which fills CurrentPlayerData
 * and the level data. Platform constraints and error notices pause play by setting a near-zero
 * time scale and restore it when released.
 */
using UnityEngine;
using System.Collections;
using System.Numerics;
using System.Collections.Generic;
using CysaTra.Save;
using CysaTra.Inputs;
using CysaTra;
using System.Linq;
using UnityEngine.UI;
using System.Threading;
using CysaTra.Main;
using CysaTra.Leaderboards;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Rewired;

public class GameData : ScriptableObject
{
	/// <summary>
	/// Set by SetInstance; DelayedCreateNewSaveAfterCorruption and SplasherGameSaver reach the data
	/// through it, so it must be set before they run.
	/// </summary>
	public static GameData Instance = null;

	public float WaterRadius = 3f;
	public float BulletRaycastLength = 4f;
	public int DetectionMinPxelCount = 32;
	public int ParticlesMinPxelCount = 100;
	public int BulletPoolCount = 100;
	public int AntiwaterBulletPoolCount = 50;
	public float RaycastMaxDist = 200f;
	public bool useImageEffects = true;

	[HideInInspector]
	public bool KeyboardMode = true;

	public float TrapDelay = 1f;
	/// <summary>
	/// Written as the first int of each save by SplasherGameSaver; Read ignores a save whose stored
	/// number differs from this one.
	/// </summary>
	public int version = 1;

	#region Datas

	public SoundData SoundData;
	public FeedbackData FeedbackData;
	public CommonEnemyData CommonEnemyData;
	public ChickenData ChickenData;
	public GoombaseData GoombaseData;
	public FlyData FlyData;
	public ShooterData ShooterData;
	public ShooterWaterData ShooterData_Water;
	public EggData EggData;
	public MineData MineData;
    public CanonData CanonData;
    public LaserData LaserData;
    public MoulinData MoulinData;
    public ElectronicTriggerData ElectronicTriggerData;
	public SplasherData Splasherdata;
	public CheckpointData CheckpointData;
	public GeyserData GeyserData;
	public MucusData MucusData;
	public PaintSpawnerData PaintSpawnerData;
	public HubData HubData;
	public CollectableData CollectableData;
	public HUDData HUDData;
	public LocalizedString HubName;

	public List<LevelMetaData> LevelMetaDataList;
	[Header("Speedrun")]
	public List<LevelMetaData> speedrunMetaDataList;
	#endregion

	#region Tile sets

	public List<TileSet> TileSets;

	/// <summary>
	/// Returns the first entry of TileSets; when the list is empty or null the access throws, the
	/// error is logged and null is returned, so callers must handle null.
	/// </summary>
	public TileSet DefaulTileSet
	{
		get
		{
			try
			{
				return TileSets[0];
			}
			catch
			{
				Debug.LogError("Le projet ne comporte aucun tile set");
			}
			return null;
		}
	}
	#endregion

	#region Prefabs

	public GameObject PrefabOverlay;
	public GameObject PrefabCollisionTile;
	public GameObject PrefabGridTile;
	public GameObject PrefabPaintTile;
	public GameObject PrefabPaintTile_FX;
	public ParticleSystem SpikeFX;
	public Sprite AmbiantOcclusionCorner;
	public Sprite AmbiantOcclusionCorner_White;
	public Material WaterBulletTrailMaterial;
	public Material BulletMaterial;
	public Material WaterBulletMaterial;
	public Material AntiwaterBulletMaterial;
	public Sprite WaterBulletSprite;

	public PaintBullet PrefabPaintBullet;
	public PaintBullet PrefabPaintBullet_Antiwater;
	#endregion

	#region Paint Colors

	public List<Color> PaintColors;
	public List<Color> PaintMaskColors;
	public List<Texture2D> PaintTextures;
	public List<Texture2D> PaintTexturesSmall;
	public List<Texture2D> PaintMaskTextures;
	public Texture2D WaterMask;

	public int GetPaintTexturesCount()
	{
		return PaintTextures.Count;
	}

	public int GetPaintTexturesSmallCount()
	{
		return PaintTexturesSmall.Count;
	}

	/// <summary>
	/// IDs index the lists directly; an ID outside 0..Count-1 throws.
	/// </summary>
	public Texture2D GetPaintTexture(int ID)
	{
		return PaintTextures[ID];
	}

	public Texture2D GetPaintTextureSmall(int ID)
	{
		return PaintTexturesSmall[ID];
	}

	/// <summary>
	/// Random.Range(int, int) excludes its upper bound, so ID is 0..Count-1 and can be reused with
	/// GetPaintTexture(int); with an empty list Range returns 0 and the indexer throws.
	/// </summary>
	public Texture2D GetPaintTexture(out int ID)
	{
		ID = UnityEngine.Random.Range(0, PaintTextures.Count);

		return PaintTextures[ID];
	}

	/// <summary>
	/// Same random pick over the small textures; the ID matches GetPaintTextureSmall(int), not
	/// GetPaintTexture(int).
	/// </summary>
	public Texture2D GetPaintTextureSmall(out int ID)
	{
		ID = UnityEngine.Random.Range(0, PaintTexturesSmall.Count);

		return PaintTexturesSmall[ID];
	}

	/// <summary>
	/// The PaintType value is the list index, so PaintMaskTextures, PaintColors and PaintMaskColors
	/// must follow the enum's order and hold an entry for each value used.
	/// </summary>
	public Texture2D GetPaintMaskTexture(PaintType paintType)
	{
		return PaintMaskTextures[(int)paintType];
	}

	public Color GetPaintColor(PaintType paintType)
	{
		return PaintColors[(int)paintType];
	}

	public Color GetPaintMaskColor(PaintType paintType)
	{
		return PaintMaskColors[(int)paintType];
	}
	#endregion

	/// <summary>
	/// Medal's int value indexes HubData.MedalColors, so that array follows the enum's order.
	/// </summary>
	public Color GetMedalColor(Medal m)
	{
		return HubData.MedalColors[(int)m];
	}

	#region Others Assets

	public GameObject GoldinkAssit;
	public PhysicMaterial LiquiMaterial;
	public PhysicMaterial ElectroMaterial;
	public PhysicMaterial[] SentinelMaterials;
	public GameObject Debug3DText;
	public GameObject PrefabScrollingLetter;
	public GameObject PrefabScrollingSprite;
	public float WindParticlesRefRate;
	#endregion

	public PhysicMaterial doorMaterial;
	public CheatMode Cheats;

	#region Save
	/// <summary>
	/// Maps each paint mask color to its index in PaintMaskColors; rebuilt by SetInstance.
	/// </summary>
	public static Dictionary<Color, int> MaskColorIndices;

	/// <summary>
	/// Null from the start of InitializePlayerData until a save is loaded or created; the setter is
	/// private, so only the save path here replaces it.
	/// </summary>
	public PlayerSaveData CurrentPlayerData
    {
		get;
		private set;
    }

	/// <summary>
	/// Set by RefreshLevelData and left unchanged when the active scene has no level metadata.
	/// </summary>
	public LevelData CurrentLevelData
	{
		get;
		private set;
	}

	public LevelMetaData CurrentLevelMetaData
	{
		get;
		private set;
	}

	public GameAchievements GameAchieves
	{
		get;
		private set;
	}
	#endregion
	#region debug
	public bool showFPS = false;
	public GUIStyle soundDebugStyle;
	public GUIStyle fpsDebugStyle;
	#endregion
	#region culling hack
	public InputManager reinputManager;
	public Camera cullingHackCamera;
	public AchievementsData achievements;
	public bool overrideLanguage;
	public GameLanguages language;
	static Camera CullingHackCam;
	/// <summary>
	/// Does nothing once InitializePlayerData has set Initialized; before that each call creates a
	/// copy, which DontDestroyOnLoad keeps across scene loads.
	/// </summary>
	public void InstantiateHackCamera()
    {
        if (Initialized) return;
		CullingHackCam = Camera.Instantiate(cullingHackCamera);
		DontDestroyOnLoad(CullingHackCam.gameObject);
	}
	#endregion
	#region Tasks

	public delegate void MTEvent();
	/// <summary>
	/// QueueTask appends under _cbMutex and UpdateTaskPool runs and removes entries under the same
	/// mutex, so callbacks raised on another thread run on the thread that calls UpdateTaskPool.
	/// </summary>
	static List<TaskDescriptor> _cbEventList;
	static System.Threading.Mutex _cbMutex;

	/// <summary>
	/// The name is used only in the error log when the task throws.
	/// </summary>
	struct TaskDescriptor
	{
		public MTEvent task;
		public string name;
	}
	#endregion

	public static InputManager RewiredInputManager;
	/// <summary>
	/// Set by InitializePlayerData, not by SetInstance; once true, SetInstance and
	/// InstantiateHackCamera return early.
	/// </summary>
	public static bool Initialized = false;
	
	/// <summary>
	/// Core_OnGotSuspended sets both flags; Core_OnReleasedConstrain and the sign-in handlers read
	/// and clear them.
	/// </summary>
	public static bool isInSigninProcess = false;
	public static bool isMandatorySignin = false;
	static GameObject _loadingUI;
	static GameObject _loadingUIInstance;

	/// <summary>
	/// Saved by Core_OnGotConstrained and restored by Core_OnReleasedConstrain when no GameManager
	/// exists.
	/// </summary>
	float f_prevTimeScale = 1f;
	/// <summary>
	/// Loads the UILoading prefab from Resources on first use and caches it in the static field.
	/// </summary>
	public static GameObject LoadingUI
    {
		get 
		{
            if (_loadingUI == null)
				_loadingUI = Resources.Load("UILoading") as GameObject;
            return _loadingUI;
		}
    }
	/// <summary>
	/// Destroys any previous loading screen first, so at most one instance exists; after
	/// StopUILoading, Unity's overloaded == reports the destroyed instance as null.
	/// </summary>
	public static void StartUILoading()
	{
		if (_loadingUIInstance != null)
			Destroy(_loadingUIInstance);
		_loadingUIInstance = Instantiate(LoadingUI);
	}

	public static void StopUILoading()
	{
		if (_loadingUIInstance != null)
			Destroy(_loadingUIInstance);
	}

    /// <summary>
    /// Runs a snapshot of the queue in insertion order, then removes the snapshot's entries. A task
    /// that throws is logged by name and the rest still run. Mutex lets its owning thread wait on
    /// it again, so a task may call QueueTask; entries added during the run are not in the snapshot
    /// and, unless equal to a snapshot entry, stay for the next call. Does nothing until
    /// SetInstance has created the mutex.
    /// </summary>
    public static void UpdateTaskPool()
    {
		if (_cbMutex == null) return;

		_cbMutex.WaitOne();
		try
		{
			var Task = _cbEventList.ToArray();

			foreach (var w in Task)
			{
				try
				{
					w.task();
				}
				catch (Exception e)
				{
					Debug.LogError("Error on Task " + w.name);
				}
			}
			_cbEventList = _cbEventList.Except(Task).ToList();
		}
		catch (Exception e)
		{
			Debug.LogError("Error on Task " + e.Message + " " + e.Source + " " + e.StackTrace);
		}
		// Reached after the outer catch, so a failure in the snapshot or the removal still
		// releases the mutex.
		_cbMutex.ReleaseMutex();
	}
    /// <summary>
    /// Returns without queuing while the mutex does not exist, so tasks queued before SetInstance's
    /// first platform initialization are dropped.
    /// </summary>
    public static void QueueTask(MTEvent evt, string optionnal_name = "no_name")
    {
		if (_cbMutex == null) return;

		_cbMutex.WaitOne();
		try
		{
			TaskDescriptor t = new TaskDescriptor();
			t.task = evt;
			t.name = optionnal_name;
			_cbEventList.Add(t);
		}
		catch (Exception e)
		{
			Debug.LogError("Error could not add task " + e.Message + " " + e.Source + " " + e.StackTrace);
		}
		_cbMutex.ReleaseMutex();
	}

	#region DRAVOFEN code
	public void SetInstance()
	{
		// Cleared on every call, even when the rest is skipped because Initialized is true.
		_joystickDisconnectedTRCSpawned = false;
		_joystickDisconnectedTRC = false;
		
		if (Initialized)
			return;
		if(overrideLanguage)
			LanguageMgr.SetOverrideLanguage(language);

		if (RewiredInputManager == null)
		{
			RewiredInputManager = Instantiate(reinputManager);
		}

		// Core initialization, the task pool and every event subscription happen only while Core
		// is not initialized, so the handlers are subscribed once even if SetInstance runs again.
		if (!CysaTra.Main.Core.IsInitialized())
        {
			CysaTra.Main.Core.Initialize(0u, "Splasher", null, true);
			_cbEventList = new List<TaskDescriptor>();
			_cbMutex = new Mutex();

			DataStore.OnAutosaveLoad += DataStore_OnAutosaveLoad;
			DataStore.OnLoadError += DataStore_OnLoadError;
			DataStore.OnAutoSaveCorrupted += DataStore_OnAutoSaveCorrupted;

			CysaTra.Main.Core.OnSignOut += Core_OnSignOut;
			CysaTra.Main.Core.OnSignInComplete += Core_OnSignInComplete;
			CysaTra.Main.Core.OnSignInError += Core_OnSignInError;
			CysaTra.Main.Core.OnActiveUserChanged += Core_OnActiveUserChanged;
			CysaTra.Main.Core.OnGotConstrained += Core_OnGotConstrained;
			CysaTra.Main.Core.OnReleasedConstrain += Core_OnReleasedConstrain;
			CysaTra.Main.Core.OnGotSuspended += Core_OnGotSuspended;
			CysaTra.Main.Core.OnResuming += Core_OnResuming;
			CysaTra.Main.Core.OnChangingControllerUser += Core_OnChangingControllerUser;

			InputGamePadMgr.OnControllerConnected += InputGamePadMgr_OnControllerAvailable;
			InputGamePadMgr.OnControllerDisconnected += InputGamePadMgr_OnControllerDisconnected;
			InputGamePadMgr.OnNoControllerAvailable += InputGamePadMgr_OnNoControllerAvailable;
		}

		GameAchieves = new GameAchievements();
		GameData.Instance = this;

		// Dictionary.Add throws on a duplicate key, so PaintMaskColors must hold distinct colors.
		MaskColorIndices = new Dictionary<Color, int>(PaintMaskColors.Count);
		for (int i = 0; i < PaintMaskColors.Count; ++i)
            MaskColorIndices.Add(PaintMaskColors[i], i);

	}

    /// <summary>
    /// Goes through the task pool, so SpawnControllerError runs on the thread that calls
    /// UpdateTaskPool.
    /// </summary>
    private void InputGamePadMgr_OnControllerDisconnected(int JoystickIndex)
    {
		QueueTask(SpawnControllerError, "InputGamePadMgr_OnControllerDisconnected");
    }
    /// <summary>
    /// Wraps Time.timeScale; pausing code below sets 0.000001 rather than 0, while a game paused by
    /// GameManager is restored to 0.
    /// </summary>
    public static float fTimeScale { 
		get
        {
			return Time.timeScale;
        }
		set
        {
			Time.timeScale = value;
        }
	}

    private void InputGamePadMgr_OnNoControllerAvailable()
    {
    }

    private void InputGamePadMgr_OnControllerAvailable(int JoyIdx)
    {
    }

    /// <summary>
    /// With the controller notice still up, only the sign-in flags are cleared and audio and time
    /// stay paused. During an optional sign-in the platform sign-in is restarted and nothing else
    /// changes. Otherwise audio resumes unless a notice is shown, the flags clear, and the session
    /// resume is sent when signed in. The time scale then goes to 0 or 1 from GameManager's pause
    /// state, or back to the value saved by Core_OnGotConstrained when there is no GameManager.
    /// </summary>
    private void Core_OnReleasedConstrain()
    {
		if (_joystickDisconnectedTRCSpawned)
		{
			isInSigninProcess = false;
			isMandatorySignin = false;
			return;
		}
		if(!isMandatorySignin && isInSigninProcess)
        {
			Core.ForceSignInProcess();
			return;
        }
		if (!IsTRCUILocked)
			AudioListener.pause = false;
		isInSigninProcess = false;
		isMandatorySignin = false;
		if (Core.IsSignedIn())
			XBPlatform.SendSessionResume();
		if(!IsTRCUILocked)
		{
			if (GameManager.Instance != null)
			{
				GameData.fTimeScale = GameManager.Instance.Paused ? 0f : 1f;
			}
			else
				GameData.fTimeScale = f_prevTimeScale;
		}

    }

    /// <summary>
    /// Saves the time scale before dropping it near zero so Core_OnReleasedConstrain can put it
    /// back.
    /// </summary>
    private void Core_OnGotConstrained()
    {
		AudioListener.pause = true;
		XBPlatform.SendSessionPause();
		f_prevTimeScale = GameData.fTimeScale;
		GameData.fTimeScale = 0.000001f;
    }

    private void Core_OnResuming(double span)
    {
    }

	/// <summary>
	/// True while a notice from SpawnControllerError or SpawnCorruptedSaveError is set; it keeps
	/// Core_OnReleasedConstrain and the sign-in handlers from unpausing under it.
	/// </summary>
	public static bool IsTRCUILocked { get { return _trcUIError != null; } }
	public static bool IsControllerTRCLocked { get { return _joystickDisconnectedTRCSpawned; } }
	static GameObject _trcUIError = null;
	/// <summary>
	/// UI focus captured by SpawnControllerError and given back when a notice is dismissed.
	/// </summary>
	static GameObject _trcPrevUIFocus = null;
	static bool _joystickDisconnectedTRC = false;
	static bool _joystickDisconnectedTRCSpawned = false;
	static bool _isInSigninError = false;
	public static void SpawnSignInError()
	{
		
	}

	public static void SpawnLiveServiceError()
	{
	}

	/// <summary>
	/// Replaces any notice already shown, while SpawnCorruptedSaveError gives way to an existing
	/// one. The current focus is saved first, and the controller flag makes
	/// Core_OnReleasedConstrain keep the game paused until Continue is pressed.
	/// </summary>
	public static void SpawnControllerError()
	{
		_trcPrevUIFocus =  UIEOEInputModule.instance != null ? UIEOEInputModule.instance.GetFocus() : null;
		_joystickDisconnectedTRC = true;
		_joystickDisconnectedTRCSpawned = true;
		if (_trcUIError != null)
			Destroy(_trcUIError);
		GameData.fTimeScale = 0.000001f;
		// The UINotice prefab is loaded from Resources and must carry a UINotice component, or
		// GetComponent returns null and SetText throws.
		GameObject obj = Resources.Load("UINotice") as GameObject;
		_trcUIError = Instantiate(obj);
		UINotice notice = _trcUIError.GetComponent<UINotice>();
		notice.SetText(LanguageMgr.GetStringById("Consoles.ControllerDisconnected"));
		notice.SetYesText(LanguageMgr.GetStringById("Buttons.Continue"));
		notice.SetYesCallback(() =>
		{
			_joystickDisconnectedTRCSpawned = false;
			_trcUIError = null;
			// After this callback the notice sets the time scale to 1 and keeps the focus on its own
			// button until it is gone, so the paused time scale and the saved focus are restored from
			// the task pool.
			QueueTask(() =>
			{
				GameData.fTimeScale = GameManager.Instance != null && GameManager.Instance.Paused ? 0f : 1f;
				if (_trcPrevUIFocus != null)
				{
					UIEOEInputModule.instance.SetFocus(_trcPrevUIFocus);
					UIEOEInputModule.instance.SetKeyboardFocus(_trcPrevUIFocus);
					if (_trcPrevUIFocus.GetComponent<Selectable>() != null)
						_trcPrevUIFocus.GetComponent<Selectable>().Select();
				}
			}, "ControllerErrorContinue");
		});
	}

	public static void SpawnCorruptedSaveError(bool deleteSave = true)
    {
		// Returns without showing anything when another notice is up, so a controller notice is
		// never replaced by this one.
		if (_trcUIError != null) return;
		GameData.fTimeScale = 0.000001f;
		GameObject obj = Resources.Load("UINotice") as GameObject;
		_trcUIError = Instantiate(obj);
		UINotice notice = _trcUIError.GetComponent<UINotice>();
		notice.SetText(LanguageMgr.GetStringById("Consoles.SaveCorrupted"));
		notice.SetYesText(LanguageMgr.GetStringById("Buttons.Continue"));
		// Time scale and focus are restored directly in this callback. The focus is the one saved
		// by the last SpawnControllerError; with none, the pause menu's default focus is used when
		// a PauseHUD exists.
		notice.SetYesCallback(() =>
		{
			if (GameManager.Instance != null)
			{
				GameData.fTimeScale = GameManager.Instance.Paused ? 0f : 1f;
			}
			else
				GameData.fTimeScale = 1f;
			if (_trcPrevUIFocus != null)
			{
				UIEOEInputModule.instance.SetFocus(_trcPrevUIFocus);
				UIEOEInputModule.instance.SetKeyboardFocus(_trcPrevUIFocus);
				if (_trcPrevUIFocus.GetComponent<Selectable>() != null)
					_trcPrevUIFocus.GetComponent<Selectable>().Select();
			}
			else
			{
				PauseHUD pauseHUD = FindObjectOfType<PauseHUD>();
				if (pauseHUD != null)
					pauseHUD.DefaultFocus();
			}
			// deleteSave is false for a corrupted TrophyProgress save, which is deleted and the
			// achievement state reset; true deletes the player save and recreates it after a
			// delay.
			if (!deleteSave)
			{
				DataStore.DeleteAutoSave("TrophyProgress");
				Achievements.AchievementLoadCorrupted();
			} else
            {
				DataStore.DeleteAutoSave(PlayerSaveName);
				// GameData is a ScriptableObject and cannot start coroutines itself, so the
				// SaveBridgeManager instance runs this one.
				SaveBridgeManager.instance.StartCoroutine(DelayedCreateNewSaveAfterCorruption());
			}
		});
	}

    /// <summary>
    /// Waits three real-time seconds, so the near-zero time scale does not stretch the delay. With
    /// no GameManager, a fresh PlayerSaveData replaces the data before saving, and level data and
    /// options are reloaded. With a GameManager, the current in-memory data is saved as it is.
    /// </summary>
    static IEnumerator DelayedCreateNewSaveAfterCorruption()
    {
		yield return new WaitForSecondsRealtime(3.0f);
		if (GameManager.Instance == null)
		{
			GameData.Instance.CurrentPlayerData = new PlayerSaveData();
		}
		Debug.Log("Creating new save ...");
		GameData.Instance.SavePlayerData();
		if (GameManager.Instance == null)
		{
			GameData.Instance.RefreshLevelData();
			GameData.Instance.CurrentPlayerData.Options.LoadParameters();
		}
	}

    private void Core_OnActiveUserChanged(AccountUserDesc User)
    {
    }

    private void Core_OnChangingControllerUser(int playerIndex, AccountUserDesc User)
    {
		QueueTask(() => { return; }, "Core_OnChangingControllerUser");
	}

    /// <summary>
    /// Marks a suspend as a mandatory sign-in in progress, so Core_OnReleasedConstrain does not
    /// force sign-in and clears both flags.
    /// </summary>
    private void Core_OnGotSuspended()
    {
		isInSigninProcess = true;
		isMandatorySignin = true;
    }

    /// <summary>
    /// Clears the sign-in flags and sets time back to 1 unless a level is paused or a notice is
    /// shown; with no GameManager it always unpauses.
    /// </summary>
    private void Core_OnSignInComplete(CysaTra.Main.AccountUserDesc desc)
	{
		QueueTask(() =>
		{
			isInSigninProcess = false;
			isMandatorySignin = false;
			if ((GameManager.Instance == null) || (!GameManager.Instance.Paused && !IsTRCUILocked))
			{
				GameData.fTimeScale = 1f;
			}
		},"Core_OnSignInComplete");
	}

	/// <summary>
	/// A failed mandatory sign-in restarts the platform sign-in; any other failure just clears the
	/// flags.
	/// </summary>
	private void Core_OnSignInError()
	{
		QueueTask(() =>
		{
			if (isMandatorySignin && isInSigninProcess)
			{
				CysaTra.Main.Core.ForceSignInProcess();
			}
			else
			{
				isInSigninProcess = false;
				isMandatorySignin = false;
			}
		}, "Core_OnSignInError");
	}

	/// <summary>
	/// Unpauses under the same rule as Core_OnSignInComplete; only the sign-out of the active user
	/// clears it and calls SpawnSignInError.
	/// </summary>
	private void Core_OnSignOut(CysaTra.Main.AccountUserDesc desc)
	{
		QueueTask(() =>
		{
			if ((GameManager.Instance == null) || (!GameManager.Instance.Paused && !IsTRCUILocked))
			{
				GameData.fTimeScale = 1f;
			}
			if (desc == CysaTra.Main.Core.GetActiveUser())
			{
				CysaTra.Main.Core.ClearActiveUser();
				SpawnSignInError();
			}
		}, "Core_OnSignOut");
	}

	/// <summary>
	/// Slot written by SavePlayerData and deleted after corruption; "TrophyProgress" and
	/// "PlayerPrefs" are other saves whose load events are ignored here.
	/// </summary>
	public const string PlayerSaveName = "Save1";
	/// <summary>
	/// Runs once unless forceNew is true. Initialized is set before the asynchronous existence
	/// check, so SetInstance and InstantiateHackCamera return early from here on. CurrentPlayerData
	/// stays null until the callback creates a save or DataStore_OnAutosaveLoad fills it.
	/// </summary>
	public void InitializePlayerData(bool forceNew = false)
    {
		if (Initialized && !forceNew) return;
		Initialized = true;
		CurrentPlayerData = null;
		DataStore.AutoSaveExist(PlayerSaveName, (filename, exist) =>
		{
			if (exist && !forceNew)
			{
				// Queued before LoadAutoSave, so the achievements list is rebuilt before the task
				// DataStore_OnAutosaveLoad queues; errors are only logged and do not stop the
				// load.
				QueueTask(() => {
					try
					{
						Achievements.ClearAchievementsList();
						Achievements.UpdateAchievementsList();
					} catch(Exception e)
                    {
						Debug.Log("Error :: " + e.Message + " " + e.Source + " " + e.StackTrace);
                    }
				}, "SaveClearAchievements1");
				Debug.Log("Loading save ...");
				DataStore.LoadAutoSave(PlayerSaveName);
			}
			else
			{
				// Written at once when no save exists or forceNew is set; level data and options
				// are loaded later through the pool.
				CurrentPlayerData = new PlayerSaveData();
				Debug.Log("Creating new save ...");
				SavePlayerData();
				QueueTask(() => {
					Achievements.ClearAchievementsList();
					Achievements.UpdateAchievementsList();
					RefreshLevelData();
					CurrentPlayerData.Options.LoadParameters();
				}, "RefreshLevelData1");
			}
		});
	}

    /// <summary>
    /// A corrupted TrophyProgress save maps to deleteSave false, and any other name, including the
    /// player save, maps to true.
    /// </summary>
    private void DataStore_OnAutoSaveCorrupted(string savename)
    {
		QueueTask(() =>
		{
			SpawnCorruptedSaveError(savename != "TrophyProgress");
		}, "DataStore_OnAutosaveCorrupted");
	}

    /// <summary>
    /// Ignores the trophy and preference saves. A null data field, as when decoding fails, is
    /// replaced by a new saved PlayerSaveData, and in both cases level data and options are
    /// refreshed afterwards.
    /// </summary>
    private void DataStore_OnAutosaveLoad(GameSaveFileReader save, string savename)
    {
		QueueTask(() =>
		{
			if (savename == "TrophyProgress" || savename == "PlayerPrefs") return;
			SplasherGameSaver savewrapper = save.Read<SplasherGameSaver>();
			if (savewrapper.data != null)
			{
				CurrentPlayerData = savewrapper.data;
				Debug.Log("Game loaded");
			}
			else
			{
				CurrentPlayerData = new PlayerSaveData();
				Debug.Log("Creating new save ...");
				SavePlayerData();
			}
			RefreshLevelData();
			CurrentPlayerData.Options.LoadParameters();
		}, "DataStore_OnAutosaveLoad");
	}

	private void DataStore_OnLoadError(string msg)
	{
		QueueTask(() =>
		{
			Debug.Log("Error while loading save !");
		}, "DataStore_OnLoadError");
	}

	/// <summary>
	/// Wraps the current data and stores it under PlayerSaveName; SplasherGameSaver.Write does the
	/// encoding.
	/// </summary>
	public void SavePlayerData()
	{
		SplasherGameSaver savewrapper = new SplasherGameSaver(CurrentPlayerData);
		DataStore.AutoSaveSilently(savewrapper, PlayerSaveName);
		Debug.Log("Game saved");
	}
	#endregion

	public static bool isDefaultLang()
    {
		return LanguageMgr.GetLangEnum() == GameLanguages.English;
    }
	/// <summary>
	/// Scenes not in LevelMetaDataList return early and keep the previous CurrentLevelData. The
	/// level's list index is its key in the player save, and a level scene needs
	/// GameManager.Instance for the checkpoint count.
	/// </summary>
	public void RefreshLevelData()
    {
		CurrentLevelMetaData = GetLevelMetaData(SceneManager.GetActiveScene().name);
		if (CurrentLevelMetaData == null)
			return;
		CurrentLevelData = CurrentPlayerData.GetLevelData(LevelMetaDataList.IndexOf(CurrentLevelMetaData));
		CurrentLevelData.SetCheckpointCount(GameManager.Instance.checkPoints.Count);
    }

	/// <summary>
	/// Returns null when no entry has that scene name.
	/// </summary>
	public LevelMetaData GetLevelMetaData(string sceneName)
    {
		return LevelMetaDataList.FirstOrDefault(d => d.SceneName == sceneName);
    }

	/// <summary>
	/// The mode's int value minus 2 is the index, so the mode with value 2 maps to the first
	/// speedrun entry and lower values give a negative index that throws.
	/// </summary>
	public LevelMetaData GetSpeedrunMetaData(GameMode speedrunMode)
    {
		return speedrunMetaDataList[(int)speedrunMode - 2];
    }

	/// <summary>
	/// An unknown scene name passes IndexOf(null), that is -1, to PlayerSaveData.GetLevelData.
	/// </summary>
	public LevelData GetLevelData(string sceneName)
    {
		return CurrentPlayerData.GetLevelData(LevelMetaDataList.IndexOf(GetLevelMetaData(sceneName)));
    }

	/// <summary>
	/// Must not be called on the last level, where the index is past the end and the indexer
	/// throws; with no current level IndexOf gives -1 and the first scene is returned.
	/// </summary>
	public string GetNextSceneName()
    {
		return LevelMetaDataList[LevelMetaDataList.IndexOf(CurrentLevelMetaData) + 1].SceneName;
    }

	/// <summary>
	/// One-based: the first entry is level 1 and an unlisted level gives 0.
	/// </summary>
	public int GetLevelNumber(LevelMetaData level)
	{
		return LevelMetaDataList.IndexOf(level) + 1;
	}

	/// <summary>
	/// Only locked levels change to Unlocked; finished levels keep their state, and the save is
	/// written at the end.
	/// </summary>
	public void CheatUnlockAllLevels()
    {
		CurrentPlayerData.Progression = GameProgression.Bouncink;
		PlayerController.Instance.CheatGiveAllPowers();
		for (int i = 0; i < LevelMetaDataList.Count; ++i)
        {
			LevelData data = CurrentPlayerData.GetLevelData(i);
			if (data.State == HubDoorState.Locked)
				data.State = HubDoorState.Unlocked;
        }
		SavePlayerData();
    }

	/// <summary>
	/// Marks every level finished with all splashers rescued, writes the array back through
	/// RescuedSplashers and saves.
	/// </summary>
	public void CheatUnlockAllLevelsAndTimeAttack()
	{
		CurrentPlayerData.Progression = GameProgression.Bouncink;
		PlayerController.Instance.CheatGiveAllPowers();
		for (int l = 0; l < LevelMetaDataList.Count; ++l)
		{
			LevelData data = CurrentPlayerData.GetLevelData(l);
			data.State = HubDoorState.Finished;
			var r = data.RescuedSplashers;
			for (int i = 0; i < r.Length; ++i)
				r[i] = true;
			data.RescuedSplashers = r;
		}
		SavePlayerData();
	}

	/// <summary>
	/// Sums the rescued counts of every listed level through GetLevelData.
	/// </summary>
	public int GetGameRescuedSplashersCount()
    {
		int count = 0;
		for (int i = 0; i < LevelMetaDataList.Count; i++)
        {
            count += GetLevelData(LevelMetaDataList[i].SceneName).GetRescuedSplashersCount();
        }
		return count;
    }

	/// <summary>
	/// Counts VictimeManager.SplasherCount splashers for each listed level; 10 levels with 3 each
	/// give 30.
	/// </summary>
	public int GetTotalSplashersToRescueInGame()
    {
		return LevelMetaDataList.Count * VictimeManager.SplasherCount;
    }

	/// <summary>
	/// Expects "mm:ss:hh" where the third field is hundredths: "01:23:45" gives 60 + 23 + 0.45 =
	/// 83.45. Fewer than three fields throw IndexOutOfRangeException, and non-numbers throw
	/// FormatException from int.Parse.
	/// </summary>
	public static float StringTimeToSeconds(string time)
    {
		string[] split = time.Split(':');
		int minutes = int.Parse(split[0]);
		int seconds = int.Parse(split[1]);
		int milisecond = int.Parse(split[2]);
		return minutes * 60 + seconds + milisecond / 100f;
    }

	/// <summary>
	/// Inverse of StringTimeToSeconds: 83.5 gives minutes 1, seconds 23 and hundredths 50, so
	/// "01:23:50". Hundredths are truncated, not rounded, and minutes above 99 produce three
	/// digits.
	/// </summary>
	public static string FloatTimeToString (float time)
    {
		if (time == float.MaxValue) return "--:--:--";
		int minutes = (int)(time / 60f);
		float lefttime = time - 60 * minutes;
		int seconds = (int)lefttime;
		int miliseconds = (int)((lefttime - seconds) * 100f);
		string stringminutes = minutes >= 10 ? "" + minutes : "0" + minutes;
		string stringseconds = seconds >= 10 ? "" + seconds : "0" + seconds;
		string stringmiliseconds = miliseconds >= 10 ? "" + miliseconds : "0" + miliseconds;
		return stringminutes + ":" + stringseconds + ":" + stringmiliseconds;
	}

	/// <summary>
	/// Dev maps to the platinum sprites, and any value other than Dev, Gold, Silver or Bronze gets
	/// the no-medal sprite; speedrun picks the SR_ variant.
	/// </summary>
	public Sprite GetMedalSprite(Medal medal, bool speedrun)
    {
		return medal == Medal.Dev
			 ? (speedrun ? HubData.SR_PlatineMedal_Sprite : HubData.PlatineMedal_Sprite)
			 : (medal == Medal.Gold 
				 ? (speedrun ? HubData.SR_GoldMedal_Sprite : HubData.GoldMedal_Sprite) 
				 : (medal == Medal.Silver
					 ? (speedrun ? HubData.SR_SilverMedal_Sprite : HubData.SilverMedal_Sprite)
					 : (medal == Medal.Bronze
						 ? (speedrun ? HubData.SR_BronzeMedal_Sprite : HubData.BronzeMedal_Sprite)
						 : (speedrun ? HubData.SR_NoMedal_Sprite : HubData.NoMedal_Sprite))));
    }

	/// <summary>
	/// The hub is checked first, then the active scene is matched against LevelMetaDataList;
	/// unmatched scenes give "&lt;Unknown Scene&gt;".
	/// </summary>
	public string GetCurrentLevelName()
    {
		if (Hub.IsLoaded)
			return HubName.GetString();
		foreach(LevelMetaData level in LevelMetaDataList)
        {
			if(level.SceneName == UnityEngine.SceneManagement.SceneManager.GetActiveScene().name)
            {
				return level.LevelName.GetString();
			}
        }
		return "<Unknown Scene>";
    }

	/// <summary>
	/// Rescued splashers plus medals over all splashers plus a fixed 100, as a floored percentage:
	/// 150 rescues and 50 medals with 300 splashers give floor(200 / 400 * 100) = 50.
	/// </summary>
	public int GetCompletion()
	{
		int rescues = GetGameRescuedSplashersCount();
		int medals = CurrentPlayerData.GetMedalCount();
		return Mathf.FloorToInt(((float)(rescues + medals) / ((float)(GetTotalSplashersToRescueInGame() + 100)) * 100f));
	}
}
