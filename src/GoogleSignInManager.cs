using System;
using System.Collections;
using System.Threading.Tasks;
using Google;
using QuaroNor;
using UnityEngine;

/// <summary>
/// The game's front to the Google Sign-In plugin.
/// </summary>
public class GoogleSignInManager
{
    // The provider id stored for users who signed in with Google.
    public const string ID = "Google";

    static GoogleSignInManager instance;

    static void Log(object message)
    {
        Utils.Log("GoogleSignInManager", message);
    }

    public static GoogleSignInManager getInstance()
    {
        if (instance == null)
        {
            instance = new GoogleSignInManager();
        }
        return instance;
    }

    /// <summary>
    /// The plugin answers with a task; the callbacks run on the main thread once it ends, as Unity calls need.
    /// </summary>
    public void signIn(Action<GoogleSignInUser> onSuccess, Action onError)
    {
        GameSystem.instance.StartCoroutine(waitForSignIn(GoogleSignIn.DefaultInstance.SignIn(), onSuccess, onError));
    }

    static IEnumerator waitForSignIn(Task<GoogleSignInUser> task, Action<GoogleSignInUser> onSuccess, Action onError)
    {
        while (!task.IsCompleted)
        {
            yield return null;
        }
        if (task.IsFaulted || task.IsCanceled)
        {
            Log("signIn failed: " + task.Exception);
            onError();
        }
        else
        {
            onSuccess(task.Result);
        }
    }

    public void signOut()
    {
        GoogleSignIn.DefaultInstance.SignOut();
    }
}
