/*
 * Keeps string key/value settings in memory and persists them as an autosave named "PlayerPrefs"
 * through DataStore. The first accessor call starts an asynchronous load. ReloadStorage asks
 * whether the save exists and then either loads it, with the result arriving in
 * DataStore_OnAutosaveLoad, or starts empty. A load error also starts empty. Until
 * PlayerPrefsReady is set, getters return their defaults, HasKey returns false, and setters,
 * DeleteAll and Save do nothing. CrossPlatformPlayerPrefData serializes the dictionary as an entry
 * count followed by length-prefixed key and value character arrays.
 */
using System;
using System.Collections.Generic;
using CysaTra.Save;
using UnityEngine;
using System.IO;

public class CrossPlatformPlayerPrefData : IGameSaveFile
{
    public Dictionary<string, string> PlayerPrefs;

    public CrossPlatformPlayerPrefData()
    {

    }
    public override void Write()
    {
        MemoryStream memstr = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(memstr);

        // Placeholder count, overwritten at offset 0 once every pair is written. It is 4 bytes,
        // like the int read back.
        writer.Write((uint)0);
        foreach (var pair in PlayerPrefs)
        {
            // Each string is written as its char count followed by its characters. For
            // {"vol":"0.5"} the buffer holds count 1, then 3, "vol", 3, "0.5", giving 4+4+3+4+3 =
            // 18 bytes.
            writer.Write(pair.Key.Length); writer.Write(pair.Key.ToCharArray());
            writer.Write(pair.Value.Length); writer.Write(pair.Value.ToCharArray());
        }

        writer.Seek(0, SeekOrigin.Begin);
        writer.Write(PlayerPrefs.Count);

        SetDatas(memstr.ToArray());
        writer.Close();
        memstr.Close();

        // Display label attached to the save.
        SaveTitle = "User Settings";
    }


    public override void Read()
    {
        PlayerPrefs = new Dictionary<string, string>();
        // Missing or empty data yields an empty dictionary, not an error.
        if (GetDatas() == null || GetDatas().Length == 0)
            return;

        MemoryStream memstr = new MemoryStream(GetDatas());
        BinaryReader reader = new BinaryReader(memstr);

        int playerPrefsCnt = reader.ReadInt32();
        for (int r = 0; r < playerPrefsCnt; ++r)
        {
            int kl = reader.ReadInt32(); string k = new string(reader.ReadChars(kl));
            int vl = reader.ReadInt32(); string v = new string(reader.ReadChars(vl));
            // Add would throw on a repeated key, but Write enumerates a dictionary, so it never
            // produces one.
            PlayerPrefs.Add(k, v);
        }

        reader.Close();
        memstr.Close();
    }
}

public static class PlayerPrefsCrossPlatform
{
    /// <summary>
    /// Live settings, replaced wholesale on each load.
    /// </summary>
    static Dictionary<string, string> PlayerPrefs;
    /// <summary>
    /// Gates every accessor; set only after a load succeeds, fails or finds no save.
    /// </summary>
    static bool PlayerPrefsReady = false;
    /// <summary>
    /// Blocks EnsureStorage from starting a second load while one is awaiting its callback.
    /// </summary>
    static bool ReloadingInProgress = false;

    public static bool IsPlayerPrefsReady()
    {
        return PlayerPrefsReady;
    }

    public static void InitializeStorage()
    {
        // Clearing both flags forces a fresh load even if storage was already loaded.
        ReloadingInProgress = false;
        PlayerPrefsReady = false;

        EnsureStorage();
    }
    private static void EnsureStorage()
    {
        // Called by every accessor, so the first Get, Set or HasKey lazily starts the load.
        if (PlayerPrefsReady || ReloadingInProgress) return;

        ReloadStorage();
    }

    static void ReloadStorage()
    {
        ReloadingInProgress = true;
        // Handlers are subscribed before the existence check so the load result cannot be missed.
        DataStore.OnAutosaveLoad += DataStore_OnAutosaveLoad;
        DataStore.OnLoadError += DataStore_OnLoadError;
        DataStore.AutoSaveExist("PlayerPrefs", (string filename, bool exists) =>
        {
            // The callback may report other save names; only "PlayerPrefs" is handled.
            if (filename != "PlayerPrefs")
                return;

            if (exists)
            {
                DataStore.LoadAutoSave("PlayerPrefs");
            }
            else
            {
                // No save exists, so the handlers are removed and storage is ready with no keys.
                ReloadingInProgress = false;
                DataStore.OnAutosaveLoad -= DataStore_OnAutosaveLoad;
                DataStore.OnLoadError -= DataStore_OnLoadError;
                PlayerPrefsReady = true;

                PlayerPrefs = new Dictionary<string, string>();
            }
        });
    }

