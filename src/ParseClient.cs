/*
 * Wraps the game's calls to cloud functions on a Parse backend, covering account signup, score
 * records, diamonds, purchased balls, ad-unlocked songs, achievements, song and product lists,
 * leaderboards and timed challenges. Most methods wrap one request in a DelegateAction and put it
 * on the shared sendingQueue, while signup, updateUserDiamond, getSongListFromServer,
 * getFriendLeaderboard, getChallengeRemainingTime and setClaimedToRecord call ParseConnection
 * directly. Responses are deserialized with JsonFx and written back into User.main, Score,
 * SongData, ChallengeHelper and PlayerPrefs caches. Signup is the entry point that decides which
 * way data flows: an existing account pulls server records down, while a new account pushes local
 * records, balls, achievements and unlocked songs up.
 */
using System;
using System.Collections.Generic;
using TapBattle;
using TapBattle.Networking;
using QuaroNor;
using QuaroNor.Parse;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.Purchasing;
using Pathfinding.Serialization.JsonFx;

public class ParseClient {

    /// <summary>
    /// Result codes handed to the signup Callback: the error code goes out when the request fails,
    /// 201 for a new account, 200 for an existing account with no local progress, and 202 followed
    /// by 140 or 250 when the player must choose between keeping local data and loading the
    /// account. 202 is also the value compared against the server's result.code.
    /// </summary>
    public const int CODE_PARSE_CLOUD_ERROR = 141;
    public const int CODE_PARSE_CLOUD_SUCCESS = 200;
    public const int CODE_PARSE_FIRST_LOGIN = 201;
    public const int CODE_USER_EXISTED = 202;
    public const int CODE_ACCEPTED_LOGIN = 250;
    public const int CODE_DENIED_LOGIN = 140;

    /// <summary>
    /// Receives one of the CODE_ constants; signup may invoke it twice for a single request, first
    /// with CODE_USER_EXISTED and then with the dialog outcome.
    /// </summary>
    public delegate void Callback(int code);

    /// <summary>
    /// Shared by most methods in the class; each queued DelegateAction calls its onComplete on both
    /// the success and the error branch of its request.
    /// </summary>
    static ActionQueue sendingQueue = new ActionQueue();
    /// <summary>
    /// Diamond change that has not yet been accepted by the server, read from PlayerPrefs when the
    /// class is first used (0 if the key is absent) and written back by updateUserDiamond.
    /// </summary>
    static int unupdatedDiamonds = PlayerPrefs.GetInt("ATTL_update_diamond", 0);

    private static void Log(object message) {
        Utils.Log ("ParseClient", message);
    }

    /// <summary>
    /// Target type for the signup response JSON; only result.code and result.user are read.
    /// </summary>
    private class SignupResponseSuccess
    {
        public Signup result;

        public class Signup
        {
            public int code;
            public ParseUser user;
        }
    }

    /// <summary>
    /// userParams must hold providerId, providerUid and displayName; if any is missing an error is
    /// logged and the method returns without invoking callback. The dictionary is changed in place,
    /// and because Dictionary.Add throws on an existing key, callers must not pass username,
    /// password, diamonds or country themselves.
    /// </summary>
    public static void signup(Dictionary<string, string> userParams, Callback callback) {
        string[] mandatoryKeys = { "providerId", "providerUid", "displayName" };
        foreach (string key in mandatoryKeys) {
            if (!userParams.ContainsKey(key)) {
                Debug.LogError ("signup pamams missing: requires " + string.Join (", ", mandatoryKeys));
                return;
            }
        }
        // Email is preferred as the identity; without it, providerId "facebook" and providerUid
        // "123" give uniqueId "facebook123", so the same provider account always derives the same
        // credentials.
        string uniqueId = userParams.ContainsKey ("email") ? userParams ["email"] : userParams ["providerId"] + userParams ["providerUid"];
        // Username and password are both hashes of the identity with different prefixes, so no
        // password is ever typed or stored by the player.
        string username = Utils.Md5Sum("ruby_u_" + uniqueId);
        string password = Utils.Md5Sum("ruby_p_" + uniqueId);
        userParams.Add ("username", username);
        userParams.Add ("password", password);
        // The current local diamond count travels with the signup so a new account starts with it.
        userParams.Add ("diamonds", User.main.diamonds.ToString ());
        string countryCode = RegionHelper.getCountryCode();
        if (!string.IsNullOrEmpty (countryCode)) {
            userParams.Add ("country", countryCode);
        }

        Log ("begin signup: username = " + username);
        ParseConnection.sendRequest("signup", userParams).OnSuccess(delegate (string response) {
            SignupResponseSuccess signupResponse = JsonReader.Deserialize<SignupResponseSuccess>(response);
            // Any result code other than CODE_USER_EXISTED is handled as a new account in the else
            // branch.
            if (signupResponse.result.code == CODE_USER_EXISTED) {
                Log ("signup: username existed: ");
                // With local progress the caller is told CODE_USER_EXISTED first, then a dialog
                // decides: the first button reports CODE_DENIED_LOGIN and changes nothing, the
                // second replaces the local user with the server user and reports
                // CODE_ACCEPTED_LOGIN.
                if (hasLocalData ()) {
                    callback.Invoke (CODE_USER_EXISTED);
                    DialogUtil.showDialog2Buttons ("Warning", "This account already exists, your local data will be replaced by account data. Do you want to continue?", "No", "Yes").setOnButton1Click (delegate() {
                        callback.Invoke (CODE_DENIED_LOGIN);
                    }).setOnButton2Click (delegate() {
                        // Server user becomes User.main before records are fetched, because
                        // updateUserRecordsFromServerToLocal reads User.main.id when its queued
                        // action runs.
                        signupResponse.result.user.castToMainUser ();
                        updateUserRecordsFromServerToLocal ();
                        callback.Invoke (CODE_ACCEPTED_LOGIN);
                        AuthListener.notifyOnLoggedIn ();
                        // updateUserInfo is only sent on the existing-account paths; a new account
                        // already received these fields in the signup request.
                        updateUserInfo (userParams);
                        OneSignal.SendTag ("uid", signupResponse.result.user.objectId);
                    });
                } else {
                    // No local progress to lose, so the server account is adopted without asking.
                    signupResponse.result.user.castToMainUser ();
                    updateUserRecordsFromServerToLocal ();
                    callback.Invoke (CODE_PARSE_CLOUD_SUCCESS);
                    AuthListener.notifyOnLoggedIn ();
                    updateUserInfo (userParams);
                    OneSignal.SendTag ("uid", signupResponse.result.user.objectId);
                }
            } else {
                Log ("signup: new user: ");
                // New account: only the server object id is taken from the response, the profile
                // fields come from the request parameters.
                User.main.id = signupResponse.result.user.objectId;
                User.main.displayName = userParams ["displayName"];
                User.main.providerId = userParams ["providerId"];
                User.main.providerUid = userParams ["providerUid"];
                if (userParams.ContainsKey ("email")) {
                    User.main.email = userParams ["email"];
                }
                if (userParams.ContainsKey ("facebookId")) {
                    User.main.facebookId = userParams ["facebookId"];
                }
                // User data is saved and the id set before the four upload methods are queued,
                // since each one reads User.main.id inside its queued action.
                User.main.saveUserData ();
                updateUserRecordsFromLocalToServer ();
                updatePurchasedBallsFromLocalToServer ();
                updateAchievementsFromLocalToServer ();
                updateUnlockedSongsFromLocalToServer ();
                callback.Invoke (CODE_PARSE_FIRST_LOGIN);
                AuthListener.notifyOnLoggedIn ();
                OneSignal.SendTag ("uid", signupResponse.result.user.objectId);
            }
        }).OnError(delegate (string reason, string error) {
            Log ("signup: reason = " + reason + ", error = " + error);
            // Network or server failures report CODE_PARSE_CLOUD_ERROR; the local user is left
            // untouched.
            callback.Invoke (CODE_PARSE_CLOUD_ERROR);
        });
    }

