/*
 * Saves, loads, deletes and checks game saves, choosing per call between Steam cloud files and
 * local files. Every operation retests SteamCore.instance and IsSteamAvailable. If both pass, it
 * uses a cloud file named GameName plus "Save" plus the slot, or GameName plus "AutoSave" plus the
 * autosave name. Otherwise it uses a save.dat inside a matching Save/<slot> or AutoSave/<name>
 * folder. Results come back through static events raised before the method returns, or through a
 * callback for the existence checks. Initialize builds the bridge and Steam components and clears
 * the custom-path flag, so SetCustomSavePath must be called after it.
 */
using UnityEngine;
using System.IO;

using CysaTra.PlatformSpecific.Steam;


namespace CysaTra.Save
{
    /// <summary>
    /// Main Save API
    /// </summary>
    public static class DataStore
    {
        /// <summary>
        /// These record the most recent save, load or delete: whether it was an autosave, plus its
        /// name or slot. SlotExist and AutoSaveExist leave them unchanged.
        /// </summary>
        private static bool _lastIsAutoSave;
        private static string _lastAutoSaveName;
        private static int _lastSaveSlot;

        /// <summary>
        /// Set by SetCustomSavePath and cleared only by Initialize. While set, local folders sit
        /// directly under _customPath instead of My Documents/My Games/GameName.
        /// </summary>
        private static bool _useCustomPath;
        private static string _customPath;

        /// <summary>
        /// Name of the game
        /// </summary>
        public static string GameName
        {
            get
            {
                // Read from Core on every access, so each path and cloud name uses the game name
                // current at that call.
                return CysaTra.Main.Core.GameName;
            }
        }

        /// <summary>
        /// Signatures for the events below and the existence callbacks. Slot-based ones carry the
        /// int slot, autosave ones the autosave name, and StringSaveDelegate an error code such as
        /// ERR_SLOT_NOT_EXIST.
        /// </summary>
        public delegate void IntSaveDelegate(int slotid);
        public delegate void LoadedAutoSaveDelegate(GameSaveFileReader save, string savename);
        public delegate void StringSaveDelegate(string msg);
        public delegate void StringSlotSaveDelegate(string autosaveslot, bool exists);
        public delegate void BoolSlotSaveDelegate(int slotid, bool exists);
        public delegate void VoidSaveDelegate();
        public delegate void LoadedSaveDelegate(GameSaveFileReader save, int slotid);

        /// <summary>
        /// Save system initialization.
        /// </summary>
        /// <param name="titleId">Title identifier</param>
        /// <param name="gameName">Name of the game initialized</param>
        internal static void Initialize(uint titleId, string gameName, bool useCloud)
        {
            _useCustomPath = false;

            // A fresh GameObject hosts both SaveBridgeManager and SteamCore, and the Steam
            // component gets titleId as its AppID before Initialize runs.
            GameObject bridge = new GameObject();
            bridge.AddComponent<SaveBridgeManager>();

            SteamCore c = bridge.AddComponent<SteamCore>();
            c.AppID = (int)titleId;
            // Any exception from SteamCore.Initialize is swallowed and reported through
            // Core.INTERNAL_RaisePlatformNotAvailable. The component stays attached, and every
            // later call still tests IsSteamAvailable.
            try
            {
                c.Initialize();
            }
            catch (System.Exception)
            {
                CysaTra.Main.Core.INTERNAL_RaisePlatformNotAvailable();
            }
        }

        /// <summary>
        /// Check if service is already working.
        /// </summary>
        public static bool IsBusy()
        {
            return false;
        }

        /// <summary>
        /// Check if user has already opened a save dialog.
        /// </summary>
        public static bool IsSaveDialogOpen()
        {
            return false;
        }

        /// <summary>
        /// Check if last save was an autosave.
        /// </summary>
        public static bool IsLastSaveAutoSave()
        {
            return _lastIsAutoSave;
        }

        public static string GetLastAutoSaveName()
        {
            return _lastAutoSaveName;
        }

        /// <summary>
        /// Return last save slotID.
        /// </summary>
        public static int GetLastSaveSlot()
        {
            return _lastSaveSlot;
        }

        /// <summary>
        /// Set a write path instead of My Documents
        /// </summary>
        /// <param name="CustomPath">Write path</param>
        public static void SetCustomSavePath(string CustomPath)
        {
            // Takes effect for every later call. The path is used as given, so a slot folder
            // becomes CustomPath/Save/<slot> with no game name in between. Initialize clears the
            // flag but leaves the stored path.
            _useCustomPath = true;
            _customPath = CustomPath;
        }

