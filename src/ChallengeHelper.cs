/*
 * Keeps the client's challenge state in PlayerPrefs: remaining time with the moment it was cached,
 * the current and previous challenge ids and their JSON data, per-song play counts and best
 * completion, and a per-challenge rank. Remaining time and cache freshness are worked out from the
 * stored timestamps when they are read. syncChallengeCaches moves or drops the cached data when
 * the server's ids change. Play counts feed the free-play, ad-replay and diamond-price rules, each
 * compared against the free-play count from RemoteConfig.
 */
using UnityEngine;
using Pathfinding.Serialization.JsonFx;
using System.Collections.Generic;
using System;
using QuaroNor.Parse;


public class ChallengeHelper
{
    /// <summary>
    /// Shows the two largest units, falling to smaller ones when the larger are zero: 90061 s gives
    /// 1d : 1h, 3725 s gives 1h : 2m and 125 s gives 2m : 5s. Negatives show as 0m : 0s.
    /// </summary>
    public static string exchangeRemainingTime(long timeSecond)
    {
        if(timeSecond < 0)
        {
            return "0m : 0s";
        }
        int day = (int)(((float)timeSecond) / 86400);
        int hour = (int)(((float)timeSecond) / 3600 % 24);
        if (day > 0)
        {
            return day + "d : " + hour + "h";
        }
        int minute = (int)(((float)timeSecond) / 60 % 60);
        if (hour > 0)
        {
            return hour + "h : " + minute + "m";
        }
        long second = timeSecond % 60;
        return minute + "m : " + second + "s";
    }

