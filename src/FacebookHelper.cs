/*
 * Wraps the Facebook SDK for login, profile and friends. login first initialises the SDK if
 * needed, then asks for profile, email and friends permissions. On success it records a login flag
 * and the user id in PlayerPrefs, which isLoggedIn and getFacebookId later read without contacting
 * Facebook. fetchFBProfile and getFBFriends call the Graph API and parse the JSON into the small
 * classes below.
 */
using UnityEngine;
using System.Collections.Generic;
using QuaroNor;
using Facebook.Unity;
using Pathfinding.Serialization.JsonFx;

public class FacebookHelper {
    // The provider id that User.isFacebookUser compares with.
    public const string Id = "Facebook";
    
    static void Log(object message) {
        Utils.Log("FacebookHelper", message);
    }

    public static void login(System.Action<bool> callback) {
        // The SDK takes no login before it is initialised.
        if (!FB.IsInitialized) {
            // Calls login again with the same callback once initialisation completes, and that
            // call then reaches the permission request.
            FB.Init(() => login(callback));
            return;
        }
        FB.LogInWithReadPermissions(new List<string> { "public_profile", "email", "user_friends" }, result => {
            // Success needs no error, no cancellation and a token, so closing the dialog reports
            // false and stores nothing.
            bool isSuccess = string.IsNullOrEmpty(result.Error) && !result.Cancelled && result.AccessToken != null;
            Log("login: " + (isSuccess ? result.AccessToken.UserId : "failed " + result.Error));
            if (isSuccess) {
                // isLoggedIn and getFacebookId read these.
                PlayerPrefs.SetInt("prefs_logged_in_fb", 1);
                PlayerPrefs.SetString("user_facebook_id", result.AccessToken.UserId);
                PlayerPrefs.Save();
            }
            callback(isSuccess);
        });
    }
    public static bool isLoggedIn() {
       return PlayerPrefs.GetInt("prefs_logged_in_fb", 0) == 1;
    }

    /// <summary>
    /// On an API error, only onError runs, if given. Otherwise the callback receives the profile
    /// parsed from the raw JSON.
    /// </summary>
    public static void fetchFBProfile(System.Action<FacebookUser> callback, System.Action onError = null) {
        FB.API("/me?fields=id,name,email", HttpMethod.GET, result => {
            if (!string.IsNullOrEmpty(result.Error)) {
                Log("fetchFBProfile: " + result.Error);
                if (onError != null) {
                    onError();
                }
                return;
            }
            callback(JsonReader.Deserialize<FacebookUser>(result.RawResult));
        });
    }

    public static string getFacebookId() {
        // Gives null when no successful login has been stored.
        return PlayerPrefs.GetString("user_facebook_id", null);
    }

    public static void getFBFriends(System.Action<List<FacebookFriend>> callback) {
        FB.API("/me/friends", HttpMethod.GET, result => {
            // A failed request gives no friends: the callers count and loop over the list.
            List<FacebookFriend> friends = null;
            if (string.IsNullOrEmpty(result.Error)) {
                friends = JsonReader.Deserialize<FacebookFriendResponse>(result.RawResult).data;
            } else {
                Log("getFBFriends: " + result.Error);
            }
            callback(friends ?? new List<FacebookFriend>());
        });
    }

    public static void inviteFriends() {
        FB.AppRequest("Come and play with me!");
    }
}

/// <summary>
/// Filled from the /me response; the field names match the id, name and email fields requested
/// there.
/// </summary>
public class FacebookUser {
    public string email;
    public string name;
    public string id;
}

public class FacebookFriend {
    public FacebookFriend() { }

    public FacebookFriend(string id, string name) {
        this.id = id;
        this.name = name;
    }
    public string id;
    public string name;
}

/// <summary>
/// Matches the data array of the /me/friends response.
/// </summary>
public class FacebookFriendResponse {
    public List<FacebookFriend> data;
}