        /// <summary>
        /// Save game file
        /// </summary>
        /// <param name="SaveFile">Save data</param>
        public static void Save(IGameSaveFile SaveFile)
        {
            // The last-save record is updated before writing, so it names this slot even if the
            // write throws.
            _lastIsAutoSave = false;
            _lastSaveSlot = SaveFile.SlotID;

            // Write is called before GetDatas, so the bytes stored in either branch are those
            // present after Write.
            SaveFile.Write();

            if (SteamCore.instance != null && SteamCore.instance.IsSteamAvailable())
            {
                // Example: with GameName "Foo" and slot 3 the cloud file is "FooSave3".
                // OnGameSaved is raised here and after the local write as well.
                SteamCore.instance.WriteCloudFileData(GameName + "Save" + SaveFile.SlotID, SaveFile.GetDatas());
                if (OnGameSaved != null && OnGameSaved.GetInvocationList().Length > 0) OnGameSaved();
            }
            else
            {
                string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                if (_useCustomPath)
                {
                    path = _customPath + "/Save/" + SaveFile.SlotID;
                } 
                else
                {
                    // Example: slot 3 of game "Foo" lands in <My Documents>/My
                    // Games/Foo/Save/3/save.dat, and the folder is created when absent.
                    path = path + "/My Games/" + GameName + "/Save/" + SaveFile.SlotID;
                }

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // FileMode.Create replaces any earlier save.dat in the slot folder.
                FileStream fs = new FileStream(path + "/save.dat", FileMode.Create);
                byte[] buf = SaveFile.GetDatas();
                fs.Write(buf, 0, buf.Length);
                fs.Close();

                if (OnGameSaved != null && OnGameSaved.GetInvocationList().Length > 0) OnGameSaved();
            }
        }

        /// <summary>
        /// Same flow as Save, keyed by AutoSaveFilename under AutoSave instead of a slot under
        /// Save. It leaves _lastSaveSlot alone and raises OnAutosaveSaved, not OnGameSaved, after
        /// either branch.
        /// </summary>
        public static void AutoSaveSilently(IGameSaveFile SaveFile, string AutoSaveFilename)
        {
            _lastIsAutoSave = true;
            _lastAutoSaveName = AutoSaveFilename;

            SaveFile.Write();

            if (SteamCore.instance != null && SteamCore.instance.IsSteamAvailable())
            {
                SteamCore.instance.WriteCloudFileData(GameName + "AutoSave" + AutoSaveFilename, SaveFile.GetDatas());
            }
            else
            {
                string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                if (_useCustomPath)
                {
                    path = _customPath + "/AutoSave/" + AutoSaveFilename;
                }
                else
                {
                    path = path + "/My Games/" + GameName + "/AutoSave/" + AutoSaveFilename;
                }

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                FileStream fs = new FileStream(path + "/save.dat", FileMode.Create);
                byte[] buf = SaveFile.GetDatas();
                fs.Write(buf, 0, buf.Length);
                fs.Close();
            }

            if (OnAutosaveSaved != null && OnAutosaveSaved.GetInvocationList().Length > 0) OnAutosaveSaved();
        }

        /// <summary>
        /// Load a save slot.
        /// </summary>
        /// <param name="SlotID">Slot ID to load</param>
        public static void Load(int SlotID)
        {
            _lastIsAutoSave = false;
            _lastSaveSlot = SlotID;

            if (SteamCore.instance != null && SteamCore.instance.IsSteamAvailable())
            {
                // Reads the cloud file under the same name Save writes, GameName + "Save" +
                // SlotID.
                byte[] dat = SteamCore.instance.GetCloudFileData(GameName + "Save" + SlotID);

                // The reader is built only when OnLoadedSave has subscribers. Otherwise the bytes
                // read are dropped and nothing is raised.
                if (OnLoadedSave != null && OnLoadedSave.GetInvocationList().Length > 0) {
                    // The bytes are wrapped in an IGameSaveFile tagged with the slot and handed to
                    // a GameSaveFileReader through _bufData. Subscribers receive that reader along
                    // with the slot.
                    IGameSaveFile f = new IGameSaveFile();
                    f.SetDatas(dat);
                    f.SlotID = SlotID;

                    GameSaveFileReader process = new GameSaveFileReader();
                    process._bufData = f;

                    OnLoadedSave(process, SlotID);
                }
            }
            else
            {
                string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                if (_useCustomPath)
                {
                    path = _customPath + "/Save/" + SlotID;
                }
                else
                {
                    path = path + "/My Games/" + GameName + "/Save/" + SlotID;
                }

                // Both the folder and save.dat are checked; if either is missing, OnLoadError is
                // raised.
                if (!Directory.Exists(path) || !File.Exists(path + "/save.dat"))
                {
                    if (OnLoadError != null && OnLoadError.GetInvocationList().Length > 0) OnLoadError("ERR_SLOT_NOT_EXIST");
                    return;
                }

                // The whole file is read into a buffer sized from the stream length, then the
                // stream is closed before any event fires.
                FileStream fs = new FileStream(path + "/save.dat", FileMode.Open);
                byte[] buf = new byte[fs.Length];
                fs.Read(buf, 0, buf.Length);
                fs.Close();

                if (OnLoadedSave != null && OnLoadedSave.GetInvocationList().Length > 0)
                {
                    IGameSaveFile f = new IGameSaveFile();
                    f.SetDatas(buf);
                    f.SlotID = SlotID;

                    GameSaveFileReader process = new GameSaveFileReader();
                    process._bufData = f;

                    OnLoadedSave(process, SlotID);
                }

            }
        }