    /// <summary>
    /// Sends the device country only when signed in, the current code is non-empty and it differs
    /// from the last code the server accepted.
    /// </summary>
    internal static void checkToUpdateCountryCode ()
    {
        if (!User.isSignedIn ())
            return;
        // GetString returns an empty string when the key has never been set, so the first
        // non-empty country code always triggers an update.
        string locallyUpdatedCountryCode = PlayerPrefs.GetString ("last_updated_country_code");
        string currentCountryCode = RegionHelper.getCountryCode ();
        if (!string.IsNullOrEmpty (currentCountryCode) && !currentCountryCode.Equals(locallyUpdatedCountryCode)) {
            DelegateAction delegateAction = new DelegateAction ().delegateStart (delegate(Action onComplete) {
                string apiEndpoint = "updateUserCountry";
                Dictionary<string, string> requestParams = new Dictionary<string, string>();
                requestParams.Add("uid", User.main.id);
                requestParams.Add("country", currentCountryCode);
                ParseConnection.sendRequest(apiEndpoint, requestParams).OnSuccess (delegate(string response) {
                    onComplete();
                    // The stored code is only updated on success, so a failed request is retried
                    // on the next call.
                    PlayerPrefs.SetString ("last_updated_country_code", currentCountryCode);
                    PlayerPrefs.Save ();
                }).OnError (delegate(string reason, string error) {
                    onComplete();
                });
            });
            sendingQueue.enqueue (delegateAction);
        }
    }

    private class UserInfoRequest
    {
        public string uid;
        public Dictionary<string, string> data;
    }

    /// <summary>
    /// Posts the signup parameters as a JSON body ({uid, data}) through the upload handler; the
    /// response is ignored.
    /// </summary>
    private static void updateUserInfo (Dictionary<string, string> userParams)
    {
        DelegateAction delegateAction = new DelegateAction ().delegateStart (delegate(Action onComplete) {
            UserInfoRequest request = new UserInfoRequest ();
            request.uid = User.main.id;
            request.data = userParams;
            string jsonParams = JsonWriter.Serialize (request);
            ParseConnection.sendRequestWithUploadHandler ("updateUserInfo", jsonParams).OnSuccess (delegate(string response) {
                onComplete();
            }).OnError (delegate(string reason, string error) {
                onComplete();
            });
        });
        sendingQueue.enqueue (delegateAction);
    }

    /// <summary>
    /// Treats any diamonds or stars as progress worth protecting; for example 0 diamonds and 3
    /// stars returns true.
    /// </summary>
    static bool hasLocalData ()
    {
        return User.main.diamonds > 0 || User.main.stars > 0;
    }

    /// <summary>
    /// Queues one updateNewSongRecord per song with a best score above 0; songs never scored are
    /// skipped.
    /// </summary>
    static void updateUserRecordsFromLocalToServer ()
    {
        foreach (SongData song in SongData.songList) {
            int highScore = Score.loadBestScore(song.file);
            if (highScore > 0) {
                Log ("updateUserRecordsFromLocalToServer: " + song.file + " - " + highScore);
                updateNewSongRecord (song.file, highScore, Score.loadBestStars (song.file));
            }
        }
    }

    /// <summary>
    /// Returns immediately when not signed in; songId, score and stars are captured when the method
    /// is called, not when the queued action runs.
    /// </summary>
    public static void updateNewSongRecord (string songId, int score, int stars) {
        if (!User.isSignedIn()) {
            return;
        }
        DelegateAction delegateAction = new DelegateAction().delegateStart(delegate (Action onComplete) {
            string apiEndpoint = "updateNewSongRecord";
            Dictionary<string, string> requestParams = new Dictionary<string, string>();
            requestParams.Add("uid", User.main.id);
            requestParams.Add("songId", songId);
            requestParams.Add("score", score.ToString());
            requestParams.Add("stars", stars.ToString());

            ParseConnection.sendRequest(apiEndpoint, requestParams).OnSuccess(delegate(string response) {
                onComplete();
                // Response is expected as {"result": Record}; the record is the server's best for
                // the song.
                var dict = JsonReader.Deserialize<Dictionary<string, Record>>(response);
                Record newRecord = dict["result"];
                // Local cache is only touched when the server holds something better, for example
                // sending score 900 with 2 stars while the server has 1200 with 2 stars updates
                // the local best score to 1200 and re-saves 2 stars.
                if (newRecord.stars > stars || newRecord.score > score) {
                    Score.deleteCacheOfFriendRank(newRecord.songId);
                    Score.checkToSaveScore(songId, newRecord.score);
                    Score.saveBestStars(songId, newRecord.stars);
                }
            }).OnError(delegate(string reason, string error) {
                onComplete();
            });
        });
        sendingQueue.enqueue(delegateAction);
    }

