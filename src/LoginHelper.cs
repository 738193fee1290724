/*
 * Signs the player in through Facebook or Google, then sends the provider's profile to the Parse
 * signup call and reacts to its result. Both entry points end in syncDataToParse on success and in
 * onLoginFailed on any failure. Every handled outcome closes an open DialogLoginScript through
 * invokeCallback. A first-time signup also loads the login-reward scene on top of the current one.
 */
using System;
using QuaroNor;
using QuaroNor.Parse;
using QuaroNor.TwistTheBall;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Collections;
using Lean.Localization;
using QuaroNor.UI;

public class LoginHelper
{
    /// <summary>
    /// Passed as the background flag when the sync indicator is shown.
    /// </summary>
    public static bool showIndicatorBackground;

    private static void Log (object message)
    {
        QuaroNor.Utils.Log ("LoginHelper", message);
    }

    public static void logInFacebook()
    {
        // Two steps, the login and then the profile fetch; a failure in either shows the default
        // network error, since null is passed as the message.
        FacebookHelper.login((bool isSuccess) =>
        {
            if (isSuccess)
            {
                FacebookHelper.fetchFBProfile((FacebookUser facebookUser) =>
                    {
                        syncDataToParse(facebookUser.email, facebookUser.name, "Facebook", facebookUser.id);
                    }, () =>
                    {
                        onLoginFailed(null);
                    });
            }
            else
            {
                onLoginFailed(null);
            }
        });
        return;
    }

    public static void signInGoogle()
    {
        GoogleSignInManager.getInstance().signIn((googleUser) =>
        {
            // The provider id here is GoogleSignInManager.ID, so the facebookId field is not sent.
            syncDataToParse(googleUser.Email, googleUser.DisplayName, GoogleSignInManager.ID, googleUser.UserId);
        }, () =>
        {
            onLoginFailed(null);
        });
    }

    private static void afterLogin()
    {
        Songbook.reloadSongList();
        invokeCallback();
    }

    private static void syncDataToParse(String email, String name, String providerId, String providerUid)
    {
        GameSystem.showIndicator (true, "Synchronizing your data", showIndicatorBackground);
        Dictionary<string, string> userData = new Dictionary<string, string>();
        userData.Add("displayName", name);
        userData.Add("providerId", providerId);
        userData.Add("providerUid", providerUid);
        userData.Add("email", email);
        // Exact match with the literal "Facebook" used in logInFacebook; only then is the provider
        // uid also sent as facebookId.
        if (providerId.Equals("Facebook"))
        {
            userData.Add("facebookId", providerUid);
        }

        ParseClient.signup(userData, response =>
        {
            // The indicator is hidden before any branch runs, including response values that no
            // case handles, which do nothing more.
            GameSystem.showIndicator (false, true);
            switch (response)
            {
                case SignupResponse.SIGNUP_SUCCESS:
                    Songbook.reloadSongList ();
                    invokeCallback();
                    // A static class cannot run coroutines, so the reward delay runs on the
                    // GameSystem instance; only a fresh signup gets it, not a sign-in.
                    GameSystem.instance.StartCoroutine (showRewardForFirstLogin ());
                    break;
                case SignupResponse.SIGNIN_SUCCESS:
                    Songbook.reloadSongList ();
                    invokeCallback();
                    break;
                case SignupResponse.SIGNUP_ERROR_BECAUSE_CLIENT_ERROR:
                    Songbook.reloadSongList ();
                    invokeCallback();
                    break;
                case SignupResponse.ERROR_SERVER_NOT_RETURN_USER:
                    onLoginFailed    (LeanLocalization.GetTranslationText("network_error_msg", "Something went wrong. Please try again later."));
                    break;
                case SignupResponse.USER_IS_BANNED:
                    String msg = LeanLocalization.GetTranslationText("account_is_disabled", "Your account is disabled, please go to setting and contact to developer to get help \n #TWT-01");
                    DialogUtil.showDialogConfirm(LeanLocalization.GetTranslationText("error", "Error"), msg, LeanLocalization.GetTranslationText("ok", "OK"));
                    // Only a Google session is signed out; the Facebook branch does nothing.
                    if (providerId.Equals(GoogleSignInManager.ID))
                    {
                        GoogleSignInManager.getInstance().signOut();
                    } else if (providerId.Equals(FacebookHelper.Id))
                    {
                    }
                    invokeCallback();
                    break;
                case SignupResponse.USER_CAN_NOT_MIGRATE:
                    invokeCallback();
                    break;
                case SignupResponse.SIGNUP_FAIL_BECAUSE_EMAIL_IS_ALREADY_EXIST:
                    Songbook.reloadSongList ();
                    invokeCallback();
                    break;

            }
        });
    }

    private static IEnumerator showRewardForFirstLogin()
    {
        // Waits 0.2 s, then loads the reward scene additively so the current scene stays
        // underneath; LoginRewardScene unloads it by the same path.
        yield return new WaitForSeconds (0.2f);
        SceneManager.LoadSceneAsync ("TwistTheBall-PlatformJumper/Scene/FirstLoginReward", LoadSceneMode.Additive);
    }

    private static void onLoginFailed(String message)
    {
        // Closes the login dialog before the error dialog is shown.
        invokeCallback();
        GameSystem.showIndicator(false, true);
        // Both null and empty messages fall back to the network_error_msg phrase.
        if (string.IsNullOrEmpty(message))
        {
            message = LeanLocalization.GetTranslationText("network_error_msg");
        }
        Debug.Log("====> LoginHelper.onLoginFailed==" + message);
        DialogUtil.showDialogConfirm(
            LeanLocalization.GetTranslationText("error"),
            message,
            LeanLocalization.GetTranslationText("ok"));
    }

    private static void invokeCallback()
    {
        // Sign-in is over, so the login dialog, if it is open, has done its job.
        DialogLoginScript dialogLogin = UnityEngine.Object.FindObjectOfType<DialogLoginScript>();
        if (dialogLogin != null)
        {
            dialogLogin.closeDialog();
        }
    }
}

/// <summary>
/// Holds a pair of callbacks for the start and the end of a login; it has no logic of its own.
/// </summary>
public class LoginListener
{
    public Action loginStart;
    public Action loginComplete;

    public LoginListener(Action loginStart, Action loginComplete)
    {
        this.loginStart = loginStart;
        this.loginComplete = loginComplete;
    }
}
