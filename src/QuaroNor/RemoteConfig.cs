using System;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

namespace QuaroNor
{
    /// <summary>
    /// Settings the studio tunes without a new release. They are read from the settings file
    /// Resources/RemoteConfig.json, which holds every value; nothing is fetched from outside.
    /// </summary>
    public class RemoteConfig
    {
        static RemoteConfig instance;

        Settings settings;

        private static void Log(object message)
        {
            Utils.Log("RemoteConfig", message);
        }

        /// <summary>
        /// The file is read on first use, so getters work before init, as some callers need.
        /// </summary>
        public static RemoteConfig getInstance()
        {
            if (instance == null)
            {
                instance = new RemoteConfig();
                TextAsset file = Resources.Load<TextAsset>("RemoteConfig");
                instance.settings = JsonReader.Deserialize<Settings>(file.text);
                Log("loaded, server = " + instance.settings.parseURL);
            }
            return instance;
        }

        /// <summary>
        /// The settings are local, so the fetch is over at once and onFetched runs now.
        /// </summary>
        public void init(Action onFetched)
        {
            if (onFetched != null)
            {
                onFetched();
            }
        }

        public string getParseURL() { return settings.parseURL; }

        /// <summary>
        /// Where flags and avatars are downloaded from: flagpedia.net, graph.facebook.com and Google's
        /// People API on the phone, a host on this machine here; what it lacks shows the default image.
        /// </summary>
        public string getImageURL() { return settings.imageURL; }

        /// <summary>
        /// Where a song's files are downloaded from when the server names no host for it (the built-in
        /// default list): the studio's file host on the phone, the backend stand-in's files here.
        /// </summary>
        public string getFileHostURL() { return settings.fileHostURL; }

        /// <summary>
        /// Seconds after which the song's notes are dropped; 0, also for unlisted songs, keeps all.
        /// </summary>
        public float getMaxDurationOfSong(string songId)
        {
            float duration;
            return settings.maxDurationOfSong.TryGetValue(songId, out duration) ? duration : 0f;
        }

        public int getConfigStarOrder() { return settings.starOrder; }
        public int getConfigSongUrlIndex() { return settings.songUrlIndex; }
        public bool getConfigNewOrderSongMakeThemMove() { return settings.newOrderSongMakeThemMove; }
        public float getFirstCheckpointPercent() { return settings.firstCheckpointPercent; }
        public float getSecondCheckpointPercent() { return settings.secondCheckpointPercent; }
        public int getConfigSongUnlockPrice() { return settings.songUnlockPrice; }
        public bool getConfigUnlockSongByDiamond() { return settings.unlockSongByDiamond; }
        public bool getConfigChallengeEnabled() { return settings.challengeEnabled; }
        public int getGameplayThemeId() { return settings.gameplayThemeId; }
        public float getCacheTimeInHoursForLeaderboard() { return settings.cacheTimeInHoursForLeaderboard; }

        public float getPlatformHeadExpansion() { return settings.platformHeadExpansion; }
        public float getPlatformTailExpansion() { return settings.platformTailExpansion; }
        public bool getConfigEnableEndlessMode() { return settings.enableEndlessMode; }
        public int getTypeHeadLengthOnContinue() { return settings.typeHeadLengthOnContinue; }
        public float getHeadLengthOnContinue() { return settings.headLengthOnContinue; }
        public float getDecrementPerPlatformOnContinue() { return settings.decrementPerPlatformOnContinue; }

        public int getMaxReviveTimes() { return settings.maxReviveTimes; }
        public bool getConfigReviveAnywhere() { return settings.reviveAnywhere; }
        public float getConfigReviveCondition() { return settings.reviveCondition; }
        public string getConfigReviveType() { return settings.reviveType; }
        public int getConfigReviveCountdown() { return settings.reviveCountdown; }
        public float getConfigSkipReviveTime() { return settings.skipReviveTime; }

        public bool getConfigNewPricing() { return settings.newPricing; }
        public int getConfigNumberFreePlayChallengeSong() { return settings.numberFreePlayChallengeSong; }
        public int getConfigChallengeReplayPrice() { return settings.challengeReplayPrice; }

        public float getConfigDelayFirstFullscreenAd() { return settings.delayFirstFullscreenAd; }
        public float getConfigDelayRewardAndFullscreenAd() { return settings.delayRewardAndFullscreenAd; }
        public float getConfigDelayBetweenFullscreenAd() { return settings.delayBetweenFullscreenAd; }
        public int getConfigMaxGamesBetweenFullscreenAd() { return settings.maxGamesBetweenFullscreenAd; }
        public bool getConfigEnableBanner() { return settings.enableBanner; }

        // The file's shape: one field per key.
        class Settings
        {
            public string parseURL;
            public string imageURL;
            public string fileHostURL;
            public Dictionary<string, float> maxDurationOfSong = new Dictionary<string, float>();
            public int starOrder;
            public int songUrlIndex;
            public bool newOrderSongMakeThemMove;
            public float firstCheckpointPercent;
            public float secondCheckpointPercent;
            public int songUnlockPrice;
            public bool unlockSongByDiamond;
            public bool challengeEnabled;
            public int gameplayThemeId;
            public float cacheTimeInHoursForLeaderboard;
            public float platformHeadExpansion;
            public float platformTailExpansion;
            public bool enableEndlessMode;
            public int typeHeadLengthOnContinue;
            public float headLengthOnContinue;
            public float decrementPerPlatformOnContinue;
            public int maxReviveTimes;
            public bool reviveAnywhere;
            public float reviveCondition;
            public string reviveType;
            public int reviveCountdown;
            public float skipReviveTime;
            public bool newPricing;
            public int numberFreePlayChallengeSong;
            public int challengeReplayPrice;
            public float delayFirstFullscreenAd;
            public float delayRewardAndFullscreenAd;
            public float delayBetweenFullscreenAd;
            public int maxGamesBetweenFullscreenAd;
            public bool enableBanner;
        }
    }
}