    /// <summary>
    /// Replaces all local song records with the server's copy for the signed-in user.
    /// </summary>
    static void updateUserRecordsFromServerToLocal () {
        DelegateAction delegateAction = new DelegateAction ().delegateStart (delegate(Action onComplete) {
            ParseConnection.sendRequest ("getSongRecords", "uid", User.main.id).OnSuccess (delegate(string response) {
                onComplete();
                try {
                    RecordResponseSuccess recordResponseSuccess = JsonReader.Deserialize<RecordResponseSuccess>(response);
                    List<Record> records = recordResponseSuccess.result;
                    // Every local record is deleted before the server list is applied, so an empty
                    // or null server list leaves no local records at all.
                    foreach (SongData song in SongData.songList) {
                        Score.deleteRecord (song.file);
                    }
                    if (records != null && records.Count > 0) {
                        foreach (Record record in records) {
                            Log ("updateUserRecordsFromServerToLocal: " + record.songId + " - " + record.score);
                            Score.deleteCacheOfFriendRank (record.songId);
                            // Best score is written straight to the pref key rather than through
                            // Score.checkToSaveScore, so the server value is kept even when it is
                            // lower than a previous local score.
                            PlayerPrefs.SetInt ("BEST_SCORE" + record.songId, record.score);
                            Score.saveBestStars(record.songId, record.stars);
                        }
                        
                    }
                    // Listeners are notified only when the whole block finishes; any exception
                    // jumps to the catch, which logs a warning instead.
                    AuthListener.notifyOnSongRecordsUpdated ();
                } catch {
                    Debug.LogWarning ("User have no record in the server");
                }
            }).OnError (delegate(string reason, string error) {
                onComplete();
            });
        });
        sendingQueue.enqueue (delegateAction);
    }

    /// <summary>
    /// amount is combined with any change still pending from earlier failed sends; the request is
    /// not queued and runs immediately.
    /// </summary>
    public static void updateUserDiamond (int amount) {
        if (!User.isSignedIn())
            return;

        // Pending total is taken and zeroed before sending; for example 5 pending and an amount of
        // -3 sends 2 and leaves 0 pending while the request is in flight.
        int diamondsForUpdate = unupdatedDiamonds;
        unupdatedDiamonds = 0;
        int amountToSend = amount + diamondsForUpdate;

        ParseConnection.sendRequest ("updateUserDiamond", "uid", User.main.id, "amount", amountToSend).OnSuccess (delegate(string response) {
            try {
                var parsedResponse = JsonReader.Deserialize<Dictionary<string, ParseUser>>(response);
                int diamondsFromServer = parsedResponse["result"].diamonds;
                Log ("updateUserDiamond: diamond from server = " + diamondsFromServer);
                // On success the server's diamond count overrides the local one.
                if (diamondsFromServer != User.main.diamonds) {
                    User.main.diamonds = diamondsFromServer;
                }
                // Persists whatever is pending now, which is 0 unless another call failed in the
                // meantime.
                PlayerPrefs.SetInt ("ATTL_update_diamond", unupdatedDiamonds);
                PlayerPrefs.Save ();
            } catch {
                
            }
        }).OnError (delegate (string reason, string error) {
            try {
                // error is parsed as a DiamondResponseError; a CODE_NOT_ENOUGH_DIAMOND reply sets
                // local diamonds to 0.
                DiamondResponseError diamondResponseError = JsonReader.Deserialize<DiamondResponseError>(error);
                if (diamondResponseError.code == diamondResponseError.CODE_NOT_ENOUGH_DIAMOND) {
                    Log ("message = " + diamondResponseError.error.message + ", diamondsFromServer = " + diamondResponseError.error.current);
                    User.main.diamonds = 0;
                }
            } catch  {
                Debug.LogError("reason = " + reason + ", error = " + error);
                // Only an error body that cannot be deserialized puts amountToSend back into the
                // pending total, which is saved so the next call resends it; in the example above,
                // 2 returns to pending.
                unupdatedDiamonds = unupdatedDiamonds + amountToSend;
                PlayerPrefs.SetInt ("ATTL_update_diamond", unupdatedDiamonds);
                PlayerPrefs.Save ();
            }
        });
    }

    /// <summary>
    /// Shape of the error JSON from updateUserDiamond; CODE_NOT_ENOUGH_DIAMOND is an instance field
    /// with an initializer, compared against code.
    /// </summary>
    private class DiamondResponseError
    {
        public int code;
        public Error error;

        public int CODE_NOT_ENOUGH_DIAMOND = 1010;

        public class Error
        {
            public int current;
            public int amount;
            public string message;
        }
    }

    private class PurchasedBallRequest
    {
        public List<int> ballIds;
        public string uid;
    }

    /// <summary>
    /// Uploads the ids of every active ball except the default ball as one list; unlike the
    /// unlocked-songs upload it is sent even when the list is empty.
    /// </summary>
    private static void updatePurchasedBallsFromLocalToServer ()
    {
        DelegateAction delegateAction = new DelegateAction().delegateStart(delegate (Action onComplete) {
            PurchasedBallRequest request = new PurchasedBallRequest ();
            request.ballIds = new List<int> ();
            request.uid = User.main.id;
            foreach (BallData ball in BallHelper.ballList) {
                if (ball.isActive && ball.id != BallHelper.DEFAULT_BALL_ID) {
                    request.ballIds.Add (ball.id);
                }
            }
            Log ("ballIds = " + Utils.stringify (request.ballIds));
            string jsonParams = JsonWriter.Serialize (request);
            Log ("jsonParams = " + jsonParams);
            ParseConnection.sendRequestWithUploadHandler ("setUserPurchasedBalls", jsonParams).OnSuccess (delegate(string response) {
                onComplete();
                Log ("updatePurchasedBallsFromLocalToServer: response = " + response);
            }).OnError (delegate(string reason, string error) {
                onComplete();
                Log ("updatePurchasedBallsFromLocalToServer: reason = " + reason + ", error = " + error);
            });
        });
        sendingQueue.enqueue (delegateAction);
    }