    /// <summary>
    /// Stores the seconds together with the current local time, so getRemainingTimeSeconds can
    /// subtract how long the value has sat in the cache.
    /// </summary>
    internal static void cacheRemainingTimeSeconds(long seconds)
    {
        PlayerPrefs.SetString("challenge_remaining_time_cloud", seconds.ToString());
        PlayerPrefs.SetString("caching_time_of_challenge_remaining", DateTime.Now.ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns the cached seconds minus the seconds since they were cached, never below zero: 600
    /// cached 250 s ago gives 350. An empty or unparsable value gives 0, and a cached -1 also ends
    /// as 0.
    /// </summary>
    internal static long getRemainingTimeSeconds()
    {
        long cloudRemainingTime = 0;
        long.TryParse(PlayerPrefs.GetString("challenge_remaining_time_cloud"), out cloudRemainingTime);
        Debug.Log("cloudRemainingTime = " + cloudRemainingTime);
        if(cloudRemainingTime == 0L)
        {
            return 0L;
        }
        DateTime lastTime = DateTime.Now;
        // If the stored time does not parse, TryParse leaves lastTime at DateTime.MinValue, so the
        // elapsed time is huge and the result is 0.
        DateTime.TryParse(PlayerPrefs.GetString("caching_time_of_challenge_remaining"), out lastTime);
        long diffSeconds = (long)(DateTime.Now - lastTime).TotalSeconds;
        long remainingTimeSeconds = cloudRemainingTime - diffSeconds;
        Debug.Log("cached remaining time: " + remainingTimeSeconds);
        return remainingTimeSeconds > 0 ? remainingTimeSeconds : 0;
    }

    public static bool isChallengeExpired()
    {
        long remainingTimeSeconds = getRemainingTimeSeconds();

        return remainingTimeSeconds <= 0L;
    }

    internal static void increasePlayCount(long challengeId, string songId)
    {
        string key = "challenge_play_count" + challengeId + songId;
        int playCount = PlayerPrefs.GetInt(key, 0);
        PlayerPrefs.SetInt(key, ++playCount);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// True while the song's play count, kept per challenge id and song id joined into one key,
    /// stays below the free-play count.
    /// </summary>
    internal static bool canPlayNow(long challengeId, string songId)
    {
        int freePlayCountChallenge = QuaroNor.RemoteConfig.getInstance().getConfigNumberFreePlayChallengeSong();
        int playCount = PlayerPrefs.GetInt("challenge_play_count" + challengeId + songId, 0);
        return playCount < freePlayCountChallenge;
    }

    internal static bool canReplayByAds(long challengeId, string songId)
    {
        int freePlayCountChallenge = QuaroNor.RemoteConfig.getInstance().getConfigNumberFreePlayChallengeSong();
        int playCount = PlayerPrefs.GetInt("challenge_play_count" + challengeId + songId, 0);
        // Ad replays are offered only from the free count on, and only on every other play: with 3
        // free plays, counts 3, 5 and 7 qualify, while 4 and 6 don't.
        return playCount >= freePlayCountChallenge && playCount % 2 == freePlayCountChallenge % 2;
    }

    internal static int getDiamondPriceToPlay(long challengeId, string songId)
    {
        int freePlayCountChallenge = QuaroNor.RemoteConfig.getInstance().getConfigNumberFreePlayChallengeSong();
        int price = 0;
        int playCount = PlayerPrefs.GetInt("challenge_play_count" + challengeId + songId, 0);
        int configChallengeReplayPrice = QuaroNor.RemoteConfig.getInstance().getConfigChallengeReplayPrice();
        // A count at or below the free count costs nothing. Above it, a non-negative configured
        // price is used as is. A negative one gives a rising price with integer division: with 3
        // free plays, count 4 costs 5 and count 5 costs 7.
        if (playCount > freePlayCountChallenge)
        {
            if (configChallengeReplayPrice < 0)
            {
                price = 5 * (playCount - freePlayCountChallenge + 1) / 2;
            }
            else
            {
                price = configChallengeReplayPrice;
            }
        }
        return price;
    }

    /// <summary>
    /// Stores the raw server response and stamps the time that isChallengeCacheValid measures from.
    /// getCachedChallengeData can read this back only if the response holds the data under a result
    /// key.
    /// </summary>
    internal static void cacheChallengeData(string response)
    {
        PlayerPrefs.SetString("current_challenge_data", response);
        PlayerPrefs.SetString("challenge_cache_updated_at", DateTime.Now.ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Unlike the string overload, this leaves challenge_cache_updated_at as it was, so the
    /// freshness window is not restarted.
    /// </summary>
    internal static void cacheChallengeData(ChallengeData challengeData)
    {
        PlayerPrefs.SetString("current_challenge_data", serializeChallengeData(challengeData));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The cache stays fresh for 120 minutes after the last stamp, and with no stamp it is stale.
    /// An unparsable stamp becomes DateTime.MinValue and also reads as stale.
    /// </summary>
    public static bool isChallengeCacheValid()
    {
        const int cacheTimeLimitMinutes = 120;
        string challengeUpdateTimeString = PlayerPrefs.GetString("challenge_cache_updated_at", null);
        if(challengeUpdateTimeString == null)
        {
            return false;
        }
        DateTime lastTime = DateTime.Now;
        DateTime.TryParse(challengeUpdateTimeString, out lastTime);
        double diffMinute = (DateTime.Now - lastTime).TotalMinutes;
        return diffMinute < cacheTimeLimitMinutes;
    }

    /// <summary>
    /// Same 120-minute rule, measured from the stamp that cacheChallengeRecords writes.
    /// </summary>
    public static bool isChallengeRecordCacheValid()
    {
        const int cacheTimeLimitMinutes = 120;
        string challengeUpdateTimeString = PlayerPrefs.GetString("challenge_record_cache_updated_at", null);
        if (challengeUpdateTimeString == null)
        {
            return false;
        }
        DateTime lastTime = DateTime.Now;
        DateTime.TryParse(challengeUpdateTimeString, out lastTime);
        double diffMinute = (DateTime.Now - lastTime).TotalMinutes;
        return diffMinute < cacheTimeLimitMinutes;
    }

    public static QuaroNor.Parse.ChallengeData getCachedChallengeData()
    {
        string content = PlayerPrefs.GetString("current_challenge_data");
        if (string.IsNullOrEmpty(content))
        {
            return null;
        }
        // serializeChallengeData writes the same one-entry result wrapper that this reads.
        var data = JsonReader.Deserialize<Dictionary<string, ChallengeData>>(content);
        return data["result"];
    }

    /// <summary>
    /// Reconciles cached data with the server's ids. If the client's current id is the server's old
    /// one, that challenge has ended and its data moves to the old slot: client current 7 against
    /// server current 8 and old 7 takes this branch. Otherwise, if the client's old id is no longer
    /// the server's old id, both cached data sets are dropped.
    /// </summary>
    public static void syncChallengeCaches(long cloudChallengeId, long cloudOldChallengeId)
    {
        long clientCurrentId = getClientChallengeId();
        long clientOldId = getClientOldChallengeId();
        if (clientCurrentId != 0L && clientCurrentId == cloudOldChallengeId)
        {
            //current challenge da ket thuc
            //chuyen sang old challenge
            //xoa current
            PlayerPrefs.SetString("old_challenge_data", PlayerPrefs.GetString("current_challenge_data"));
            PlayerPrefs.DeleteKey("current_challenge_data");
            PlayerPrefs.DeleteKey("challenge_cache_updated_at");
            PlayerPrefs.DeleteKey("challenge_record_cache_updated_at");
        }
        else if (clientOldId != 0L && clientOldId != cloudOldChallengeId)
        {
            //old challenge cu cached data, bao gom ca win reward ko claim
            //clear caches
            PlayerPrefs.DeleteKey("current_challenge_data");
            PlayerPrefs.DeleteKey("old_challenge_data");
            PlayerPrefs.DeleteKey("challenge_cache_updated_at");
            PlayerPrefs.DeleteKey("challenge_record_cache_updated_at");
        }
        // Zero ids from the server leave the stored ids untouched.
        if (cloudChallengeId != 0L)
        {
            PlayerPrefs.SetString("current_challenge_id", cloudChallengeId.ToString());
        }
        if (cloudOldChallengeId != 0L)
        {
            PlayerPrefs.SetString("old_challenge_id", cloudOldChallengeId.ToString());
        }
        PlayerPrefs.Save();
    }

    public static long getClientChallengeId()
    {
        long result = 0;
        long.TryParse(PlayerPrefs.GetString("current_challenge_id"), out result);
        return result;
    }

    public static long getClientOldChallengeId()
    {
        long result = 0;
        long.TryParse(PlayerPrefs.GetString("old_challenge_id"), out result);
        return result;
    }

    /// <summary>
    /// With no old data cached, a new ChallengeData marked final is stored with isClaimed left at
    /// its default. Otherwise the cached copy is marked final with the given claim state.
    /// </summary>
    public static void setOldChallengeDataToFinal(bool isClaimed = false)
    {
        ChallengeData oldChallenge = getCachedOldChallengeData();
        if (oldChallenge == null)
        {
            oldChallenge = new ChallengeData();
            oldChallenge.isFinal = true;
        }
        else
        {
            oldChallenge.isFinal = true;
            oldChallenge.isClaimed = isClaimed;
        }
        cacheOldChallengeData(oldChallenge);
    }

    internal static void cacheOldChallengeData(ChallengeData challengeData)
    {
        PlayerPrefs.SetString("old_challenge_data", serializeChallengeData(challengeData));
        // Writing the id here keeps old_challenge_id in step with the stored data for the next
        // syncChallengeCaches.
        PlayerPrefs.SetString("old_challenge_id", challengeData.challengeId.ToString());
        PlayerPrefs.Save();
    }

    static string serializeChallengeData(ChallengeData data)
    {
        var response = new Dictionary<string, ChallengeData>()
        {
            { "result", data }
        };
        return JsonWriter.Serialize(response);
    }

    public static ChallengeData getCachedOldChallengeData()
    {
        string content = PlayerPrefs.GetString("old_challenge_data");
        if (string.IsNullOrEmpty(content))
        {
            return null;
        }
        var data = JsonReader.Deserialize<Dictionary<string, ChallengeData>>(content);
        return data["result"];
    }

    /// <summary>
    /// Unlike syncChallengeCaches, this also removes the current id, and it leaves the old slot as
    /// it is.
    /// </summary>
    internal static void clearCurrentChallengeDataCache()
    {
        PlayerPrefs.DeleteKey("current_challenge_id");
        PlayerPrefs.DeleteKey("current_challenge_data");
        PlayerPrefs.DeleteKey("challenge_cache_updated_at");
        PlayerPrefs.DeleteKey("challenge_record_cache_updated_at");
    }

    public static void cacheChallengeRecords(List<ChallengeRecord> records)
    {
        Debug.Log("cacheChallengeRecords: challengeData = " + ChallengeScene.challengeData);
        
        // Prefers the in-memory data on ChallengeScene, so the records are stored alongside
        // whatever that object holds. The record stamp restarts the isChallengeRecordCacheValid
        // window.
        ChallengeData challengeData = ChallengeScene.challengeData == null ? getCachedChallengeData() : ChallengeScene.challengeData;
        challengeData.records = records;
        PlayerPrefs.SetString("current_challenge_data", serializeChallengeData(challengeData));
        PlayerPrefs.SetString("challenge_record_cache_updated_at", DateTime.Now.ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Keeps only the best completion: a 60 saved after an 80 leaves 80.
    /// </summary>
    public static void saveSongCompletion(long challengeId, string songId, int completePercent)
    {
        int currentCompletePercent = getSongCompletion(challengeId, songId);
        if (completePercent > currentCompletePercent)
        {
            PlayerPrefs.SetInt("challenge_completion_" + challengeId + songId, completePercent);
            PlayerPrefs.Save();
        }
    }

    public static int getSongCompletion(long challengeId, string songId)
    {
        return PlayerPrefs.GetInt("challenge_completion_" + challengeId  + songId, 0);
    }

    /// <summary>
    /// Puts the main user's own scores into the cached leaderboard. The row whose user objectId
    /// matches QuaroNor.User.main.id is updated, or a new row for the main user is appended. Its
    /// total is then recomputed from the three scores in challengeData.myRecord, so 100, 200 and 50
    /// give 350.
    /// </summary>
    internal static void resyncMyRecordToLeaderboard(ChallengeData challengeData)
    {
        ChallengeRecord myRecord = null;
        Debug.Log("reresyncMyRecordToLeaderboard: record = " + challengeData.records);
        if (challengeData.records != null)
        {
            Debug.Log("record count = " + challengeData.records.Count);
            foreach (var record in challengeData.records)
            {
                if (record.user.objectId.Equals(QuaroNor.User.main.id))
                {
                    myRecord = record;
                    break;
                }
            }
        }
        if(myRecord == null)
        {
            myRecord = new ChallengeRecord();
            myRecord.user = ParseUser.fromMainUser();
            if (challengeData.records == null)
            {
                challengeData.records = new List<ChallengeRecord>();
            }
            challengeData.records.Add(myRecord);
        }
        
        myRecord.score1 = challengeData.myRecord.score1;
        myRecord.score2 = challengeData.myRecord.score2;
        myRecord.score3 = challengeData.myRecord.score3;
        myRecord.totalScores = myRecord.score1 + myRecord.score2 + myRecord.score3;
        // Sorts by total, highest first, so the list order is the rank order that the leaderboard
        // scene shows.
        challengeData.records.Sort((ChallengeRecord ra, ChallengeRecord rb) =>
        {
            return rb.totalScores.CompareTo(ra.totalScores);
        });
        PlayerPrefs.SetString("current_challenge_data", serializeChallengeData(challengeData));
        PlayerPrefs.Save();
    }

    internal static int getCurrentRank(long challengeId)
    {
        return PlayerPrefs.GetInt("challenge_rank_" + challengeId, 0);
    }

    internal static void setCurrentRank(int myRank, long challengeId)
    {
        PlayerPrefs.SetInt("challenge_rank_" + challengeId, myRank);
        PlayerPrefs.Save();
    }
}
