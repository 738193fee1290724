/*
 * Gathers app-wide static settings: store identifiers and links, scene names, boost item ids,
 * string keys for saved values, share texts and service keys. The store fields stay null until
 * initPlatformBaseConstants runs, so it must be called before they are read.
 */
using UnityEngine;

public class Constant
{

    public static string STORE_URL, APP_ID, LINK_SHARE, STORE_ID;

    /// <summary>
    /// Assigns the iOS values first and overwrites all four on Android, so every other platform,
    /// the editor included, keeps the iOS values.
    /// </summary>
    public static void initPlatformBaseConstants()
    {
        APP_ID = "YOUR_IOS_BUNDLE_ID";
        STORE_ID = "YOUR_APP_STORE_ID";
        STORE_URL = "https://itunes.apple.com/app/id" + STORE_ID;
        LINK_SHARE = STORE_URL;

        if (Application.platform == RuntimePlatform.Android)
        {
            APP_ID = "YOUR_ANDROID_PACKAGE_NAME";
            STORE_ID = APP_ID;
            // On Android the store link uses the market scheme, which the store app opens, while
            // the shared link is a web page any recipient can open.
            STORE_URL = "market://details?id=" + APP_ID;
            LINK_SHARE = "https://play.google.com/store/apps/details?id=" + APP_ID;
        }
    }

    /// <summary>
    /// These are mutable static fields rather than constants, so any code can reassign them at run
    /// time.
    /// </summary>
    public static bool DEBUG_MODE = false;

    public static string SCENE_SONGBOOK = "scene_songbook";
    public static string SCENE_RESULT = "scene_result";
    public static string SCENE_GAME = "scene_game";

    public static int BOOTS_ITEM_PEFECT_GUIDE = 0;
    public static int BOOTS_ITEM_ONE_TOUCH = 1;

    public static string KEY_BOOTS_ITEM_PEFECT_GUIDE = "KEY_BOOTS_ITEM_PEFECT_GUIDE";
    public static string KEY_BOOTS_ITEM_ONE_TOUCH = "KEY_BOOTS_ITEM_ONE_TOUCH";

    public static string KEY_BALL_ID = "CURRENT_KEY_BALL_ID";

    public static string LOCALIZATION_FOLDER = "Localization";

    public static string KEY_LANGUAGE_CODE = "KEY_LANGUAGE_CODE";
    public static string KEY_LAST_TIME_GET_LANGUAGE = "KEY_LAST_TIME_GET_LANGUAGE";
    public static string KEY_REVISION_LANGUAGE = "KEY_REVISION_LANGUAGE";

    public static string PRIVACY_URL = "https://studio.example/privacy-policy";

    public static string APPFLYER_KEY = "YOUR_APPSFLYER_DEV_KEY";


    public static string KEY_LAST_TIME_SHOW_CHARTBOOST = "KEY_LAST_TIME_SHOW_CHARTBOOST";


    public static string KEY_LOCAL_ACHIEVMENT = "KEY_LOCAL_ACHIEVMENT";

    public static string KEY_CONFIRM_SIGN_IN_GAME_SERVICE = "KEY_CONFIRM_SIGN_IN_GAME_SERVICE";
    public static string KEY_CLOUD_ONCE_SIGNED_IN = "KEY_CLOUD_ONCE_SIGNED_IN";

    public static string shareImageURL = "https://cdn.example/Feature_Image.png";
    public static string shareTitle = "What an awesome trending music game! \nVery funny, exicting, and challenge!\nCheck it Out! 👉Magic Twist👈";
    public static string shareTitleForTwitter = "Very funny, exicting, and challenge!\nCheck it Out! Magic Twist";
    public static string[] hashtags = { "#MagicTwist", "#Free", "#Music", "#Game", "#Fun", "#Evvezo" };

    public static string SOOMLA_KEY = "YOUR_SOOMLA_SECRET";

}
