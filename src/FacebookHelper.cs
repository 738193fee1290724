using UnityEngine;
using System.Collections.Generic;
using QuaroNor;

/// <summary>
/// Static Facebook helpers. Login state and the user ID are read from PlayerPrefs.
/// </summary>
public class FacebookHelper {
    // The provider id that User.isFacebookUser compares with.
    public const string Id = "Facebook";
    
    static void Log(object message) {
        Utils.Log("FacebookHelper", message);
    }

    public static void login(System.Action<bool> callback) {
       
    }
    /// <summary>
    /// Logged in only when the stored flag is exactly 1.
    /// </summary>
    public static bool isLoggedIn() {
       return PlayerPrefs.GetInt("prefs_logged_in_fb", 0) == 1;
    }

    public static void fetchFBProfile(System.Action<FacebookUser> callback, System.Action onError = null) {
        
    }

    public static string getFacebookId() {
        // Returns null when no ID has been stored.
        return PlayerPrefs.GetString("user_facebook_id", null);
    }

    public static void getFBFriends(System.Action<List<FacebookFriend>> callback) {
       
    }

    public static void inviteFriends() {

    }
}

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
/// Holds the friend list inside a field named data.
/// </summary>
public class FacebookFriendResponse {
    public List<FacebookFriend> data;
}