    /// <summary>
    /// Adds one ball on the server and then trusts the server's full purchasedBalls list, marking
    /// those balls active locally.
    /// </summary>
    public static void addPurchasedBall (int ballId) {
        if (!User.isSignedIn())
            return;

        DelegateAction delegateAction = new DelegateAction ().delegateStart (delegate(Action onComplete) {
            ParseConnection.sendRequest ("addPurchasedBall", "uid", User.main.id, "ballId", ballId).OnSuccess (delegate(string response) {
                onComplete();
                var parsedResponse = JsonReader.Deserialize<Dictionary<string,ParseUser>> (response);
                List<int> purchasedBalls = parsedResponse["result"].purchasedBalls;
                Log ("addPurchasedBall: purchasedBalls from server = " + Utils.stringify (purchasedBalls));
                BallHelper.setActiveInLocal (purchasedBalls);
                PlayerPrefs.Save ();
            }).OnError (delegate(string reason, string error) {
                onComplete();
            });
        });
        sendingQueue.enqueue (delegateAction);
    }

    private class UnlockedSongRequest
    {
        public List<string> songIds;
        public string uid;
    }

    /// <summary>
    /// Collects songs of type "ads" that were unlocked by watching ads.
    /// </summary>
    private static void updateUnlockedSongsFromLocalToServer ()
    {
        DelegateAction delegateAction = new DelegateAction().delegateStart(delegate (Action onComplete) {
            UnlockedSongRequest request = new UnlockedSongRequest ();
            request.songIds = new List<string> ();
            request.uid = User.main.id;
            foreach (SongData song in SongData.songList) {
                if (song.type.Equals ("ads") && SongHelper.isUnlockedByWatchingAds (song.songId)) {
                    request.songIds.Add (song.songId);
                }
            }
            // Nothing to upload: the action still calls onComplete before returning so it finishes
            // without a request.
            if (request.songIds.Count == 0) {
                onComplete();
                return;
            }
            Log ("songIds = " + Utils.stringify (request.songIds));
            string jsonParams = JsonWriter.Serialize (request);
            Log ("jsonParams = " + jsonParams);
            ParseConnection.sendRequestWithUploadHandler ("setUserUnlockedSongs", jsonParams).OnSuccess (delegate(string response) {
                onComplete();
                Log ("updateUnlockedSongsFromLocalToServer: response = " + response);
            }).OnError (delegate(string reason, string error) {
                onComplete();
                Log ("updateUnlockedSongsFromLocalToServer: reason = " + reason + ", error = " + error);
            });
        });
        sendingQueue.enqueue (delegateAction);
    }

    /// <summary>
    /// Server returns the full unlocked list, which is applied locally through
    /// SongHelper.unlockAdSongsInLocal.
    /// </summary>
    public static void addUnlockedSong (string songId) {
        if (!User.isSignedIn())
            return;

        DelegateAction delegateAction = new DelegateAction().delegateStart(delegate (Action onComplete) {
            ParseConnection.sendRequest("addUnlockedSongs", "uid", User.main.id, "songId", songId).OnSuccess(delegate(string response) {
                onComplete();
                var parsedResponse = JsonReader.Deserialize<Dictionary<string,ParseUser>>(response);
                List<string> unlockedSongs = parsedResponse["result"].unlockedSongs;
                Log("addUnlockedSong: unlockedSongs from server = " + Utils.stringify(unlockedSongs));
                SongHelper.unlockAdSongsInLocal (unlockedSongs);
            }).OnError(delegate (string reason, string error) {
                onComplete();
            });
        });
        sendingQueue.enqueue(delegateAction);
    }

        /// <summary>
        /// Sends one achievement's progress; isClaimed is only added when true, so a false value is
        /// simply omitted from the request.
        /// </summary>
        public static void updateUserAchievement (string id, int progress, bool isClaimed) {
        if (!User.isSignedIn())
            return;

        DelegateAction delegateAction = new DelegateAction ().delegateStart (delegate(Action onComplete) {
            Dictionary<string, string> requestParams = new Dictionary<string, string>();
            requestParams.Add("uid", User.main.id);
            requestParams.Add ("achievementId", id);
            requestParams.Add ("progress", progress.ToString ());
            if (isClaimed) {
                requestParams.Add("isClaimed", "true");
            }
            ParseConnection.sendRequest ("updateUserAchievement", requestParams).OnSuccess (delegate(string response) {
                onComplete();
                Log ("updateUserAchievement: " + response);
                // Response is parsed into a ParseUser and its achievements are only logged;
                // nothing from them is stored locally here.
                var parsedResponse = JsonReader.Deserialize<Dictionary<string,ParseUser>> (response);
                Dictionary<string,AchievementStatus> achievements = parsedResponse ["result"].achievements;
                foreach (string resultId in achievements.Keys) {
                    Log ("achievement from server: id = " + resultId + ", progress = " + achievements [resultId].p + ", isClaimed = " + achievements [resultId].s);
                }
                PlayerPrefs.Save ();
            }).OnError (delegate(string reason, string error) {
                onComplete();
            });
        });
        sendingQueue.enqueue (delegateAction);
    }

    /// <summary>
    /// Request body for the bulk achievement upload, keyed by achievement id.
    /// </summary>
    private class AchievementRequest
    {
        public Dictionary<string, AchievementStatus> achievements;
        public string uid;
    }

    /// <summary>
    /// Alternative body shape: a list of id/progress pairs without claim state, used by
    /// updateUserAchievements.
    /// </summary>
    private class AchievementRequest2
    {
        public string uid;
        public List<Achievement> achievements;
        public class Achievement
        {
            public string id;
            public int progress;
        }
    }

