// Stand-in for the Facebook SDK for Unity (Facebook.Unity): init and login. Login signs in one local test account.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        // The local test account that login signs in.
        const string TestUserId = "100000000000001";
        const string TestUserName = "Local Test User";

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

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }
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
