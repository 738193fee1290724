using System;
using System.Globalization;
using UnityEngine;

namespace QuaroNor
{
    /// <summary>
    /// The player's country, taken from this machine's region settings. Until detectCountry has
    /// run, or when the region is the invariant one or cannot be read, it is unknown: code and
    /// name are empty, the country leaderboard tab is hidden and no country is sent to the server.
    /// </summary>
    public class RegionHelper
    {
        static RegionInfo region;

        private static void Log(object message)
        {
            Utils.Log("RegionHelper", message);
        }

        /// <summary>
        /// The lookup is local and immediate, so host is not needed and onDetected runs at once.
        /// </summary>
        public static void detectCountry(MonoBehaviour host, Action onDetected)
        {
            try
            {
                region = RegionInfo.CurrentRegion;
            }
            catch (Exception e)
            {
                region = null;
                Log("no region: " + e.Message);
            }
            // "IV" is the invariant region, which names no country.
            if (region != null && region.TwoLetterISORegionName == "IV")
            {
                region = null;
            }
            Log("country: " + getCountryCode());
            if (onDetected != null)
            {
                onDetected();
            }
        }

        public static string getCountryCode()
        {
            return region != null ? region.TwoLetterISORegionName : string.Empty;
        }

        public static string getCountryName()
        {
            return region != null ? region.EnglishName : string.Empty;
        }
    }
}
