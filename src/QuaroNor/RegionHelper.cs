using System;
using UnityEngine;

namespace QuaroNor
{
    /// <summary>
    /// The player's country as a two-letter code, empty while unknown. No country lookup service
    /// is reachable from this build, so it stays unknown: the country leaderboard tab is hidden
    /// and no country is sent to the server.
    /// </summary>
    public class RegionHelper
    {
        /// <summary>
        /// A lookup would run on host; with none, onDetected runs at once.
        /// </summary>
        public static void detectCountry(MonoBehaviour host, Action onDetected)
        {
            if (onDetected != null)
            {
                onDetected();
            }
        }

        public static string getCountryCode()
        {
            return string.Empty;
        }

        public static string getCountryName()
        {
            return string.Empty;
        }
    }
}