        /// <summary>
        /// Load an autosave file
        /// </summary>
        /// <param name="AutoSaveFilename">Autosave file to load</param>
        public static void LoadAutoSave(string AutoSaveFilename)
        {
            // Recording the name first means GetLastAutoSaveName, used further down, returns
            // AutoSaveFilename.
            _lastIsAutoSave = true;
            _lastAutoSaveName = AutoSaveFilename;

            if (SteamCore.instance != null && SteamCore.instance.IsSteamAvailable())
            {
                byte[] dat = SteamCore.instance.GetCloudFileData(GameName + "AutoSave" + AutoSaveFilename);

                if (OnAutosaveLoad != null && OnAutosaveLoad.GetInvocationList().Length > 0) {
                    IGameSaveFile f = new IGameSaveFile();
                    f.SetDatas(dat);
                    // SlotID -1 marks the file as an autosave; the name travels in AutoSaveName
                    // and as the event's second argument.
                    f.SlotID = -1;
                    f.AutoSaveName = GetLastAutoSaveName();

                    GameSaveFileReader process = new GameSaveFileReader();
                    process._bufData = f;

                    OnAutosaveLoad(process, GetLastAutoSaveName());
                }
            }
            else
            {
                string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                if (_useCustomPath)
                {
                    path = _customPath + "/AutoSave/" + AutoSaveFilename;
                }
                else
                {
                    path = path + "/My Games/" + GameName + "/AutoSave/" + AutoSaveFilename;
                }

                if (!Directory.Exists(path))
                {
                    // A missing autosave folder raises OnLoadError with the same
                    // ERR_SLOT_NOT_EXIST code used for slots.
                    if (OnLoadError != null && OnLoadError.GetInvocationList().Length > 0) OnLoadError("ERR_SLOT_NOT_EXIST");
                    return;
                }

                FileStream fs = new FileStream(path + "/save.dat", FileMode.Open);
                byte[] buf = new byte[fs.Length];
                fs.Read(buf, 0, buf.Length);
                fs.Close();

                if (OnAutosaveLoad != null && OnAutosaveLoad.GetInvocationList().Length > 0)
                {
                    IGameSaveFile f = new IGameSaveFile();
                    f.SetDatas(buf);
                    f.SlotID = -1;
                    f.AutoSaveName = GetLastAutoSaveName();

                    GameSaveFileReader process = new GameSaveFileReader();
                    process._bufData = f;

                    OnAutosaveLoad(process, GetLastAutoSaveName());
                }

            }
        }

        /// <summary>
        /// Delete an autosave file
        /// </summary>
        /// <param name="AutoSaveFilename">Autosave file to delete</param>
        public static void DeleteAutoSave(string AutoSaveFilename)
        {
            // Deleting updates the last-save record the same way a load of this autosave would.
            _lastIsAutoSave = true;
            _lastAutoSaveName = AutoSaveFilename;

            if (SteamCore.instance != null && SteamCore.instance.IsSteamAvailable()) {
                SteamCore.instance.DeleteCloudFile(GameName + "AutoSave" + AutoSaveFilename);
            }
            else
            {
                string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                if (_useCustomPath)
                {
                    path = _customPath + "/AutoSave/" + AutoSaveFilename;
                }
                else
                {
                    path = path + "/My Games/" + GameName + "/AutoSave/" + AutoSaveFilename;
                }

                // The whole autosave folder is removed recursively. A missing folder returns
                // before OnDeleteSave is raised. An exception from Directory.Delete is swallowed,
                // and OnDeleteSave is still raised afterwards.
                if (!Directory.Exists(path))
                {
                    return;
                }

                try
                {
                    Directory.Delete(path, true);
                }
                catch (System.Exception)
                {

                }
            }
            // Reached after a cloud delete or a local delete attempt, but not after the early
            // return for a missing folder.
            if (OnDeleteSave != null && OnDeleteSave.GetInvocationList().Length > 0) OnDeleteSave();
        }