    /// <summary>
    /// Returns without queueing when not signed in or when the dictionary is empty.
    /// </summary>
    public static void updateUserAchievements(Dictionary<string, int> sendingAchievements) {

        Debug.Log ("====> ParseClient.updateUserAchievements555");

        if (!User.isSignedIn() || sendingAchievements.Keys.Count == 0)
            return;
        
        DelegateAction delegateAction = new DelegateAction ().delegateStart (delegate(Action onComplete) {
            AchievementRequest2 request = new AchievementRequest2();
            request.uid = User.main.id;
            request.achievements = new List<AchievementRequest2.Achievement> ();
            // sendingAchievements is read when the queued action runs, so changes made to the
            // dictionary before then are included.
            foreach (string id in sendingAchievements.Keys) {
                AchievementRequest2.Achievement achievement = new AchievementRequest2.Achievement ();
                achievement.id = id;
                achievement.progress = sendingAchievements[id];
                request.achievements.Add(achievement);
            }
            string jsonParams = JsonWriter.Serialize (request);

            Log ("updateUserAchievements: jsonParams = " + jsonParams);
            ParseConnection.sendRequestWithUploadHandler ("updateUserAchievements", jsonParams).OnSuccess (delegate(string response) {
                onComplete();
                Log ("updateUserAchievements: response = " + response);
            }).OnError (delegate(string reason, string error) {
                onComplete();
				Log ("updateUserAchievements: reason = " + reason + ", error = " + error);
            });
        });
        sendingQueue.enqueue (delegateAction);
    }

    /// <summary>
    /// Builds the full achievement map from local levels; achievements at level 0 are left out.
    /// </summary>
    static void updateAchievementsFromLocalToServer ()
    {
        DelegateAction delegateAction = new DelegateAction ().delegateStart (delegate(Action onComplete) {
            AchievementRequest request = new AchievementRequest ();
            request.uid = User.main.id;
            request.achievements = new Dictionary<string, AchievementStatus> ();
            foreach (AchievementItemData achievementItem in AchievementHelper.achievementItemData) {
                int localLevel = achievementItem.achievement.getLocalLevel();

                if (localLevel > 0) {
                    AchievementStatus status = new AchievementStatus ();
                    status.p = localLevel;
                    // Claimed state comes from the "achievement_" + id pref, where only a stored
                    // value of 1 counts as claimed.
                    status.s = PlayerPrefs.GetInt ("achievement_" + achievementItem.id, 0) == 1;
                    request.achievements.Add (achievementItem.id, status);
                }
            }
            // With no achievement above level 0 the action completes without sending anything.
            if (request.achievements.Keys.Count > 0) {
                string jsonParams = JsonWriter.Serialize (request);
                Log ("AchievementRequest: jsonParams = " + jsonParams);
                ParseConnection.sendRequestWithUploadHandler ("setUserAchievements", jsonParams).OnSuccess (delegate(string response) {
                    onComplete();
                    Log ("updateAchievementsFromLocalToServer: response = " + response);
                }).OnError (delegate(string reason, string error) {
                    onComplete();
                    Log ("updateAchievementsFromLocalToServer: reason = " + reason + ", error = " + error);
                });
            } else {
                onComplete();
            }
        });
        sendingQueue.enqueue (delegateAction);
    }

    /// <summary>
    /// Replaces the server-provided part of SongData.songList with a fresh list; admin users are
    /// sent to the testing endpoint.
    /// </summary>
    public static void getSongListFromServer ()
    {
        Log ("getSongListFromServer");
        string apiEndPoint = User.main.isAdmin ? "getSongListForTesting" : "getSongList";
        // Dots are stripped from the app version, so "1.2.3" is sent as "123".
        ParseConnection.sendRequest (apiEndPoint, 
            "appVersion", Application.version.Replace(".", string.Empty), 
            "bin_format", "true")
            .OnSuccess (delegate(string response) {
            try {
                List<SongData> serverSongList = SongData.parseSongListFromServer (response);
                Log ("getSongListFromServer song count = " + serverSongList.Count);
                // An empty server list leaves the current song list and cache unchanged.
                if (serverSongList.Count == 0) {
                    // something wrong
                    return;
                }

                // Walks backwards so RemoveAt does not skip entries; songs with the built-in
                // revision, from the device or built in are kept, all others are dropped before
                // the new list is appended.
                for (int i = SongData.songList.Count - 1; i >= 0; i--) {
                    if (SongData.songList [i].revision != SongData.BUILDIN_SONG_REVISION && !SongData.songList [i].fromDevice && !SongData.songList [i].fromBuiltin) {
                        SongData.songList.RemoveAt (i);
                    }
                }
                SongData.songList.AddRange (serverSongList);
                // The new list is post-processed, sorted and reordered before the raw response is
                // cached under "song_list_from_server" and the Songbook is reloaded.
                SongData.loadNewSongsCached();
                SongData.sortSongList ();
                SongData.checkToReorderSongs ();
                PlayerPrefs.SetString ("song_list_from_server", response);
                PlayerPrefs.Save ();
                Songbook.reloadSongList();
            } catch (Exception ex) {
                Debug.LogError("getSongListFromServer: error:" + ex.Message);
            }
        }).OnError (delegate (string reason, string error){
            Debug.LogError("getSongListFromServer: reason = " + reason + ", error = " + error);
        });
    }

