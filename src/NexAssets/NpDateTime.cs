/*
 * Serializable date and time, edited as separate fields, kept in range by Validate and turned into
 * the plugin's NpDateTime.
 */
using NexPlugin;
using System;
using UnityEngine;

namespace NexAssets
{
    [Serializable]
    public class NpDateTime
    {
        [SerializeField]
        private byte day;
        [SerializeField]
        private byte hour;
        [SerializeField]
        private byte minute;
        [SerializeField]
        private byte month;
        [SerializeField]
        private byte second;
        [SerializeField]
        private short year;

        /// <summary>
        /// Clamps each field: day 1 to 31 regardless of month, hour 0 to 23, minute and second 0 to
        /// 59, month 1 to 12, year 2000 to 2100. For example, day 0 becomes 1.
        /// </summary>
        public void Validate()
        {
            this.day = (byte)Mathf.Clamp(this.day, 1, 0x1f);
            this.hour = (byte)Mathf.Clamp(this.hour, 0, 0x17);
            this.minute = (byte)Mathf.Clamp(this.minute, 0, 0x3b);
            this.month = (byte)Mathf.Clamp(this.month, 1, 12);
            this.second = (byte)Mathf.Clamp(this.second, 0, 0x3b);
            this.year = (short)Mathf.Clamp(this.year, 0x7d0, 0x834);
        }

        public NexPlugin.NpDateTime GetNpDateTime()
        {
            return new NexPlugin.NpDateTime(this.year, this.month, this.day, this.hour, this.minute, this.second);
        }
    }
}