    /// <summary>
    /// Any load error discards the load and starts with an empty store.
    /// </summary>
    private static void DataStore_OnLoadError(string msg)
    {
        ReloadingInProgress = false;
        PlayerPrefs = new Dictionary<string, string>();
        DataStore.OnAutosaveLoad -= DataStore_OnAutosaveLoad;
        DataStore.OnLoadError -= DataStore_OnLoadError;
        PlayerPrefsReady = true;
    }

    private static void DataStore_OnAutosaveLoad(GameSaveFileReader save, string savename)
    {
        // Other autosaves leave the handlers subscribed and the load still pending.
        if (savename != "PlayerPrefs")
            return;

        ReloadingInProgress = false;

        DataStore.OnAutosaveLoad -= DataStore_OnAutosaveLoad;
        DataStore.OnLoadError -= DataStore_OnLoadError;

        CrossPlatformPlayerPrefData data = save.Read<CrossPlatformPlayerPrefData>();

        PlayerPrefs = data.PlayerPrefs;
        PlayerPrefsReady = true;
    }

    /// <summary>
    /// Skipped while not ready, so an empty unloaded store never overwrites the saved file.
    /// </summary>
    public static void Save()
    {
        if (!IsPlayerPrefsReady())
            return;

        CrossPlatformPlayerPrefData data = new CrossPlatformPlayerPrefData();
        data.PlayerPrefs = PlayerPrefs;
        DataStore.AutoSaveSilently(data, "PlayerPrefs");
    }

    public static float GetFloat(string Key, float DefaultValue = 0.0f)
    {
        EnsureStorage();
        if (!IsPlayerPrefsReady())
            return DefaultValue;

        if (!PlayerPrefs.ContainsKey(Key))
        {
            return DefaultValue;
        }

        float val = DefaultValue;

        // Unparseable text falls back to DefaultValue; "abc" returns DefaultValue.
        if (!float.TryParse(PlayerPrefs[Key], out val))
        {
            return DefaultValue;
        }

        return val;
    }

    public static void DeleteAll()
    {
        EnsureStorage();
        if (!IsPlayerPrefsReady())
            return;

        PlayerPrefs.Clear();
        Save();
    }

    public static int GetInt(string Key, int DefaultValue = 0)
    {
        EnsureStorage();
        if (!IsPlayerPrefsReady())
            return DefaultValue;

        if (!PlayerPrefs.ContainsKey(Key))
        {
            return DefaultValue;
        }

        int val = 0;

        if (!int.TryParse(PlayerPrefs[Key], out val))
        {
            return DefaultValue;
        }

        return val;
    }

    public static string GetString(string Key, string DefaultValue = null)
    {
        EnsureStorage();
        if (!IsPlayerPrefsReady())
            return DefaultValue;

        if (!PlayerPrefs.ContainsKey(Key))
        {
            return DefaultValue;
        }

        return PlayerPrefs[Key];
    }

    /// <summary>
    /// The value is stored as its ToString text. Pass SaveImmediately false to batch several sets,
    /// then call Save.
    /// </summary>
    public static void SetFloat(string Key, float Value, bool SaveImmediately = true)
    {
        EnsureStorage();
        if (!IsPlayerPrefsReady())
            return;

        if (!PlayerPrefs.ContainsKey(Key))
        {
            PlayerPrefs.Add(Key, Value.ToString());
        }

        // After the Add above, this assignment is a same-value overwrite for new keys.
        PlayerPrefs[Key] = Value.ToString();

        if (SaveImmediately)
            Save();
    }

    public static void SetInt(string Key, int Value, bool SaveImmediately = true)
    {
        EnsureStorage();
        if (!IsPlayerPrefsReady())
            return;

        if (!PlayerPrefs.ContainsKey(Key))
        {
            PlayerPrefs.Add(Key, Value.ToString());
        }

        PlayerPrefs[Key] = Value.ToString();

        if (SaveImmediately)
            Save();
    }

    public static void SetString(string Key, string Value, bool SaveImmediately = true)
    {
        EnsureStorage();
        if (!IsPlayerPrefsReady())
            return;

        if (!PlayerPrefs.ContainsKey(Key))
        {
            PlayerPrefs.Add(Key, Value);
        }

        PlayerPrefs[Key] = Value;

        if (SaveImmediately)
            Save();
    }

    public static bool HasKey(string Key)
    {
        EnsureStorage();
        if (!IsPlayerPrefsReady())
            return false;

        return PlayerPrefs.ContainsKey(Key);
    }
}
