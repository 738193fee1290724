// Stand-in for the game's backend server, its cloud functions: users made by signup, their balls, songs, achievements,
// diamonds, country and Facebook id, best song records and challenge records, all kept in memory; leaderboards computed
// from the records; songs, IAP products, languages and the challenge read from data.json, file paths joined to this
// server's own address. A challenge season runs the data file's hours (or until EndChallenge), then the next one starts
// and the ended one waits for its players to claim their rewards. Field names and reply shapes are the ones the game's
// client (ParseClient) sends and parses.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ParseServer
{
    public class Backend
    {
        class User
        {
            public string objectId, displayName, providerId, providerUid, email, country, facebookId;
            public int diamonds;
            public List<int> purchasedBalls = new List<int>();
            public List<string> unlockedSongs = new List<string>();
            public Dictionary<string, Status> achievements = new Dictionary<string, Status>();
            [JsonIgnore] public string username;

            /// <summary>What other players see of the user on leaderboards.</summary>
            public object Profile() => new { objectId, displayName, providerId, providerUid, country, facebookId };
        }

        class Status { public int p; public bool s; }

        /// <summary>A player's best score and best stars on a song; songId is the song's file, "encrypted/" + id.</summary>
        class Record
        {
            [JsonIgnore] public User owner;
            public object user => owner.Profile();
            public string songId;
            public int score, stars;
        }

        /// <summary>A player's best score on each song of a challenge.</summary>
        class ChallengeRecord
        {
            [JsonIgnore] public User owner;
            public object user => owner.Profile();
            public string challengeId;
            public int score1, score2, score3;
            public int totalScores => score1 + score2 + score3;
            [JsonIgnore] public int completion;
        }

        /// <summary>A challenge season: the data file's songs and rewards under its own id and season number.</summary>
        class Season
        {
            public long id;
            public int index;
            public DateTime end;
        }

        readonly JObject data;
        readonly string baseUrl;
        Season current, finished;
        readonly List<User> users = new List<User>();
        readonly List<Record> records = new List<Record>();
        readonly List<ChallengeRecord> challengeRecords = new List<ChallengeRecord>();
        readonly HashSet<string> claims = new HashSet<string>();
        readonly Dictionary<string, Func<JObject, object>> functions;

        public Backend(JObject data, string baseUrl)
        {
            this.data = data;
            this.baseUrl = baseUrl;
            JToken challenge = data["challenge"];
            current = new Season { id = (long)challenge["challengeId"], index = (int)challenge["index"], end = DateTime.UtcNow.AddHours((double)challenge["hours"]) };
            functions = new Dictionary<string, Func<JObject, object>>
            {
                ["signup"] = Signup,
                // data holds the signup fields; its diamonds are the phone's count from before the account
                // replaced it, so they are not taken.
                ["updateUserInfo"] = f => Change(f, u =>
                {
                    var d = (JObject)f["data"];
                    u.displayName = (string)d["displayName"] ?? u.displayName;
                    u.email = (string)d["email"] ?? u.email;
                    u.facebookId = (string)d["facebookId"] ?? u.facebookId;
                    u.country = (string)d["country"] ?? u.country;
                }),
                ["updateUserCountry"] = f => Change(f, u => u.country = (string)f["country"]),
                ["updateUserFacebookId"] = f => Change(f, u => u.facebookId = (string)f["facebookId"]),
                ["updateUserDiamond"] = UpdateUserDiamond,
                ["setUserPurchasedBalls"] = f => Change(f, u => u.purchasedBalls = f["ballIds"].ToObject<List<int>>()),
                ["addPurchasedBall"] = f => Change(f, u => AddOnce(u.purchasedBalls, (int)f["ballId"])),
                ["setUserUnlockedSongs"] = f => Change(f, u => u.unlockedSongs = f["songIds"].ToObject<List<string>>()),
                ["addUnlockedSongs"] = f => Change(f, u => AddOnce(u.unlockedSongs, (string)f["songId"])),
                ["setUserAchievements"] = f => Change(f, u => u.achievements = f["achievements"].ToObject<Dictionary<string, Status>>()),
                ["updateUserAchievement"] = f => Change(f, u => Achieve(u, (string)f["achievementId"], (int)f["progress"], (string)f["isClaimed"] == "true")),
                ["updateUserAchievements"] = f => Change(f, u =>
                {
                    foreach (JToken a in f["achievements"]) Achieve(u, (string)a["id"], (int)a["progress"], false);
                }),
                ["updateNewSongRecord"] = UpdateNewSongRecord,
                ["getSongRecords"] = f =>
                {
                    User user = FindUser(f);
                    return records.Where(r => r.owner == user).ToList();
                },
                ["getWorldLeaderboard"] = f => Leaderboard(f, u => true),
                ["getCountryLeaderboard"] = f => Leaderboard(f, u => u.country == (string)f["countryCode"]),
                ["getFriendLeaderboard"] = f =>
                {
                    var ids = f["facebookIds"]?.ToObject<List<string>>() ?? new List<string>();
                    return Leaderboard(f, u => u.facebookId != null && ids.Contains(u.facebookId));
                },
                ["getSongList"] = f => Songs(),
                ["getSongListForTesting"] = f => Songs(),
                ["getIAPProducts"] = f => data["iapProducts"],
                ["getIAPProductsForIOS"] = f => data["iapProductsForIOS"],
                ["getLanguageRevision"] = f => data["languages"].Select(l =>
                {
                    var language = (JObject)l.DeepClone();
                    language["file"]["url"] = baseUrl + (string)language["file"]["url"];
                    return language;
                }),
                ["getChallengeRemainingTime"] = f => new
                {
                    remainingTime = RemainingTime(CurrentSeason()),
                    challengeId = current.id,
                    oldChallengeId = OldChallengeId,
                },
                ["getCurrentChallengeDataWithRecord"] = f => Challenge(CurrentSeason(), f, false),
                // The ended season while the caller has a record there and has not claimed its reward, else the current one.
                ["getChallengeDataOldBeforeNew"] = f =>
                {
                    CurrentSeason();
                    return finished != null && ClaimKey(f) is string key && !claims.Contains(key) ? Challenge(finished, f, false) : Challenge(current, f, false);
                },
                ["getChallengeRecords"] = f => ChallengeLeaderboard((long)f["challengeId"]),
                ["updateChallengeRecord"] = UpdateChallengeRecord,
                ["updateChallengeRecord_v2"] = f => new
                {
                    myRecord = UpdateChallengeRecord(f),
                    records = ChallengeLeaderboard((long)f["challengeId"]),
                },
                // Only the ended season's reward can be claimed; replies with the current challenge, flagged when this
                // reward was claimed before.
                ["setClaimedToRecord"] = f =>
                {
                    CurrentSeason();
                    if (finished == null || (long)f["challengeId"] != finished.id || !(ClaimKey(f) is string key))
                        throw CloudError.Failed("no reward to claim in challenge " + (string)f["challengeId"]);
                    return Challenge(current, f, !claims.Add(key));
                },
            };
        }

        /// <summary>Runs the cloud function; a failure throws CloudError.</summary>
        public JToken Call(string name, JObject fields)
        {
            if (!functions.TryGetValue(name, out var function)) throw CloudError.Failed("Invalid function: \"" + name + "\"");
            object result = function(fields);
            return result == null ? JValue.CreateNull() : JToken.FromObject(result);
        }

        /// <summary>An existing user (same provider account or same username) is code 202 with the whole user; else 201.</summary>
        object Signup(JObject f)
        {
            string providerId = (string)f["providerId"], providerUid = (string)f["providerUid"], username = (string)f["username"];
            User user = users.Find(u => u.providerId == providerId && u.providerUid == providerUid || username != null && u.username == username);
            if (user != null) return new { code = 202, user };
            user = new User
            {
                objectId = Guid.NewGuid().ToString("N").Substring(0, 10),
                username = username,
                displayName = (string)f["displayName"],
                providerId = providerId,
                providerUid = providerUid,
                email = (string)f["email"],
                facebookId = (string)f["facebookId"],
                country = (string)f["country"],
                diamonds = (int?)f["diamonds"] ?? 0,
            };
            users.Add(user);
            return new { code = 201, user };
        }

        User FindUser(JObject f)
        {
            string uid = (string)f["uid"];
            return users.Find(u => u.objectId == uid) ?? throw CloudError.Failed("user not found: " + uid);
        }

        /// <summary>Changes the user named by uid and replies with the whole user.</summary>
        object Change(JObject f, Action<User> change)
        {
            User user = FindUser(f);
            change(user);
            return user;
        }

        static void AddOnce<T>(List<T> list, T item)
        {
            if (!list.Contains(item)) list.Add(item);
        }

        /// <summary>Progress is the count reached, so it only goes up; a claim stays claimed.</summary>
        static void Achieve(User user, string id, int progress, bool claimed)
        {
            if (!user.achievements.TryGetValue(id, out Status status)) user.achievements[id] = status = new Status();
            status.p = Math.Max(status.p, progress);
            status.s |= claimed;
        }

        /// <summary>A spend beyond the balance fails with code 1010 and leaves the balance alone.</summary>
        object UpdateUserDiamond(JObject f)
        {
            User user = FindUser(f);
            int amount = (int)f["amount"];
            if (user.diamonds + amount < 0)
                throw new CloudError(new JObject
                {
                    ["code"] = 1010,
                    ["error"] = new JObject { ["current"] = user.diamonds, ["amount"] = amount, ["message"] = "Not enough diamonds" },
                });
            user.diamonds += amount;
            return user;
        }

        /// <summary>Keeps the best score and the best stars; replies with the best.</summary>
        object UpdateNewSongRecord(JObject f)
        {
            User user = FindUser(f);
            string songId = (string)f["songId"];
            Record record = records.Find(r => r.owner == user && r.songId == songId);
            if (record == null) records.Add(record = new Record { owner = user, songId = songId });
            record.score = Math.Max(record.score, (int)f["score"]);
            record.stars = Math.Max(record.stars, (int)f["stars"]);
            return record;
        }

        /// <summary>The top 100 of the song's records of the users picked, best score first: the client's rank is the position.</summary>
        IEnumerable<Record> Leaderboard(JObject f, Func<User, bool> picked)
        {
            string songId = (string)f["songId"];
            return records.Where(r => r.songId == songId && picked(r.owner)).OrderByDescending(r => r.score).Take(100).ToList();
        }

        /// <summary>The data file's songs, their file paths joined to this server.</summary>
        List<JObject> Songs()
        {
            return data["songs"].Select(s =>
            {
                var song = (JObject)s.DeepClone();
                song["baseUrl"] = baseUrl;
                return song;
            }).ToList();
        }

        /// <summary>Whether a song of the data file names this path (under files/) as its audio.</summary>
        public bool ListsAudio(string path) => data["songs"].Any(s => (string)s["urlAudio"] == path);

        /// <summary>Ends the current challenge season now; the next call starts the next one.</summary>
        public void EndChallenge()
        {
            current.end = DateTime.UtcNow;
        }

        /// <summary>The current season, after starting the next one if it has ended.</summary>
        Season CurrentSeason()
        {
            if (DateTime.UtcNow >= current.end)
            {
                finished = current;
                current = new Season { id = finished.id + 1, index = finished.index + 1, end = DateTime.UtcNow.AddHours((double)data["challenge"]["hours"]) };
            }
            return current;
        }

        long OldChallengeId => finished?.id ?? (long)data["challenge"]["oldChallengeId"];

        static long RemainingTime(Season season) => Math.Max(0, (long)(season.end - DateTime.UtcNow).TotalMilliseconds);

        ChallengeRecord FindChallengeRecord(Season season, JObject f) =>
            challengeRecords.Find(r => r.owner.objectId == (string)f["uid"] && r.challengeId == season.id.ToString());

        /// <summary>What names the caller's reward in the ended season; null when they have no record there.</summary>
        string ClaimKey(JObject f) => FindChallengeRecord(finished, f) == null ? null : (string)f["uid"] + "/" + finished.id;

        /// <summary>A season with its leaderboard and the caller's own record (uid is sent when signed in).</summary>
        object Challenge(Season season, JObject f, bool claimedBefore)
        {
            JToken challenge = data["challenge"];
            List<JObject> songs = challenge["songs"].Select(id => Songs().First(s => (string)s["songId"] == (string)id)).ToList();
            ChallengeRecord mine = FindChallengeRecord(season, f);
            return new
            {
                song1 = songs[0],
                song2 = songs[1],
                song3 = songs[2],
                challengeId = season.id,
                oldChallengeId = OldChallengeId,
                index = season.index,
                remainingTime = RemainingTime(season),
                endTimeString = season.end.ToString("yyyy-MM-dd HH:mm 'UTC'"),
                rewards = challenge["rewards"],
                records = ChallengeLeaderboard(season.id),
                myRecord = mine == null ? null : new { mine.score1, mine.score2, mine.score3 },
                completion = mine == null ? 0 : mine.completion,
                isCurrent = season == current,
                isClaimedOldRecord = claimedBefore,
                isFinal = false,
                isClaimed = false,
            };
        }

        /// <summary>Each score is the best for its song; completion -1 leaves it as it was.</summary>
        object UpdateChallengeRecord(JObject f)
        {
            User user = FindUser(f);
            string challengeId = (string)f["challengeId"];
            ChallengeRecord record = challengeRecords.Find(r => r.owner == user && r.challengeId == challengeId);
            if (record == null) challengeRecords.Add(record = new ChallengeRecord { owner = user, challengeId = challengeId });
            record.score1 = Math.Max(record.score1, (int)f["score1"]);
            record.score2 = Math.Max(record.score2, (int)f["score2"]);
            record.score3 = Math.Max(record.score3, (int)f["score3"]);
            record.completion = Math.Max(record.completion, (int)f["completion"]);
            return record;
        }

        IEnumerable<ChallengeRecord> ChallengeLeaderboard(long challengeId)
        {
            return challengeRecords.Where(r => r.challengeId == challengeId.ToString()).OrderByDescending(r => r.totalScores).ToList();
        }
    }
}
