using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuaroNor
{
    /// <summary>
    /// Sits in the boot scene and lives for the whole run: static helpers run their coroutines on
    /// it so they survive scene loads, it holds the state that screens share, and it shows the busy
    /// indicator over every scene.
    /// </summary>
    public class GameSystem : MonoBehaviour
    {
        public static GameSystem instance;

        // Set at boot from the saved setting; the initial value is that setting's default.
        public static int graphicLevel = 2;
        public static string currentScene;
        public static Themes currentTheme;
        public static int currentThemeId;
        // Notification payloads waiting for the song list, which takes them from the front.
        public static List<Dictionary<string, string>> pendingNotifications = new List<Dictionary<string, string>>();
        public static bool openFromOneSignalNotification;
        // Time.realtimeSinceStartup when the app last came back to the foreground.
        public static float resumeTime;

        // Inspector switch: the game plays the song by itself.
        public bool isAutoplay;

        // Effect switches of the developer settings; they start from the values saved there.
        public bool perfectPointAnim;
        public bool bgLine;
        public bool scoreGainEffect;
        public bool jumpEffect;
        public bool ballTrail;
        public int deltaTime;

        // Server songs first seen while the song list is built; the song list shows them once.
        public List<SongData> pendingNewSongs = new List<SongData>();

        public GameObject indicator;
        public Text indicatorMessage;
        public GameObject indicatorBackground;

        void Awake()
        {
            instance = this;
            DontDestroyOnLoad(gameObject);

            perfectPointAnim = PlayerPrefs.GetInt("perfect_point_anim", 1) == 1;
            bgLine = PlayerPrefs.GetInt("ingame_bg_line", 1) == 1;
            scoreGainEffect = PlayerPrefs.GetInt("score_gain_effect", 1) == 1;
            jumpEffect = PlayerPrefs.GetInt("jump_effect", 1) == 1;
            ballTrail = PlayerPrefs.GetInt("ingame_ball_trail", 1) == 1;
            deltaTime = PlayerPrefs.GetInt("moving_delta_time", 0);

            showIndicator(false);
        }

        void OnApplicationPause(bool paused)
        {
            if (!paused)
            {
                resumeTime = Time.realtimeSinceStartup;
            }
        }

        public static void showIndicator(bool show)
        {
            showIndicator(show, null, true);
        }

        public static void showIndicator(bool show, bool withBackground)
        {
            showIndicator(show, null, withBackground);
        }

        /// <summary>
        /// The background dims the screen and blocks touches; the message shows only when given.
        /// </summary>
        public static void showIndicator(bool show, string message, bool withBackground)
        {
            if (instance == null)
            {
                return;
            }
            if (instance.indicator != null)
            {
                instance.indicator.SetActive(show);
            }
            if (instance.indicatorBackground != null)
            {
                instance.indicatorBackground.SetActive(show && withBackground);
            }
            if (instance.indicatorMessage != null)
            {
                instance.indicatorMessage.text = message;
                instance.indicatorMessage.gameObject.SetActive(show && !string.IsNullOrEmpty(message));
            }
        }
    }
}
