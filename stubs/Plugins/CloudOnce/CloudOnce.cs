// Stand-in for the CloudOnce runtime (Jan Ivar Z. Carlsen): sign-in, cloud variables, achievements and leaderboards.
// No game service is started: sign-in signs in one local test account, and achievement levels and variables are
// kept in PlayerPrefs. The generated registries (Achievements, Leaderboards, CloudVariables ...) are the game's, in src.
using System;
using UnityEngine;

namespace CloudOnce
{
    public static class Cloud
    {
        // The local test account that SignIn signs in.
        const string LocalPlayerName = "Local Test Player";

        public static bool IsSignedIn { get; private set; }

        public static void SignIn(bool autoCloudLoad = true, Action<bool> callback = null)
        {
            IsSignedIn = true;
            Debug.Log("CloudOnce: signed in as " + LocalPlayerName);
            if (callback != null) callback(true);
        }
    }

    public enum PersistenceType { Latest }
}

namespace CloudOnce.CloudPrefs
{
    public sealed class CloudInt
    {
        readonly string key;
        readonly int defaultValue;

        public CloudInt(string key, PersistenceType persistenceType, int defaultValue = 0)
        {
            this.key = "CloudOnce." + key;
            this.defaultValue = defaultValue;
        }

        public int Value
        {
            get { return PlayerPrefs.GetInt(key, defaultValue); }
            set { PlayerPrefs.SetInt(key, value); }
        }
    }
}

namespace CloudOnce.Internal
{
    // A currency kept as the sums of what was added and subtracted: Value = DefaultValue + Additions - Subtractions.
    public class PersistentCurrency
    {
        readonly string key;
        readonly bool allowNegative;

        public PersistentCurrency(string key, float defaultValue, bool allowNegative)
        {
            this.key = "CloudOnce." + key;
            DefaultValue = defaultValue;
            this.allowNegative = allowNegative;
        }

        public float DefaultValue { get; }
        public float Additions => PlayerPrefs.GetFloat(key + ".Additions", 0);
        public float Subtractions => PlayerPrefs.GetFloat(key + ".Subtractions", 0);

        public float Value
        {
            get { return DefaultValue + Additions - Subtractions; }
            set
            {
                if (!allowNegative && value < 0) value = 0;
                float change = value - Value;
                if (change > 0) PlayerPrefs.SetFloat(key + ".Additions", Additions + change);
                else if (change < 0) PlayerPrefs.SetFloat(key + ".Subtractions", Subtractions - change);
            }
        }
    }

    // An achievement's level (the progress count, capped at the target) and unlocked flag, kept locally.
    public class UnifiedAchievement
    {
        readonly string key;
        readonly string platformId;

        public UnifiedAchievement(string internalId, string platformId)
        {
            key = "CloudOnce.Achievement." + internalId;
            this.platformId = platformId;
        }

        public bool IsUnlocked => PlayerPrefs.GetInt(key + ".unlocked", 0) == 1;

        public int getLocalLevel() => PlayerPrefs.GetInt(key + ".level", 0);

        // A one-step achievement reaches level 1.
        public void Unlock()
        {
            if (getLocalLevel() < 1) PlayerPrefs.SetInt(key + ".level", 1);
            PlayerPrefs.SetInt(key + ".unlocked", 1);
        }

        // current is the absolute count; the level never goes down.
        public void Increment(double current, double target)
        {
            int level = (int)Math.Min(current, target);
            if (level > getLocalLevel()) PlayerPrefs.SetInt(key + ".level", level);
            if (current >= target) PlayerPrefs.SetInt(key + ".unlocked", 1);
        }
    }

    public class UnifiedLeaderboard
    {
        readonly string internalId;
        readonly string platformId;

        public UnifiedLeaderboard(string internalId, string platformId)
        {
            this.internalId = internalId;
            this.platformId = platformId;
        }
    }
}