    /// <summary>
    /// Any non-Android platform uses the iOS endpoint.
    /// </summary>
    public static void getIAPProducts() {
        string apiEndpoint = "getIAPProductsForIOS";
        if (Application.platform == RuntimePlatform.Android) {
            apiEndpoint = "getIAPProducts";
        }
        DelegateAction delegateAction = new DelegateAction ().delegateStart (delegate(Action onComplete) {
            Log(apiEndpoint);
            // null parameters are passed because the endpoint takes no arguments.
            ParseConnection.sendRequest (apiEndpoint, null).OnSuccess(delegate (string response) {
                onComplete();
                try {
                    Log("getIAPProducts response = " + response);
                    List<IAPProduct> products = IAPProduct.parse(response);
                    Log("iap products count = " + products.Count);
                    if (products.Count == 0) {
						// something wrong
						return;
					}
					// The ad-free product is appended locally and is not part of the cached
					// response string.
					products.Add (new IAPProduct (IAPManager.AD_FREE_PRODUCT_ID, 0, ProductType.NonConsumable));
                    // IAPManager.products is only replaced when the server returns at least one
                    // product.
                    IAPManager.products = products;
                    PlayerPrefs.SetString("iap_products", response);
                    PlayerPrefs.Save();
                } catch (Exception ex) {
                    Debug.LogError("getIAPProducts: error: " + ex);
                }
            }).OnError (delegate(string reason, string error) {
                onComplete();
                Debug.LogError("getIAPProducts: reason = " + reason + ", error = " + error);
            });
        });
        sendingQueue.enqueue (delegateAction);
    }

    /// <summary>
    /// onSuccess receives the deserialized LanguageResponse; on error it is not called and the
    /// failure is only logged.
    /// </summary>
    public static void getLanguageRevision(System.Action<LanguageResponse> onSuccess) {
        DelegateAction delegateAction = new DelegateAction ().delegateStart (delegate(Action onComplete) {
            Log("getLanguageRevision");
            ParseConnection.sendRequest ("getLanguageRevision", null).OnSuccess(delegate (string response) {
                onComplete();
                var parsedResponse = JsonReader.Deserialize<LanguageResponse>(response);
                onSuccess.Invoke(parsedResponse);
            }).OnError (delegate(string reason, string error) {
                onComplete();
                Debug.LogError("getLanguageRevision: reason = " + reason + ", error = " + error);
            });
        });
        sendingQueue.enqueue (delegateAction);
    }

    /// <summary>
    /// The songId prefix is applied inside the queued action, so "song01" becomes
    /// "encrypted/song01" while an id already containing "encrypted" is left as is.
    /// </summary>
    public static void getWorldLeaderboard (string songId, System.Action<List<Record>> callback) {
        DelegateAction delegateAction = new DelegateAction ().delegateStart (delegate(Action onComplete) {
            if (!songId.Contains ("encrypted")) {
                songId = "encrypted/" + songId;
            }
            ParseConnection.sendRequest ("getWorldLeaderboard", "songId", songId).OnSuccess (delegate(string response) {
                onComplete();
                List<Record> records = Score.parseListRecord (response);
                if (records != null) {
                    // Raw response is cached only when it parsed to a list, but the cache time is
                    // stamped either way.
                    Score.saveListRecord ("world_leaderboard" + songId, response);
                }
                Score.saveCacheTimeListRecord ("world_leaderboard_cache_" + songId);
                callback (records);
            }).OnError (delegate(string reason, string error) {
                onComplete();
                // callback gets null on a request error, and whatever parseListRecord returned on
                // success, which may also be null.
                callback (null);
            });
        });
        sendingQueue.enqueue (delegateAction);
    }

    public static void getCountryLeaderboard (string songId, System.Action<List<Record>> callback) {
        DelegateAction delegateAction = new DelegateAction ().delegateStart (delegate(Action onComplete) {
            if (!songId.Contains ("encrypted")) {
                songId = "encrypted/" + songId;
            }
            // Same flow as the world leaderboard, with the device country code added to the
            // request and a separate cache key prefix.
            ParseConnection.sendRequest ("getCountryLeaderboard", "songId", songId, "countryCode", RegionHelper.getCountryCode()).OnSuccess (delegate(string response) {
                onComplete();
                List<Record> records = Score.parseListRecord (response);
                if (records != null) {
                    Score.saveListRecord ("country_leaderboard" + songId, response);
                }
                Score.saveCacheTimeListRecord ("country_leaderboard_cache_" + songId);
                callback (records);
            }).OnError (delegate(string reason, string error) {
                onComplete();
                callback (null);
            });
        });
        sendingQueue.enqueue (delegateAction);
    }

    private class FriendLeaderboardRequest
    {
        public List<string> facebookIds;
        public string songId;
    }

    /// <summary>
    /// Sent directly rather than queued; the facebook id list and prefixed songId go as a JSON
    /// body.
    /// </summary>
    public static void getFriendLeaderboard(string songId, List<string> facebookIds, System.Action<List<Record>> callback) {
        if (!songId.Contains ("encrypted")) {
            songId = "encrypted/" + songId;
        }
        FriendLeaderboardRequest request = new FriendLeaderboardRequest ();
        request.facebookIds = facebookIds;
        request.songId = songId;
        var jsonParams = JsonWriter.Serialize (request);
        ParseConnection.sendRequestWithUploadHandler ("getFriendLeaderboard", jsonParams).OnSuccess (delegate(string response) {
            List<Record> records = Score.parseListRecord (response);
            if (records != null) {
                // A fresh friend list invalidates the cached friend rank for the song before the
                // new list is cached.
                Score.deleteCacheOfFriendRank (songId);
                Score.saveListRecord ("friend_leaderboard" + songId, response);
            }
            Score.saveCacheTimeListRecord ("friend_leaderboard_cache_" + songId);
            callback (records);
        }).OnError (delegate(string reason, string error) {
            Log ("getFriendLeaderboard: reason = " + reason + ", error = " + error);
            callback (null);
        });
    }

    /// <summary>
    /// Fetches friend scores only when logged in with Facebook and nothing is cached under
    /// "friend_leaderboard" + songId; the empty callback means the result is only used through the
    /// cache.
    /// </summary>
    public static void checkToFetchFriendLeaderboard(string songId) {
        if (FacebookHelper.isLoggedIn()) {
            string cachedFriendData = PlayerPrefs.GetString ("friend_leaderboard" + songId);
            if (string.IsNullOrEmpty (cachedFriendData)) {
                FacebookHelper.getFBFriends (delegate(List<FacebookFriend> friends) {
                    if (friends.Count == 0) {
                        // Something wrong or user doesn't have any friend
                        return;
                    }
                    List<string> facebookIds = new List<string> ();
                    foreach (FacebookFriend friend in friends) {
                        facebookIds.Add (friend.id);
                    }
                    // The player's own id is appended so the player appears in the friend
                    // leaderboard.
                    facebookIds.Add (FacebookHelper.getFacebookId ());
                    getFriendLeaderboard (songId, facebookIds, delegate(List<Record> records) {
                        
                    });
                });
            }
        }
    }

