using System;
using UnityEngine;

namespace ELBELIA.TimeManagerSingleton
{
    /// <summary>
    /// Real-clock timers kept across runs: a key holds a time stamp in PlayerPrefs, stored as
    /// DateTime.ToBinary text.
    /// </summary>
    public class TimeManager
    {
        private static TimeManager instance;

        public static TimeManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TimeManager();
                }
                return instance;
            }
        }

        public bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        /// <summary>
        /// Stores now plus offsetSeconds as the time stamp for key.
        /// </summary>
        public void ResetTimeStampForKey(string key, float offsetSeconds)
        {
            DateTime stamp = DateTime.Now.AddSeconds(offsetSeconds);
            PlayerPrefs.SetString(key, stamp.ToBinary().ToString());
        }

        /// <summary>
        /// Seconds left of interval since the stamp for key; zero or less once it has passed.
        /// </summary>
        public float FireTimeWithTimeInterval(float interval, string key)
        {
            DateTime stamp = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString(key)));
            return interval - (float)DateTime.Now.Subtract(stamp).TotalSeconds;
        }
    }
}
