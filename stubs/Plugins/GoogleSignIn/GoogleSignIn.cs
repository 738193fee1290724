// Stand-in for the Google Sign-In plugin for Unity (namespace Google): sign-in and sign-out. Sign-in signs in one local
// test account.
using System.Threading.Tasks;
using UnityEngine;

namespace Google
{
    public class GoogleSignIn
    {
        // The local test account that sign-in signs in.
        const string TestUserId = "200000000000001";
        const string TestUserName = "Local Google User";
        const string TestUserEmail = "google.test.user@localhost";

        static GoogleSignIn instance;

        public static GoogleSignIn DefaultInstance => instance ?? (instance = new GoogleSignIn());

        public Task<GoogleSignInUser> SignIn()
        {
            Debug.Log("Google: signed in as " + TestUserName);
            return Task.FromResult(new GoogleSignInUser { UserId = TestUserId, DisplayName = TestUserName, Email = TestUserEmail });
        }

        public void SignOut()
        {
            Debug.Log("Google: signed out");
        }
    }

    public class GoogleSignInUser
    {
        public string UserId { get; internal set; }
        public string DisplayName { get; internal set; }
        public string Email { get; internal set; }
    }
}