    /// <summary>
    /// Runs only for Facebook users with no stored facebookId; the provider uid is sent as the
    /// facebook id.
    /// </summary>
    public static void checkToUpdateFacebookId() {
        if (User.main.isFacebookUser() && string.IsNullOrEmpty(User.main.facebookId)) {
            updateUserFacebookId(User.main.providerUid, delegate
                {
                    // Runs after either success or failure, since updateUserFacebookId invokes its
                    // callback on both paths.
                    User.main.facebookId = FacebookHelper.getFacebookId();
                });
        }
    }

    /// <summary>
    /// When not signed in it returns without invoking callback.
    /// </summary>
    internal static void updateUserFacebookId(string facebookId, Action callback)
    {
        if(!User.isSignedIn()) {
            return;
        }
        DelegateAction delegateAction = new DelegateAction().delegateStart(delegate (Action onComplete) {
            string apiEndpoint = "updateUserFacebookId";
            Dictionary<string, string> requestParams = new Dictionary<string, string>();
            requestParams.Add("uid", User.main.id);
            requestParams.Add("facebookId", facebookId);
            ParseConnection.sendRequest(apiEndpoint, requestParams).OnSuccess(delegate (string response) {
                onComplete();
                Log("update user facebookId success: " + facebookId);
                // The id is persisted locally only after the server accepted it.
                PlayerPrefs.SetString("user_facebook_id", facebookId);
                PlayerPrefs.Save();
                callback.Invoke();
            }).OnError(delegate (string reason, string error) {
                onComplete();
                callback.Invoke();
            });
        });
        sendingQueue.enqueue(delegateAction);
    }

    /// <summary>
    /// Sent directly; -1 from the server is passed through unchanged, any other value gets 30000
    /// added, and a request error yields 0.
    /// </summary>
    public static void getChallengeRemainingTime (Action<long> callback) {
        ParseConnection.sendRequest ("getChallengeRemainingTime", null).OnSuccess (delegate(string response) {
            var parsedResponse = JsonReader.Deserialize<Dictionary<string, ChallengeRemainingTime>>(response);
            ChallengeRemainingTime challengeRemainingTime = parsedResponse["result"];
            if (challengeRemainingTime.remainingTime == -1) {
                // Challenge caches are synced with the current and previous challenge ids in both
                // branches.
                ChallengeHelper.syncChallengeCaches(challengeRemainingTime.challengeId, challengeRemainingTime.oldChallengeId);
                callback(-1);
            } else {
                ChallengeHelper.syncChallengeCaches(challengeRemainingTime.challengeId, challengeRemainingTime.oldChallengeId);
                // Server is fast, countdown lags...
                challengeRemainingTime.remainingTime = challengeRemainingTime.remainingTime + 30000;

                Debug.Log("getChallengeRemainingTime: " + response + " - " + challengeRemainingTime.remainingTime);
                callback(challengeRemainingTime.remainingTime);
            }
        }).OnError (delegate(string reason, string error) {
            callback(0);
        });
    }

    /// <summary>
    /// uid is only sent when signed in; otherwise the request carries null parameters.
    /// </summary>
    public static void getChallengeData (Action<ChallengeData> callback) {
        Dictionary<string, string> requestParams = null;
        if (User.isSignedIn()) {
            requestParams = new Dictionary<string, string>();
            requestParams.Add("uid", User.main.id);
        }
        DelegateAction delegateAction = new DelegateAction().delegateStart(delegate (Action onComplete) {
            ParseConnection.sendRequest ("getCurrentChallengeDataWithRecord", requestParams).OnSuccess (delegate(string response) {
                onComplete();
                var parsedResponse = JsonReader.Deserialize<Dictionary<string, ChallengeData>>(response);
                ChallengeData challengeData = parsedResponse["result"];
                // A challengeId of 0 is treated as a server failure and callback receives null.
                if (challengeData.challengeId != 0) {
                    Debug.Log("get challenge data success: ");
					challengeData.remainingTime += 30000;
					ChallengeHelper.syncChallengeCaches(challengeData.challengeId, challengeData.oldChallengeId);
                    // remainingTime is in milliseconds here and cached in seconds, so a server
                    // value of 90000 becomes 120000 after the padding and is cached as 120.
                    ChallengeHelper.cacheRemainingTimeSeconds(challengeData.remainingTime / 1000);
                    ChallengeHelper.cacheChallengeData(response);
                    callback(challengeData);
                } else {
                    Debug.Log("Server error: getChallengeData: challengeId = 0");
                    callback(null);
                }
            }).OnError (delegate(string reason, string error) {
                onComplete();
                callback(null);
            });
        });
        sendingQueue.enqueue(delegateAction);
    }

    /// <summary>
    /// Signed-out users fall back to getChallengeData, which has no per-user old challenge to
    /// return.
    /// </summary>
    public static void getChallengeDataOldBeforeNew(Action<ChallengeData> callback) {
        if (!User.isSignedIn()) {
            getChallengeData(callback);
            return;
        }
        DelegateAction delegateAction = new DelegateAction().delegateStart(delegate (Action onComplete) {
            ParseConnection.sendRequest ("getChallengeDataOldBeforeNew", "uid", User.main.id).OnSuccess (delegate(string response) {
                onComplete();
                var parsedResponse = JsonReader.Deserialize<Dictionary<string, ChallengeData>>(response);
                ChallengeData challengeData = parsedResponse["result"];
                if (challengeData.challengeId != 0) {
                    Debug.Log("getChallengeDataOldBeforeNew success: ");
                    // Current challenge: cached like getChallengeData, and the old challenge data
                    // is marked final.
                    if (challengeData.isCurrent) {
                        challengeData.remainingTime = challengeData.remainingTime + 30000;
                        ChallengeHelper.syncChallengeCaches(challengeData.challengeId, challengeData.oldChallengeId);
                        ChallengeHelper.cacheRemainingTimeSeconds(challengeData.remainingTime / 1000);
                        ChallengeHelper.cacheChallengeData(response);
                        ChallengeHelper.setOldChallengeDataToFinal(true);
                    } else {
                        // Returned challenge is the previous one: it is marked final, the
                        // current-challenge cache is cleared and the data is stored as old
                        // challenge data.
                        challengeData.isFinal = true;
                        ChallengeHelper.clearCurrentChallengeDataCache();
                        ChallengeHelper.cacheOldChallengeData(challengeData);
                    }
                    callback(challengeData);
                } else {
                    Debug.Log("Server error: getChallengeDataOldBeforeNew: challengeId = 0");
                    callback(null);
                }
            }).OnError (delegate(string reason, string error) {
                onComplete();
                callback(null);
            });
        });
        sendingQueue.enqueue(delegateAction);
    }

