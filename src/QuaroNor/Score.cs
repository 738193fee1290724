/*
 * Stores each song's best score and star count in Unity PlayerPrefs, and keeps cached world,
 * country and friend leaderboards there as JSON lists of records. Reads deserialize the JSON into
 * a list. The reorder methods insert or update the current user's record, sort by score from high
 * to low, and write the list back. This way the cache reflects a new score without fetching the
 * leaderboard again. Friend rank has its own cached key, where 0 means not yet computed and -1
 * means no list or no entry for the user. getRankAfterReorderFriendLeaderboard reads the stored
 * best score to detect an improvement, so it must run before checkToSaveScore stores the new
 * score.
 */
using QuaroNor.Parse;
using Pathfinding.Serialization.JsonFx;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuaroNor {
    public static class Score {
        /// <summary>
        /// The star key puts the song id first and this suffix after it, while the best score key
        /// uses its prefix before the song id.
        /// </summary>
        public const string PREFS_NUMSTAR = "_prefs_numstar";
        public const string PREFS_BEST_SCORE = "BEST_SCORE";
        public const string PREFS_WORLD_LEADERBOARD = "world_leaderboard";
        public const string PREFS_COUNTRY_LEADERBOARD = "country_leaderboard";
        public const string PREFS_FRIEND_LEADERBOARD = "friend_leaderboard";
        public const string SUFFIX_CACHE = "_cache_";
        /// <summary>
        /// Friend rank keys are built as friend prefix + this suffix + song file.
        /// </summary>
        public const string SUFFIX_RANK = "_rank_";

        /// <summary>
        /// Only a strictly higher score is written, so with a best of 500 a new 500 changes
        /// nothing; the default best is 0, so a score of 0 or below is never stored.
        /// </summary>
        public static void checkToSaveScore(string songId, int score) {
            int bestScore = loadBestScore(songId);
            if (score > bestScore) {
                PlayerPrefs.SetInt(PREFS_BEST_SCORE + songId, score);
                PlayerPrefs.Save();
            }
        }

        public static int loadBestScore(string songId) {
            return PlayerPrefs.GetInt(PREFS_BEST_SCORE + songId, 0);
        }

        /// <summary>
        /// Clamps whatever is stored into the range 0 to 3.
        /// </summary>
        public static int loadBestStars(string songId) {
            int stars = PlayerPrefs.GetInt(songId + PREFS_NUMSTAR, 0);
            if (stars < 0) { stars = 0; }
            if (stars > 3) { stars = 3; }
            return stars;
        }

        public static void saveBestStars(string songId, int stars) {
            // A value of 0 or below is rejected, so saving cannot clear stars; deleteRecord does
            // that.
            if (stars <= 0 || stars > 3) { return; }
            PlayerPrefs.SetInt(songId + PREFS_NUMSTAR, stars);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// No Save call here; the deletions reach disk on a later Save or when the application
        /// quits.
        /// </summary>
        public static void deleteRecord(string songId) {
            PlayerPrefs.DeleteKey(Score.PREFS_BEST_SCORE + songId);
            PlayerPrefs.DeleteKey(songId + Score.PREFS_NUMSTAR);
        }

        public static void saveListRecord(string key, string data) {
            PlayerPrefs.SetString(key, data);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Returns null when the key is missing, the string is empty, or parsing fails, and callers
        /// treat null as no cached list.
        /// </summary>
        public static List<Record> loadListRecord(string key) {
            string data = PlayerPrefs.GetString(key, null);
            if (string.IsNullOrEmpty(data)) { return null; }
            return parseListRecord(data);
        }

        public static List<Record> parseListRecord(string data) {
            try {
                RecordResponseSuccess resp = JsonReader.Deserialize<RecordResponseSuccess>(data);
                return resp.result;
            } catch {
                return null;
            }
        }

        public static void saveCacheTimeListRecord(string key) {
            // Stores local time as a string formatted for the current culture, which
            // DateTime.Parse below reads back.
            PlayerPrefs.SetString(key, DateTime.Now.ToString());
            PlayerPrefs.Save();
        }

        public static bool isCacheTimeValid(string key) {
            string time = PlayerPrefs.GetString(key, null);
            if (string.IsNullOrEmpty(time)) { return false; }
            try {
                // With a record saved 3 hours ago and a configured limit of 2 hours, the cache
                // counts as stale; a time that cannot be parsed also counts as stale.
                TimeSpan span = DateTime.Now.Subtract(DateTime.Parse(time));
                return span.TotalHours <= RemoteConfig.getInstance().getCacheTimeInHoursForLeaderboard();
            }
            catch (Exception) { return false; }
        }

        internal static int getRankInFriendLeaderboard(string songFile) {
            // Returns 0 before looking at any cache when the song has no best score or the user is
            // not logged in with Facebook.
            if (loadBestScore(songFile) == 0 || !FacebookHelper.isLoggedIn()) { return 0; }
            int rank = PlayerPrefs.GetInt(PREFS_FRIEND_LEADERBOARD + Score.SUFFIX_RANK + songFile, 0);
            if (rank == 0) { //no cache
                List<Record> records = loadListRecord(Score.PREFS_FRIEND_LEADERBOARD + songFile);
                // -1 is cached as well, and only 0 triggers a recompute, so -1 stays until
                // deleteCacheOfFriendRank clears the key.
                if (records == null) { rank = -1; } else {
                    Record rec = records.Find(record => { return User.main.id.Equals(record.user.objectId); });
                    if (rec == null) { rank = -1; } else {
                        // Rank is the 1-based position in the list's stored order, so index 2
                        // gives rank 3.
                        rank = records.IndexOf(rec) + 1;
                    }
                }
                PlayerPrefs.SetInt(PREFS_FRIEND_LEADERBOARD + Score.SUFFIX_RANK + songFile, rank); //save cache
                PlayerPrefs.Save();
            }
            return rank;
        }

        internal static int getRankAfterReorderFriendLeaderboard(string songFile, int score) {
            int oldScore = loadBestScore(songFile);
            // When the score is not an improvement, the cached or computed rank is returned
            // unchanged.
            if (score <= oldScore) {
                return getRankInFriendLeaderboard(songFile);
            }
            List<Record> records = loadListRecord(PREFS_FRIEND_LEADERBOARD + songFile);
            if (records == null) {
                // With no cached list, the user is taken to be first, and rank 1 is cached.
                PlayerPrefs.SetInt(PREFS_FRIEND_LEADERBOARD + Score.SUFFIX_RANK + songFile, 1);
                PlayerPrefs.Save();
                return 1;
            }
            Record rec = records.Find(record => { return User.main.id.Equals(record.user.objectId); });
            if (rec == null) {
                // The new record copies the current user's identity so that later lookups by
                // objectId find it.
                rec = new Record();
                rec.score = score;
                ParseUser user = new ParseUser();
                user.objectId = User.main.id;
                user.displayName = User.main.displayName;
                user.providerUid = User.main.providerUid;
                user.providerId = User.main.providerId;
                rec.user = user;
                records.Add(rec);
            } else {
                rec.score = score;
            }

            // Sorts in descending order: with scores 900 and 700 and a new 800, the user ends at
            // rank 2. List.Sort is not stable, so tied scores may come back in any order.
            records.Sort((a, b) => { return b.score.CompareTo(a.score); });
            RecordResponseSuccess reSavedRecord = new RecordResponseSuccess();
            reSavedRecord.result = records;
            string reSavedData = JsonWriter.Serialize(reSavedRecord);
            saveListRecord(PREFS_FRIEND_LEADERBOARD + songFile, reSavedData);
            return records.IndexOf(rec) + 1;
        }

        public static void reorderCountryLeaderboard(string songFile, int score) {
            reorderLeaderboard(PREFS_COUNTRY_LEADERBOARD, songFile, score);
        }

        public static void reorderWorldLeaderboard(string songFile, int score) {
            reorderLeaderboard(PREFS_WORLD_LEADERBOARD, songFile, score);
        }

        private static void reorderLeaderboard(string keyPrefix, string songFile, int score) {
            List<Record> records = loadListRecord(keyPrefix + songFile);
            if (records != null) {
                // The lambda captures the list and the key, so both branches below share the same
                // sort-and-save step.
                Action reorderList = () => {
                    records.Sort((a, b) => { return b.score.CompareTo(a.score); });
                    RecordResponseSuccess reSavedRecord = new RecordResponseSuccess();
                    reSavedRecord.result = records;
                    string reSavedData = JsonWriter.Serialize(reSavedRecord);
                    saveListRecord(keyPrefix + songFile, reSavedData);
                };

                Record rec = records.Find(record => { return User.main.id.Equals(record.user.objectId); });
                if (rec == null) {
                    // An absent user is added only if the list has fewer than 99 entries or the
                    // score reaches its last, lowest entry; with 99 entries whose lowest is 300, a
                    // score of 250 leaves the cache as it was.
                    if (records.Count < 99 || score >= records[records.Count - 1].score) { //reoder in the list
                        rec = new Record();
                        rec.score = score;
                        ParseUser user = new ParseUser();
                        user.objectId = User.main.id;
                        user.displayName = User.main.displayName;
                        user.providerUid = User.main.providerUid;
                        user.providerId = User.main.providerId;
                        rec.user = user;
                        records.Add(rec);
                        reorderList();
                    }
                } else {
                    // The stored score is replaced with the given one without comparing the two.
                    rec.score = score;
                    reorderList();
                }
            }
        }

        /// <summary>
        /// Clearing the key makes the next getRankInFriendLeaderboard call recompute the rank from
        /// the cached list.
        /// </summary>
        internal static void deleteCacheOfFriendRank(string songFile) {
            PlayerPrefs.DeleteKey(PREFS_FRIEND_LEADERBOARD + Score.SUFFIX_RANK + songFile);
        }

        public static void setUserPropertySongCountByStar() {
            int count1 = 0, count2 = 0, count3 = 0;
            // Counts how many songs hold 1, 2 or 3 stars, reading the clamped values from
            // loadBestStars.
            foreach (SongData item in SongData.songList) {
                int stars = Score.loadBestStars(item.file);
                if (stars == 1) { count1++; } else if (stars == 2) { count2++; } else if (stars == 3) { count3++; }
            }
            // A count of zero is not written, so a property keeps its earlier value when its count
            // drops to zero.
            if (count1 > 0) { UserProperties.song1starCount = count1; }
            if (count2 > 0) { UserProperties.song2starCount = count2; }
            if (count3 > 0) { UserProperties.song3starCount = count3; }
        }
    }
}