        /// <summary>
        /// Delete a save file
        /// </summary>
        /// <param name="Slot">Slot to delete</param>
        public static void DeleteSave(int Slot)
        {
            _lastIsAutoSave = false;
            _lastSaveSlot = Slot;

            if (SteamCore.instance != null && SteamCore.instance.IsSteamAvailable()) {
                SteamCore.instance.DeleteCloudFile(GameName + "Save" + Slot);
            }
            else
            {
                string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                if (_useCustomPath)
                {
                    path = _customPath + "/Save/" + Slot;
                }
                else
                {
                    path = path + "/My Games/" + GameName + "/Save/" + Slot;
                }            

            // As in DeleteAutoSave, a missing slot folder returns without OnDeleteSave. The
            // recursive delete ignores its own exceptions before the event fires.
            if (!Directory.Exists(path))
            {
                return;
            }

            try
            {
                Directory.Delete(path, true);
            }
            catch (System.Exception)
            {

            }
            }
            if (OnDeleteSave != null && OnDeleteSave.GetInvocationList().Length > 0) OnDeleteSave();
        }

        /// <summary>
        /// Check if a save exists for a specific slot.
        /// </summary>
        public static void SlotExist(int SlotID, BoolSlotSaveDelegate Result)
        {

            // Result is invoked synchronously, once per call, with the slot and whether the cloud
            // file GameName + "Save" + SlotID exists.
            if (SteamCore.instance != null && SteamCore.instance.IsSteamAvailable()) {
                Result(SlotID, SteamCore.instance.CloudFileExist(GameName + "Save" + SlotID));
            }
            else
            {
                string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                if (_useCustomPath)
                {
                    path = _customPath + "/Save/" + SlotID;
                }
                else
                {
                    path = path + "/My Games/" + GameName + "/Save/" + SlotID;
                }

                // Locally a slot counts as existing only if both its folder and save.dat are
                // present, so an empty folder reports false.
                if (!Directory.Exists(path))
                {
                    Result(SlotID, false);
                    return;
                }

                if (!File.Exists(path + "/save.dat"))
                {
                    Result(SlotID, false);
                    return;
                }

                Result(SlotID, true);
                return;

            }
        }

        /// <summary>
        /// Check if an autosave file exists.
        /// </summary>
        public static void AutoSaveExist(string AutoSaveFilename, StringSlotSaveDelegate Result)
        {

            // Same check as SlotExist for an autosave name, reporting through a
            // StringSlotSaveDelegate.
            if (SteamCore.instance != null && SteamCore.instance.IsSteamAvailable()) {
                Result(AutoSaveFilename, SteamCore.instance.CloudFileExist(GameName + "AutoSave" + AutoSaveFilename));
            }
            else
            {
                string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                if (_useCustomPath)
                {
                    path = _customPath + "/AutoSave/" + AutoSaveFilename;
                }
                else
                {
                    path = path + "/My Games/" + GameName + "/AutoSave/" + AutoSaveFilename;
                }

                if (!Directory.Exists(path))
                {
                    Result(AutoSaveFilename, false);
                    return;
                }

                if (!File.Exists(path + "/save.dat"))
                {
                    Result(AutoSaveFilename, false);
                    return;
                }

                Result(AutoSaveFilename, true);
                return;

            }
        }

        /// <summary>
        /// Raised synchronously inside the calling method. OnLoadedSave comes from Load,
        /// OnDeleteSave from both deletes and OnGameSaved from Save. OnLoadError comes from the
        /// local load paths, OnAutosaveLoad from LoadAutoSave and OnAutosaveSaved from
        /// AutoSaveSilently.
        /// </summary>
        public static event LoadedSaveDelegate OnLoadedSave;
        public static event VoidSaveDelegate OnDeleteSave;
        public static event StringSaveDelegate OnSaveError;
        public static event VoidSaveDelegate OnCancelSave;
        public static event VoidSaveDelegate OnGameSaved;

        public static event StringSaveDelegate OnLoadError;
        public static event VoidSaveDelegate OnLoadNoDatas;
        public static event StringSaveDelegate OnAutoSaveCorrupted;
        public static event IntSaveDelegate OnSaveCorrupted;

        public static event LoadedAutoSaveDelegate OnAutosaveLoad;

        public static event VoidSaveDelegate OnAutosaveSaved;
    }
}
