// Stand-in for the Facebook SDK for Unity (Facebook.Unity): init, login, the Graph API for the player's profile and
// friends, and game requests. Login signs in one local test account, which has no friends.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        // The local test account that login signs in.
        const string TestUserId = "100000000000001";
        const string TestUserName = "Local Test User";
        const string TestUserEmail = "fb.test.user@localhost";

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        public static void Init(Action onInitComplete = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            AccessToken.CurrentAccessToken = new AccessToken("local-token-" + TestUserId, TestUserId);
            Debug.Log("Facebook: logged in as " + TestUserName);
            if (callback != null) callback(new LoginResult(AccessToken.CurrentAccessToken));
        }

        /// <summary>Graph API: the signed-in account's profile ("/me...") and friends ("/me/friends").</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            string path = query.Split('?')[0], raw = null, error = null;
            if (!IsLoggedIn) error = "Not logged in";
            else if (path == "/me") raw = JsonConvert.SerializeObject(new { id = TestUserId, name = TestUserName, email = TestUserEmail });
            else if (path == "/me/friends") raw = "{\"data\":[]}";
            else error = "Unknown path " + path;
            if (callback != null) callback(new GraphResult(raw, error));
        }

        /// <summary>A game request to friends the player picks; the test account has none to pick.</summary>
        public static void AppRequest(string message)
        {
            Debug.Log("Facebook: request \"" + message + "\" sent to no one: " + TestUserName + " has no friends");
        }
    }

    public enum HttpMethod { GET }

    public interface IGraphResult
    {
        string Error { get; }
        string RawResult { get; }
    }

    class GraphResult : IGraphResult
    {
        internal GraphResult(string raw, string error) { RawResult = raw; Error = error; }
        public string Error { get; }
        public string RawResult { get; }
    }

    public delegate void FacebookDelegate<T>(T result);

    public interface ILoginResult
    {
        string Error { get; }
        bool Cancelled { get; }
        AccessToken AccessToken { get; }
    }

    class LoginResult : ILoginResult
    {
        internal LoginResult(AccessToken token) { AccessToken = token; }
        public string Error => null;
        public bool Cancelled => false;
        public AccessToken AccessToken { get; }
    }

    public class AccessToken
    {
        internal AccessToken(string tokenString, string userId) { TokenString = tokenString; UserId = userId; }

        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; }
        public string UserId { get; }
    }
}
