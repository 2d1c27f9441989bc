/*
 * Adapts PlayerSaveData to the save store's IGameSaveFile. Write turns the data into
 * pretty-printed JSON, Base64-encodes it, and stores GameData's version, the byte length and those
 * bytes, and Read reverses the steps. Both use GameData.Instance.version, so SetInstance must have
 * run first.
 */
using UnityEngine;
using System.IO;
using System;
using CysaTra.Save;
using System.Text;

public class SplasherGameSaver : IGameSaveFile
{
    public PlayerSaveData data;
    public SplasherGameSaver()
    {
    }

    public SplasherGameSaver(PlayerSaveData save)
    {
        data = save;
    }

    /// <summary>
    /// A stored version that differs returns without touching data; any failure, such as truncated
    /// bytes or bad Base64, sets data to null so the loader creates a new save.
    /// </summary>
    public override void Read()
    {
        try
        {
            MemoryStream ms = new MemoryStream(GetDatas());
            BinaryReader r = new BinaryReader(ms);
            int version = r.ReadInt32();

            if (version != GameData.Instance.version) return;

            int length = r.ReadInt32();
            byte[] bytes = r.ReadBytes(length);

            r.Close();
            ms.Close();

            string base64 = Encoding.UTF8.GetString(bytes);
            bytes = System.Convert.FromBase64String(base64);
            data = JsonUtility.FromJson<PlayerSaveData>(Encoding.UTF8.GetString(bytes));
        }
        catch
        {
            data = null;
            Debug.Log("Error reading save, an new empty one will be created ...");
        }
    }

    /// <summary>
    /// The title is the same for every write, matching the single save slot.
    /// </summary>
    public override void Write()
    {
        byte[] bytes = Encoding.UTF8.GetBytes(JsonUtility.ToJson(data, true));
        string base64 = System.Convert.ToBase64String(bytes);
        bytes = Encoding.UTF8.GetBytes(base64);
        MemoryStream ms = new MemoryStream();
        BinaryWriter w = new BinaryWriter(ms);

        w.Write(GameData.Instance.version);
        w.Write(bytes.Length);
        w.Write(bytes);
        SetDatas(ms.ToArray());
        w.Close();
        ms.Close();
        SaveTitle = "Splasher - Save1";
    }
}