    public static void getChallengeRecords (long challengeId, Action<List<ChallengeRecord>> callback) {
        DelegateAction delegateAction = new DelegateAction().delegateStart(delegate (Action onComplete) {
            ParseConnection.sendRequest ("getChallengeRecords", "challengeId", challengeId).OnSuccess (delegate(string response) {
                onComplete();
                ChallengeRecordResponse challengeRecordResponse = JsonReader.Deserialize<ChallengeRecordResponse>(response);
                if (challengeRecordResponse != null && challengeRecordResponse.result != null) {
                    Debug.Log("getChallengeRecords: record count = " + challengeRecordResponse.result.Count);
                    if (challengeRecordResponse.result.Count > 0) {
                        // Records are cached only when the list is non-empty, but an empty list is
                        // still passed to callback.
                        ChallengeHelper.cacheChallengeRecords(challengeRecordResponse.result);
                    }
                    callback(challengeRecordResponse.result);
                } else {
                    callback(null);
                }
            }).OnError (delegate(string reason, string error) {
                onComplete();
                callback(null);
            });
        });
        sendingQueue.enqueue(delegateAction);
    }

    /// <summary>
    /// Not guarded by a sign-in check, so User.main.id must already be set; the response is
    /// ignored.
    /// </summary>
    public static void updateChallengeRecord(long challengeId, MyRecord newRecord, int completion) {
        DelegateAction delegateAction = new DelegateAction().delegateStart(delegate(Action onComplete) {
            string apiEndpoint = "updateChallengeRecord";
            Dictionary<string, string> requestParams = new Dictionary<string, string>();
            requestParams.Add("uid", User.main.id);
            requestParams.Add("challengeId", challengeId.ToString());
            requestParams.Add("score1", newRecord.score1.ToString());
            requestParams.Add("score2", newRecord.score2.ToString());
            requestParams.Add("score3", newRecord.score3.ToString());
            requestParams.Add("completion", completion.ToString());
            ParseConnection.sendRequest(apiEndpoint, requestParams).OnSuccess(delegate (string response) {
                onComplete();
            }).OnError(delegate (string reason, string error) {
                onComplete();
            });
        });
        sendingQueue.enqueue(delegateAction);
    }

    /// <summary>
    /// Same request as updateChallengeRecord on a separate endpoint, but the returned records
    /// refresh the challenge leaderboard cache.
    /// </summary>
    public static void updateChallengeRecord_v2(long challengeId, MyRecord newRecord, int completion) {
        DelegateAction delegateAction = new DelegateAction().delegateStart(delegate(Action onComplete) {
            string apiEndpoint = "updateChallengeRecord_v2";
            Dictionary<string, string> requestParams = new Dictionary<string, string>();
            requestParams.Add("uid", User.main.id);
            requestParams.Add("challengeId", challengeId.ToString());
            requestParams.Add("score1", newRecord.score1.ToString());
            requestParams.Add("score2", newRecord.score2.ToString());
            requestParams.Add("score3", newRecord.score3.ToString());
            requestParams.Add("completion", completion.ToString());
            ParseConnection.sendRequest(apiEndpoint, requestParams).OnSuccess(delegate (string response) {
                onComplete();
                Dictionary<string, UpdateChallengeRecordResponse> parsedResponse = JsonReader.Deserialize<Dictionary<string, UpdateChallengeRecordResponse>>(response);
                UpdateChallengeRecordResponse result = parsedResponse["result"];
                // result.records can be null if update new record fail or async issue
                if (result.records != null && result.records.Count > 0) {
                    ChallengeHelper.cacheChallengeRecords(result.records);
                    // The event is only fired when records were actually cached, so listeners
                    // redraw from fresh data.
                    EventManager.TriggerEvent(new GameEvent("ChallengeLeaderboardUpdated"));
                }
            }).OnError(delegate (string reason, string error) {
                onComplete();
            });
        });
        sendingQueue.enqueue(delegateAction);
    }

    /// <summary>
    /// Sent directly; a valid response is padded, synced and cached exactly as in getChallengeData,
    /// and a challengeId of 0 or a request error gives callback null.
    /// </summary>
    public static void setClaimedToRecord(long challengeId, Action<ChallengeData> callback) {
        ParseConnection.sendRequest ("setClaimedToRecord", "uid", User.main.id, "challengeId", challengeId).OnSuccess (delegate(string response) {
            var parsedResponse = JsonReader.Deserialize<Dictionary<string, ChallengeData>>(response);
            ChallengeData challengeData = parsedResponse["result"];
            if (challengeData.challengeId != 0) {
                Debug.Log("setClaimedToRecord success: ");
                challengeData.remainingTime = challengeData.remainingTime + 30000;
                ChallengeHelper.syncChallengeCaches(challengeData.challengeId, challengeData.oldChallengeId);
                ChallengeHelper.cacheRemainingTimeSeconds(challengeData.remainingTime / 1000);
                ChallengeHelper.cacheChallengeData(response);
                callback(challengeData);
            } else {
                Debug.Log("Server error: setClaimedToRecord: challengeId = 0");
                callback(null);
            }
        }).OnError (delegate(string reason, string error) {
            callback(null);
        });
    }
}
