using UnityEngine;

namespace CysaTra.Save
{
    /// <summary>
    /// The main format for each game's saves to use
    /// </summary>
    public class GameSaveFileReader
    {
        /// <summary>
        /// All game that uses this lib should inherit from this class and write read/write conditions
        /// </summary>
        public IGameSaveFile _bufData;

        /// <summary>
        /// Gets the read data
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T Read<T>() where T : IGameSaveFile, new()
        {
            // A new T is filled from the buffered data and then reads itself, so _bufData must be
            // set before calling.
            var _r = new T();

            // The byte array is shared, not copied, so changes through one object show in the
            // other.
            _r.SetDatas(_bufData.GetDatas());
            _r.SlotID = _bufData.SlotID;
            _r.AutoSaveName = _bufData.AutoSaveName;

            _r.Read();

            return _r;
        }
    }

    /// <summary>
    /// Base for save slots: subclasses override Write and Read to turn their fields into and out of
    /// the byte data.
    /// </summary>
    public class IGameSaveFile
    {
        public int SlotID;
        public string AutoSaveName;
        private byte[] Datas;

        /// <summary>
        /// Called when writing to disk
        /// </summary>
        public virtual void Write()
        {

        }

        /// <summary>
        /// Called when read back from online platform - user can read his own data back
        /// </summary>
        public virtual void Read()
        {
        }

        /// <summary>
        /// The save game title
        /// </summary>
        public string SaveTitle;
        /// <summary>
        /// The save game author - creation title
        /// </summary>
        public string CreateTitle;
        /// <summary>
        /// The save game subtitle - can be scene / date time
        /// </summary>
        public string SubTitle;
        /// <summary>
        /// Any notes upon saving
        /// </summary>
        public string Details;

        /// <summary>
        /// Retrieves the binary read data - YOU SHOULDN'T NEED TO CALL THIS!
        /// </summary>
        /// <returns></returns>
        public byte[] GetDatas() { return Datas; }

        public void SetDatas(byte[] dataSet) { Datas = dataSet; }
    }
}
